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
	/// This expression returns the storage queue length within the transaction computation.
	/// </summary>
	public class QueueLengthBlock : ComputedExpression
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public QueueLengthBlock (Operand storageEntity)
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
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// The initial queue length is the constant 0, whichever storage is given.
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

			// Only the nested path keeps a QueueLengthBlock, whose value expression reads the
			// queue of the live storage.
			return new QueueLengthBlock (this.StorageEntity.CompileNested (context));
		}

		/// <summary>
		/// Return the output type.
		/// </summary>
		/// <returns>The output type.</returns>
		public override TypeRef OutputType ()
		{
			// Queue length is typed Int. A non-storage entity yields Unknown rather than an error.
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
			// The script calls StorageQueueLengthBlockExpression. The doubled braces survive
			// string.Format as single braces.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageQueueLengthBlockExpression (r));\n}})", this.StorageEntity.BindScript (simulationName));
		}

		/// <summary>
		/// Create a value expression.
		/// </summary>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstance ()
		{
			return new QueueLengthExpression (this);
		}

		/// <summary>
		/// Create a value expression with the specified arguments.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstanceWith (CodeExpression[] arguments)
		{
			return new QueueLengthExpression (this, arguments);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.queueLength(" + this.StorageEntity + ")";
		}

		/// <summary>
		/// The value expression of the storage queue length.
		/// </summary>
		protected class QueueLengthExpression : ArgumentExpression, ValueExpression
		{
			public QueueLengthExpression (QueueLengthBlock block)
			{
				// This throws InvalidCastException when the entity's instance is not an
				// IBlockStart.
				this.Source = (IBlockStart) block.StorageEntity.CreateInstance ();
			}

			public QueueLengthExpression (QueueLengthBlock block, CodeExpression[] arguments)
			{
				this.Source = (IBlockStart) block.StorageEntity.CreateInstanceWith (arguments);
			}

			public virtual CodeExpression GetStatementForm ()
			{
				return Moments.ToStatement (this.GetValueExpression ());
			}

			public virtual CodeExpression GetValueExpression ()
			{
				// The queue length is read through QueueLengthHelpers from the block start.
				return QueueLengthHelpers.GetQueueLength (this.Source);
			}

			public virtual CodeExpression GetExpressionForm ()
			{
				return Moments.ToExpression (this.GetValueExpression ());
			}
		}
	}
}
