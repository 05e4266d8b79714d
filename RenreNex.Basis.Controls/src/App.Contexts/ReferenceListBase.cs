using Commands;

namespace App.Contexts
{
	/// <summary>
	/// It is the base for the lists whose changes are tracked.
	/// </summary>
	public abstract class ReferenceListBase : ChangeTracker
	{
		/// <summary>
		/// Initializes a new instance of the ReferenceListBase class.
		/// </summary>
		protected ReferenceListBase(Commands.Element element, ListSettings settings) : base(element, settings, SortMode.None)
		{
		}
	}
}
