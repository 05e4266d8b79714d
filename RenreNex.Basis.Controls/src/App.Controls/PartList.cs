/*
 * Element built from a child node as content and a panel as layout.
 */
namespace App.Controls
{
	public class PartList : ElementBase
	{
		public PartList(ChildNode child, DefaultPanel panel) : base(child, panel)
		{
		}
	}
}
