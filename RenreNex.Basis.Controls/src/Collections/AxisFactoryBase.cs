namespace Collections
{
	/// <summary>
	/// The maker of the axes of a list of axes.
	/// </summary>
	public abstract class AxisFactoryBase : SegmentOwner
	{
	}
}
