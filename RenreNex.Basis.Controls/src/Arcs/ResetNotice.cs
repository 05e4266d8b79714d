namespace Arcs
{
    /// <summary>
    /// A record that closes the group of changes opened by a log message in a history. The flag
    /// marks a notice that is shown to the user.
    /// </summary>
    public class ResetNotice : App.Layout.UndoableCommand
    {
        private readonly bool flag;

        public ResetNotice()
            : this(false)
        {
        }

        public ResetNotice(bool flag)
        {
            this.flag = flag;
        }

        public bool GetFlag()
        {
            return flag;
        }

        public override bool IsMarked
        {
            get { return true; }
        }
    }
}
