using Model;

namespace Factories
{
	/// <summary>
	/// A producer of the tables that show the pages of a project.
	/// </summary>
	public abstract class DocumentTableFactory
	{
		/// <summary>
		/// Returns a new table of pages.
		/// </summary>
		public abstract DiagramCommandSet CreateTable();
	}
}
