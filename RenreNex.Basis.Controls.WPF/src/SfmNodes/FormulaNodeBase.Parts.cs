using App.Overlays;

namespace SfmNodes
{
	public abstract partial class FormulaNodeBase
	{
		private EventfulNamedObject referencedPath;

		/// <summary>
		/// Gets the named object the reference node refers to; null while it refers to none.
		/// </summary>
		public EventfulNamedObject GetReferencedPath()
		{
			return referencedPath;
		}
	}
}
