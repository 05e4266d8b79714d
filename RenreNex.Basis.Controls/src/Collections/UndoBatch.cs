namespace Collections
{
	/// <summary>
	/// The batch of the recorded changes: while it is suspended nothing is recorded, and while it
	/// is open the changes belong to one edit. Both calls nest.
	/// </summary>
	public class UndoBatch
	{
		private int suspended;
		private int opened;

		public bool IsSuspended
		{
			get
			{
				return suspended > 0;
			}
		}

		public bool IsOpen
		{
			get
			{
				return opened > 0;
			}
		}

		public void Suspend()
		{
			suspended++;
		}

		public void Resume()
		{
			if (suspended > 0)
			{
				suspended--;
			}
		}

		public void Open()
		{
			opened++;
		}

		public void Close()
		{
			if (opened > 0)
			{
				opened--;
			}
		}
	}
}
