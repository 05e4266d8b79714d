/*
 * Exposes the source's item as a DiagramItem, cast on each read; an item of another type throws.
 */
using App.Diagrams.Descriptors;

namespace App.Selection
{
	public class TargetSource : Shared.ItemSource
	{
		public DiagramItem Target
		{
			get
			{
				return (DiagramItem)base.Item;
			}
		}
	}
}
