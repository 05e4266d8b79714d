using ExpressionSemantics;

namespace ExpressionTree
{
	/// <summary>
	/// The shape of an expression whose type cannot be worked out; the lenient type checks return
	/// it where the strict ones throw.
	/// </summary>
	public static class ComputationNothing
	{
		public static readonly ActionShape Instance = ActionShape.Nothing ();
		public static readonly ActionShape Undefined = Instance;
		public static readonly ActionShape Untyped = Instance;
		public static readonly ActionShape Shape = Instance;
		public static readonly ActionShape Value = Instance;
	}
}
