namespace Collections
{
	/// <summary>
	/// The maker of the items of a segment list: each item it makes reports to the list's owner.
	/// </summary>
	public abstract class SegmentOwner
	{
		public abstract IShapeProperties Create();
	}
}
