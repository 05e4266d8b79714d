namespace Arcs
{
    /// <summary>
    /// A record that names the group of changes following it in a history, such as "Importing".
    /// The flag marks a message that is shown to the user.
    /// </summary>
    public class LogMessage : App.Layout.UndoableCommand
    {
        private readonly string text;
        private readonly bool flag;

        public LogMessage(string text)
            : this(text, false)
        {
        }

        public LogMessage(string text, bool flag)
        {
            this.text = text;
            this.flag = flag;
        }

        public string GetText()
        {
            return text;
        }

        public bool GetFlag()
        {
            return flag;
        }

        public override bool IsStart
        {
            get { return true; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
