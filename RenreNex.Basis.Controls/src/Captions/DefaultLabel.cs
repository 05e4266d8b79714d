using Flows;

namespace Captions
{
    /// <summary>
    /// Represents a label with the default text.
    /// </summary>
    public class DefaultLabel : LabelElement
    {
        /// <summary>
        /// When no text is set, the label falls back to DefaultCaption.
        /// </summary>
        protected override string GetDefaultText()
        {
            return DefaultCaption;
        }

        public DefaultLabel()
        {
        }
    }
}
