using Errors;
using Expressions;
using Model;
using Operands;

namespace BlockExpressions
{
	/// <summary>
	/// This expression function returns the storage use counter.
	/// </summary>
	public class UseCountSelector : ExpressionTranslator
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public UseCountSelector (Operand storageEntity)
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
        // The transact test comes first, so a space that is both transact and nested takes
        // UseCountBlock. A nested, non-transact space gets a returned error operand, and other
        // spaces take UseCountFunction.
        if (context.GetSpace ().IsTransactSpace ())
          return new UseCountBlock (this.StorageEntity).Compile (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.useCount function cannot be nested within block computation");
        else
          return new UseCountFunction (this.StorageEntity).Compile (context);
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
        // This is the same routing as Compile, with every branch continuing in nested form.
        if (context.GetSpace ().IsTransactSpace ())
          return new UseCountBlock (this.StorageEntity).CompileNested (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.useCount function cannot be nested within block computation");
        else
          return new UseCountFunction (this.StorageEntity).CompileNested (context);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.useCount(" + this.StorageEntity + ")";
		}		
	}
}
