/*
 * Declares thin node types over TransactScope, TransactThatScope and ProcessBuilder. They differ
 * only in the mode or result kind they report, which each sets by overriding DefaultMode or
 * DefaultLevel. Every type has two constructors that forward the context, an optional separate
 * root context and the module name to the base unchanged, and none adds state of its own.
 */
using App.Expressions;
using Core;
using ModelGraph;

namespace Models
{
    /// <summary>
    /// Transact scope node that reports kind Mode2.Value0.
    /// </summary>
    public class ExprNode : TransactScope
    {
        public ExprNode (ChangeArgs context, 
            string moduleName)
            : base (context, moduleName)
        {
        }

        /// <summary>
        /// This form takes a root context apart from the immediate context. The two-argument form
        /// gives the base no root context.
        /// </summary>
        public ExprNode (ChangeArgs context, 
            ChangeArgs rootContext,
            string moduleName)
            : base (context, rootContext, moduleName)
        {
        }

        protected override Mode2 DefaultMode ()
        {
            return Mode2.Value0;
        }
    }

    /// <summary>
    /// Process node that reports result kind Direction.Value1.
    /// </summary>
    public class ResultNode : ProcessBuilder
    {
        public ResultNode (ChangeArgs context, string moduleName)
            : base (context, moduleName)
        {
        }

        public ResultNode (ChangeArgs context, ChangeArgs rootContext, string moduleName)
            : base (context, rootContext, moduleName)
        {
        }

        /// <summary>
        /// Only the result kind is fixed here, so the mode still comes from ProcessBuilder.
        /// </summary>
        protected override Direction DefaultLevel ()
        {
            return Direction.Value1;
        }
    }

    /// <summary>
    /// Reports result kind Direction.Value1, like ResultNode and ValueNode.
    /// </summary>
    public class CounterNode : TransactThatScope
	{
		public CounterNode (ChangeArgs context, 
			string moduleName)
			: base (context, moduleName)
		{
		}

		public CounterNode (ChangeArgs context, 
			ChangeArgs rootContext,
			string moduleName)
			: base (context, rootContext, moduleName)
		{
		}

		/// <summary>
		/// DefaultNode has the same TransactThatScope base but fixes the mode. This class fixes the
		/// result kind and leaves the mode to the base.
		/// </summary>
		protected override Direction DefaultLevel ()
		{
			return Direction.Value1;
		}
	}

    /// <summary>
    /// Reports result kind Direction.Value1 like ResultNode and CounterNode, but it derives from
    /// TransactScope.
    /// </summary>
    public class ValueNode : TransactScope
    {
        public ValueNode (ChangeArgs context, 
            string moduleName)
            : base (context, moduleName)
        {
        }

        public ValueNode (ChangeArgs context, 
            ChangeArgs rootContext,
            string moduleName)
            : base (context, rootContext, moduleName)
        {
        }

        protected override Direction DefaultLevel ()
        {
            return Direction.Value1;
        }
    }

    /// <summary>
    /// Adds no overrides, so every kind comes from ProcessBuilder.
    /// </summary>
    public class TimerNode : ProcessBuilder
    {
        public TimerNode (ChangeArgs context, 
            string moduleName)
            : base (context, moduleName)
        {
        }

        public TimerNode (ChangeArgs context, 
            ChangeArgs rootContext,
            string moduleName)
            : base (context, rootContext, moduleName)
        {
        }
    }

    /// <summary>
    /// It has the same shape as TimerNode, with no overrides. PlainNode extends TimerNode, not this
    /// class.
    /// </summary>
    public class TimerBase : ProcessBuilder
    {
        public TimerBase (ChangeArgs context, 
            string moduleName)
            : base (context, moduleName)
        {
        }

        public TimerBase (ChangeArgs context, 
            ChangeArgs rootContext,
            string moduleName)
            : base (context, rootContext, moduleName)
        {
        }
    }
}
