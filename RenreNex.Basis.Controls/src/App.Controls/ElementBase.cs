/*
 * Abstract element that passes its content node and layout node to ElementNodeBase.
 */
namespace App.Controls
{
	public abstract class ElementBase : ElementNodeBase
	{
		protected ElementBase(ContentNode content, LayoutNode layout) : base(content, layout)
		{
		}
	}
}
