namespace Model
{
	using ModelGraph;
	using Models;

	public partial class ArrayQuery
	{
		private partial class SourceStream
		{
			/// <summary>
			/// Shared by all queries, so the first query's scope is "(array-query-1)" and the next
			/// "(array-query-2)".
			/// </summary>
			private static long counter = 1L;

			public SourceStream(ChangeArgs owner) : base(owner, "(array-query-" + (counter++).ToString() + ")")
			{
			}
		}
	}
}
