using System.Diagnostics;
using BlockExpressions;
using Blocks;
using Errors;
using Expressions;
using Model;
using Operands;
using StreamAndUnlinkExpressions;

namespace App.Expressions
{
	/// <summary>
	/// This expression function returns the storage content statistics.
	/// </summary>
	public class ContentStatsFunction : ExpressionTranslator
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
		public ContentStatsFunction (Operand storageEntity)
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
			// statistics start from the capacity added to an empty block.
			return new IntTimingStatsAddBlock(new EmptyBlock (), new CapacityBlock (this.StorageEntity)).Translate (context);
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
			// This counter is separate from the other classes' counters, and the first call yields
			// (storage-content-stats-0).
			long id = counter++;
			
			// The derived space is built on the current space, and its context declares a (value)
			// variable.
			unit = new DerivedSpace(space, "(storage-content-stats-" + id + ")").CreateContext ().WithVariable ("(value)");
			context.GetNestedContexts ().Add (unit);
			// Passivate goes in before the statistics query, so the unit holds them in that order.
			unit.Append(ScalarKind.Passivate);
			unit.Append(new StorageContentStats(this.StorageEntity));
			return new ExpressionWrapper(unit);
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
