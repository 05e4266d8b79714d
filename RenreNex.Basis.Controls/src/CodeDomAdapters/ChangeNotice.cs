namespace CodeDomAdapters
{
	public abstract class ChangeNotice : ModelGraph.ChangeArgs
	{
		/// <summary>
		/// Value is marked as a special name, giving it the metadata flag of a compiler-recognised
		/// accessor.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public abstract ModelGraph.ITermCollection Value();

		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeNotice"/> class.
		/// </summary>
		/// <param name="left">The left part</param>
		/// <param name="right">The right part</param>
		protected ChangeNotice(ModelGraph.ChangeArgs left, ModelGraph.ChangeArgs right)
			: base(left, right)
		{
		}
	}
}
