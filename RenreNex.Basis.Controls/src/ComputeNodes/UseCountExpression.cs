using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.CodeGeneration;
using App.FunctionTerms;
using CacheMetricExpressions;
using ModelExpressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{

	/// <summary>
	/// Represents the Storage.useCount expression.
	/// </summary>
	public class UseCountExpression: ComputeNodeBase
	{
		/// <summary>
		/// Null until Prepend supplies the options.
		/// </summary>
		private readonly DataUnit parentOptions;
		private readonly Expression entity;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <param name="entity">The entity which the expression belongs to.</param>
		protected UseCountExpression(DataUnit parentOptions, Expression entity):base()
		{
			// Called by Prepend together with the already specialised entity.
			this.parentOptions = parentOptions;
			this.entity = entity;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="entity">The entity which the expression belongs to.</param>
		public UseCountExpression(Expression entity):base()
		{
			// A node built from the model stays unspecialised until Prepend.
			this.parentOptions = null;
			this.entity = entity;
		}
			
		/// <summary>
		/// Specialize the expression.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Append(DataUnit parentOptions)
		{
			// The result is built from a constant zero and does not read the entity.
			return new IExpressionEmitter (new ConstantReturn (0)).Append(parentOptions);
		}

		/// <summary>
		/// Specialize the expression and its entity by the specified parent options.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Prepend(DataUnit parentOptions)
		{
			// Keeps the node and its entity specialised with the same options.
			return new UseCountExpression (parentOptions, this.entity.Gradient(parentOptions));
		}

		/// <summary>
		/// Return the type of the expression.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToDescriptor()
		{
			// Shares the sized nested type with the queue length; a non-storage entity falls back
			// to Tertiary.
			if (TypeMask.IsNamed(this.entity.Simplify().Options())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Return the type of the expression, or
		/// throw an exception if the entity is not a storage.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToReference()
		{
			// The strict form throws instead of returning Tertiary when the normalised entity is
			// not a storage.
			if (TypeMask.IsNamed(this.entity.Normalize().Options())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				throw new InvalidTermException (this.entity, "Expected the storage entity");
			}
		}
			
		/// <summary>
		/// Generate the code by the specified expression, defined in the model.
		/// </summary>
		/// <param name="expr">The expression, defined in the model.</param>
		/// <returns>Generated code.</returns>
		public override string Translate(string expr)
		{
			// The braces are doubled so they stay literal after string.Format.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageUseCountDynamicsExpression (r);
}})", this.entity.Describe(expr));
		}

		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new UseCountTranslator (this, codeTypes);
		}
			
		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="args">The arguments of the function.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] args)
		{
			// The args go unused by the translator, so the indexed and scalar code match.
			return new UseCountTranslator (this, codeTypes, args);
		}
			
		/// <summary>
		/// Add the code to the class declaration. It will be merged to the common code.
		/// </summary>
		/// <param name="declarationCollection">The collection of declarations.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection declarationCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// All stages delegate to UseCountHelper with the same options and entity.
			UseCountHelper.AddMembers(declarationCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the initialization method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			UseCountHelper.AddStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the initialization method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		/// <param name="level">The level of simulation entity.</param>
		public override void EmitStatementsAt(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options, int level)
		{
			UseCountHelper.AddIndexedStatements(statementCollection, codeTypes, options, level, this.parentOptions, this.entity);
		}
			
		/// <summary>
		/// Add the code to the start modeling method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			UseCountHelper.AddGuardedStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the main computation method of the simulation model.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			UseCountHelper.AddTrackedStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Return the use count computation of the entity.
		/// </summary>
		public override Expression GetStatements()
		{
			return new UseCountComputation (this.entity);
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <returns>System.String</returns>
		public override string ToString()
		{
			return "Storage.useCount(" + this.entity + ")";
		}

		/// <summary>
		/// Translates the expression to code.
		/// </summary>
		protected class UseCountTranslator: IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Taken from the expression and null if it was never specialised.
			/// </summary>
			private readonly DataUnit parentOptions;

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			public UseCountTranslator(UseCountExpression expr, SimulationCodeTypes codeTypes)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <param name="args">The arguments of the function.</param>
			public UseCountTranslator(UseCountExpression expr, SimulationCodeTypes codeTypes, CodeExpression[] args)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression Render5(SimulationCodeTypes codeTypes)
			{
				return UseCountHelper.GenerateDelayValue (codeTypes, this.parentOptions);
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes codeTypes)
			{
				return UseCountHelper.CreateReference (codeTypes, this.parentOptions);
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes codeTypes)
			{
				return UseCountHelper.CreateTracked (codeTypes, this.parentOptions);
			}
		}
	}
}
