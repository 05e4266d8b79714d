/*
 * Models waiting on a signal-typed expression as a block node whose value is unit, and can also
 * store the result into a named transact field. The signal's kind is checked through
 * ToFormulaBlock or ToStrictFormulaBlock. CreateCall wraps the signal's call result in
 * AwaitCodeExpression, which passes it with the field name to AwaitCode.Call. GetTranslation
 * builds an AwaitConstructor unless the attached context is suppressed. A null name selects the
 * plain await form in both the simulation script and ToString, and a non-null name selects the
 * assigning form.
 */
using System;
using System.Reflection.Emit;
using System.CodeDom;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using c;
using C;
using d;
using Blocks;
using CodeGeneration;
using Constructors;
using Modules;
using CodeDomAdapters;
using Simulation.Qualeto.Blocks;

namespace Translation.Blocks
{
	/// <summary>
	/// The await of the block.
	/// </summary>
	public partial class AwaitBlock : OperationNode
	{
		/// <summary>
		/// Null means no field is assigned; the value is carried unchanged into deep copies, code
		/// expressions and constructors.
		/// </summary>
		private string transactName;
		/// <summary>
		/// The awaited expression, which must have a signal kind for the node to type-check.
		/// </summary>
		private global::CodeDomAdapters.Expression awaitSignal;
		/// <summary>
		/// Create a new await with the specified context and expression
		/// with the specified transact record field name, if any.
		/// </summary>
		protected AwaitBlock (CodeContext unit, Expression expression, string name)
		{
			this.awaitContext = unit;
			this.awaitSignal = expression;
			this.transactName = name;
		}

		/// <summary>
		/// Create a new await with the specified expression
		/// with the transact record field name, if any.
		/// </summary>
		public AwaitBlock (Expression expression, string name)
		{
			this.awaitContext = null;
			this.awaitSignal = expression;
			this.transactName = name;
		}

		public override CodeVisitor Instantiate (CodeContext unit)
		{
			return new BlockModule ().Instantiate (unit);
		}

		public override CodeVisitor InstantiateDeep (CodeContext unit)
		{
			// The field name is shared as is with the copy; only the signal is deep-specialized.
			return new AwaitBlock (unit, awaitSignal.SpecializeDeep (unit), transactName);
		}

		private ScalarKind checkType (ScalarKind kind)
		{
			// Only a signal kind is accepted; any other kind, including a scalar, yields the
			// invalid marker.
			if (ScalarKind.IsSignal (kind)) 
			{
				return ScalarKind.Unit;
			}
			return InvalidExpression.Instance;
		}

		private ScalarKind checkStrictType (ScalarKind kind)
		{
			if (ScalarKind.IsSignal (kind)) 
			{
				return ScalarKind.Unit;
			}
			// The strict check throws at the signal expression, so errors point at the awaited
			// operand.
			throw new ExpressionException (awaitSignal, "Expected a signal expression");
		}

		public override CodeExpressionInfo ToValueBlock ()
		{
			return new CodeExpressionInfo (this.checkType (awaitSignal.ToFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionInfo ToStrictValueBlock ()
		{
			return new CodeExpressionInfo (this.checkStrictType (awaitSignal.ToStrictFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionResult CreateCall ()
		{
			return new AwaitCodeExpression (this);
		}

		public override CodeExpressionResult CreateCall (CodeExpression[] xs)
		{
			return new AwaitCodeExpression (this, xs);
		}

		public override string RenderSimulation (string prefix)
		{
			var prefix2 = prefix;

			var text = this.awaitSignal.RenderSimulation(prefix2);
			// The name is inserted into the script text as is, without quoting, as the first
			// argument of AwaitAssignBlock.
			if (this.transactName == null) {
				return string.Format ("simulation.Bind({0}, function(s) {{\n" +
					"  return simulation.Return (TranslationOptionModule.AwaitBlock(s));\n" +
					"}})", text);
			} else {
				return string.Format ("simulation.Bind({0}, function(s) {{\n" +
					"  return simulation.Return (TranslationOptionModule.AwaitAssignBlock({1}, s));\n" +
					"}})", text, transactName);
			}
		}

		public override void EmitMembers (CodeTypeMemberCollection members, CodeGenContext context)
		{
		}

		public override void EmitStatements (CodeStatementCollection statements, CodeGenContext context)
		{
		}

		public override void EmitStatementsIndexed (CodeStatementCollection statements, CodeGenContext context, int index)
		{
		}

		public override void EmitStatementsStrict (CodeStatementCollection statements, CodeGenContext context)
		{
		}

		public override void EmitStatementsFinal (CodeStatementCollection statements, CodeGenContext context)
		{
		}

		public override Expression GetTranslation ()
		{
			if (awaitContext == null || !awaitContext.IsSuppressed ()) 
			{
				// The field name is forwarded as is, null included, whenever the context is absent
				// or not suppressed.
				return new AwaitConstructor (awaitSignal, transactName);
			}
			return new IdentityBlock ();
		}

		/// <summary>
		/// See a text representation for debugging purpose.
		/// </summary>
		public override string ToString ()
		{
			if (this.transactName == null) {
				return string.Concat ("Block.await (", awaitSignal, ")");	
			} else {
				return string.Concat ("Block.await (transact.", transactName, " <- ", awaitSignal, ")");
			}
		}

		protected partial class AwaitCodeExpression : ILengthAccess, CodeExpressionResult
		{
			private string fieldName;
			public AwaitCodeExpression (AwaitBlock block)
			{
				// The signal's call result must implement IUnitAccess, or the cast throws
				// InvalidCastException.
				this.signal = (IUnitAccess)block.awaitSignal.CreateCall ();
				this.fieldName = block.transactName;
			}

			public AwaitCodeExpression (AwaitBlock block, CodeExpression[] xs)
			{
				this.signal = (IUnitAccess)block.awaitSignal.CreateCall (xs);
				this.fieldName = block.transactName;
			}

			public virtual CodeExpression ToCodeExpression()
			{
				// fieldName is null here when the await assigns no field.
				return AwaitCode.Call (this.signal, this.fieldName);
			}
		}
	}
}
