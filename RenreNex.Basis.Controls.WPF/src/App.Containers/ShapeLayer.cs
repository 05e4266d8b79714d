namespace App.Containers
{
	/// <summary>
	/// The shape layer of an element.
	/// </summary>
	public class ShapeLayer : ShapeLayerBase
	{
	}
}
