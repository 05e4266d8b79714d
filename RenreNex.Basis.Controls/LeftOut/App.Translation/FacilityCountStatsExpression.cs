using System;
using System.Linq;
using System.CodeDom;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using F;
using Translation;
using Blocks;
using TypedExpressions;
using StreamAndUnlinkExpressions;

namespace App.Translation
{
	/// <summary>
	/// Represents the operation of getting the timing statistics of the facility items count.
	/// </summary>
	public class FacilityCountStatsExpression: ComputationBase
	{
		private EvalContext evalContext;
		private Operand entity;
		/// <summary>
		/// Set to Operand.Empty by the public constructor, so that Rebuild has an operand to call
		/// TranslateDirect on.
		/// </summary>
		private Operand auxiliary;

		/// <summary>
		/// Create a new instance of the class by the specified context, facility entity and auxiliary argument.
		/// </summary>
		protected FacilityCountStatsExpression(EvalContext evalContext, Operand entity, Operand auxiliary)
		{
			this.evalContext = evalContext;
			this.entity = entity;
			this.auxiliary = auxiliary;
		}

		/// <summary>
		/// Create a new instance of the class by the specified facility entity.
		/// </summary>
		public FacilityCountStatsExpression(Operand entity)
		{
			this.evalContext = null;
			this.entity = entity;
			this.auxiliary = Operand.Empty;
		}

		/// <summary>
		/// Reduces the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext from)
		{
			// The entity is ignored. The result is a constant stream of timing statistics that
			// start empty and receive a single value of 1, so they hold one sample equal to 1.
			return new ConstantStream(new IntTimingStatsAddBlock(new EmptyIntTimingStats(), new IntConstantExpression(1))).Reduce(from);
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext t)
		{
			// The auxiliary argument is translated along with the entity and kept in the rebuilt
			// node.
			return new FacilityCountStatsExpression(t, entity.TranslateDirect(t), auxiliary.TranslateDirect(t));
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			// A non-facility entity gives Any. AsStrictValue throws for the same case.
			if (ActionShape.IsFacility (entity.ResultKind ().GetShape ())) 
				return new TypeRef(ActionShape.IntTimingStatsStream);
			else
				return TypeRef.Any;
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			if (ActionShape.IsFacility (entity.RequireKind ().GetShape ())) 
				return new TypeRef(ActionShape.IntTimingStatsStream);
			else
				throw new CompilationError(entity, "Expected the facility entity");
		}

		/// <summary>Generate a source code.</summary>
		public override string BuildBindScript(string varName)
		{
			// Braces are doubled for String.Format, and the callback parameter is named r.
			return String.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityCountStatsDynamicsExpression (r);\n}})", 
									entity.ToScript(varName));
		}
			
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression()
		{
			return new FacilityCountStatsCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression(CodeExpression[] refs)
		{
			return new FacilityCountStatsCodeProvider(this, refs);
		}
			
		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitTypeMembers(CodeTypeMemberCollection context, GenOptions state)
		{
			FacilityCountStatsCodeGen.GenerateTypeMemberStatements(context, state, evalContext, entity, auxiliary);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityCountStatsCodeGen.GenerateConstructorStatements(context, state, evalContext, entity, auxiliary);
		}
	
		/// <summary>Generate statements by the specified descriptor and the entity index.</summary>
		public override void EmitStatementsAt(CodeStatementCollection context, GenOptions state, int index)
		{
			FacilityCountStatsCodeGen.GenerateFunctionStatements(context, state, index, evalContext, entity, auxiliary);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitDeclarations(CodeStatementCollection context, GenOptions state)
		{
			// Uses the same routine as EmitStatementsAt, only without the entity index.
			FacilityCountStatsCodeGen.GenerateFunctionStatements(context, state, evalContext, entity, auxiliary);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitPostStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityCountStatsCodeGen.GeneratePropertyGetStatements(context, state, evalContext, entity, auxiliary);
		}
		
		/// <summary>Returns the expression that replaces this one.</summary>
		public override Operand ResolveBlock()
		{
			// The replacement takes only the entity; the context and the auxiliary argument are
			// not passed on.
			return new FacilityCountStatsBlock (entity);
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			return "Facility.countStats(" + entity + ")";
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class FacilityCountStatsCodeProvider: CodeBuilderStatsBase, ValueExpression
		{
			private EvalContext evalContext;

			/// <summary>Create a target descriptor.</summary>
			public FacilityCountStatsCodeProvider(FacilityCountStatsExpression target) : this(target, null)
			{
			}

			/// <summary>Create a target descriptor.</summary>
			public FacilityCountStatsCodeProvider(FacilityCountStatsExpression target, CodeExpression[] refs)
			{
				// The refs are ignored, and the statistics expression depends only on the context.
				this.evalContext = target.evalContext;
			}

			/// <summary>Generate the statistics expression.</summary>
			public virtual CodeExpression ReifyAsDynamics()
			{
				return FacilityCountStatsCodeGen.ReifyAsDynamics(evalContext);
			}
		}
	}
}
