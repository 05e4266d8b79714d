namespace Modifications
{
	/// <summary>
	/// The binding of a tab's target: its records write to the target while updating is raised,
	/// so the binding does not record their writes again.
	/// </summary>
	public abstract class TabBinding
	{
		internal bool updating;
		private readonly HostTarget target = new HostTarget();

		public HostTarget Target
		{
			get { return target; }
		}
	}
}
