using System;
using RenreNex.Lang.Simulations;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Tells of a source of the model that came, went, was chosen or changed.
	/// </summary>
	public class ModelNodeArgs : EventArgs
	{
		private readonly ModelSource node;

		public ModelNodeArgs(ModelSource node)
		{
			this.node = node;
		}

		public ModelSource Node
		{
			get { return node; }
		}
	}

	/// <summary>
	/// Tells that the runs of a job are all made.
	/// </summary>
	public class RunFinishedArgs : EventArgs
	{
	}

	/// <summary>
	/// Tells that the runs of a job were stopped.
	/// </summary>
	public class RunStoppedArgs : EventArgs
	{
	}

	/// <summary>
	/// Tells that the runs of a job failed, and why.
	/// </summary>
	public class RunFailedArgs : EventArgs
	{
		private readonly Exception error;

		public RunFailedArgs(Exception error)
		{
			this.error = error;
		}

		public Exception Error
		{
			get { return error; }
		}
	}
}
