/*
 * Builds the tree node, script text and generated-code hooks for the 'Storage.contentUtilisation'
 * expression over one entity operand. The public constructor leaves the context null.
 * GenerateChained creates a copy carrying a context and an entity passed through g. The five Emit
 * methods forward that context and the entity to the static helpers on Translation.Q. The nested
 * UtilisationExpression maps its three accessors onto the same class. Resolution uses the same apx
 * type as StorageContent.
 */
namespace StreamAndUnlinkExpressions
{
	/// <summary>It represents a translator for the 'Storage.contentUtilisation' expression.</summary>
	public class StorageContentUtilisation : global::Translation.ComputationBase
	{
		/// <summary>
		/// Assigned only through the protected constructor. Instances built by the public
		/// constructor keep it null, while those from GenerateChained hold the passed context.
		/// </summary>
		private readonly global::ExpressionSemantics.EvalContext context;
		private readonly global::ExpressionTree.Operand entity;

		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		protected StorageContentUtilisation(global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand entity) : base()
		{
			this.context = context;
			this.entity = entity;
		}
		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		public StorageContentUtilisation(global::ExpressionTree.Operand entity) : this(null, entity)
		{
		}
		/// <summary>
		/// The entity plays no part here. The node is a TimeBound around the integer constant 0,
		/// finished with F on the context argument.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate(global::ExpressionSemantics.EvalContext context)
		{
			return (global::ExpressionTree.ExpressionNode) new global::TimeBound((global::ExpressionTree.Operand) new global::TypedExpressions.IntConstantExpression(0)).F(context);
		}
		/// <summary>
		/// Because the fields are readonly, chaining returns a new object. Its entity is the result
		/// of g on the current entity with the given context.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained(global::ExpressionSemantics.EvalContext context)
		{
			return new global::StreamAndUnlinkExpressions.StorageContentUtilisation(context, this.entity.g(context));
		}
		/// <summary>
		/// Yields apx when ActionShape.l accepts entity.v().A(). A non-matching entity quietly
		/// resolves to ami.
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
		/// The source check uses entity.W().A(). A non-matching entity throws a CompilationError
		/// naming the entity instead of returning ami.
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
		/// The first Bind argument comes from entity.a(variable), and the callback always calls
		/// TranslationOptionModule.StorageContentUtilisationDynamicsExpression (r). The {{ and }}
		/// in the format string render as single braces.
		/// </summary>
		public override string BuildBindScript(string variable)
		{
			return string.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.StorageContentUtilisationDynamicsExpression (r);\n}})", this.entity.a(variable));
		}
		/// <summary>
		/// Each overload wraps this instance, and the wrapper copies its context at that moment.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression()
		{
			return new global::StreamAndUnlinkExpressions.StorageContentUtilisation.UtilisationExpression(this);
		}
		public override global::CodeExpressions.ValueExpression CreateExpression(global::System.CodeDom.CodeExpression[] arguments)
		{
			return new global::StreamAndUnlinkExpressions.StorageContentUtilisation.UtilisationExpression(this, arguments);
		}
		/// <summary>
		/// These hooks pass options, context and entity to the Translation.Q overload that matches
		/// their collection. EmitStatementsAt places its index right after options.
		/// </summary>
		public override void EmitTypeMembers(global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.Q.A(members, options, this.context, this.entity);
		}
		public override void EmitStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.Q.A(statements, options, this.context, this.entity);
		}
		public override void EmitStatementsAt(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index)
		{
			global::Translation.Q.A(statements, options, index, this.context, this.entity);
		}
		public override void EmitDeclarations(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.Q.a(statements, options, this.context, this.entity);
		}
		public override void EmitPostStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.Q.B(statements, options, this.context, this.entity);
		}
		/// <summary>
		/// Returns a ContentUtilisationSelector for the stored entity, independent of any context.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::App.Expressions.ContentUtilisationSelector(this.entity);
		}
		/// <summary>
		/// With a null entity this yields "Storage.contentUtilisation()", since null concatenates
		/// as empty.
		/// </summary>
		public override string ToString()
		{
			return "Storage.contentUtilisation(" + this.entity + ")";
		}

		/// <summary>It represents a translator for the 'Storage.contentUtilisation' expression.</summary>
		protected class UtilisationExpression : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Copied from the owner at construction. It is the sole argument each accessor gives
			/// to Translation.Q.
			/// </summary>
			private global::ExpressionSemantics.EvalContext A;
			/// <summary>Initializes a new instance of the class.</summary>
			public UtilisationExpression(global::StreamAndUnlinkExpressions.StorageContentUtilisation owner)
			{
				this.A = owner.context;
			}
			/// <summary>Initializes a new instance of the class.</summary>
			public UtilisationExpression(global::StreamAndUnlinkExpressions.StorageContentUtilisation owner, global::System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner.context;
			}
			/// <summary>
			/// The getter, setter and reference accessors call Translation.Q.A, a and B
			/// respectively, and nothing else differs between them.
			/// </summary>
			public virtual global::System.CodeDom.CodeExpression GetValueExpression()
			{
				return global::Translation.Q.A(this.A);
			}
			public virtual global::System.CodeDom.CodeExpression SetValueExpression()
			{
				return global::Translation.Q.a(this.A);
			}
			public virtual global::System.CodeDom.CodeExpression GetRefExpression()
			{
				return global::Translation.Q.B(this.A);
			}
		}
	}
}
