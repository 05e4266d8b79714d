using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.CodeGeneration;
using App.Evaluation;
using CacheMetricExpressions;
using ModelExpressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{

	/// <summary>
	/// Represents the Storage.waitTime expression.
	/// </summary>
	public class WaitTimeExpression: ComputeNodeBase
	{
		/// <summary>
		/// Null until Prepend; WaitTimeGenerator gets the value as is.
		/// </summary>
		private readonly DataUnit parentOptions;
		private readonly Expression entity;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <param name="entity">The entity which the expression belongs to.</param>
		protected WaitTimeExpression(DataUnit parentOptions, Expression entity):base()
		{
			// Called by Prepend with the specialised entity.
			this.parentOptions = parentOptions;
			this.entity = entity;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="entity">The entity which the expression belongs to.</param>
		public WaitTimeExpression(Expression entity):base()
		{
			// A model-built node has no options until Prepend.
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
			// This result is an empty computation rather than a numeric zero.
			return new IExpressionEmitter (new EmptyComputation ()).Append(parentOptions);
		}

		/// <summary>
		/// Specialize the expression and its entity by the specified parent options.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Prepend(DataUnit parentOptions)
		{
			// Specialises the entity with the same options as the node.
			return new WaitTimeExpression (parentOptions, this.entity.Gradient(parentOptions));
		}

		/// <summary>
		/// Return the type of the expression.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToDescriptor()
		{
			// Wait time maps to the global nested type; non-storage entities fall back to
			// Tertiary.
			if (TypeMask.IsNamed(this.entity.Simplify().Options())) {
				return new Marker (TypeMask.GlobalNested);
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
			// Throws for a non-storage entity rather than falling back.
			if (TypeMask.IsNamed(this.entity.Normalize().Options())) {
				return new Marker (TypeMask.GlobalNested);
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
			// The doubled braces are string.Format escapes.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageWaitTimeDynamicsExpression (r);
}})", this.entity.Describe(expr));
		}

		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new WaitTimeTranslator (this, codeTypes);
		}
			
		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="args">The arguments of the function.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] args)
		{
			return new WaitTimeTranslator (this, codeTypes, args);
		}
			
		/// <summary>
		/// Add the code to the class declaration. It will be merged to the common code.
		/// </summary>
		/// <param name="declarationCollection">The collection of declarations.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection declarationCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// All stages pass the same options and entity to WaitTimeGenerator.
			App.CodeGeneration.WaitTimeGenerator.AddCounterMember(declarationCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the initialization method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			App.CodeGeneration.WaitTimeGenerator.AddCounterStatement(statementCollection, codeTypes, options, this.parentOptions, this.entity);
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
			App.CodeGeneration.WaitTimeGenerator.AddIndexedCounterStatement(statementCollection, codeTypes, options, level, this.parentOptions, this.entity);
		}
			
		/// <summary>
		/// Add the code to the start modeling method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			App.CodeGeneration.WaitTimeGenerator.AddCounterReferenceStatement(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the main computation method of the simulation model.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			App.CodeGeneration.WaitTimeGenerator.AddCounterDirectStatement(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Return the wait time computation of the entity.
		/// </summary>
		public override Expression GetStatements()
		{
			return new WaitTimeComputation (this.entity);
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <returns>System.String</returns>
		public override string ToString()
		{
			return "Storage.waitTime(" + this.entity + ")";
		}

		/// <summary>
		/// Translates the expression to code.
		/// </summary>
		protected class WaitTimeTranslator: IMultiplyOperator, ICodeGenerator
		{
			/// <summary>
			/// Copied from the expression; null when the node was not specialised.
			/// </summary>
			private readonly DataUnit parentOptions;

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			public WaitTimeTranslator(WaitTimeExpression expr, SimulationCodeTypes codeTypes)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <param name="args">The arguments of the function.</param>
			public WaitTimeTranslator(WaitTimeExpression expr, SimulationCodeTypes codeTypes, CodeExpression[] args)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression Render4(SimulationCodeTypes codeTypes)
			{
				return App.CodeGeneration.WaitTimeGenerator.GenerateDelayValue (codeTypes, this.parentOptions);
			}
		}
	}
}
