using Connections;

namespace App.Kinds
{
	public abstract partial class ShapeElementBase
	{
		/// <summary>
		/// Creates what tests whether the element can be selected.
		/// </summary>
		protected virtual ShapeElementHitTester CreateHitTester()
		{
			return new ShapeElementHitTester(this);
		}

		/// <summary>
		/// Returns whether the element can be selected now.
		/// </summary>
		public bool IsSelectable()
		{
			return hitTester.IsSelectable();
		}

		/// <summary>
		/// Returns what is known of the element for connecting: its name and its box.
		/// </summary>
		protected virtual ConnectionInfo GetConnectionInfo()
		{
			return new ConnectionInfo(GetName(), GetBounds());
		}

		/// <summary>
		/// Tests whether the element can be selected.
		/// </summary>
		protected class ShapeElementHitTester
		{
			private readonly ShapeElementBase element;

			public ShapeElementHitTester(ShapeElementBase element)
			{
				this.element = element;
			}

			/// <summary>
			/// An element can be selected unless it is frozen.
			/// </summary>
			public virtual bool IsSelectable()
			{
				return !element.IsFrozen();
			}
		}
	}
}
