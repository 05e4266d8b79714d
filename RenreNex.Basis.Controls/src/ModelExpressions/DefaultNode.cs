/*
 * Gives a TransactThatScope node a fixed mode. Both constructors pass the context, an optional
 * root context and the module name straight to the base.
 */
using App.Expressions;
using Core;
using ModelGraph;

namespace ModelExpressions
{
	/// <summary>
	/// Transact scope node that reports kind Mode2.Value0.
	/// </summary>
	public class DefaultNode : TransactThatScope
	{
        public DefaultNode (ChangeArgs context,
            string moduleName)
            : base (context, moduleName)
        {
        }

		public DefaultNode (ChangeArgs context, 
			ChangeArgs rootContext,
			string moduleName)
			: base (context, rootContext, moduleName)
		{
		}

		/// <summary>
		/// The mode is fixed whatever the parent holds, unlike ExtendedNode, which asks its parent.
		/// </summary>
		protected override Mode2 DefaultMode ()
		{
			return Mode2.Value0;
		}
	}
}
