namespace App
{
	public partial class SuspendEdit
	{
		private readonly INotifiable editor;
		private bool suspended;

		/// <summary>
		/// A suspended action leaves the editor as it is on undo and redo.
		/// </summary>
		public bool IsSuspended
		{
			get { return suspended; }
			set { suspended = value; }
		}
	}
}
