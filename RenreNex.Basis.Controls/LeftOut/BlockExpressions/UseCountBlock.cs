using System.CodeDom;
using System.Diagnostics;
using CodeGeneration;
using Expressions;
using TypedExpressions;
using Model;
using Operands;
using Statistics;
using Values;

namespace BlockExpressions
{
	/// <summary>
	/// This expression returns the storage use counter within the transaction computation.
	/// </summary>
	public class UseCountBlock : ComputedExpression
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public UseCountBlock (Operand storageEntity)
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

			// The initial use count is the constant 0, whichever storage is given.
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

			// Only the nested path keeps a UseCountBlock, whose value expression reads the counter
			// of the live storage.
			return new UseCountBlock (this.StorageEntity.CompileNested (context));
		}

		/// <summary>
		/// Return the output type.
		/// </summary>
		/// <returns>The output type.</returns>
		public override TypeRef OutputType ()
		{
			// The use count is typed Int. A non-storage entity yields Unknown instead of failing.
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
			// A non-storage entity stops compilation with an error tied to the entity operand.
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
			// The script calls StorageUseCountBlockExpression. Doubled braces are literal for
			// string.Format.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageUseCountBlockExpression (r));\n}})", this.StorageEntity.BindScript (simulationName));
		}

		/// <summary>
		/// Create a value expression.
		/// </summary>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstance ()
		{
			return new UseCountExpression (this);
		}

		/// <summary>
		/// Create a value expression with the specified arguments.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstanceWith (CodeExpression[] arguments)
		{
			return new UseCountExpression (this, arguments);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.useCount(" + this.StorageEntity + ")";
		}

		/// <summary>
		/// The value expression of the storage use counter.
		/// </summary>
		protected class UseCountExpression : ArgumentExpression, ValueExpression
		{
			public UseCountExpression (UseCountBlock block)
			{
				// This cast throws InvalidCastException when the entity's instance is not an
				// IBlockStart.
				this.Source = (IBlockStart) block.StorageEntity.CreateInstance ();
			}

			public UseCountExpression (UseCountBlock block, CodeExpression[] arguments)
			{
				this.Source = (IBlockStart) block.StorageEntity.CreateInstanceWith (arguments);
			}

			public virtual CodeExpression GetStatementForm ()
			{
				return Moments.ToStatement (this.GetValueExpression ());
			}

			public virtual CodeExpression GetValueExpression ()
			{
				// The use count is read through UseCountHelpers from the block start.
				return UseCountHelpers.GetUseCount (this.Source);
			}

			public virtual CodeExpression GetExpressionForm ()
			{
				return Moments.ToExpression (this.GetValueExpression ());
			}
		}
	}
}
