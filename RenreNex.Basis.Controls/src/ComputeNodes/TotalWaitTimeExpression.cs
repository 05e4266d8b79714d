using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.CodeGeneration;
using CacheMetricExpressions;
using ModelExpressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{

	/// <summary>
	/// Represents the Storage.totalWaitTime expression.
	/// </summary>
	public class TotalWaitTimeExpression: ComputeNodeBase
	{
		/// <summary>
		/// Null until Prepend supplies the options; the emit helpers get it unchanged.
		/// </summary>
		private readonly DataUnit parentOptions;
		private readonly Expression entity;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <param name="entity">The entity which the expression belongs to.</param>
		protected TotalWaitTimeExpression(DataUnit parentOptions, Expression entity):base()
		{
			// Called by Prepend together with the already specialised entity.
			this.parentOptions = parentOptions;
			this.entity = entity;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="entity">The entity which the expression belongs to.</param>
		public TotalWaitTimeExpression(Expression entity):base()
		{
			// Unspecialised nodes carry no options.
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
			// Total wait time is a real-valued quantity, so its result is a double 0.0 rather than
			// the integer 0 used for the counts.
			return new IExpressionEmitter (new DoubleValueTerm (0d)).Append(parentOptions);
		}

		/// <summary>
		/// Specialize the expression and its entity by the specified parent options.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Prepend(DataUnit parentOptions)
		{
			// The entity is specialised with the same options as the node.
			return new TotalWaitTimeExpression (parentOptions, this.entity.Gradient(parentOptions));
		}

		/// <summary>
		/// Return the type of the expression.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToDescriptor()
		{
			// Named storage entities map to the optional nested type; anything else quietly
			// becomes Tertiary.
			if (TypeMask.IsNamed(this.entity.Simplify().Options())) {
				return new Marker (TypeMask.OptionalNested);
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
			// Unlike ToDescriptor, this throws when the normalised entity is not a storage.
			if (TypeMask.IsNamed(this.entity.Normalize().Options())) {
				return new Marker (TypeMask.OptionalNested);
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
			// Doubled braces are format escapes for string.Format.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageTotalWaitTimeDynamicsExpression (r);
}})", this.entity.Describe(expr));
		}

		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new TotalWaitTimeTranslator (this, codeTypes);
		}
			
		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="args">The arguments of the function.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] args)
		{
			// The extra arguments are dropped by the translator.
			return new TotalWaitTimeTranslator (this, codeTypes, args);
		}
			
		/// <summary>
		/// Add the code to the class declaration. It will be merged to the common code.
		/// </summary>
		/// <param name="declarationCollection">The collection of declarations.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection declarationCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// Each emit step passes identical options and entity to TotalWaitTimeGenerator, so the
			// generated pieces match.
			App.CodeGeneration.TotalWaitTimeGenerator.AddCounterMember(declarationCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the initialization method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			App.CodeGeneration.TotalWaitTimeGenerator.AddCounterStatement(statementCollection, codeTypes, options, this.parentOptions, this.entity);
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
			App.CodeGeneration.TotalWaitTimeGenerator.AddIndexedCounterStatement(statementCollection, codeTypes, options, level, this.parentOptions, this.entity);
		}
			
		/// <summary>
		/// Add the code to the start modeling method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			App.CodeGeneration.TotalWaitTimeGenerator.AddCounterReferenceStatement(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the main computation method of the simulation model.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			App.CodeGeneration.TotalWaitTimeGenerator.AddCounterDirectStatement(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Return the total wait time computation of the entity.
		/// </summary>
		public override Expression GetStatements()
		{
			return new TotalWaitTimeComputation (this.entity);
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <returns>System.String</returns>
		public override string ToString()
		{
			return "Storage.totalWaitTime(" + this.entity + ")";
		}

		/// <summary>
		/// Translates the expression to code.
		/// </summary>
		protected class TotalWaitTimeTranslator: IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Holds only the parent options, which are null for a node that has not been
			/// specialised.
			/// </summary>
			private readonly DataUnit parentOptions;

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			public TotalWaitTimeTranslator(TotalWaitTimeExpression expr, SimulationCodeTypes codeTypes)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <param name="args">The arguments of the function.</param>
			public TotalWaitTimeTranslator(TotalWaitTimeExpression expr, SimulationCodeTypes codeTypes, CodeExpression[] args)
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
				return App.CodeGeneration.TotalWaitTimeGenerator.GenerateDelayValue (codeTypes, this.parentOptions);
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes codeTypes)
			{
				return App.CodeGeneration.TotalWaitTimeGenerator.GetCounterValueExpression (codeTypes, this.parentOptions);
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes codeTypes)
			{
				return App.CodeGeneration.TotalWaitTimeGenerator.GetCounterTypeExpression (codeTypes, this.parentOptions);
			}
		}
	}
}
