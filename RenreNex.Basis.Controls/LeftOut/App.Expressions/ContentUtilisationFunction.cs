using System.Diagnostics;
using BlockExpressions;
using Expressions;
using TypedExpressions;
using Model;
using Operands;
using StreamAndUnlinkExpressions;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content utilisation.
	/// </summary>
	public class ContentUtilisationFunction : ExpressionTranslator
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
		public ContentUtilisationFunction (Operand storageEntity)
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

			// Precondition: the space is not transact, or it is a nested sub-space. The plain
			// compile gives the initial utilisation, which is the constant 0.
			return new IntConstantExpression (0).Translate (context);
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
			// The static counter is separate for this class and starts at 0, so the first space is
			// named (storage-content-utilisation-0).
			long id = counter++;

			// The derived space extends the current space, and its context declares a (value)
			// variable.
			unit = new DerivedSpace (space, "(storage-content-utilisation-" + id + ")").CreateContext ().WithVariable ("(value)");
			context.GetNestedContexts ().Add (unit);
			// Passivate is appended ahead of the utilisation query, which fixes their order in the
			// unit.
			unit.Append (ScalarKind.Passivate);
			unit.Append (new StorageContentUtilisation (this.StorageEntity));
			return new ExpressionWrapper (unit);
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
