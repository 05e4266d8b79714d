/*
 * Declares ListNode, a ProcessBuilder whose constructors forward the context, an optional root
 * context and the module name unchanged, and which fixes only its result kind.
 */
using App.Expressions;
using ModelGraph;

namespace Models
{
	/// <summary>
	/// Process node that reports result kind Direction.Value3.
	/// </summary>
	public class ListNode : ProcessBuilder
	{
		public ListNode (ChangeArgs context, 
			string moduleName)
			: base (context, moduleName)
		{
		}

		public ListNode (ChangeArgs context, 
			ChangeArgs rootContext,
			string moduleName)
			: base (context, rootContext, moduleName)
		{
		}

		protected override Direction DefaultLevel ()
		{
            return Direction.Value3;
		}
	}
}
