using Errors;
using Expressions;
using Model;
using Operands;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content statistics.
	/// </summary>
	public class ContentStatsSelector : ExpressionTranslator
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ContentStatsSelector (Operand storageEntity)
		{			
			this.StorageEntity = storageEntity;
		}
		
		/// <summary>
		/// Return the corresponding unit.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand Compile (EvalContext context)
		{
			// The transact test comes first, so a space that is both transact and a nested
			// sub-space goes to ContentStatsBlock.
			if (context.GetSpace ().IsTransactSpace ())
			{
				return new ContentStatsBlock(this.StorageEntity).Compile (context);
			}
			else if (context.GetSpace ().IsNestedTransactSubSpace ())
			{
				// A nested, non-transact space cannot use this function. The error is returned as
				// the operand instead of being thrown.
				return new ComputationException ("The Storage.contentStats function cannot be nested within block computation");
			}
			else
			{
				// Outside every transact space, the function form supplies the statistics.
				return new ContentStatsFunction(this.StorageEntity).Compile (context);
			}
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			if (context.GetSpace ().IsTransactSpace ())
			{
				return new ContentStatsBlock(this.StorageEntity).CompileNested (context);
			}
			else if (context.GetSpace ().IsNestedTransactSubSpace ())
			{
				return new ComputationException ("The Storage.contentStats function cannot be nested within block computation");
			}
			else
			{
				return new ContentStatsFunction(this.StorageEntity).CompileNested (context);
			}
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.contentStats(" + this.StorageEntity + ")";
		}		
	}
}
