using System.CodeDom;
using System.Diagnostics;
using Blocks;
using CodeGeneration;
using Errors;
using Expressions;
using Helpers;
using Model;
using Operands;
using Values;

namespace App.Expressions
{
	/// <summary>
	/// This expression returns the storage content statistics within the transaction computation.
	/// </summary>
	public class ContentStatsBlock : ComputedExpression
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public ContentStatsBlock (Operand storageEntity)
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
			// Precondition: the space is a transact space. The quoted text is what Trace.Assert
			// reports when it is not.
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// The initial statistics are built by adding the capacity to an empty block, so the
			// capacity is the only value they start from.
			return new IntTimingStatsAddBlock (new EmptyBlock (), new CapacityBlock (this.StorageEntity)).Translate (context);
		}

		/// <summary>
		/// Compile the expression within the transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The compiled operand.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// Only the nested path keeps a ContentStatsBlock, whose value expression reads the
			// statistics of the live storage.
			return new ContentStatsBlock (this.StorageEntity.CompileNested (context));
		}

		/// <summary>
		/// Return the output type.
		/// </summary>
		/// <returns>The output type.</returns>
		public override TypeRef OutputType ()
		{
			// The result type is IntTimingStats, not Int, whereas the scalar queries return Int.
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
			// A non-storage entity stops compilation with an error tied to the entity operand.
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
			// The script calls StorageContentStatsBlockExpression. The doubled braces are literal
			// braces for string.Format.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageContentStatsBlockExpression (r));\n}})", this.StorageEntity.BindScript (simulationName));
		}

		/// <summary>
		/// Create a value expression.
		/// </summary>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstance ()
		{
			return new ContentStatsExpression (this);
		}

		/// <summary>
		/// Create a value expression with the specified arguments.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstanceWith (CodeExpression[] arguments)
		{
			return new ContentStatsExpression (this, arguments);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.contentStats(" + this.StorageEntity + ")";
		}

		/// <summary>
		/// The value expression of the storage content statistics.
		/// </summary>
		protected class ContentStatsExpression : CodeBuilderStatsBase, ValueExpression
		{
			public ContentStatsExpression (ContentStatsBlock block)
			{
				// This cast throws InvalidCastException when the entity's instance is not an
				// IBlockStart.
				this.Source = (IBlockStart) block.StorageEntity.CreateInstance ();
			}

			public ContentStatsExpression (ContentStatsBlock block, CodeExpression[] arguments)
			{
				this.Source = (IBlockStart) block.StorageEntity.CreateInstanceWith (arguments);
			}

			public virtual CodeExpression GetValueExpression ()
			{
				// Only the value expression is defined here. This class derives from
				// CodeBuilderStatsBase rather than ArgumentExpression.
				return ContentStatsHelpers.GetContentStats (this.Source);
			}
		}
	}
}
