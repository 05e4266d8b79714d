/*
 * Returns the source's item cast to DiagramItem on each access; an item of any other type makes
 * the cast throw.
 */
using App.Selection;
using Shared;

namespace Domain
{
	public class Core : ItemSource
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
