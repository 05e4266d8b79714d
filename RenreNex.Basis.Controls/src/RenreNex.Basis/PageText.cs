using System;

namespace RenreNex.Basis {
    /// <summary>
    /// A text of a printed page: its header or the name of its theme.
    /// </summary>
    [Serializable]
    public class PageText {
        private readonly string text;

        public PageText(string text) {
            this.text = text;
        }

        public string Text {
            get {
                return this.text;
            }
        }

        public override string ToString() {
            return this.text;
        }
    }
}
