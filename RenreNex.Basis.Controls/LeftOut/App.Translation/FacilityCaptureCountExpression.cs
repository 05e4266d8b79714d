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
using Expressions;
using Translation;
using TypedExpressions;
using StreamAndUnlinkExpressions;

namespace App.Translation
{
	/// <summary>
	/// Represents the operation of getting the stream of the captured facility items count.
	/// </summary>
	public class FacilityCaptureCountExpression: ComputationBase
	{
		/// <summary>
		/// Null when built through the public constructor. It is passed as it is to every
		/// code-generator call below.
		/// </summary>
		private EvalContext evalContext;
		private Operand entity;

		/// <summary>
		/// Create a new instance of the class by the specified context and facility entity.
		/// </summary>
		protected FacilityCaptureCountExpression(EvalContext evalContext, Operand entity)
		{
			this.evalContext = evalContext;
			this.entity = entity;
		}

		/// <summary>
		/// Create a new instance of the class by the specified facility entity.
		/// </summary>
		public FacilityCaptureCountExpression(Operand entity)
		{
			this.evalContext = null;
			this.entity = entity;
		}

		/// <summary>
		/// Reduces the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext from)
		{
			// The entity is ignored. The result is a constant stream of 0 reduced in the given
			// context.
			return new ConstantStream(new IntConstantExpression(0)).Reduce(from);
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext t)
		{
			return new FacilityCaptureCountExpression(t, entity.TranslateDirect(t));
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			// A non-facility entity gives Any here. AsStrictValue reports the same case as an
			// error.
			if (ActionShape.IsFacility (entity.ResultKind ().GetShape ())) 
				return new TypeRef(ActionShape.IntStream);
			else
				return TypeRef.Any;
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			if (ActionShape.IsFacility (entity.RequireKind ().GetShape ())) 
				return new TypeRef(ActionShape.IntStream);
			else
				throw new CompilationError(entity, "Expected the facility entity");
		}

		/// <summary>Generate a source code.</summary>
		public override string BuildBindScript(string varName)
		{
			// Braces are doubled for String.Format. The bound facility is named r in the emitted
			// callback.
			return String.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityCaptureCountDynamicsExpression (r);\n}})", 
									entity.ToScript(varName));
		}
			
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression()
		{
			return new FacilityCaptureCountCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression(CodeExpression[] refs)
		{
			return new FacilityCaptureCountCodeProvider(this, refs);
		}
			
		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitTypeMembers(CodeTypeMemberCollection context, GenOptions state)
		{
			// All five emit methods pass the same context and entity. They differ only in the
			// generator routine called and, for EmitStatementsAt, the index.
			FacilityCaptureCountCodeGen.GenerateClassTypeMemberStatements (context, state, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityCaptureCountCodeGen.GenerateClassConstructorStatements (context, state, evalContext, entity);
		}
	
		/// <summary>Generate statements by the specified descriptor and the entity index.</summary>
		public override void EmitStatementsAt(CodeStatementCollection context, GenOptions state, int index)
		{
			FacilityCaptureCountCodeGen.GenerateClassFunctionStatements (context, state, index, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitDeclarations(CodeStatementCollection context, GenOptions state)
		{
			FacilityCaptureCountCodeGen.GenerateTranslationFunctionStatements (context, state, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitPostStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityCaptureCountCodeGen.GenerateTranslationPropertyGetStatements (context, state, evalContext, entity);
		}
		
		/// <summary>Returns the expression that replaces this one.</summary>
		public override Operand ResolveBlock()
		{
			// The replacement ignores the context and depends only on the entity.
			return new FacilityCaptureCountNode (entity);
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			return "Facility.captureCount(" + entity + ")";
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class FacilityCaptureCountCodeProvider: ArgumentExpression, ValueExpression
		{
			private EvalContext evalContext;

			/// <summary>Create a target descriptor.</summary>
			public FacilityCaptureCountCodeProvider(FacilityCaptureCountExpression target) : this(target, null)
			{
			}

			/// <summary>Create a target descriptor.</summary>
			public FacilityCaptureCountCodeProvider(FacilityCaptureCountExpression target, CodeExpression[] refs)
			{
				// The refs are ignored, so both constructors build the same descriptor from the
				// context alone.
				this.evalContext = target.evalContext;
			}

			/// <summary>Generate the initial value expression.</summary>
			public virtual CodeExpression GetInitialValueExpression()
			{
				return FacilityCaptureCountCodeGen.ReifyAsObj (evalContext);
			}

			/// <summary>Generate the start expression.</summary>
			public virtual CodeExpression GetStartExpression()
			{
				return FacilityCaptureCountCodeGen.ReifyAsProp (evalContext);
			}

			/// <summary>Generate the step expression.</summary>
			public virtual CodeExpression GetStepExpression()
			{
				return FacilityCaptureCountCodeGen.ReifyAsRef (evalContext);
			}
		}
	}
}
