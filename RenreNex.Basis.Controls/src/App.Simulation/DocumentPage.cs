using System;
using Avalonia.Controls;
using App.Selection;

namespace App.Simulation
{
	/// <summary>
	/// A page of the project that shows a document: its view, whether it is shown, and its end.
	/// </summary>
	public abstract class DocumentPage : ITabPage, IDisposable
	{
		private bool shown = true;
		private bool disposed;

		/// <summary>
		/// Whether the page is shown among the tabs.
		/// </summary>
		public bool IsShown()
		{
			return shown;
		}

		/// <summary>
		/// Shows or hides the page.
		/// </summary>
		public void SetShown(bool value)
		{
			if (shown != value)
			{
				shown = value;
				GetTabItem().IsVisible = value;
				OnStateChanged(EventArgs.Empty);
			}
		}

		public override void Show()
		{
			SetShown(true);
		}

		public override void Hide()
		{
			SetShown(false);
		}

		/// <summary>
		/// Raised when the page becomes the active one.
		/// </summary>
		public event EventHandler Activated;

		protected virtual void OnActivate(EventArgs e)
		{
			SetActive(true);
			Activated?.Invoke(this, e);
		}

		/// <summary>
		/// Releases the page once; a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				Release();
			}
		}

		/// <summary>
		/// Reimplement this to release what the page holds.
		/// </summary>
		protected virtual void Release()
		{
		}
	}
}
