using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.CodeGeneration;
using App.Evaluation;
using CacheMetricExpressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{
	/// <summary>
	/// The constant table.
	/// </summary>
	public class TableExpression: ComputeNodeBase
	{
		/// <summary>
		/// Names of the generated fields come from this value's id, so it must be set before
		/// EmitMember or a reference is rendered.
		/// </summary>
		private readonly DataUnit parentOptions;
		private readonly Expression entity;
		/// <summary>
		/// The arrays are shared by reference with every specialised copy; Append and Prepend do
		/// not copy them.
		/// </summary>
		private readonly double[] arg_x;
		private readonly double[] arg_y;
		private readonly double[] arg_k;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <param name="entity">The inner expression.</param>
		/// <param name="argX">The argument X-values of the table.</param>
		/// <param name="argY">The argument Y-values of the table.</param>
		/// <param name="argK">The argument K-values of the table.</param>
		private TableExpression(DataUnit parentOptions, Expression entity, double[] argX, double[] argY, double[] argK):base()
		{
			this.parentOptions = parentOptions;
			this.entity = entity;
			this.arg_x = argX;
			this.arg_y = argY;
			this.arg_k = argK;
		}
			
		/// <summary>
		/// Initializes the class.
		/// </summary>
		/// <param name="entity">The inner expression.</param>
		/// <param name="argX">The argument X-values of the table.</param>
		/// <param name="argY">The argument Y-values of the table.</param>
		/// <param name="argK">The argument K-values of the table.</param>
		public TableExpression (Expression entity, double[] argX, double[] argY,double[] argK):base()
		{
			this.parentOptions = null;
			this.entity = entity;
			this.arg_x = argX;
			this.arg_y = argY;
			this.arg_k = argK;
		}
			
		/// <summary>
		/// Specialize the expression.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Append(DataUnit parentOptions)
		{
			// Reference comparison: a new node is created only when the options object differs,
			// otherwise this same instance is reused.
			if (this.parentOptions != parentOptions) {
				return new TableExpression (parentOptions, this.entity, this.arg_x, this.arg_y, this.arg_k);
			} else {
				return this;
			}
		}

		/// <summary>
		/// Specialize the expression by the specified parent options.
		/// </summary>
		/// <param name="parentOptions">The parent options.</param>
		/// <returns>A new expression.</returns>
		public override CodeGenerator Prepend(DataUnit parentOptions)
		{
			// Same rule as Append: for a table, specialising just rebinds the options and does not
			// touch the entity.
			if (this.parentOptions != parentOptions) {
				return new TableExpression (parentOptions, this.entity, this.arg_x, this.arg_y, this.arg_k);
			} else {
				return this;
			}
		}

		/// <summary>
		/// Return the type of the expression.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToDescriptor()
		{
			// A constant table always has the shared type, whatever the entity.
			return new Marker (TypeMask.Shared);
		}

		/// <summary>
		/// Return the type of the expression.
		/// </summary>
		/// <returns>The type of the expression.</returns>
		public override Marker ToReference()
		{
			return new Marker (TypeMask.Shared);
		}
			
		/// <summary>
		/// Generate the code by the specified expression, defined in the model.
		/// </summary>
		/// <param name="expr">The expression, defined in the model.</param>
		/// <returns>Generated code.</returns>
		public override string Translate(string expr)
		{
			// Only X and Y reach this string; K is used only by the generated fields and the
			// Interpolate call.
			return string.Format("simulation.Return(TranslationOptionModule.Table({0}.FromXY({1}, {2})))", Simulation.Qualeto.TableModule.JsName, ResultFormatter.FormatList (this.arg_x), ResultFormatter.FormatList (this.arg_y));
		}

		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new TableTranslator (this, codeTypes);
		}
			
		/// <summary>
		/// Create a new translator.
		/// </summary>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="args">The arguments of the function.</param>
		/// <returns>A new translator.</returns>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes codeTypes, CodeExpression[] args)
		{
			// The args are ignored here; the argument is supplied later to RenderArgs.
			return new TableTranslator (this, codeTypes);
		}
			
		/// <summary>
		/// Add the code to the class declaration. It will be merged to the common code.
		/// </summary>
		/// <param name="declarationCollection">The collection of declarations.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection declarationCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
			// Each array is sized from its own source, but the loop below walks arg_x, so Y and K
			// must be at least as long as X or indexing throws; any extra entries stay null.
			CodeExpression[] initExpressions = new CodeExpression[this.arg_x.Length];
			CodeExpression[] initExpressions2 = new CodeExpression[this.arg_y.Length];
			CodeExpression[] initExpressions3 = new CodeExpression[this.arg_k.Length];

			for (int i = 0; i < this.arg_x.Length; i++) {
				initExpressions [i] = new CodePrimitiveExpression (this.arg_x [i]);
				initExpressions2 [i] = new CodePrimitiveExpression (this.arg_y [i]);
				initExpressions3 [i] = new CodePrimitiveExpression (this.arg_k [i]);
			}

			// The suffix is the options id, so each specialised table gets distinct field names;
			// for example id 7 gives tableX7, tableY7 and tableK7. A null parentOptions throws
			// here.
			CodeMemberField fieldArgX = new CodeMemberField(
				typeof(double[]),
				"tableX" + this.parentOptions.GetId().ToString());

			CodeMemberField fieldArgY = new CodeMemberField(
				typeof(double[]),
				"tableY" + this.parentOptions.GetId().ToString());

			CodeMemberField fieldArgK = new CodeMemberField(
				typeof(double[]),
				"tableK" + this.parentOptions.GetId().ToString());

			// The fields get array initialisers, so the values exist as soon as the instance is
			// built, with no statement in the later emit steps.
			fieldArgX.InitExpression = new CodeArrayCreateExpression(typeof(double[]), initExpressions);
			fieldArgY.InitExpression = new CodeArrayCreateExpression(typeof(double[]), initExpressions2);
			fieldArgK.InitExpression = new CodeArrayCreateExpression(typeof(double[]), initExpressions3);

			declarationCollection.Add (fieldArgX);
			declarationCollection.Add (fieldArgY);
			declarationCollection.Add (fieldArgK);
		}

		/// <summary>
		/// Add the code to the initialization method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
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
		}
			
		/// <summary>
		/// Add the code to the start modeling method.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Add the code to the main computation method of the simulation model.
		/// </summary>
		/// <param name="statementCollection">The collection of statements.</param>
		/// <param name="codeTypes">The simulation code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection statementCollection, SimulationCodeTypes codeTypes, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Override the method
		/// </summary>
		public override string ToString()
		{
			// An unspecialised table and a non-init one print the same; only init options add the
			// wrapper.
			if (this.parentOptions == null) {
				return global::ModelExpressions.TableExpression.FormatTable (this.arg_x, this.arg_y);
			} else if (this.parentOptions.IsInitUnit()) {
				return "init (" + global::ModelExpressions.TableExpression.FormatTable (this.arg_x, this.arg_y) + ")";
			} else {
				return global::ModelExpressions.TableExpression.FormatTable (this.arg_x, this.arg_y);
			}
		}

		/// <summary>
		/// Return an inner expression.
		/// </summary>
		public override Expression GetStatements()
		{
			return this.entity;
		}

		/// <summary>
		/// Translates the table to code.
		/// </summary>
		protected class TableTranslator: TranslatorBase, IIndexOperator, ICodeGenerator
		{
			/// <summary>
			/// Keeps the whole table so the field names can be built from its options id at render
			/// time.
			/// </summary>
			private readonly TableExpression table;

			/// <summary>
			/// Initializes the class.
			/// </summary>
			/// <param name="expr">Expression</param>
			/// <param name="codeTypes">The simulation code types.</param>
			public TableTranslator(TableExpression expr, SimulationCodeTypes codeTypes):base()
			{
				this.table = expr;
			}
				
			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <param name="args">The arguments.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public virtual CodeExpression RenderArgs(SimulationCodeTypes codeTypes, IRoundOperator[] args)
			{
				// The table is a function of one argument; any other count is rejected before any
				// code is built.
				if (args.Length != 1) {
					throw new InvalidExpressionException (this.table, "The table function must have one scalar parameter");
				}

				CodeThisReferenceExpression t = new CodeThisReferenceExpression();
				// These names must match those declared in EmitMember, or the generated code
				// refers to fields that were never declared.
				CodeExpression x = new CodeFieldReferenceExpression(t, "tableX" + this.table.parentOptions.GetId().ToString());
				CodeExpression y = new CodeFieldReferenceExpression(t, "tableY" + this.table.parentOptions.GetId().ToString());
				CodeExpression k = new CodeFieldReferenceExpression(t, "tableK" + this.table.parentOptions.GetId().ToString());

				// The argument comes last, after the X, Y and K arrays.
				return new CodeMethodInvokeExpression (
					new CodeTypeReferenceExpression (
						typeof(RenreNex.Lang.Simulations.Utils.BuiltInFunctions)),
					"Interpolate",
					new CodeExpression[]{ x, y, k, args [0].Render5 (codeTypes) });
			}

			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public override CodeExpression CreateXReference(SimulationCodeTypes codeTypes)
			{
				CodeThisReferenceExpression t = new CodeThisReferenceExpression();
				// Refers to the same field as EmitMember declares; it needs the options to be set.
				CodeExpression x = new CodeFieldReferenceExpression(t, "tableX" + this.table.parentOptions.GetId().ToString());
				return x;
			}
				
			/// <summary>
			/// Generate the code.
			/// </summary>
			/// <param name="codeTypes">The simulation code types.</param>
			/// <returns>Code as a System.CodeDom.CodeExpression.</returns>
			public override CodeExpression CreateYReference(SimulationCodeTypes codeTypes)
			{
				CodeThisReferenceExpression t = new CodeThisReferenceExpression();
				CodeExpression y = new CodeFieldReferenceExpression(t, "tableY" + this.table.parentOptions.GetId().ToString());
				return y;
			}
		}
	}
}
