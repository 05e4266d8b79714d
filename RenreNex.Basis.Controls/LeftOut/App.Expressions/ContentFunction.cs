using System.Diagnostics;
using BlockExpressions;
using Expressions;
using Model;
using Operands;
using StreamAndUnlinkExpressions;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content.
	/// </summary>
	public class ContentFunction : ExpressionTranslator
	{
		/// <summary>
		/// The counter used to make unique space names.
		/// </summary>
		private static long counter;

		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public ContentFunction (Operand storageEntity)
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
			Trace.Assert (!context.GetSpace ().IsTransactSpace () || context.GetSpace ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

			// Precondition: the space is not transact unless it is also a nested sub-space. The
			// plain compile gives the initial content, which is the capacity.
			return new CapacityBlock (this.StorageEntity).Compile (context);
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			Trace.Assert (!context.GetSpace ().IsTransactSpace () || context.GetSpace ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

			EvalContext unit;
			Space space = context.GetSpace ();
			// The static counter starts at 0 and is separate for each class. The first call
			// therefore names its space (storage-content-0) and the second (storage-content-1).
			long id = counter++;

			// The derived space is built on the current space, and its context declares a (value)
			// variable.
			unit = new DerivedSpace (space, "(storage-content-" + id + ")").CreateContext ().WithVariable ("(value)");
			context.GetNestedContexts ().Add (unit);
			// Passivate is appended before the content query, so the derived unit holds them in
			// that order.
			unit.Append (ScalarKind.Passivate);
			unit.Append (new StorageContent (this.StorageEntity));
			return new ExpressionWrapper (unit);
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
