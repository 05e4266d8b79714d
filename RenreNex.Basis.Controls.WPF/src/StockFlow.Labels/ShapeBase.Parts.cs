using System.Windows;

using ShapeParameters;

namespace StockFlow.Labels
{
	public abstract partial class ShapeBase
	{
		private ShapeRectangle _rectangle = new ShapeRectangle(0, 0, 40, 40);

		/// <summary>
		/// Creates the shape with the given name.
		/// </summary>
		protected ShapeBase(string name)
			: base(name)
		{
		}

		public void SetRadiusX(double value)
		{
			if (_rectangle.RadiusX != value)
			{
				OnBeforeMemberChanged(ShapeProperty.RadiusX);
				_rectangle.RadiusX = value;
				OnAfterMemberChanged(ShapeProperty.RadiusX);
			}
		}

		public void SetRadiusY(double value)
		{
			if (_rectangle.RadiusY != value)
			{
				OnBeforeMemberChanged(ShapeProperty.RadiusY);
				_rectangle.RadiusY = value;
				OnAfterMemberChanged(ShapeProperty.RadiusY);
			}
		}

		/// <summary>
		/// Sets the whole box of the shape at once.
		/// </summary>
		public void SetRectangle(ShapeRectangle value)
		{
			OnBeforeMemberChanged(ShapeProperty.All);
			_rectangle = value;
			OnAfterMemberChanged(ShapeProperty.All);
		}

		/// <summary>
		/// The view of the shape: the layout of its box.
		/// </summary>
		protected class ShapeView : App.Arrows.ElementLayout
		{
			private readonly ShapeBase shape;

			public ShapeView(ShapeBase shape)
			{
				this.shape = shape;
			}

			protected override Rect ComputeBounds()
			{
				ShapeRectangle box = shape._rectangle;
				return new Rect(box.X, box.Y, System.Math.Max(0, box.Width), System.Math.Max(0, box.Height));
			}
		}
	}
}
