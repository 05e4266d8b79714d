/*
 * Models assigning a value expression through a reference expression as a block node whose value
 * is unit. The reference's kind must be a ReferenceKind. Its target kind and the value's kind must
 * then fall into the same category, tested in turn as boolean, scalar, bound, member, offset and
 * fallback. CreateCall passes the lenient target kind to AssignCodeExpression, which uses that
 * kind alone to pick how the value is emitted into AssignCode.Call. RenderSimulation,
 * GetTranslation and ToString present the same pair of expressions as a script, a constructor and
 * debug text.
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
	/// The assignment of the block.
	/// </summary>
	public partial class AssignReferenceBlock : OperationNode
	{
		/// <summary>
		/// The expression whose result is stored; in the simulation script it is bound second,
		/// inside the reference's binding.
		/// </summary>
		private global::CodeDomAdapters.Expression valueSource;
		/// <summary>
		/// The expression that must have a ReferenceKind; its target kind decides which value kinds
		/// may be assigned and how the value is emitted.
		/// </summary>
		private global::CodeDomAdapters.Expression refTarget;
		/// <summary>
		/// Create a new expression with the specified context, reference, and expression.
		/// </summary>
		protected AssignReferenceBlock (CodeContext unit, Expression reference, Expression expression)
		{
			this.ownerBlock = unit;
			this.refTarget = reference;
			this.valueSource = expression;
		}

		/// <summary>
		/// Create a new expression with the specified reference and expression.
		/// </summary>
		public AssignReferenceBlock (Expression reference, Expression expression)
		{
			this.ownerBlock = null;
			this.refTarget = reference;
			this.valueSource = expression;
		}

		public override CodeVisitor Instantiate (CodeContext unit)
		{
			return new BlockModule ().Instantiate (unit);
		}

		public override CodeVisitor InstantiateDeep (CodeContext unit)
		{
			// Both operands are deep-specialized against the same unit, and the copy carries that
			// unit as its context.
			return new AssignReferenceBlock (unit, refTarget.SpecializeDeep (unit), valueSource.SpecializeDeep (unit));
		}

		ScalarKind checkType(ScalarKind reftype, ScalarKind valueType)
		{
			// Categories are tried in a fixed order and the first matching pair wins. For example,
			// a boolean target with a boolean value returns Unit at once, while a scalar target
			// with a bound value matches no pair and yields the invalid marker.
			if (ScalarKind.IsBoolean (reftype) && ScalarKind.IsBoolean (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsScalar (reftype) && ScalarKind.IsScalar (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsBound (reftype) && ScalarKind.IsBound (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsMember (reftype) && ScalarKind.IsMember (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsOffset (reftype) && ScalarKind.IsOffset (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsFallback (reftype) && ScalarKind.IsFallback (valueType)) {
				return ScalarKind.Unit;
			}
			return InvalidExpression.Instance;
		}

		ScalarKind checkStrictType(ScalarKind reftype, ScalarKind valueType)
		{
			if (ScalarKind.IsBoolean (reftype) && ScalarKind.IsBoolean (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsScalar (reftype) && ScalarKind.IsScalar (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsBound (reftype) && ScalarKind.IsBound (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsMember (reftype) && ScalarKind.IsMember (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsOffset (reftype) && ScalarKind.IsOffset (valueType)) {
				return ScalarKind.Unit;
			}
			if (ScalarKind.IsFallback (reftype) && ScalarKind.IsFallback (valueType)) {
				return ScalarKind.Unit;
			}
			// Reached only when no category pair matched; the error is attached to the reference
			// expression, not the value.
			throw new ExpressionException (this.refTarget, "The reference type and transact expression type mismatch");
		}

		ScalarKind extractReferenceType()
		{
			var referenceType = this.refTarget.ToFormulaBlock().GetKind();
			// A reference kind is unwrapped to the kind it points at; any other kind is reported
			// as the invalid marker.
			if (referenceType is ReferenceKind)
			{
				return ((ReferenceKind)referenceType).TargetKind ();
			}
			return InvalidExpression.Instance;
		}

		ScalarKind extractStrictReferenceType()
		{
			var referenceType = this.refTarget.ToStrictFormulaBlock().GetKind();
			if (referenceType is ReferenceKind)
			{
				return ((ReferenceKind)referenceType).TargetKind ();
			}
			// The strict path rejects a non-reference operand at once, before the value's kind is
			// even compared.
			throw new ExpressionException (this.refTarget, "Expected the reference type");
		}

		public override CodeExpressionInfo ToValueBlock ()
		{
			return new CodeExpressionInfo (this.checkType (extractReferenceType (), valueSource.ToFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionInfo ToStrictValueBlock ()
		{
			return new CodeExpressionInfo (this.checkStrictType (extractStrictReferenceType (), valueSource.ToStrictFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionResult CreateCall ()
		{
			// The lenient target kind is passed even when it is the invalid marker; in that case
			// ToCodeExpression later throws InvalidOperationException.
			return new AssignCodeExpression (this, extractReferenceType ());
		}

		public override CodeExpressionResult CreateCall (CodeExpression[] xs)
		{
			return new AssignCodeExpression (this, extractReferenceType (), xs);
		}

		public override string RenderSimulation (string prefix)
		{
			var prefix2 = prefix;

			var text1 = this.refTarget.RenderSimulation (prefix2);
			var text2 = this.valueSource.RenderSimulation (prefix2);
			// Nested binds render the reference to r first and the value to x inside it, so the
			// assignment script receives both results.
			return string.Format ("simulation.Bind({0}, function(r) {{\n" +
				"  return simulation.Bind({1}, function(x) {{\n" +
				"    return simulation.Return (TranslationOptionModule.AssignmentReferenceComputationBlock (r, x));\n" +
				"  }})\n" +
				"}})", text1, text2);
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
			// A null context counts as not suppressed; only a suppressed context turns the
			// assignment into an IdentityBlock.
			if (ownerBlock == null || !ownerBlock.IsSuppressed ()) 
			{
				return new AssignReferenceConstructor (refTarget, valueSource);
			}
			return new IdentityBlock ();
		}

		/// <summary>
		/// See a text representation for debugging purpose.
		/// </summary>
		public override string ToString ()
		{
			return string.Concat ("Block.assign (ref(", refTarget, ") <- ", valueSource, ")");
		}

		protected partial class AssignCodeExpression : ILengthAccess, CodeExpressionResult
		{
			private global::Translation.Blocks.AssignReferenceBlock block;
			public AssignCodeExpression (AssignReferenceBlock block, ScalarKind kind)
			{
				this.block = block;
				this.valueKind = kind;
				// The reference's call result must implement IReferenceAccess, or the cast throws;
				// the value's call result is kept uncast until emission.
				this.reference = (IReferenceAccess)block.refTarget.CreateCall ();
				this.value = block.valueSource.CreateCall ();
			}

			public AssignCodeExpression (AssignReferenceBlock block, ScalarKind kind, CodeExpression[] xs)
			{
				this.block = block;
				this.valueKind = kind;
				// The same arguments are forwarded to both operands, so reference and value are
				// built under one argument list.
				this.reference = (IReferenceAccess)block.refTarget.CreateCall (xs);
				this.value = block.valueSource.CreateCall (xs);
			}

			public virtual CodeExpression ToCodeExpression()
			{
				// Only the target kind chosen at construction decides the branch, so the value's
				// call result must support the matching emit interface, and the casts throw if it
				// does not. Boolean is tested before scalar, so a kind that passes both checks is
				// emitted as boolean.
				if (ScalarKind.IsBoolean (this.valueKind)) {
					return AssignCode.Call (this.reference, ((CodeEmitterBase)this.value).EmitBoolean ());
				} else if (ScalarKind.IsScalar (this.valueKind)) {
					return AssignCode.Call (this.reference, ((CodeEmitterBase)this.value).EmitScalar ());
				} else if (ScalarKind.IsBound (this.valueKind)) {
					return AssignCode.Call (this.reference, ((IBoundAccess)this.value).EmitBound ());
				} else if (ScalarKind.IsMember (this.valueKind)) {
					return AssignCode.Call (this.reference, ((IMemberAccess)this.value).EmitMember ());
				} else if (ScalarKind.IsOffset (this.valueKind)) {
					return AssignCode.Call (this.reference, ((IOffsetAccess)this.value).EmitOffset ());
				} else if (ScalarKind.IsFallback (this.valueKind)) {
					return AssignCode.Call (this.reference, ((IFallbackAccess)this.value).EmitFallback ());
				} else {
					// Reached for a kind outside all six categories, including the invalid marker.
					throw new InvalidOperationException ();
				}
			}
		}
	}
}
