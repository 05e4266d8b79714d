using System;

namespace App.Selection
{
	/// <summary>
	/// An item of the model, such as an equation, that can be taken out of the model and released.
	/// </summary>
	public abstract class DiagramItem : IDisposable
	{
		private bool disposed;

		/// <summary>
		/// Takes the item out of the model that holds it.
		/// </summary>
		public abstract void RemoveFromModel();

		/// <summary>
		/// Releases the item once; a second call does nothing.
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
		/// Reimplement this to release what the item holds.
		/// </summary>
		protected virtual void Release()
		{
		}
	}
}
