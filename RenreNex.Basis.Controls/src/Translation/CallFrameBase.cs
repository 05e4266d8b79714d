namespace Translation
{
	/// <summary>
	/// The code expression of a call of a random function: each subclass builds the reads of one
	/// call of the generated model.
	/// </summary>
	public abstract class CallFrameBase
	{
		protected CallFrameBase ()
		{
		}
	}
}
