using Flows;

namespace App.Series
{
    /// <summary>
    /// Represents a caption label.
    /// </summary>
    public class CaptionLabel : LabelElement
    {
        /// <summary>
        /// When no text is set, the label falls back to CaptionText.
        /// </summary>
        protected override string GetDefaultText()
        {
            return CaptionText;
        }

        public CaptionLabel()
        {
        }
    }
}
