using Errors;
using Expressions;
using Model;
using Operands;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content utilisation statistics.
	/// </summary>
	public class ContentUtilisationStatsSelector : ExpressionTranslator
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public ContentUtilisationStatsSelector (Operand storageEntity)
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
        // The transact test runs first, so a space that is both transact and nested goes to
        // ContentUtilisationStatsBlock. A nested, non-transact space yields a returned error
        // operand, not a thrown exception.
        if (context.GetSpace ().IsTransactSpace ())
          return new ContentUtilisationStatsBlock (this.StorageEntity).Compile (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.contentUtilisationStats function cannot be nested within block computation");
        else
          return new ContentUtilisationStatsFunction (this.StorageEntity).Compile (context);
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
        // This is the same routing as Compile, but every branch compiles in nested form.
        if (context.GetSpace ().IsTransactSpace ())
          return new ContentUtilisationStatsBlock (this.StorageEntity).CompileNested (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.contentUtilisationStats function cannot be nested within block computation");
        else
          return new ContentUtilisationStatsFunction (this.StorageEntity).CompileNested (context);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.contentUtilisationStats(" + this.StorageEntity + ")";
		}		
	}
}
