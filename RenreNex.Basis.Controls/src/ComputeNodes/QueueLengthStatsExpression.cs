using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.FunctionTerms;
using CacheMetricExpressions;
using ModelExpressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{

	/// <summary>
	/// Represents the Storage.queueLengthStats expression.
	/// </summary>
	public class QueueLengthStatsExpression: ComputeNodeBase
	{
		/// <summary>
		/// Null until Prepend; the stats helper receives it as is.
		/// </summary>
		private readonly DataUnit parentOptions;
		private readonly Expression entity;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <param name="entity">The entity which the expression belongs to.</param>
		protected QueueLengthStatsExpression(DataUnit parentOptions, Expression entity):base()
		{
			// Used by Prepend, which passes the options together with the entity already
			// specialised by them.
			this.parentOptions = parentOptions;
			this.entity = entity;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="entity">The entity which the expression belongs to.</param>
		public QueueLengthStatsExpression(Expression entity):base()
		{
			// A node built from the model has no parent options until it is specialised.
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
			// Unlike the plain queue length, this result is a choice between empty stats and a
			// zero constant, so it carries statistics rather than a bare number.
			return new IExpressionEmitter (new ChoiceExpression (new App.Evaluation.EmptyValueTerm (), new ConstantReturn (0))).Append(parentOptions);
		}

		/// <summary>
		/// Specialize the expression and its entity by the specified parent options.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Prepend(DataUnit parentOptions)
		{
			// The entity is specialised with the same options so that both stay in step.
			return new QueueLengthStatsExpression (parentOptions, this.entity.Gradient(parentOptions));
		}

		/// <summary>
		/// Return the type of the expression.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToDescriptor()
		{
			// Statistics get the lazy nested type, not the sized one used by the queue length.
			if (TypeMask.IsNamed(this.entity.Simplify().Options())) {
				return new Marker (TypeMask.LazyNested);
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
			// Strict check on the normalised entity: a non-storage entity throws here instead of
			// falling back to Tertiary.
			if (TypeMask.IsNamed(this.entity.Normalize().Options())) {
				return new Marker (TypeMask.LazyNested);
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
			// The doubled braces survive string.Format as literal braces of the generated function
			// body.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageQueueLengthStatsDynamicsExpression (r);
}})", this.entity.Describe(expr));
		}

		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new QueueLengthStatsTranslator (this, codeTypes);
		}
			
		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="args">The arguments of the function.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] args)
		{
			// The args are not kept, so indexed use produces the same code as scalar use.
			return new QueueLengthStatsTranslator (this, codeTypes, args);
		}
			
		/// <summary>
		/// Add the code to the class declaration. It will be merged to the common code.
		/// </summary>
		/// <param name="declarationCollection">The collection of declarations.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection declarationCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// All emit steps delegate to QueueCountStatsHelper with the same options and entity,
			// so their outputs line up.
			QueueCountStatsHelper.AddMembers(declarationCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the initialization method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountStatsHelper.AddStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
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
			QueueCountStatsHelper.AddIndexedStatements(statementCollection, codeTypes, options, level, this.parentOptions, this.entity);
		}
			
		/// <summary>
		/// Add the code to the start modeling method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountStatsHelper.AddGuardedStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the main computation method of the simulation model.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountStatsHelper.AddTrackedStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Return the queue length statistics block of the entity.
		/// </summary>
		public override Expression GetStatements()
		{
			return new QueueLengthStatsBlock (this.entity);
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <returns>System.String</returns>
		public override string ToString()
		{
			return "Storage.queueLengthStats(" + this.entity + ")";
		}

		/// <summary>
		/// Translates the expression to code.
		/// </summary>
		protected class QueueLengthStatsTranslator: IRangeNode, ICodeGenerator
		{
			/// <summary>
			/// Copied from the expression; it is null if the expression was never specialised.
			/// </summary>
			private readonly DataUnit parentOptions;

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			public QueueLengthStatsTranslator(QueueLengthStatsExpression expr, SimulationCodeTypes codeTypes)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <param name="args">The arguments of the function.</param>
			public QueueLengthStatsTranslator(QueueLengthStatsExpression expr, SimulationCodeTypes codeTypes, CodeExpression[] args)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression GetPointerExpression(SimulationCodeTypes codeTypes)
			{
				return QueueCountStatsHelper.GenerateDelayValue (codeTypes, this.parentOptions);
			}
		}
	}
}
