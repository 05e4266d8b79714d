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
	/// Represents the Storage.queueLength expression.
	/// </summary>
	public class QueueLengthExpression: ComputeNodeBase
	{
		/// <summary>
		/// Null until the node is specialised; the emit helpers and the translator receive it as
		/// is, so code generation expects the instance made by Prepend.
		/// </summary>
		private readonly DataUnit parentOptions;
		private readonly Expression entity;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <param name="entity">The entity which the expression belongs to.</param>
		protected QueueLengthExpression(DataUnit parentOptions, Expression entity):base()
		{
			// This constructor is used only by Prepend, which passes the options together with the
			// entity already specialised by them.
			this.parentOptions = parentOptions;
			this.entity = entity;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="entity">The entity which the expression belongs to.</param>
		public QueueLengthExpression(Expression entity):base()
		{
			// A node built from the model has no parent options yet, so it stays null until
			// Prepend supplies them.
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
			// The result ignores the storage entity: whatever the parent options, it is built from
			// a constant zero.
			return new IExpressionEmitter (new ConstantReturn (0)).Append(parentOptions);
		}

		/// <summary>
		/// Specialize the expression and its entity by the specified parent options.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Prepend(DataUnit parentOptions)
		{
			// The entity is specialised through Gradient with the same options, so the node and
			// its entity always carry matching options.
			return new QueueLengthExpression (parentOptions, this.entity.Gradient(parentOptions));
		}

		/// <summary>
		/// Return the type of the expression.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToDescriptor()
		{
			// The entity is simplified first, so only a storage-named type yields the sized type;
			// any other entity falls back to Tertiary without an error.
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
			// This is the strict variant: it checks the normalised entity and throws instead of
			// returning Tertiary.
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
			// Braces are doubled because the template goes through string.Format; single braces
			// would be read as format items and throw a FormatException.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageQueueLengthDynamicsExpression (r);
}})", this.entity.Describe(expr));
		}

		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new QueueLengthTranslator (this, codeTypes);
		}
			
		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="args">The arguments of the function.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] args)
		{
			// The indexed arguments are passed on but the translator keeps only the parent
			// options, so the same code comes out as for the scalar form.
			return new QueueLengthTranslator (this, codeTypes, args);
		}
			
		/// <summary>
		/// Add the code to the class declaration. It will be merged to the common code.
		/// </summary>
		/// <param name="declarationCollection">The collection of declarations.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection declarationCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// Every emit step hands the same parent options and entity to QueueCountHelper, so the
			// members, statements and references it produces stay consistent with each other.
			QueueCountHelper.AddMembers(declarationCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the initialization method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountHelper.AddStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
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
			// The level is passed only to the indexed step; the other steps have no level.
			QueueCountHelper.AddIndexedStatements(statementCollection, codeTypes, options, level, this.parentOptions, this.entity);
		}
			
		/// <summary>
		/// Add the code to the start modeling method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountHelper.AddGuardedStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Add the code to the main computation method of the simulation model.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			QueueCountHelper.AddTrackedStatements(statementCollection, codeTypes, options, this.parentOptions, this.entity);
		}

		/// <summary>
		/// Return the queue length block of the entity.
		/// </summary>
		public override Expression GetStatements()
		{
			return new QueueLengthBlock (this.entity);
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <returns>System.String</returns>
		public override string ToString()
		{
			return "Storage.queueLength(" + this.entity + ")";
		}

		/// <summary>
		/// Translates the expression to code.
		/// </summary>
		protected class QueueLengthTranslator: IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Copied from the expression at construction, so a translator built before Prepend
			/// holds null options.
			/// </summary>
			private readonly DataUnit parentOptions;

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			public QueueLengthTranslator(QueueLengthExpression expr, SimulationCodeTypes codeTypes)
			{
				this.parentOptions = expr.parentOptions;
			}

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <param name="args">The arguments of the function.</param>
			public QueueLengthTranslator(QueueLengthExpression expr, SimulationCodeTypes codeTypes, CodeExpression[] args)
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
				return QueueCountHelper.GenerateDelayValue (codeTypes, this.parentOptions);
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes codeTypes)
			{
				return QueueCountHelper.CreateReference (codeTypes, this.parentOptions);
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes codeTypes)
			{
				return QueueCountHelper.CreateTracked (codeTypes, this.parentOptions);
			}
		}
	}
}
