using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using App.CodeGeneration;
using App.Facility;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Represents a block of type ProcessorBlock.preempt.
	/// </summary>
	public class PreemptBlock : ComputeNodeBase
	{
		private readonly DataUnit Position;
		private readonly Expression facility;
		private readonly Expression priorityMode;
		private readonly Expression removalMode;
		private readonly Expression transferRef;
		private readonly String transactKey;

		/// <summary>
		/// Constructs a new block.
		/// </summary>
		/// <param name="position">The position of the block</param>
		/// <param name="facility">the facility</param>
		/// <param name="priorityMode">a boolean value which indicates whether jobs with higher priorities preempt jobs with lower priorities.</param>
		/// <param name="removalMode">a boolean value which indicates whether removes or transfers the preempted job after service is interrupted.</param>
		/// <param name="transfer">the block transferring the preempted transacts</param>
		/// <param name="transactKey">the transact key</param>
		protected PreemptBlock(DataUnit position, Expression facility, Expression priorityMode, Expression removalMode, Expression transfer, String transactKey)
		{
			// The protected constructors record the unit the block is bound to, which
			// GetStatements checks.
			this.Position = position; this.facility = facility; this.priorityMode = priorityMode; this.removalMode = removalMode; this.transferRef = transfer; this.transactKey = transactKey;
		}
		
		/// <summary>
		/// Constructs a new block.
		/// </summary>
		/// <param name="position">The position of the block</param>
		/// <param name="facility">the facility</param>
		/// <param name="priorityMode">a boolean value which indicates whether jobs with higher priorities preempt jobs with lower priorities.</param>
		/// <param name="removalMode">a boolean value which indicates whether removes or transfers the preempted job after service is interrupted.</param>
		protected PreemptBlock(DataUnit position, Expression facility, Expression priorityMode, Expression removalMode)
		{
			// Without a transfer the key is null too. Every method treats a null transferRef as
			// the form without a transfer.
			this.Position = position; this.facility = facility; this.priorityMode = priorityMode; this.removalMode = removalMode; this.transferRef = null; this.transactKey = null;
		}
		
		/// <summary>
		/// Constructs a new block.
		/// </summary>
		/// <param name="facility">the facility</param>
		/// <param name="priorityMode">a boolean value which indicates whether jobs with higher priorities preempt jobs with lower priorities.</param>
		/// <param name="removalMode">a boolean value which indicates whether removes or transfers the preempted job after service is interrupted.</param>
		/// <param name="transfer">the block transferring the preempted transacts</param>
		/// <param name="transactKey">the transact key</param>
		public PreemptBlock(Expression facility, Expression priorityMode, Expression removalMode, Expression transfer, String transactKey)
		{
			this.Position = null; this.facility = facility; this.priorityMode = priorityMode; this.removalMode = removalMode; this.transferRef = transfer; this.transactKey = transactKey;
		}
		
		/// <summary>
		/// Constructs a new block.
		/// </summary>
		/// <param name="facility">the facility</param>
		/// <param name="priorityMode">a boolean value which indicates whether jobs with higher priorities preempt jobs with lower priorities.</param>
		/// <param name="removalMode">a boolean value which indicates whether removes or transfers the preempted job after service is interrupted.</param>
		public PreemptBlock(Expression facility, Expression priorityMode, Expression removalMode)
		{
			this.Position = null; this.facility = facility; this.priorityMode = priorityMode; this.removalMode = removalMode; this.transferRef = null; this.transactKey = null;
		}
		
		/// <summary>
		/// Delegates to the expression builder.
		/// </summary>
		public override CodeGenerator Append(DataUnit unit)
		{
			return new ExpressionBuilder().Append(unit);
		}
		
		/// <summary>
		/// Creates a copy of the block bound to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend(DataUnit unit)
		{
			// Each expression argument is rebound to the unit through Gradient. The transact key
			// is a plain string and passes through unchanged. The null check keeps the form
			// without a transfer from calling Gradient on a null reference.
			if (this.transferRef == null)
				return new PreemptBlock(unit, this.facility.Gradient(unit), this.priorityMode.Gradient(unit), this.removalMode.Gradient(unit));
			return new PreemptBlock(unit, this.facility.Gradient(unit), this.priorityMode.Gradient(unit), this.removalMode.Gradient(unit), this.transferRef.Gradient(unit), this.transactKey);
		}
		
		/// <summary>
		/// Checks the argument types without reporting errors.
		/// </summary>
		public override Marker ToDescriptor()
		{
			// This uses Simplify and RefInner1, so a bad argument yields the error type instead of
			// an exception. Its checks must stay identical to those of ToReference, or the two
			// paths will disagree.
			return
				(this.transferRef == null) ?
				new Marker(this.RefInner1(this.facility.Simplify().Options(), this.priorityMode.Simplify().Options(), this.removalMode.Simplify().Options(), null)) :
				new Marker(this.RefInner1(this.facility.Simplify().Options(), this.priorityMode.Simplify().Options(), this.removalMode.Simplify().Options(), this.transferRef.Simplify().Options()));
		}
		
		/// <summary>
		/// Checks the argument types and reports an error on failure.
		/// </summary>
		public override Marker ToReference()
		{
			return
				(this.transferRef == null) ?
				new Marker(this.RefInner2(this.facility.Normalize().Options(), this.priorityMode.Normalize().Options(), this.removalMode.Normalize().Options(), null)) :
				new Marker(this.RefInner2(this.facility.Normalize().Options(), this.priorityMode.Normalize().Options(), this.removalMode.Normalize().Options(), this.transferRef.Normalize().Options()));
		}
		
		/// <summary>
		/// Returns the error type if any argument has an unexpected type.
		/// </summary>
		private TypeMask RefInner1(TypeMask facility, TypeMask priorityMode, TypeMask removalMode, TypeMask transfer)
		{
			// Checks run in argument order, and the first failure decides the result. The facility
			// must be looped with a full or optional qualifier. priorityMode and removalMode must
			// be optional, and transfer is checked only when present.
			if (!TypeMask.IsLooped(facility) || !(Qualifier.IsFull(facility.GetQualifier()) || Qualifier.IsOptional(facility.GetQualifier())))
				return CounterDefaults.Error;
			if (!TypeMask.IsOptional(priorityMode))
				return CounterDefaults.Error;
			if (!TypeMask.IsOptional(removalMode))
				return CounterDefaults.Error;
			if (transfer != null && !TypeMask.IsAligned(transfer))
				return CounterDefaults.Error;
			
			return TypeMask.TaggedOptional;
		}
		
		/// <summary>
		/// Throws an exception if any argument has an unexpected type.
		/// </summary>
		private TypeMask RefInner2(TypeMask facility, TypeMask priorityMode, TypeMask removalMode, TypeMask transfer)
		{
			// These are the same checks in the same order as RefInner1. Each failure throws with
			// the offending expression, so the error points at that argument.
			if (!TypeMask.IsLooped(facility) || !(Qualifier.IsFull(facility.GetQualifier()) || Qualifier.IsOptional(facility.GetQualifier())))
				throw new InvalidTermException(this.facility, "Expected the facility entity");
			if (!TypeMask.IsOptional(priorityMode))
				throw new InvalidTermException(this.priorityMode, "Expected the priorityMode parameter to be a boolean expression");
			if (!TypeMask.IsOptional(removalMode))
				throw new InvalidTermException(this.removalMode, "Expected the removalMode parameter to be a boolean expression");
			if (transfer != null && !TypeMask.IsAligned(transfer))
				throw new InvalidTermException(this.transferRef, "Expected the block chain expression to transfer transacts");
			
			return TypeMask.TaggedOptional;
		}
		
		/// <summary>
		/// Produce a simple translated code without almost any checking whether
		/// the expression is correct semantically.
		/// </summary>
		/// <param name="m">a translation mode</param>
		public override String Translate(String m)
		{
			if (transferRef != null)
			{
				// String.Format keeps a brace only where it is doubled. {0} to {3} are the
				// described arguments, bound in the order facility, priorityMode, removalMode,
				// transfer. {4} is the transact key, inserted as given rather than described.
				String SClosureCode = "simulation.Bind({0}, function(r) {{\n  return simulation.Bind({1}, function(m1) {{\n    return simulation.Bind({2}, function(m2) {{\n      return simulation.Bind({3}, function(b) {{\n        return simulation.Return (TranslationOptionModule.PreemptBlockViaTransfer(r, m1, m2, b, {4}));\n      }})\n    }})\n  }})\n}})";
				return String.Format(SClosureCode,
					new String[] { facility.Describe(m), priorityMode.Describe(m), removalMode.Describe(m), transferRef.Describe(m), transactKey });
			}
			else
			{
				// This is the same nesting without the transfer bind. The template has only three
				// placeholders, so String.Format would silently ignore any extra argument passed
				// here.
				String SCodeText="simulation.Bind({0}, function(r) {{\n  return simulation.Bind({1}, function(m1) {{\n    return simulation.Bind({2}, function(m2) {{\n      return simulation.Return (TranslationOptionModule.PreemptBlock(r, m1, m2));\n    }})\n  }})\n}})";
				return String.Format(SCodeText,
					new String[] { facility.Describe(m), priorityMode.Describe(m), removalMode.Describe(m) });
			}
		}
		
		/// <summary>
		/// Return a code generator for the block.
		/// </summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes model)
		{
			return new PreemptGenerator(this, model);
		}
		
		/// <summary>
		/// Return a code generator for the block with the specified indices.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes model, CodeExpression[] indices)
		{
			return new PreemptGenerator(this, model, indices);
		}
		
		/// <summary>
		/// Emits nothing.
		/// </summary>
		public override void EmitMember(CodeTypeMemberCollection codeModel, SimulationCodeTypes model, CodeGenOptions options)
		{
		}
		
		/// <summary>
		/// Emits nothing.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection codeModel, SimulationCodeTypes model, CodeGenOptions options)
		{
		}
		
		/// <summary>
		/// Emits nothing.
		/// </summary>
		public override void EmitStatementsAt(CodeStatementCollection codeModel, SimulationCodeTypes model, CodeGenOptions options, int i)
		{
		}
		
		/// <summary>
		/// Emits nothing.
		/// </summary>
		public override void EmitInitialization(CodeStatementCollection codeModel, SimulationCodeTypes model, CodeGenOptions options)
		{
		}
		
		/// <summary>
		/// Emits nothing.
		/// </summary>
		public override void EmitFinalization(CodeStatementCollection codeModel, SimulationCodeTypes model, CodeGenOptions options)
		{
		}
		
		/// <summary>
		/// Get the basic simulation block.
		/// </summary>
		/// <returns>The simulation block</returns>
		public override Expression GetStatements()
		{
			// A block bound to an initialization unit becomes an identity block, so no preemption
			// is built for that unit. The public constructors leave Position null, so those blocks
			// always get the runtime preempt block.
			if (Position == null || !Position.IsInitUnit()) {
				if (transferRef == null) {
					return new global::App.Streams.PreemptBlock (this.facility, this.priorityMode, this.removalMode);
				} else {
					return new global::App.Streams.PreemptBlock (this.facility, this.priorityMode, this.removalMode, this.transferRef, this.transactKey);
				}
			} else {
				return new IdentityBlock ();
			}
		}
		
		/// <summary>
		/// Return a string that represents the current object.
		/// </summary>
		public override String ToString()
		{
			if (transferRef == null) {
				// The transfer form also prints the chain and the transact key, so the two
				// variants print differently.
				return "Block.preempt(" + facility + ", priorityMode=" + priorityMode + ", removalMode=" + removalMode + ")";
			} else {
				return "Block.preempt(" + facility + ", priorityMode=" + priorityMode + ", removalMode=" + removalMode + ", transfer(" + transferRef + ") via transact." + transactKey + ")";
			}
		}
		
		/// <summary>
		/// Generates the code that creates the preempt block.
		/// </summary>
		protected class PreemptGenerator : ISubtractOperator, ICodeGenerator
		{
			private readonly IDivideOperator facility;
			private readonly IRoundOperator priorityMode;
			private readonly IRoundOperator removalMode;
			private readonly ISubtractOperator transferRef;
			private readonly String transactKey;
			
			public PreemptGenerator(PreemptBlock block, SimulationCodeTypes model)
			{
				// Each cast throws InvalidCastException if the argument's generator does not
				// implement the expected operator interface.
				this.facility = (IDivideOperator)block.facility.CreateExpression(model);
				this.priorityMode = (IRoundOperator)block.priorityMode.CreateExpression(model);
				this.removalMode = (IRoundOperator)block.removalMode.CreateExpression(model);
				this.transferRef = block.transferRef != null ? (ISubtractOperator)block.transferRef.CreateExpression(model) : null;
				// The key is kept only together with a transfer generator, so Render never sees a
				// key without a transfer chain.
				this.transactKey = block.transferRef != null ? block.transactKey : null;
			}
			
			public PreemptGenerator(PreemptBlock block, SimulationCodeTypes model, CodeExpression[] indices)
			{
				// The indexed form passes the same indices to every argument, so all of them are
				// rendered for the same element.
				this.facility = (IDivideOperator)block.facility.CreateIndexedExpression(model, indices);
				this.priorityMode = (IRoundOperator)block.priorityMode.CreateIndexedExpression(model, indices);
				this.removalMode = (IRoundOperator)block.removalMode.CreateIndexedExpression(model, indices);
				this.transferRef = block.transferRef != null ? (ISubtractOperator)block.transferRef.CreateIndexedExpression(model, indices) : null;
				this.transactKey = block.transferRef != null ? block.transactKey : null;
			}
			
			/// <summary>
			/// Produce a code snippet.
			/// </summary>
			public virtual CodeExpression Render(SimulationCodeTypes model)
			{
				// The builder is chosen by whether a transfer generator exists, matching the two
				// Translate templates.
				if (transferRef == null)
					return PreemptMapBuilder.CreatePreemptMapExpression(model, facility, priorityMode, removalMode);
				return PreemptMapBuilder.CreatePreemptMapViaTransferExpression(model, facility, priorityMode, removalMode, transferRef, transactKey);
			}
		}
	}
}
