using System;
using System.CodeDom;

using A;
using CodeExpressions;
using B;
using C;
using ExpressionTree;
using D;
using a;
using ExpressionSemantics;
using d;
using ExpressionCompilation;
using Translation;

namespace BlockComputations
{
	/// <summary>
	/// Represents the pipe accumulator.
	/// </summary>
	public class PipeAccumulator: ComputationBase
	{
		/// <summary>
		/// The descriptor holds the ordered pipe items and the result context. The accumulator and
		/// every PipeItem use the same descriptor.
		/// </summary>
		readonly PipeDescriptor descr;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public PipeAccumulator(PipeDescriptor descr)
		{
			this.descr = descr;
		}

		/// <summary>
		/// Instantiate the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext unit)
		{
			// Instantiate works on a clone of the descriptor, while Reduce works on the descriptor
			// itself.
			PipeDescriptor idescr = descr.Clone ();
			// The context must be the very object the descriptor reports as its result; the
			// comparison is by reference.
			System.Diagnostics.Trace.Assert (ReferenceEquals (unit, idescr.Result ()), "unit == idescr.Result");
			// The result is linked only to the last item. Each item links to the one before it, so
			// the chain runs result, item n-1, and so on down to item 0. An empty pipe adds no
			// link.
			if (idescr.Count () > 0)
			{
				idescr.Result ().Links ().Add (idescr.GetItem (idescr.Count () - 1));
			}
			return new PipeAccumulator (idescr);
		}

		/// <summary>
		/// Reduce the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext unit)
		{
			System.Diagnostics.Trace.Assert (ReferenceEquals (unit, descr.Result ()), "unit == descr.Result");
			if (descr.Count () > 0)
			{
				descr.Result ().Links ().Add (descr.GetItem (descr.Count () - 1));
			}
			return this;
		}

		/// <summary>
		/// Infer the value type of the expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			return InferType ();
		}

		/// <summary>
		/// Infer the type of the expression.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			return InferType ();
		}

		/// <summary>
		/// Both inferences share this method, so non-scalar items never raise an error here. The
		/// combined shape is returned as it is.
		/// </summary>
		TypeRef InferType()
		{
			// Starting from Double means a pipe with no items keeps ActionShape.Double before the
			// accumulator mapping.
			ActionShape shape = ActionShape.Double;
			for (int i = 0; i < descr.Count (); i++)
			{
				shape = shape.Combine (descr.GetItem (i).ValueType ().Unit ());
			}
			if (ActionShape.IsScalar (shape))
			{
				// A scalar shape is mapped to an integer or a double accumulator by IsInteger.
				// Non-scalar shapes are not mapped.
				shape = ActionShape.IsInteger (shape) ? ActionShape.IntegerAccumulator : ActionShape.DoubleAccumulator;
			}
			return new TypeRef (shape);
		}

		/// <summary>
		/// Return a binding.
		/// </summary>
		public override ValueExpression CreateExpression ()
		{
			return new PipeAccumulatorBinding (this);
		}

		/// <summary>
		/// Return a binding by taking into account the additional arguments.
		/// </summary>
		public override ValueExpression CreateExpression (CodeExpression[] args)
		{
			return new PipeAccumulatorBinding (this, args);
		}

		/// <summary>
		/// Generate the members.
		/// </summary>
		public override void EmitTypeMembers (CodeTypeMemberCollection members, GenOptions types)
		{
			PipeAccumulatorCode.EmitMembers (members, types, descr);
		}

		/// <summary>
		/// Generate the code.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statements, GenOptions types)
		{
			PipeAccumulatorCode.EmitStatements (statements, types, descr);
		}

		/// <summary>
		/// Generate the code at the specified level of indentation.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions types, int ind)
		{
			PipeAccumulatorCode.EmitStatementsAt (statements, types, ind, descr);
		}

		/// <summary>
		/// Generate the initialization nodes.
		/// </summary>
		public override void EmitDeclarations (CodeStatementCollection statements, GenOptions types)
		{
			PipeAccumulatorCode.EmitInitialization (statements, types, descr);
		}

		/// <summary>
		/// Generate the finalization nodes.
		/// </summary>
		public override void EmitPostStatements (CodeStatementCollection statements, GenOptions types)
		{
			PipeAccumulatorCode.EmitFinalization (statements, types, descr);
		}

		/// <summary>
		/// Return the computation that the expression stands for.
		/// </summary>
		public override Operand ResolveBlock()
		{
			// The runtime computation comes entirely from the descriptor.
			return descr.Computation ();
		}

		/// <summary>
		/// Return the string representation of the object.
		/// </summary>
		public override string ToString()
		{
			return "(.. the pipe accumulator ..)";
		}

		/// <summary>
		/// Adds Next and Condition forms to the value, init and final forms. The flag is passed
		/// through unchanged.
		/// </summary>
		protected class PipeAccumulatorBinding: BindingBase, ArgumentExpression, ValueExpression
		{
			readonly PipeAccumulator owner;
			readonly CodeExpression[] args;

			public PipeAccumulatorBinding(PipeAccumulator owner):
				this(owner, null)
			{
			}

			public PipeAccumulatorBinding(PipeAccumulator owner, CodeExpression[] args)
			{
				this.owner = owner;
				this.args = args;
			}

			/// <summary>
			/// Extra arguments are used only when they were given and the pipe's result space
			/// declares parameters.
			/// </summary>
			bool HasArguments()
			{
				return args != null && owner.descr.Result ().Space ().Parameters () != null;
			}

			public virtual CodeExpression ToValueExpression()
			{
				if (!HasArguments ())
				{
					return PipeAccumulatorCode.Value (owner.descr);
				}
				return PipeAccumulatorCode.Value (args, owner.descr);
			}

			public virtual CodeExpression ToInitExpression()
			{
				if (!HasArguments ())
				{
					return PipeAccumulatorCode.Init (owner.descr);
				}
				return PipeAccumulatorCode.Init (args, owner.descr);
			}

			public virtual CodeExpression ToFinalExpression()
			{
				if (!HasArguments ())
				{
					return PipeAccumulatorCode.Final (owner.descr);
				}
				return PipeAccumulatorCode.Final (args, owner.descr);
			}

			public virtual CodeExpression ToNextExpression()
			{
				if (!HasArguments ())
				{
					return PipeAccumulatorCode.Next (owner.descr);
				}
				return PipeAccumulatorCode.Next (args, owner.descr);
			}

			public virtual CodeExpression ToConditionExpression(bool flag)
			{
				if (!HasArguments ())
				{
					return PipeAccumulatorCode.Condition (owner.descr, flag);
				}
				return PipeAccumulatorCode.Condition (args, owner.descr, flag);
			}
		}

		/// <summary>
		/// Represents an item of the pipe.
		/// </summary>
		public class PipeItem: ComputationBase
		{
			readonly PipeDescriptor descr;
			/// <summary>
			/// The item's position in the descriptor. It selects both the item's own context and
			/// its predecessor at index - 1.
			/// </summary>
			readonly int index;
			readonly Operand arg;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public PipeItem(PipeDescriptor descr, int index, Operand arg)
			{
				this.descr = descr;
				this.index = index;
				this.arg = arg;
			}

			/// <summary>
			/// Instantiate the expression in the specified context.
			/// </summary>
			public override ExpressionNode Generate(EvalContext unit)
			{
				// Instantiate works on a cloned descriptor and flows the argument, while Reduce
				// keeps the descriptor and takes the argument's value.
				PipeDescriptor idescr = descr.Clone ();
				// The context must be, by reference, the descriptor's item at this index.
				System.Diagnostics.Trace.Assert (ReferenceEquals (unit, idescr.GetItem (index)), "unit == idescr.GetItem (i)");
				// Item 0 has no predecessor, so nothing is linked for it.
				if (index > 0)
				{
					idescr.GetItem (index).Links ().Add (idescr.GetItem (index - 1));
				}
				return new PipeItem (idescr, index, arg.Flow (unit));
			}

			/// <summary>
			/// Reduce the expression in the specified context.
			/// </summary>
			public override ExpressionNode GenerateChained(EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (ReferenceEquals (unit, descr.GetItem (index)), "unit == descr.GetItem (i)");
				if (index > 0)
				{
					descr.GetItem (index).Links ().Add (descr.GetItem (index - 1));
				}
				return new PipeItem (descr, index, arg.Val (unit));
			}

			ActionShape ValueShape(ActionShape argShape)
			{
				ActionShape shape = ActionShape.Double;
				// The argument is combined with Double. A non-scalar result gives
				// ComputationNothing.Value in the lenient path.
				if (!ActionShape.IsScalar (shape = shape.Combine (argShape)))
				{
					return ComputationNothing.Value;
				}
				return shape;
			}

			ActionShape ScalarShape(ActionShape argShape)
			{
				ActionShape shape = ActionShape.Double.Combine (argShape);
				if (!ActionShape.IsScalar (shape))
				{
					// The strict path reports the error at the argument and supplies no message of
					// its own.
					throw new CompilationError (arg);
				}
				return shape;
			}

			/// <summary>
			/// Infer the value type of the expression.
			/// </summary>
			public override TypeRef ResolveTargetEntity()
			{
				return new TypeRef (ValueShape (arg.ProductionTypeR ().Unit ()));
			}

			/// <summary>
			/// Infer the type of the expression, requiring a scalar argument.
			/// </summary>
			public override TypeRef ResolveSourceEntity()
			{
				return new TypeRef (ScalarShape (arg.ProductionTypeL ().Unit ()));
			}

			/// <summary>
			/// Return a binding.
			/// </summary>
			public override ValueExpression CreateExpression ()
			{
				return new PipeItemBinding (this);
			}

			/// <summary>
			/// Return a binding by taking into account the additional arguments.
			/// </summary>
			public override ValueExpression CreateExpression (CodeExpression[] args)
			{
				return new PipeItemBinding (this, args);
			}

			/// <summary>
			/// Generate the members.
			/// </summary>
			public override void EmitTypeMembers (CodeTypeMemberCollection members, GenOptions types)
			{
				PipeAccumulatorCode.ItemCode.EmitMembers (members, types, descr, index);
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			public override void EmitStatements (CodeStatementCollection statements, GenOptions types)
			{
				PipeAccumulatorCode.ItemCode.EmitStatements (statements, types, descr, index, arg);
			}

			/// <summary>
			/// Generate the code at the specified level of indentation.
			/// </summary>
			public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions types, int ind)
			{
				PipeAccumulatorCode.ItemCode.EmitStatementsAt (statements, types, ind, descr, index, arg);
			}

			/// <summary>
			/// Generate the initialization nodes.
			/// </summary>
			public override void EmitDeclarations (CodeStatementCollection statements, GenOptions types)
			{
				PipeAccumulatorCode.ItemCode.EmitInitialization (statements, types, descr, index, arg);
			}

			/// <summary>
			/// Generate the finalization nodes.
			/// </summary>
			public override void EmitPostStatements (CodeStatementCollection statements, GenOptions types)
			{
				PipeAccumulatorCode.ItemCode.EmitFinalization (statements, types, descr, index, arg);
			}

			/// <summary>
			/// Return the computation that the expression stands for.
			/// </summary>
			public override Operand ResolveBlock()
			{
				// At run time the item is just its argument. Accumulating happens in the
				// descriptor's computation.
				return arg;
			}

			/// <summary>
			/// Return the string representation of the object.
			/// </summary>
			public override string ToString()
			{
				return arg.ToString ();
			}

			protected class PipeItemBinding: ArgumentExpression, ValueExpression
			{
				readonly PipeItem owner;
				readonly CodeExpression[] args;

				public PipeItemBinding(PipeItem owner):
					this(owner, null)
				{
				}

				public PipeItemBinding(PipeItem owner, CodeExpression[] args)
				{
					this.owner = owner;
					this.args = args;
				}

				/// <summary>
				/// The check looks at the pipe's result space, not the item's own, just as the
				/// accumulator binding does.
				/// </summary>
				bool HasArguments()
				{
					return args != null && owner.descr.Result ().Space ().Parameters () != null;
				}

				public virtual CodeExpression ToValueExpression()
				{
					if (!HasArguments ())
					{
						return PipeAccumulatorCode.ItemCode.Value (owner.descr, owner.index);
					}
					return PipeAccumulatorCode.ItemCode.Value (args, owner.descr, owner.index);
				}

				public virtual CodeExpression ToInitExpression()
				{
					if (!HasArguments ())
					{
						return PipeAccumulatorCode.ItemCode.Init (owner.descr, owner.index);
					}
					return PipeAccumulatorCode.ItemCode.Init (args, owner.descr, owner.index);
				}

				public virtual CodeExpression ToFinalExpression()
				{
					if (!HasArguments ())
					{
						return PipeAccumulatorCode.ItemCode.Final (owner.descr, owner.index);
					}
					return PipeAccumulatorCode.ItemCode.Final (args, owner.descr, owner.index);
				}
			}
		}
	}
}
