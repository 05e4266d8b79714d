/*
 * Base for shape elements that keeps one view and one style layer per element. Each is built
 * lazily through the abstract factory methods on first request. The XML, Assign and Reset members
 * here do nothing, so subclasses override them and call base.
 */
namespace Factories
{
	public abstract class ElementBase : global::Model.IShape
	{
		protected global::Model.ShapeView cachedView;

		protected global::Model.ShapePart cachedLayer;

		public virtual void WriteXml(global::System.Xml.XmlWriter writer)
		{
		}

		/// <summary>
		/// False signals that the current XML element was not recognised; subclasses check their
		/// own tags and fall through to this.
		/// </summary>
		public virtual bool ReadXml(global::System.Xml.XmlReader reader)
		{
			return false;
		}

		public virtual void Assign(global::Model.IShape source)
		{
		}

		public virtual void Reset()
		{
		}

		protected abstract global::Model.ShapeView CreateView();

		protected abstract global::Model.ShapePart CreateLayer();

		/// <summary>
		/// Builds the view on the first call and returns that same instance afterwards; subclasses
		/// treat a null cachedView as never requested and skip notifying it.
		/// </summary>
		public global::Model.ShapeView GetSurface()
		{
			if (this.cachedView == null)
			{
				this.cachedView = this.CreateView();
			}
			return this.cachedView;
		}

		public global::Model.ShapePart GetStyle()
		{
			if (this.cachedLayer == null)
			{
				this.cachedLayer = this.CreateLayer();
			}
			return this.cachedLayer;
		}

		protected ElementBase()
		{
		}
	}
}
