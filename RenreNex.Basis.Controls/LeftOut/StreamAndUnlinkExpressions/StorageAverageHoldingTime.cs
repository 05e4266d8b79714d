/*
 * Builds the tree node, script text and generated-code hooks for the 'Storage.averageHoldingTime'
 * expression over a single entity operand. The public constructor stores only the entity and
 * leaves the evaluation context null. GenerateChained makes a second instance that holds a context
 * and an entity passed through g. The Emit methods and the nested Expression pass that stored
 * context to static helpers on Translation.o, together with the entity. Both Resolve methods test
 * the entity with ActionShape.l, but they handle a rejected entity differently.
 */
using System;
namespace StreamAndUnlinkExpressions
{
	/// <summary>Represents a translator for the 'Storage.averageHoldingTime' expression.</summary>
	public class StorageAverageHoldingTime : global::Translation.ComputationBase
	{
		/// <summary>
		/// Set only by the protected constructor. It stays null for instances made through the
		/// public constructor and holds the passed context for those made by GenerateChained.
		/// </summary>
		private readonly global::ExpressionSemantics.EvalContext context;
		private readonly global::ExpressionTree.Operand entity;

		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		protected StorageAverageHoldingTime(global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand entity) : base()
		{
			this.context = context;
			this.entity = entity;
		}
		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		public StorageAverageHoldingTime(global::ExpressionTree.Operand entity) : this(null, entity)
		{
		}
		/// <summary>
		/// Ignores both the entity and the stored context. It wraps a NaN double constant in a
		/// TimeBound and finishes with F on the context argument, casting the result to
		/// ExpressionNode.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate(global::ExpressionSemantics.EvalContext context)
		{
			return (global::ExpressionTree.ExpressionNode) new global::TimeBound((global::ExpressionTree.Operand) new global::StreamAndUnlinkExpressions.DoubleConstant(global::System.Double.NaN)).F(context);
		}
		/// <summary>
		/// Returns a new instance instead of changing this one, since both fields are readonly. The
		/// copy keeps the given context and an entity passed through g with that same context.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained(global::ExpressionSemantics.EvalContext context)
		{
			return new global::StreamAndUnlinkExpressions.StorageAverageHoldingTime(context, this.entity.g(context));
		}
		/// <summary>
		/// Returns a TypeRef of apv only when ActionShape.l accepts entity.v().A(). Any other
		/// entity gives ami and raises no error.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity()
		{
			if (global::ExpressionSemantics.ActionShape.l(this.entity.v().A()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apv);
			}
			else
			{
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}
		/// <summary>
		/// Applies the same check to entity.W().A(). A rejected entity here stops compilation with
		/// a CompilationError that points at the entity.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (global::ExpressionSemantics.ActionShape.l(this.entity.W().A()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apv);
			}
			else
			{
				throw new global::ExpressionCompilation.CompilationError(this.entity, "Expected the storage entity");
			}
		}
		/// <summary>
		/// The doubled braces come out as literal braces. If entity.a(variable) returned X, the
		/// text would be "simulation.Bind(X, function(r) {", then a line returning
		/// TranslationOptionModule.StorageAverageHoldingTimeDynamicsExpression (r);, then "})".
		/// </summary>
		public override string BuildBindScript(string variable)
		{
			return string.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.StorageAverageHoldingTimeDynamicsExpression (r);\n}})", this.entity.a(variable));
		}
		/// <summary>
		/// Both overloads wrap this instance. The nested class copies this instance's context, so
		/// one built from the public constructor carries a null context.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression()
		{
			return new global::StreamAndUnlinkExpressions.StorageAverageHoldingTime.Expression(this);
		}
		public override global::CodeExpressions.ValueExpression CreateExpression(global::System.CodeDom.CodeExpression[] arguments)
		{
			return new global::StreamAndUnlinkExpressions.StorageAverageHoldingTime.Expression(this, arguments);
		}
		/// <summary>
		/// Each Emit method forwards to the Translation.o overload that takes its collection type,
		/// passing options, context and entity in that order. EmitStatementsAt inserts the index
		/// right after options.
		/// </summary>
		public override void EmitTypeMembers(global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.o.A(members, options, this.context, this.entity);
		}
		public override void EmitStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.o.A(statements, options, this.context, this.entity);
		}
		public override void EmitStatementsAt(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index)
		{
			global::Translation.o.A(statements, options, index, this.context, this.entity);
		}
		public override void EmitDeclarations(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.o.a(statements, options, this.context, this.entity);
		}
		public override void EmitPostStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.o.B(statements, options, this.context, this.entity);
		}
		/// <summary>
		/// Maps to the App.Expressions type of the same name, built from the entity as stored.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::App.Expressions.StorageAverageHoldingTime(this.entity);
		}
		/// <summary>
		/// C# string concatenation turns a null entity into an empty string, which gives
		/// "Storage.averageHoldingTime()".
		/// </summary>
		public override string ToString()
		{
			return "Storage.averageHoldingTime(" + this.entity + ")";
		}

		/// <summary>It represents a translator for the 'Storage.averageHoldingTime' expression.</summary>
		protected class Expression : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Taken from the owner at construction and is the only state the three accessors pass
			/// to Translation.o.
			/// </summary>
			private global::ExpressionSemantics.EvalContext A;
			/// <summary>Initializes a new instance of the class.</summary>
			public Expression(global::StreamAndUnlinkExpressions.StorageAverageHoldingTime owner)
			{
				this.A = owner.context;
			}
			/// <summary>Initializes a new instance of the class.</summary>
			public Expression(global::StreamAndUnlinkExpressions.StorageAverageHoldingTime owner, global::System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner.context;
			}
			/// <summary>
			/// The three accessors differ only in which Translation.o method they call: A, a or B.
			/// </summary>
			public virtual global::System.CodeDom.CodeExpression GetValueExpression()
			{
				return global::Translation.o.A(this.A);
			}
			public virtual global::System.CodeDom.CodeExpression SetValueExpression()
			{
				return global::Translation.o.a(this.A);
			}
			public virtual global::System.CodeDom.CodeExpression GetRefExpression()
			{
				return global::Translation.o.B(this.A);
			}
		}
	}
}
