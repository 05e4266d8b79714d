namespace Core
{
	/// <summary>
	/// A range of the source text: the offset of its first character and the offset just past its
	/// last one.
	/// </summary>
	public sealed class SourceSpan
	{
		public SourceSpan(int start, int end)
		{
			this.Start = start;
			this.End = end;
		}

		public int Start { get; }

		public int End { get; }
	}
}
