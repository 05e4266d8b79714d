using SfmNodes;

namespace App.Overlays
{
	public abstract partial class SfmNodeBase
	{
		private FormulaNodeBase referenceNode;

		/// <summary>
		/// Gets the reference node this node reflects; null while it reflects none.
		/// </summary>
		public FormulaNodeBase GetReferenceNode()
		{
			return referenceNode;
		}
	}
}
