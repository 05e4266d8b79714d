/*
 * Builds the tree node, script text and generated-code hooks for the 'Storage.contentStats'
 * expression. Besides the entity it carries a second operand, parameter, which the public
 * constructor sets to Operand.anw. GenerateChained passes both operands through g with a context
 * and builds a context-bound instance. Every Emit method forwards the stored context, entity and
 * parameter to the static helpers on Translation.p. The nested ContentStatsExpression declares
 * only a value accessor.
 */
namespace StreamAndUnlinkExpressions
{
	/// <summary>Represents a translator for the 'Storage.contentStats' expression.</summary>
	public class StorageContentStats : global::Translation.ComputationBase
	{
		/// <summary>
		/// Null for instances from the public constructor. It is assigned only through the
		/// protected constructor, which GenerateChained calls.
		/// </summary>
		private readonly global::ExpressionSemantics.EvalContext context;
		private readonly global::ExpressionTree.Operand entity;
		/// <summary>
		/// Defaults to Operand.anw. It reaches only GenerateChained and the Translation.p helpers,
		/// not Generate, ResolveBlock or ToString.
		/// </summary>
		private readonly global::ExpressionTree.Operand parameter;

		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		protected StorageContentStats(global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand entity, global::ExpressionTree.Operand parameter) : base()
		{
			this.context = context;
			this.entity = entity;
			this.parameter = parameter;
		}
		/// <summary>Initializes a new instance of the class with the specified entity.</summary>
		public StorageContentStats(global::ExpressionTree.Operand entity) : this(null, entity, global::ExpressionTree.Operand.anw)
		{
		}
		/// <summary>
		/// Nests three nodes. A TimeBound wraps an IntTimingStatsAddBlock whose two operands are a
		/// new F.T and a CapacityBlock over the entity, and F is then applied with the context
		/// argument.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate(global::ExpressionSemantics.EvalContext context)
		{
			return (global::ExpressionTree.ExpressionNode) new global::TimeBound((global::ExpressionTree.Operand) new global::Blocks.IntTimingStatsAddBlock((global::ExpressionTree.Operand) new global::F.T(), (global::ExpressionTree.Operand) new global::App.Expressions.CapacityBlock(this.entity))).F(context);
		}
		/// <summary>
		/// Both operands go through g with the same context. This keeps the chained copy's entity
		/// and parameter in step.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained(global::ExpressionSemantics.EvalContext context)
		{
			return new global::StreamAndUnlinkExpressions.StorageContentStats(context, this.entity.g(context), this.parameter.g(context));
		}
		/// <summary>
		/// A TypeRef of are is returned only when ActionShape.l accepts entity.v().A(). Every other
		/// entity maps to ami.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity()
		{
			if (global::ExpressionSemantics.ActionShape.l(this.entity.v().A()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.are);
			}
			else
			{
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}
		/// <summary>
		/// Checks entity.W().A() instead. Failure throws a CompilationError on the entity rather
		/// than returning a fallback.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (global::ExpressionSemantics.ActionShape.l(this.entity.W().A()))
			{
				return new global::ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.are);
			}
			else
			{
				throw new global::ExpressionCompilation.CompilationError(this.entity, "Expected the storage entity");
			}
		}
		/// <summary>
		/// For a given variable, the only varying text is the Bind target from entity.a(variable).
		/// The callback always returns
		/// TranslationOptionModule.StorageContentStatsDynamicsExpression (r), and the escaped
		/// braces produce one pair of literal braces.
		/// </summary>
		public override string BuildBindScript(string variable)
		{
			return string.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.StorageContentStatsDynamicsExpression (r);\n}})", this.entity.a(variable));
		}
		/// <summary>
		/// The wrapper keeps only this instance's context. An instance from the public constructor
		/// therefore gives a wrapper with a null context.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression()
		{
			return new global::StreamAndUnlinkExpressions.StorageContentStats.ContentStatsExpression(this);
		}
		public override global::CodeExpressions.ValueExpression CreateExpression(global::System.CodeDom.CodeExpression[] arguments)
		{
			return new global::StreamAndUnlinkExpressions.StorageContentStats.ContentStatsExpression(this, arguments);
		}
		/// <summary>
		/// Each Emit method passes options, context, entity and parameter, in that order, to the
		/// Translation.p overload for its collection. EmitStatementsAt adds its index after
		/// options.
		/// </summary>
		public override void EmitTypeMembers(global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.p.A(members, options, this.context, this.entity, this.parameter);
		}
		public override void EmitStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.p.A(statements, options, this.context, this.entity, this.parameter);
		}
		public override void EmitStatementsAt(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index)
		{
			global::Translation.p.A(statements, options, index, this.context, this.entity, this.parameter);
		}
		public override void EmitDeclarations(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.p.a(statements, options, this.context, this.entity, this.parameter);
		}
		public override void EmitPostStatements(global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options)
		{
			global::Translation.p.B(statements, options, this.context, this.entity, this.parameter);
		}
		/// <summary>
		/// Builds a ContentStatsSelector from the entity alone.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::App.Expressions.ContentStatsSelector(this.entity);
		}
		/// <summary>
		/// Prints only the entity, and a null entity yields "Storage.contentStats()".
		/// </summary>
		public override string ToString()
		{
			return "Storage.contentStats(" + this.entity + ")";
		}

		/// <summary>It represents a translator for the 'Storage.contentStats' expression.</summary>
		protected class ContentStatsExpression : global::d.CodeBuilderStatsBase, global::CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Set from the owner at construction and passed unchanged to Translation.p.A.
			/// </summary>
			private global::ExpressionSemantics.EvalContext A;
			/// <summary>Initializes a new instance of the class.</summary>
			public ContentStatsExpression(global::StreamAndUnlinkExpressions.StorageContentStats owner)
			{
				this.A = owner.context;
			}
			/// <summary>Initializes a new instance of the class.</summary>
			public ContentStatsExpression(global::StreamAndUnlinkExpressions.StorageContentStats owner, global::System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner.context;
			}
			public virtual global::System.CodeDom.CodeExpression GetValueExpression()
			{
				return global::Translation.p.A(this.A);
			}
		}
	}
}
