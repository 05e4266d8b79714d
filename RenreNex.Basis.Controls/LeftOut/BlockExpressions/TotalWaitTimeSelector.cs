using App.Expressions;
using Errors;
using Expressions;
using Model;
using Operands;
using Blocks;

namespace BlockExpressions
{
	/// <summary>
	/// This expression function returns the storage total wait time.
	/// </summary>
	public class TotalWaitTimeSelector : ExpressionTranslator
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public TotalWaitTimeSelector (Operand storageEntity)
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
        // IsTransactSpace is tested first, so a space reporting both kinds takes
        // TotalWaitTimeBlock. A nested, non-transact space gets an error operand, returned rather
        // than thrown, and the rest go to TotalWaitTimeFunction.
        if (context.GetSpace ().IsTransactSpace ())
          return new TotalWaitTimeBlock (this.StorageEntity).Compile (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.totalWaitTime function cannot be nested within block computation");
        else
          return new TotalWaitTimeFunction (this.StorageEntity).Compile (context);
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
        // This routes as Compile does, with each branch compiled in nested form.
        if (context.GetSpace ().IsTransactSpace ())
          return new TotalWaitTimeBlock (this.StorageEntity).CompileNested (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.totalWaitTime function cannot be nested within block computation");
        else
          return new TotalWaitTimeFunction (this.StorageEntity).CompileNested (context);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.totalWaitTime(" + this.StorageEntity + ")";
		}		
	}
}
