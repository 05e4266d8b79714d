/*
 * Builds the tree node, script text and generated-code hooks for the 'Storage.content' expression
 * over one entity operand. An instance from the public constructor has a null context.
 * GenerateChained supplies a context and an entity passed through g. All code emission goes
 * through the static helpers on Translation.P, which receive the stored context and entity. The
 * nested ContentExpression keeps only the context. The target check falls back to ami on failure,
 * while the source check throws.
 */
namespace StreamAndUnlinkExpressions
{
	/// <summary>Represents a translator for the 'Storage.content' expression.</summary>
	public class StorageContent : global::Translation.ComputationBase
	{
		/// <summary>
		/// Null unless the instance was built through the protected constructor, which
		/// GenerateChained calls with its context.
		/// </summary>
		private readonly global::ExpressionSemantics.EvalContext context;
		private readonly global::ExpressionTree.Operand entity;

		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		protected StorageContent(global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand entity) : base()
		{
			this.context = context;
			this.entity = entity;
		}
		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		public StorageContent(global::ExpressionTree.Operand entity) : this(null, entity)
		{
		}
		/// <summary>
		/// Unlike the other storage translators, this uses the entity. A CapacityBlock over the
		/// entity is wrapped in a TimeBound and finished with F on the context argument, not the
		/// stored field.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate(global::ExpressionSemantics.EvalContext context)
		{
			return (global::ExpressionTree.ExpressionNode) new global::TimeBound((global::ExpressionTree.Operand) new global::App.Expressions.CapacityBlock(this.entity)).F(context);
		}
		/// <summary>
		/// Builds a fresh context-bound copy because the fields are readonly. The entity is
		/// rewritten through g with the same context.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained(global::ExpressionSemantics.EvalContext context)
		{
			return new global::StreamAndUnlinkExpressions.StorageContent(context, this.entity.g(context));
		}
		/// <summary>
		/// Resolves to apx when ActionShape.l accepts entity.v().A(). Otherwise it returns ami
		/// instead of failing.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity()
		{
			if (global::ExpressionSemantics.ActionShape.l(this.entity.v().A()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apx);
			}
			else
			{
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}
		/// <summary>
		/// Applies the same test to entity.W().A(). Here a mismatch raises a CompilationError tied
		/// to the entity operand.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (global::ExpressionSemantics.ActionShape.l(this.entity.W().A()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apx);
			}
			else
			{
				throw new global::ExpressionCompilation.CompilationError(this.entity, "Expected the storage entity");
			}
		}
		/// <summary>
		/// Only the first argument of simulation.Bind varies; it is filled from entity.a(variable).
		/// The callback body always calls TranslationOptionModule.StorageContentDynamicsExpression
		/// on r, and {{ and }} render as single braces.
		/// </summary>
		public override string BuildBindScript(string variable)
		{
			return string.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.StorageContentDynamicsExpression (r);\n}})", this.entity.a(variable));
		}
		/// <summary>
		/// Both overloads hand this instance to ContentExpression, which copies only its context.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression()
		{
			return new global::StreamAndUnlinkExpressions.StorageContent.ContentExpression(this);
		}
		public override global::CodeExpressions.ValueExpression CreateExpression(global::System.CodeDom.CodeExpression[] arguments)
		{
			return new global::StreamAndUnlinkExpressions.StorageContent.ContentExpression(this, arguments);
		}
		/// <summary>
		/// Emission is split across five hooks. Each passes options, context and entity to the
		/// Translation.P overload that fits its collection, and EmitStatementsAt adds its index
		/// after options.
		/// </summary>
		public override void EmitTypeMembers(global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.P.A(members, options, this.context, this.entity);
		}
		public override void EmitStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.P.A(statements, options, this.context, this.entity);
		}
		public override void EmitStatementsAt(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index)
		{
			global::Translation.P.A(statements, options, index, this.context, this.entity);
		}
		public override void EmitDeclarations(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.P.a(statements, options, this.context, this.entity);
		}
		public override void EmitPostStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.P.B(statements, options, this.context, this.entity);
		}
		/// <summary>
		/// Returns a ContentSelector over the stored entity. It does not use the context.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::App.Expressions.ContentSelector(this.entity);
		}
		/// <summary>
		/// A null entity prints as "Storage.content()", because concatenation treats null as empty.
		/// </summary>
		public override string ToString()
		{
			return "Storage.content(" + this.entity + ")";
		}

		/// <summary>It represents a translator for the 'Storage.content' expression.</summary>
		protected class ContentExpression : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Copied from the owner when the wrapper is built. GetValueExpression,
			/// SetValueExpression and GetRefExpression pass it to Translation.P's A, a and B, one
			/// each.
			/// </summary>
			private global::ExpressionSemantics.EvalContext A;
			/// <summary>Initializes a new instance of the class.</summary>
			public ContentExpression(global::StreamAndUnlinkExpressions.StorageContent owner)
			{
				this.A = owner.context;
			}
			/// <summary>Initializes a new instance of the class.</summary>
			public ContentExpression(global::StreamAndUnlinkExpressions.StorageContent owner, global::System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner.context;
			}
			public virtual global::System.CodeDom.CodeExpression GetValueExpression()
			{
				return global::Translation.P.A(this.A);
			}
			public virtual global::System.CodeDom.CodeExpression SetValueExpression()
			{
				return global::Translation.P.a(this.A);
			}
			public virtual global::System.CodeDom.CodeExpression GetRefExpression()
			{
				return global::Translation.P.B(this.A);
			}
		}
	}
}
