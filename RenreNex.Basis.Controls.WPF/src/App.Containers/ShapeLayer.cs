namespace App.Containers
{
	/// <summary>
	/// The shape layer of an element, drawn with the thickness its model keeps.
	/// </summary>
	public class ShapeLayer : ShapeLayerBase
	{
		private readonly ElementModel model;

		public ShapeLayer(ElementModel model)
		{
			this.model = model;
		}

		public override int GetThickness()
		{
			return model.Thickness;
		}

		/// <summary>
		/// Sets the thickness of the line in the model.
		/// </summary>
		public void SetThickness(int value)
		{
			model.Thickness = value;
		}
	}
}
