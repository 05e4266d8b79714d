using Errors;
using Expressions;
using Model;
using Operands;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content utilisation.
	/// </summary>
	public class ContentUtilisationSelector : ExpressionTranslator
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public ContentUtilisationSelector (Operand storageEntity)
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
        // IsTransactSpace wins over IsNestedTransactSubSpace, so a space reporting both takes the
        // block form. A nested, non-transact space gets a returned error operand, and all others
        // take the function form.
        if (context.GetSpace ().IsTransactSpace ())
          return new ContentUtilisationBlock (this.StorageEntity).Compile (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.contentUtilisation function cannot be nested within block computation");
        else
          return new ContentUtilisationFunction (this.StorageEntity).Compile (context);
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
        // This routes like Compile, but each branch continues with the nested compilation.
        if (context.GetSpace ().IsTransactSpace ())
          return new ContentUtilisationBlock (this.StorageEntity).CompileNested (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.contentUtilisation function cannot be nested within block computation");
        else
          return new ContentUtilisationFunction (this.StorageEntity).CompileNested (context);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.contentUtilisation(" + this.StorageEntity + ")";
		}		
	}
}
