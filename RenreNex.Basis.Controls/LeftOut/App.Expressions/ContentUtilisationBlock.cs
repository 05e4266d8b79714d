using System.CodeDom;
using System.Diagnostics;
using CodeGeneration;
using Expressions;
using TypedExpressions;
using Model;
using Operands;
using Statistics;
using Values;

namespace App.Expressions
{
	/// <summary>
	/// This expression returns the storage content utilisation within the transaction computation.
	/// </summary>
	public class ContentUtilisationBlock : ComputedExpression
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public ContentUtilisationBlock (Operand storageEntity)
		{			
			this.StorageEntity = storageEntity;
		}

		/// <summary>
		/// Compile the expression.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The compiled operand.</returns>
		public override Operand Compile (EvalContext context)
		{
			// Precondition: the space is a transact space. Trace.Assert reports the quoted text
			// otherwise.
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// The initial utilisation is the constant 0, and it is not read from the entity.
			return new IntConstantExpression (0).Translate (context);
		}

		/// <summary>
		/// Compile the expression within the transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The compiled operand.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// Only the nested path keeps a ContentUtilisationBlock, whose value expression reads
			// the live storage.
			return new ContentUtilisationBlock (this.StorageEntity.CompileNested (context));
		}

		/// <summary>
		/// Return the output type.
		/// </summary>
		/// <returns>The output type.</returns>
		public override TypeRef OutputType ()
		{
			// Utilisation is typed Int here. A non-storage entity yields Unknown instead of
			// failing.
			if (ActionShape.IsStorage (this.StorageEntity.OutputType ().Shape ()))
				return new TypeRef (ActionShape.Int);
			else
				return TypeRef.Unknown;
		}

		/// <summary>
		/// Return the input type.
		/// </summary>
		/// <returns>The input type.</returns>
		public override TypeRef InputType ()
		{
			// A non-storage entity stops compilation, with the error reported against the entity
			// operand.
			if (ActionShape.IsStorage (this.StorageEntity.InputType ().Shape ()))
				return new TypeRef (ActionShape.Int);
			else
				throw new CompilationError (this.StorageEntity, "Expected the storage entity");
		}

		/// <summary>
		/// Return the script that binds the result.
		/// </summary>
		/// <param name="simulationName">The simulation name.</param>
		/// <returns>The script.</returns>
		public override string ToScript (string simulationName)
		{
			// The script calls StorageContentUtilisationBlockExpression, and {0} is the entity's
			// own bind script. The doubled braces are literal.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageContentUtilisationBlockExpression (r));\n}})", this.StorageEntity.BindScript (simulationName));
		}

		/// <summary>
		/// Create a value expression.
		/// </summary>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstance ()
		{
			return new ContentUtilisationExpression (this);
		}

		/// <summary>
		/// Create a value expression with the specified arguments.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstanceWith (CodeExpression[] arguments)
		{
			return new ContentUtilisationExpression (this, arguments);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.contentUtilisation(" + this.StorageEntity + ")";
		}

		/// <summary>
		/// The value expression of the storage content utilisation.
		/// </summary>
		protected class ContentUtilisationExpression : ArgumentExpression, ValueExpression
		{
			public ContentUtilisationExpression (ContentUtilisationBlock block)
			{
				// The cast throws InvalidCastException unless the entity's instance implements
				// IBlockStart.
				this.Source = (IBlockStart) block.StorageEntity.CreateInstance ();
			}

			public ContentUtilisationExpression (ContentUtilisationBlock block, CodeExpression[] arguments)
			{
				this.Source = (IBlockStart) block.StorageEntity.CreateInstanceWith (arguments);
			}

			public virtual CodeExpression GetStatementForm ()
			{
				return Moments.ToStatement (this.GetValueExpression ());
			}

			public virtual CodeExpression GetValueExpression ()
			{
				// The utilisation value is built by WaitTimeHelpers from the block start.
				return WaitTimeHelpers.GetContentUtilisation (this.Source);
			}

			public virtual CodeExpression GetExpressionForm ()
			{
				return Moments.ToExpression (this.GetValueExpression ());
			}
		}
	}
}
