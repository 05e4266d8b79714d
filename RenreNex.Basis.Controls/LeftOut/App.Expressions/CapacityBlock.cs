using System.CodeDom;
using CodeGeneration;
using Expressions;
using Model;
using Operands;
using Statistics;
using Values;

namespace App.Expressions
{
	/// <summary>
	/// This expression returns the storage capacity.
	/// </summary>
	public class CapacityBlock : ComputedExpression
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public CapacityBlock (Operand storageEntity)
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
			// Compile and CompileNested both rebuild the block around the compiled entity, so the
			// result stays a CapacityBlock whichever way the entity was compiled.
			return new CapacityBlock (this.StorageEntity.Compile (context));
		}

		/// <summary>
		/// Compile the expression within the transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The compiled operand.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			return new CapacityBlock (this.StorageEntity.CompileNested (context));
		}

		/// <summary>
		/// Return the output type.
		/// </summary>
		/// <returns>The output type.</returns>
		public override TypeRef OutputType ()
		{
			// A non-storage entity yields Unknown here rather than an error. The strict check is
			// left to InputType.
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
			// Unlike OutputType, a wrong entity stops compilation, and the error is reported
			// against the entity operand.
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
			// Doubled braces are literal braces for string.Format, and only {0} is replaced. It is
			// replaced by the entity's own bind script, so this Bind wraps the entity's.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageCapacityExpression (r));\n}})", this.StorageEntity.BindScript (simulationName));
		}

		/// <summary>
		/// Create a value expression.
		/// </summary>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstance ()
		{
			return new CapacityExpression (this);
		}

		/// <summary>
		/// Create a value expression with the specified arguments.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstanceWith (CodeExpression[] arguments)
		{
			return new CapacityExpression (this, arguments);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.capacity(" + this.StorageEntity + ")";
		}

		/// <summary>
		/// The value expression of the storage capacity.
		/// </summary>
		protected class CapacityExpression : ArgumentExpression, ValueExpression
		{
			public CapacityExpression (CapacityBlock block)
			{
				// The cast requires the entity's value expression to implement IBlockStart; any
				// other kind throws InvalidCastException here.
				this.Source = (IBlockStart) block.StorageEntity.CreateInstance ();
			}

			public CapacityExpression (CapacityBlock block, CodeExpression[] arguments)
			{
				this.Source = (IBlockStart) block.StorageEntity.CreateInstanceWith (arguments);
			}

			/// <summary>
			/// The statement and expression forms both wrap the same value expression, so they
			/// cannot read different values.
			/// </summary>
			public virtual CodeExpression GetStatementForm ()
			{
				return Moments.ToStatement (this.GetValueExpression ());
			}

			public virtual CodeExpression GetValueExpression ()
			{
				return this.Source.GetCapacity ();
			}

			public virtual CodeExpression GetExpressionForm ()
			{
				return Moments.ToExpression (this.GetValueExpression ());
			}
		}
	}
}
