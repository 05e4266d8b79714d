namespace Model
{
    /// <summary>
    /// The caption of a domain: the identifier it is known by and the text shown for it.
    /// </summary>
    public class DomainCaption
    {
        private string textId;
        private string text;

        public DomainCaption(string textId, string text)
        {
            this.textId = textId;
            this.text = text;
        }

        public string GetTextId()
        {
            return textId;
        }

        public void SetTextId(string value)
        {
            textId = value;
        }

        public string GetText()
        {
            return text;
        }

        public void SetText(string value)
        {
            text = value;
        }
    }
}
