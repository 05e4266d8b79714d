using System.CodeDom;
using System.Diagnostics;
using Blocks;
using CodeGeneration;
using Errors;
using Expressions;
using TypedExpressions;
using Model;
using Operands;
using Values;

namespace App.Expressions
{
	/// <summary>
	/// This expression returns the storage queue length statistics within the transaction computation.
	/// </summary>
	public class QueueLengthStatsBlock : ComputedExpression
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public QueueLengthStatsBlock (Operand storageEntity)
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

			// The initial statistics are an empty block with the single value 0 added.
			return new IntTimingStatsAddBlock (new EmptyBlock (), new IntConstantExpression (0)).Translate (context);
		}

		/// <summary>
		/// Compile the expression within the transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The compiled operand.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// Only the nested path keeps a QueueLengthStatsBlock, whose value expression reads the
			// statistics of the live storage.
			return new QueueLengthStatsBlock (this.StorageEntity.CompileNested (context));
		}

		/// <summary>
		/// Return the output type.
		/// </summary>
		/// <returns>The output type.</returns>
		public override TypeRef OutputType ()
		{
			// The result type is IntTimingStats, not Int. A non-storage entity yields Unknown.
			if (ActionShape.IsStorage (this.StorageEntity.OutputType ().Shape ()))
				return new TypeRef (ActionShape.IntTimingStats);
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
				return new TypeRef (ActionShape.IntTimingStats);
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
			// The script calls StorageQueueLengthStatsBlockExpression, and {0} is the entity's own
			// bind script.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageQueueLengthStatsBlockExpression (r));\n}})", this.StorageEntity.BindScript (simulationName));
		}

		/// <summary>
		/// Create a value expression.
		/// </summary>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstance ()
		{
			return new QueueLengthStatsExpression (this);
		}

		/// <summary>
		/// Create a value expression with the specified arguments.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstanceWith (CodeExpression[] arguments)
		{
			return new QueueLengthStatsExpression (this, arguments);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.queueLengthStats(" + this.StorageEntity + ")";
		}

		/// <summary>
		/// The value expression of the storage queue length statistics.
		/// </summary>
		protected class QueueLengthStatsExpression : CodeBuilderStatsBase, ValueExpression
		{
			public QueueLengthStatsExpression (QueueLengthStatsBlock block)
			{
				// The cast throws InvalidCastException unless the entity's instance implements
				// IBlockStart.
				this.Source = (IBlockStart) block.StorageEntity.CreateInstance ();
			}

			public QueueLengthStatsExpression (QueueLengthStatsBlock block, CodeExpression[] arguments)
			{
				this.Source = (IBlockStart) block.StorageEntity.CreateInstanceWith (arguments);
			}

			public virtual CodeExpression GetValueExpression ()
			{
				// Only the value expression is given here. This class derives from
				// CodeBuilderStatsBase, not ArgumentExpression.
				return QueueLengthStatsHelpers.GetQueueLengthStats (this.Source);
			}
		}
	}
}
