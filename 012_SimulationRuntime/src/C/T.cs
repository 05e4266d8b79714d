namespace C
{
	using System;

	/// <summary>
	/// Tells of an item attached to or detached from a task.
	/// </summary>
	public class T : EventArgs
	{
		private readonly global::C.s item;

		public T(global::C.s item)
		{
			this.item = item;
		}

		public global::C.s Item
		{
			get
			{
				return this.item;
			}
		}
	}
}
