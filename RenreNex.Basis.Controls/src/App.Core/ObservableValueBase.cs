using System;

namespace App.Core
{
	/// <summary>
	/// Represents a value that notifies about its changes.
	/// </summary>
	public abstract class ObservableValueBase
	{
		/// <summary>
		/// Adds the specified event handler.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public abstract void AddChangedHandler(EventHandler value);

		/// <summary>
		/// Removes the specified event handler.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public abstract void RemoveChangedHandler(EventHandler value);

		/// <summary>
		/// Gets a value that indicates whether the value is set.
		/// </summary>
		/// <returns>True if the value is set; otherwise is false.</returns>
		public abstract bool HasValue();
	} // ObservableValueBase
} // App.Core
