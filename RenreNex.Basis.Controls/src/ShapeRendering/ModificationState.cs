namespace ShapeRendering
{
	/// <summary>
	/// Whether an element has been modified since its modification was last accepted.
	/// </summary>
	public class ModificationState
	{
		private readonly ElementModifyControl owner;
		private bool modified;

		public ModificationState(ElementModifyControl owner)
		{
			this.owner = owner;
		}

		public ElementModifyControl Owner
		{
			get { return owner; }
		}

		public bool IsModified
		{
			get { return modified; }
		}

		public void MarkModified()
		{
			modified = true;
		}

		public void Accept()
		{
			modified = false;
		}
	}
}
