/*
 * Declares two ProcessBuilder node types. ExtendedNode asks its parent for its mode and flags on
 * every call, while BasicNode only forwards its constructor arguments.
 */
using App.Expressions;
using Core;
using ModelGraph;

namespace Models
{
	/// <summary>
	/// Takes its kind and counting flags from its parent instead of fixing them, and reports result
	/// kind Direction.Value2.
	/// </summary>
	public class ExtendedNode : ProcessBuilder
	{
		public ExtendedNode (ChangeArgs context, 
			string moduleName)
			: base (context, moduleName)
		{
		}

		public ExtendedNode (ChangeArgs context, 
			ChangeArgs rootContext,
			string moduleName)
			: base (context, rootContext, moduleName)
		{
		}

		/// <summary>
		/// This is read from the parent on each call, so a change to the parent's mode shows here
		/// at once. It dereferences parent, so the node must have one.
		/// </summary>
		protected override Mode2 DefaultMode ()
		{
			return parent.GetMode ();
		}

		protected override Direction DefaultLevel ()
		{
			return Direction.Value2;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsTransactSpace ()
		{
			return parent.IsTransactSpace ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsLocked ()
		{
			return parent.IsLocked ();
		}
	}

	/// <summary>
	/// It overrides nothing, so every kind and flag comes from ProcessBuilder.
	/// </summary>
	public class BasicNode : ProcessBuilder
	{
		public BasicNode (ChangeArgs context, 
			string moduleName)
			: base (context, moduleName)
		{
		}

		public BasicNode (ChangeArgs context, 
			ChangeArgs rootContext,
			string moduleName)
			: base (context, rootContext, moduleName)
		{
		}
    }
}
