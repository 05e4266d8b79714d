using System;
using Collections;
using Logging;

namespace App.Selection
{
	/// <summary>
	/// The state of the open project: its title, its diagram pages, the session that runs it and
	/// the updates in progress. A nested state counts its own updates and asks its parent for the
	/// rest.
	/// </summary>
	public class SimulationState : IDisposable
	{
		private readonly ProjectLogBase session;
		private readonly DiagramList diagrams;
		private int updates;
		private bool disposed;
		private EventHandler textChanged;

		protected SimulationState()
		{
		}

		public SimulationState(ProjectLogBase session, DiagramList diagrams)
		{
			this.session = session;
			this.diagrams = diagrams;
			diagrams.GetName().AddChanged(OnNameChanged);
		}

		/// <summary>
		/// Whether no update of this state is in progress.
		/// </summary>
		public virtual bool IsIdle
		{
			get
			{
				return updates == 0;
			}
		}

		/// <summary>
		/// Whether no update of this state or of the states above it is in progress.
		/// </summary>
		public virtual bool IsIdleRecursive
		{
			get
			{
				return IsIdle;
			}
		}

		/// <summary>
		/// Whether nothing waits to be applied.
		/// </summary>
		public virtual bool IsEmpty
		{
			get
			{
				return updates == 0;
			}
		}

		public virtual void BeginUpdate()
		{
			updates++;
		}

		public virtual void EndUpdate()
		{
			if (updates > 0)
			{
				updates--;
			}
		}

		/// <summary>
		/// The title of the project, which is the name of its page list.
		/// </summary>
		public string GetText()
		{
			return diagrams.GetName().GetText();
		}

		public void SetText(string value)
		{
			diagrams.GetName().SetText(value);
		}

		public void AddTextChanged(EventHandler handler)
		{
			textChanged += handler;
		}

		public void RemoveTextChanged(EventHandler handler)
		{
			textChanged -= handler;
		}

		/// <summary>
		/// The pages of the project.
		/// </summary>
		public DiagramList GetDiagrams()
		{
			return diagrams;
		}

		/// <summary>
		/// The log of the project, whose editor starts and stops the run.
		/// </summary>
		public ProjectLogBase GetSession()
		{
			return session;
		}

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				if (diagrams != null)
				{
					diagrams.GetName().RemoveChanged(OnNameChanged);
				}
			}
		}

		private void OnNameChanged(object sender, EventArgs e)
		{
			textChanged?.Invoke(this, e);
		}
	}
}
