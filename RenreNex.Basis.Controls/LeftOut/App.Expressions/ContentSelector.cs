using Errors;
using Expressions;
using Model;
using Operands;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content.
	/// </summary>
	public class ContentSelector : ExpressionTranslator
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public ContentSelector (Operand storageEntity)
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
        // IsTransactSpace is tested first, so a space that is also a nested sub-space takes the
        // block form. A nested sub-space that is not transact gets an error operand, which is
        // returned rather than thrown. Every other space compiles the function form.
        if (context.GetSpace ().IsTransactSpace ())
          return new ContentBlock (this.StorageEntity).Compile (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.content function cannot be nested within block computation");
        else
          return new ContentFunction (this.StorageEntity).Compile (context);
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
        // This uses the same routing as Compile, but each branch goes on with the nested
        // compilation.
        if (context.GetSpace ().IsTransactSpace ())
          return new ContentBlock (this.StorageEntity).CompileNested (context);
        else if (context.GetSpace ().IsNestedTransactSubSpace ())
          return new ComputationException ("The Storage.content function cannot be nested within block computation");
        else
          return new ContentFunction (this.StorageEntity).CompileNested (context);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.content(" + this.StorageEntity + ")";
		}		
	}
}
