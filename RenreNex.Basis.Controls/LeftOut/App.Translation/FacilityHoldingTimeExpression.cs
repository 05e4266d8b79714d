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
using StreamAndUnlinkExpressions;

namespace App.Translation
{
	/// <summary>
	/// Represents the operation of getting the holding time statistics for the facility.
	/// </summary>
	public class FacilityHoldingTimeExpression: ComputationBase
	{
		private EvalContext evalContext;
		/// <summary>
		/// The facility whose holding times are reported. The context alongside it is null unless
		/// the node came from Rebuild.
		/// </summary>
		private Operand entity;

		/// <summary>
		/// Create a new instance of the class by the specified context and facility entity.
		/// </summary>
		protected FacilityHoldingTimeExpression(EvalContext evalContext, Operand entity)
		{
			this.evalContext = evalContext;
			this.entity = entity;
		}

		/// <summary>
		/// Create a new instance of the class by the specified facility entity.
		/// </summary>
		public FacilityHoldingTimeExpression(Operand entity)
		{
			this.evalContext = null;
			this.entity = entity;
		}
			
		/// <summary>
		/// Reduces the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext from)
		{
			// The entity is ignored. The result is a constant stream of empty sampling statistics,
			// one set of statistics with no samples.
			return new ConstantStream(new EmptySamplingStats()).Reduce(from);
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext t)
		{
			return new FacilityHoldingTimeExpression(t, entity.TranslateDirect(t));
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			// A non-facility entity gives Any here. The strict variant reports it as an error.
			if (ActionShape.IsFacility (entity.ResultKind ().GetShape ())) 
				return new TypeRef(ActionShape.SamplingStatsStream);
			else
				return TypeRef.Any;
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			if (ActionShape.IsFacility (entity.RequireKind ().GetShape ())) 
				return new TypeRef(ActionShape.SamplingStatsStream);
			else
				throw new CompilationError(entity, "Expected the facility entity");
		}

		/// <summary>Generate a source code.</summary>
		public override string BuildBindScript(string varName)
		{
			// Braces are doubled for String.Format, and the callback parameter is named r.
			return String.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityHoldingTimeDynamicsExpression (r);\n}})", 
									entity.ToScript(varName));
		}
			
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression()
		{
			return new FacilityHoldingTimeCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression(CodeExpression[] refs)
		{
			return new FacilityHoldingTimeCodeProvider(this, refs);
		}
			
		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitTypeMembers(CodeTypeMemberCollection context, GenOptions state)
		{
			FacilityHoldingTimeCodeGen.GenerateTypeMemberStatements (context, state, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityHoldingTimeCodeGen.GenerateConstructorStatements(context, state, evalContext, entity);
		}
	
		/// <summary>Generate statements by the specified descriptor and the entity index.</summary>
		public override void EmitStatementsAt(CodeStatementCollection context, GenOptions state, int index)
		{
			FacilityHoldingTimeCodeGen.GenerateFunctionStatements (context, state, index, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitDeclarations(CodeStatementCollection context, GenOptions state)
		{
			// Uses the same routine as EmitStatementsAt, only without the entity index.
			FacilityHoldingTimeCodeGen.GenerateFunctionStatements(context, state, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitPostStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityHoldingTimeCodeGen.GeneratePropertyGetStatements(context, state, evalContext, entity);
		}
		
		/// <summary>Returns the expression that replaces this one.</summary>
		public override Operand ResolveBlock()
		{
			// The replacement depends only on the entity, not on the context.
			return new FacilityHoldingTimeBlock(entity);
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			return "Facility.holdingTime(" + entity + ")";
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class FacilityHoldingTimeCodeProvider: CodeBuilderSamplingBase, ValueExpression
		{
			private EvalContext evalContext;

			/// <summary>Create a target descriptor.</summary>
			public FacilityHoldingTimeCodeProvider(FacilityHoldingTimeExpression target) : this(target, null)
			{
			}

			/// <summary>Create a target descriptor.</summary>
			public FacilityHoldingTimeCodeProvider(FacilityHoldingTimeExpression target, CodeExpression[] refs)
			{
				// The refs are ignored. Both constructors keep only the context for
				// ReifyAsDynamics.
				this.evalContext = target.evalContext;
			}

			/// <summary>Generate the holding time statistics expression.</summary>
			public virtual CodeExpression ReifyAsDynamics()
			{
				return FacilityHoldingTimeCodeGen.ReifyAsDynamics (evalContext);
			}
		}
	}
}
