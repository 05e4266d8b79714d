/*
 * Exposes a label's title as the layer's item and its text as its value. Each nested change class
 * has two constructors: the (value, layer) form stores the first value and the (layer, value) form
 * stores the second.
 */
namespace Flows
{
    public partial class LabelLayer2
    {
        /// <summary>
        /// Gets the title of the label, shown as the layer's item.
        /// </summary>
        public override object GetItem()
        {
            // Reads from the object that HasListeners returns; GetValue below reads the text from
            // that same object.
            return HasListeners().GetTitle();
        }

        /// <summary>
        /// Gets the text of the label, shown as the layer's value.
        /// </summary>
        public override object GetValue()
        {
            return HasListeners().GetText();
        }

        protected partial class SecondaryTextChange
        {
            private int cgr;
            private int cgs;

            /// <summary>
            /// Sets hasBefore and stores the value in cgr; the other constructor sets hasAfter and
            /// stores it in cgs.
            /// </summary>
            public SecondaryTextChange(int value, LabelLayer2 layer)
            {
                this.layer = layer;
                this.hasBefore = true;
                this.cgr = value;
            }

            public SecondaryTextChange(LabelLayer2 layer, int value)
            {
                this.layer = layer;
                this.hasAfter = true;
                this.cgs = value;
            }
        }

        protected partial class TitleChange
        {
            private string cgu;
            private string a;

            /// <summary>
            /// Stores the value in cgu; the reversed constructor stores it in a. Neither sets a
            /// has-flag.
            /// </summary>
            public TitleChange(string value, LabelLayer2 layer)
            {
                this.layer = layer;
                this.cgu = value;
            }

            public TitleChange(LabelLayer2 layer, string value)
            {
                this.layer = layer;
                this.a = value;
            }
        }

        protected partial class FlagChange
        {
            private bool cgx;
            private bool cgy;

            /// <summary>
            /// As with SecondaryTextChange, the argument order picks either cgx with hasBefore or
            /// cgy with hasAfter.
            /// </summary>
            public FlagChange(bool value, LabelLayer2 layer)
            {
                this.layer = layer;
                this.hasBefore = true;
                this.cgx = value;
            }

            public FlagChange(LabelLayer2 layer, bool value)
            {
                this.layer = layer;
                this.hasAfter = true;
                this.cgy = value;
            }
        }
    }
}
