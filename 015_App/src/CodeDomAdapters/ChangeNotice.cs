namespace CodeDomAdapters
{
	public abstract class ChangeNotice : Core2.ChangeArgs
	{
		/// <summary>
		/// Value is marked as a special name, giving it the metadata flag of a compiler-recognised
		/// accessor.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public abstract Core2.ITermCollection Value();

		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeNotice"/> class.
		/// </summary>
		/// <param name="left">The left part</param>
		/// <param name="right">The right part</param>
		protected ChangeNotice(Core2.ChangeArgs left, Core2.ChangeArgs right)
			: base(left, right)
		{
		}
	}
}
