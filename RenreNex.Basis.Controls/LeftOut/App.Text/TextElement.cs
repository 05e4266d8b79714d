namespace App.Text {
    /// <summary>
    /// Abstract, so only subclasses get built; the text goes straight to TextBase.
    /// </summary>
    public abstract class TextElement : TextBase {

        /// <summary>
        /// A constructor that accepts the text
        /// </summary>
        public TextElement(string text) : base(text) {
        }

    }
}
