using System.Diagnostics;
using BlockExpressions;
using Blocks;
using Errors;
using Expressions;
using TypedExpressions;
using Model;
using Operands;
using StreamAndUnlinkExpressions;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content utilisation statistics.
	/// </summary>
	public class ContentUtilisationStatsFunction : ExpressionTranslator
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
		public ContentUtilisationStatsFunction (Operand storageEntity)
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
			Trace.Assert(!context.GetSpace ().IsTransactSpace () || context.GetSpace ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
			// Precondition: the space is not transact, or it is a nested sub-space. The initial
			// statistics are an empty block with the single value 0 added.
			return new IntTimingStatsAddBlock(new EmptyBlock (), new IntConstantExpression (0)).Translate (context);
		}

		/// <summary>
		/// Return the corresponding unit for the specified transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The corresponding unit.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			Trace.Assert(!context.GetSpace ().IsTransactSpace () || context.GetSpace ().IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
			EvalContext unit;
			Space space = context.GetSpace ();
			// This counter is separate for this class, and the first call yields
			// (storage-content-utilisation-stats-0).
			long id = counter++;
			
			// The derived space is built on the current space, and its context carries a (value)
			// variable.
			unit = new DerivedSpace(space, "(storage-content-utilisation-stats-" + id + ")").CreateContext ().WithVariable ("(value)");
			context.GetNestedContexts ().Add (unit);
			// Passivate precedes the statistics query in the unit.
			unit.Append(ScalarKind.Passivate);
			unit.Append(new StorageContentUtilisationStats(this.StorageEntity));
			return new ExpressionWrapper(unit);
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
