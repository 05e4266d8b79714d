using System;
using Modifications;

namespace Logging
{
	/// <summary>
	/// The project's editor with the log of what it does: messages go to WriteInfo and errors to
	/// WriteError.
	/// </summary>
	public abstract class ProjectLogBase : ProjectEditor, IDisposable
	{
		private bool disposed;

		/// <summary>
		/// Writes an information message.
		/// </summary>
		protected abstract void WriteInfo(string message);

		/// <summary>
		/// Writes an error message.
		/// </summary>
		protected abstract void WriteError(string message);

		/// <summary>
		/// Logs an information message; after Dispose it is dropped.
		/// </summary>
		public void Info(string message)
		{
			if (!disposed)
			{
				WriteInfo(message);
			}
		}

		/// <summary>
		/// The editor whose Start and Stop run the project's simulation.
		/// </summary>
		public ProjectEditor GetRunner()
		{
			return Parent;
		}

		/// <summary>
		/// Stops the log and detaches the simulation; later messages are dropped.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				Runner = null;
			}
		}
	}
}
