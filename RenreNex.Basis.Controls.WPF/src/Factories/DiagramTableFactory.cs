using Model;
using RenreNex.UI.Documents;

namespace Factories
{
	/// <summary>
	/// Represents a producer of visual document table of diagram pages.
	/// </summary>
	public class DiagramTableFactory : DocumentTableFactory
	{
		/// <summary>
		/// Returns the document table of diagram pages.
		/// </summary>
		public override DiagramCommandSet CreateTable ()
		{
			// Each call produces a new, separate table with no store attached.
			return new DiagramTable ();
		}
	}
}
