using System.Collections.Generic;

namespace App.Series
{
	/// <summary>
	/// An element that references on a diagram may point at: it knows the references attached to
	/// it.
	/// </summary>
	public abstract class SeriesElement
	{
		private readonly List<WPFCommand> references = new List<WPFCommand>();

		/// <summary>
		/// Attaches the reference to the element; attaching it twice keeps it once.
		/// </summary>
		public void Attach(WPFCommand reference)
		{
			if (!references.Contains(reference))
			{
				references.Add(reference);
			}
		}

		/// <summary>
		/// Detaches the reference from the element.
		/// </summary>
		public void Detach(WPFCommand reference)
		{
			references.Remove(reference);
		}
	}
}
