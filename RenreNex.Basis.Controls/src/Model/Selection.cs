using App.Layout;

namespace Model
{
    /// <summary>
    /// It represents the commands that restore the selection.
    /// </summary>
    public class Selection : UndoableCommand
    {
        /// <summary>
        /// Contains the selection subject.
        /// </summary>
        protected readonly Subject subject;

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="subject">Contains the selection subject.</param>
        public Selection(Subject subject)
        {
            this.subject = subject;
        }

        /// <summary>
        /// Indicates whether the command starts a record.
        /// </summary>
        public override bool IsStart
        {
            // A selection always opens a record, so it can begin an undo group.
            get { return true; }
        }

        /// <summary>
        /// Finish the command.
        /// </summary>
        public override void Finish()
        {
            base.Finish();            
            // Both finishing and closing re-apply the subject, restoring the selection whichever
            // way the command ends.
            subject.Execute();
        }

        /// <summary>
        /// Close the command.
        /// </summary>
        public override void Close()
        {
            base.Close();
            subject.Execute();
        }

		/// <summary>
		/// Return a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			// The null-conditional keeps ToString working when the subject is null.
			return "Selection: " + subject?.ToString();
		}
	}
}
