/*
 * Builds the translation-tree nodes for a conveyor described by a B.BlockDescriptor: the conveyor
 * value itself, three synchronizer steps (inflow, leakage, commit) and four flow values (max
 * inflow, outflow, overflow, leakage flow), each tied to its own evaluation unit taken from the
 * shared descriptor. Generate or Instantiate resolves the descriptor and returns a fresh node,
 * while GenerateChained or Bind reuse the current descriptor and return the same instance. Both
 * record which units each unit depends on, giving the chain conveyor, inflow sync, leakage sync,
 * commit sync, then outflow, overflow and leakage flow. Status checks follow that chain, and all
 * code emission is forwarded to ConveyorEmitter and its nested emitters.
 */
namespace App.Translation
{
	using System;
	using System.CodeDom;

	/// <summary>
	/// Represents a numeric conveyor element constructor.
	/// </summary>
	public partial class ConveyorBlock : global::Translation.ComputationBase
	{
		protected partial class ConveyorReference : global::Translation.CellValue, global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Index expressions for an element reference, or null for a reference to the whole
			/// conveyor; which one you get depends on the constructor used.
			/// </summary>
			private System.CodeDom.CodeExpression[] indices;
			/// <summary>
			/// The block whose descriptor feeds every emitted expression; owner.descr is read again
			/// on each call rather than cached in this reference.
			/// </summary>
			private global::App.Translation.ConveyorBlock owner;
			/// <summary>
			/// Chains to the two-argument constructor with null indices, so IsIndexed is false and
			/// every emitter call takes the unindexed overload.
			/// </summary>
			public ConveyorReference (ConveyorBlock owner) : this (owner, (CodeExpression[])null)
			{
			}

			/// <summary>
			/// Stores both arguments as given; nothing checks that the number of indices matches
			/// the conveyor's dimension.
			/// </summary>
			public ConveyorReference (ConveyorBlock owner, CodeExpression[] indices) 
			{
				this.owner = owner;
				this.indices = indices;
			}

			private bool IsIndexed () 
			{
				// Both conditions must hold: indices were supplied and the conveyer's dimension
				// defines an Index. When indices is null the && stops early and the conveyer is
				// never consulted. When the dimension has no Index, supplied indices are ignored
				// and the unindexed emitter overload is used.
				return this.indices != null && this.owner.descr.Conveyer ().Dimension ().Index () != null;
			}

			/// <summary>
			/// Value, assign and address forms all follow one pattern: IsIndexed picks the
			/// ConveyorEmitter overload, which always gets the owner's descriptor and, only in the
			/// indexed case, the stored indices.
			/// </summary>
			public virtual CodeExpression ValueExpression6 ()
			{
				if (!this.IsIndexed ())
					return global::c.ConveyorEmitter.CreateValue (this.owner.descr);
				else
					return global::c.ConveyorEmitter.CreateValue (this.indices, this.owner.descr);
			}

			/// <summary>
			/// Same overload choice as ValueExpression6, but builds the assignment form through
			/// ConveyorEmitter.CreateAssign.
			/// </summary>
			public virtual CodeExpression AssignExpression ()
			{
				if (!this.IsIndexed ())
					return global::c.ConveyorEmitter.CreateAssign (this.owner.descr);
				else
					return global::c.ConveyorEmitter.CreateAssign (this.indices, this.owner.descr);
			}

			/// <summary>
			/// Same overload choice again, building the address form through
			/// ConveyorEmitter.CreateAddress.
			/// </summary>
			public virtual CodeExpression AddressExpression ()
			{
				if (!this.IsIndexed ())
					return global::c.ConveyorEmitter.CreateAddress (this.owner.descr);
				else
					return global::c.ConveyorEmitter.CreateAddress (this.indices, this.owner.descr);
			}

			/// <summary>
			/// ReferenceFirst through ReferenceFourth map in order to the MaxInflow, Outflow,
			/// Overflow and LeakageFlow units of the owner's descriptor. Each goes through
			/// ReferenceTo, so each carries this reference's indices.
			/// </summary>
			public CodeExpressions.ValueExpression ReferenceFirst ()
			{
				// Throws InvalidOperationException when the descriptor has no MaxInflow unit,
				// which SyncInflowBlock treats as optional by null-checking it.
				return ReferenceTo (this.owner.descr.MaxInflow ());
			}

			public CodeExpressions.ValueExpression ReferenceSecond ()
			{
				return ReferenceTo (this.owner.descr.Outflow ());
			}

			public CodeExpressions.ValueExpression ReferenceThird ()
			{
				return ReferenceTo (this.owner.descr.Overflow ());
			}

			public CodeExpressions.ValueExpression ReferenceFourth ()
			{
				return ReferenceTo (this.owner.descr.LeakageFlow ());
			}

			/// <summary>
			/// Builds a reference to the node of the given unit, so a conveyor reference can be
			/// turned into a reference to one of the conveyor's flow values.
			/// </summary>
			private CodeExpressions.ValueExpression ReferenceTo (ExpressionSemantics.EvalContext unit) 
			{
				if (unit != null) {
					// Picks the plain or indexed node reference only by whether indices were
					// supplied.
					if (this.indices == null)
						return unit.Node ().CreateReference ();
					else
						return unit.Node ().CreateIndexedReference (this.indices);
				} else {
					// A null unit means the descriptor lacks that part; the exception carries no
					// message, so the stack trace is the only clue to which Reference method
					// failed.
					throw new InvalidOperationException ();
				}
			}
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="descr">An input description of the port.</param>
		public ConveyorBlock (B.BlockDescriptor descr)
		{
			this.descr = descr;
			// The handle is built once from the constructor's descriptor. ResolveTargetEntity and
			// ResolveSourceEntity then wrap it in the TypeRef they return.
			this.handle = new global::C.BlockHandle (descr);
		}

		/// <summary>
		/// Produces a new conveyor node for the resolved descriptor and leaves this instance
		/// unchanged; all dependency registration lands on the resolved descriptor's conveyer unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
		{
			// Resolve is called once, and its result serves the assertion, every dependency
			// registration and the new node, so all of them refer to the same descriptor.
			B.BlockDescriptor idescr = this.descr.Resolve ();

			// The caller must pass the resolved descriptor's conveyer unit. The check is a
			// Trace.Assert, which is compiled in only when TRACE is defined.
			System.Diagnostics.Trace.Assert (
				unit == idescr.Conveyer (),
				"unit == idescr.Conveyer");

			// Optional inputs are registered only when present; the two required inputs after them
			// are added unconditionally.
			if (idescr.FirstOptionalInput () != null)
				idescr.Conveyer ().Dependencies ().Add (idescr.FirstOptionalInput ());

			if (idescr.SecondOptionalInput () != null)
				idescr.Conveyer ().Dependencies ().Add (idescr.SecondOptionalInput ());

			idescr.Conveyer ().Dependencies ().Add (idescr.FirstInput ());
			idescr.Conveyer ().Dependencies ().Add (idescr.SecondInput ());

			// Unlike GenerateChained, no dependents are recorded here, and the result is a new
			// instance rather than this.
			return new ConveyorBlock (idescr);
		}

		/// <summary>
		/// Registers dependencies on this instance's own descriptor without resolving it, then
		/// returns this instance itself.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
		{
			System.Diagnostics.Trace.Assert (
				unit == this.descr.Conveyer (),
				"unit == descr.Conveyer");

			// Same conditional optional-input registration as Generate, in the same order.
			if (this.descr.FirstOptionalInput () != null)
				this.descr.Conveyer ().Dependencies ().Add (this.descr.FirstOptionalInput ());

			if (this.descr.SecondOptionalInput () != null)
				this.descr.Conveyer ().Dependencies ().Add (this.descr.SecondOptionalInput ());

			this.descr.Conveyer ().Dependencies ().Add (this.descr.FirstInput ());
			this.descr.Conveyer ().Dependencies ().Add (this.descr.SecondInput ());

			// Records the three synchronizer units as dependents of the conveyer by their Key. The
			// dependency lists, by contrast, hold the unit objects themselves.
			this.descr.Conveyer ().Dependents ().Add (this.descr.SyncInflow ().Key ());
			this.descr.Conveyer ().Dependents ().Add (this.descr.SyncLeakage ().Key ());
			this.descr.Conveyer ().Dependents ().Add (this.descr.SyncCommit ().Key ());

			return this;
		}

		/// <summary>
		/// Non-throwing status probe: returns TypeRef.Unknown while any present optional input has
		/// an unknown status, and otherwise the entity type built on the handle. The required
		/// inputs are not inspected.
		/// </summary>
		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			if (this.descr.FirstOptionalInput () != null)
				if (!this.descr.FirstOptionalInput ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

			if (this.descr.SecondOptionalInput () != null)
				if (!this.descr.SecondOptionalInput ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

			return new ExpressionSemantics.TypeRef (this.handle);
		}

		/// <summary>
		/// Throwing counterpart of ResolveTargetEntity, with the same checks in the same order. An
		/// unknown optional input raises FlowException carrying that input, so when both are
		/// unknown the first optional input is the one reported.
		/// </summary>
		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			if (this.descr.FirstOptionalInput () != null)
				if (!this.descr.FirstOptionalInput ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.FirstOptionalInput ());

			if (this.descr.SecondOptionalInput () != null)
				if (!this.descr.SecondOptionalInput ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.SecondOptionalInput ());

			return new ExpressionSemantics.TypeRef (this.handle);
		}

		/// <summary>
		/// Reference to the whole conveyor. The indexed overload below passes indices through, and
		/// ConveyorReference.IsIndexed decides later whether they are used.
		/// </summary>
		public override CodeExpressions.ValueExpression CreateExpression ()
		{
			return new ConveyorBlock.ConveyorReference (this);
		}

		public override CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] indices)
		{
			return new ConveyorBlock.ConveyorReference (this, indices);
		}

		/// <summary>
		/// Each emission hook forwards to the matching ConveyorEmitter method with the shared
		/// descriptor. EmitDeclarations maps to EmitPrologue and EmitPostStatements to
		/// EmitEpilogue.
		/// </summary>
		public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
			global::c.ConveyorEmitter.EmitMembers (members, options, this.descr);
		}

		public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::c.ConveyorEmitter.EmitStatements (statements, options, this.descr);
		}

		/// <summary>
		/// The insertion index is passed through unchanged, placed before the descriptor in the
		/// emitter's argument order.
		/// </summary>
		public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
			global::c.ConveyorEmitter.EmitStatementsAt (statements, options, index, this.descr);
		}

		public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::c.ConveyorEmitter.EmitPrologue (statements, options, this.descr);
		}

		public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::c.ConveyorEmitter.EmitEpilogue (statements, options, this.descr);
		}

		/// <summary>
		/// Picks a label in priority order: first the initial-only marker, then the conveyer's name
		/// when its Kind is nonzero, and otherwise a generic placeholder.
		/// </summary>
		public override string ToString ()
		{
			if (this.descr.IsInitialOnly ())
				return "(... the initial only part of the conveyor ...)";

			if (this.descr.Conveyer ().Kind () != 0)
				return this.descr.Conveyer ().Name ();

			return "conveyor..";
		}

		/// <summary>
		/// The conveyor block converts back to a plan through its descriptor; every nested part
		/// block in this class throws NotSupportedException instead.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock ()
		{
			return this.descr.ToPlan ();
		}

		/// <summary>
		/// Represents the conveyor inflow synchronizer.
		/// </summary>
		public partial class SyncInflowBlock: global::StreamAndUnlinkExpressions.InvokeBase
		{
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="descr">An input description of the port.</param>
			public SyncInflowBlock (B.BlockDescriptor descr)
			{
				// No handle is created here: this synchronizer's status is the Action shape, not
				// the conveyor entity.
				this.descr = descr;
			}

			/// <summary>
			/// Same resolve, assert, register pattern as ConveyorBlock.Generate, applied to the
			/// SyncInflow unit; it returns a new synchronizer built on the resolved descriptor.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Instantiate (ExpressionSemantics.EvalContext unit)
			{
				B.BlockDescriptor idescr = this.descr.Resolve ();

				System.Diagnostics.Trace.Assert (
					unit == idescr.SyncInflow (),
					"unit == idescr.SyncInflow");

				// Inflow sync depends on the conveyer and ThirdInput. MaxInflow is added only when
				// the descriptor defines one, because that unit may be null.
				idescr.SyncInflow ().Dependencies ().Add (idescr.Conveyer ());
				idescr.SyncInflow ().Dependencies ().Add (idescr.ThirdInput ());

				if (idescr.MaxInflow () != null)
					idescr.SyncInflow ().Dependencies ().Add (idescr.MaxInflow ());

				return new ConveyorBlock.SyncInflowBlock (idescr);
			}

			/// <summary>
			/// Registers the same dependencies on the current descriptor without resolving it, and
			/// returns this instance; no dependents are recorded.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Bind (ExpressionSemantics.EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (
					unit == this.descr.SyncInflow (),
					"unit == descr.SyncInflow");

				this.descr.SyncInflow ().Dependencies ().Add (this.descr.Conveyer ());
				this.descr.SyncInflow ().Dependencies ().Add (this.descr.ThirdInput ());

				if (this.descr.MaxInflow () != null)
					this.descr.SyncInflow ().Dependencies ().Add (this.descr.MaxInflow ());

				return this;
			}

			/// <summary>
			/// Checks only the conveyer and then ThirdInput. It returns Unknown at the first
			/// unknown status, and otherwise the Action shape.
			/// </summary>
			public override ExpressionSemantics.TypeRef ProbeStatus ()
			{
				if (!this.descr.Conveyer ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (!this.descr.ThirdInput ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Same order as ProbeStatus, but it throws FlowException for the first unknown unit;
			/// with both unknown, the conveyer is the one reported.
			/// </summary>
			public override ExpressionSemantics.TypeRef RequireStatus ()
			{			
				if (!this.descr.Conveyer ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.Conveyer ());

				if (!this.descr.ThirdInput ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.ThirdInput ());

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Emission goes to ConveyorEmitter.InflowEmitter with the descriptor; here the hooks
			/// are named EmitPrologue and EmitEpilogue directly, matching the emitter.
			/// </summary>
			public override void EmitMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.InflowEmitter.EmitMembers (members, options, this.descr);
			}

			public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.InflowEmitter.EmitStatements (statements, options, this.descr);
			}

			public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
			{
				global::c.ConveyorEmitter.InflowEmitter.EmitStatementsAt (statements, options, index, this.descr);
			}

			public override void EmitPrologue (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.InflowEmitter.EmitPrologue (statements, options, this.descr);
			}

			public override void EmitEpilogue (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.InflowEmitter.EmitEpilogue (statements, options, this.descr);
			}
	
			public override string ToString ()
			{
				return "(... synchronizing the conveyor inflow ...)";
			}

			/// <summary>
			/// Synchronizers have no plan form, so this always throws NotSupportedException.
			/// </summary>
			public override global::ExpressionTree.Operand ToPlan ()
			{
				throw new NotSupportedException ();
			}
		}
		
		/// <summary>
		/// Represents the conveyor leakage synchronizer.
		/// </summary>
		public partial class SyncLeakageBlock: global::StreamAndUnlinkExpressions.InvokeBase
		{
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="descr">An input description of the port.</param>
			public SyncLeakageBlock (B.BlockDescriptor descr)
			{
				this.descr = descr;
			}

			/// <summary>
			/// Resolves the descriptor and asserts the unit is its SyncLeakage. Leakage sync is
			/// then made to depend on inflow sync, and on ThirdOptionalInput when that input is
			/// present.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Instantiate (ExpressionSemantics.EvalContext unit)
			{
				B.BlockDescriptor idescr = this.descr.Resolve ();

				System.Diagnostics.Trace.Assert (
					unit == idescr.SyncLeakage (),
					"unit == idescr.SyncLeakage");

				idescr.SyncLeakage ().Dependencies ().Add (idescr.SyncInflow ());

				if (idescr.ThirdOptionalInput () != null)
					idescr.SyncLeakage ().Dependencies ().Add (idescr.ThirdOptionalInput ());

				return new ConveyorBlock.SyncLeakageBlock (idescr);
			}

			/// <summary>
			/// Same registration on the unresolved descriptor; returns this instance.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Bind (ExpressionSemantics.EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (
					unit == this.descr.SyncLeakage (),
					"unit == descr.SyncLeakage");

				this.descr.SyncLeakage ().Dependencies ().Add (this.descr.SyncInflow ());

				if (this.descr.ThirdOptionalInput () != null)
					this.descr.SyncLeakage ().Dependencies ().Add (this.descr.ThirdOptionalInput ());

				return this;
			}

			/// <summary>
			/// Returns Unknown if inflow sync is unknown, or if ThirdOptionalInput exists and is
			/// unknown. An absent optional input never blocks the Action result.
			/// </summary>
			public override ExpressionSemantics.TypeRef ProbeStatus ()
			{
				if (!this.descr.SyncInflow ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (this.descr.ThirdOptionalInput () != null)
					if (!this.descr.ThirdOptionalInput ().Status ().IsKnown ())
						return global::ExpressionSemantics.TypeRef.Unknown;

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Throwing twin of ProbeStatus: FlowException names inflow sync first, then the
			/// optional input.
			/// </summary>
			public override ExpressionSemantics.TypeRef RequireStatus ()
			{			
				if (!this.descr.SyncInflow ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.SyncInflow ());

				if (this.descr.ThirdOptionalInput () != null)
					if (!this.descr.ThirdOptionalInput ().Status ().IsKnown ())
						throw new global::d.FlowException (this.descr.ThirdOptionalInput ());

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Every emission hook of this block forwards to ConveyorEmitter.LeakageEmitter with
			/// the descriptor.
			/// </summary>
			public override void EmitMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageEmitter.EmitMembers (members, options, this.descr);
			}

			public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageEmitter.EmitStatements (statements, options, this.descr);
			}

			public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
			{
				global::c.ConveyorEmitter.LeakageEmitter.EmitStatementsAt (statements, options, index, this.descr);
			}

			public override void EmitPrologue (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageEmitter.EmitPrologue (statements, options, this.descr);
			}

			public override void EmitEpilogue (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageEmitter.EmitEpilogue (statements, options, this.descr);
			}
	
			public override string ToString ()
			{
				return "(... synchronizing the conveyor leakage ...)";
			}

			public override global::ExpressionTree.Operand ToPlan ()
			{
				throw new NotSupportedException ();
			}
		}

		/// <summary>
		/// Represents the conveyor commit constructor.
		/// </summary>
		public partial class SyncCommitBlock: global::StreamAndUnlinkExpressions.InvokeBase
		{
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="descr">An input description of the port.</param>
			public SyncCommitBlock (B.BlockDescriptor descr)
			{
				this.descr = descr;
			}

			/// <summary>
			/// Commit sync depends on leakage sync, ThirdInput and FourthInput, plus
			/// ThirdOptionalInput when present. The outflow, overflow and leakage flow blocks in
			/// turn list this unit as a dependency.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Instantiate (ExpressionSemantics.EvalContext unit)
			{
				B.BlockDescriptor idescr = this.descr.Resolve ();

				System.Diagnostics.Trace.Assert (
					unit == idescr.SyncCommit (),
					"unit == idescr.SyncCommit");

				idescr.SyncCommit ().Dependencies ().Add (idescr.SyncLeakage ());
				idescr.SyncCommit ().Dependencies ().Add (idescr.ThirdInput ());
				idescr.SyncCommit ().Dependencies ().Add (idescr.FourthInput ());

				if (idescr.ThirdOptionalInput () != null)
					idescr.SyncCommit ().Dependencies ().Add (idescr.ThirdOptionalInput ());

				return new ConveyorBlock.SyncCommitBlock (idescr);
			}

			/// <summary>
			/// Registers the same four-way dependency set on the current descriptor and returns
			/// this instance.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Bind (ExpressionSemantics.EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (
					unit == this.descr.SyncCommit (),
					"unit == descr.SyncCommit");

				this.descr.SyncCommit ().Dependencies ().Add (this.descr.SyncLeakage ());
				this.descr.SyncCommit ().Dependencies ().Add (this.descr.ThirdInput ());
				this.descr.SyncCommit ().Dependencies ().Add (this.descr.FourthInput ());

				if (this.descr.ThirdOptionalInput () != null)
					this.descr.SyncCommit ().Dependencies ().Add (this.descr.ThirdOptionalInput ());

				return this;
			}

			/// <summary>
			/// Checks leakage sync, ThirdInput, FourthInput, then the optional third input, in that
			/// order. The first unknown status yields Unknown; otherwise the result is the Action
			/// shape.
			/// </summary>
			public override ExpressionSemantics.TypeRef ProbeStatus ()
			{
				if (!this.descr.SyncLeakage ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (!this.descr.ThirdInput ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (!this.descr.FourthInput ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (this.descr.ThirdOptionalInput () != null)
					if (!this.descr.ThirdOptionalInput ().Status ().IsKnown ())
						return global::ExpressionSemantics.TypeRef.Unknown;

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Same order as ProbeStatus. For example, if leakage sync and ThirdInput are known but
			/// FourthInput is not, the FlowException carries FourthInput.
			/// </summary>
			public override ExpressionSemantics.TypeRef RequireStatus ()
			{			
				if (!this.descr.SyncLeakage ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.SyncLeakage ());

				if (!this.descr.ThirdInput ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.ThirdInput ());

				if (!this.descr.FourthInput ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.FourthInput ());

				if (this.descr.ThirdOptionalInput () != null)
					if (!this.descr.ThirdOptionalInput ().Status ().IsKnown ())
						throw new global::d.FlowException (this.descr.ThirdOptionalInput ());

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Every emission hook of this block forwards to ConveyorEmitter.CommitEmitter with the
			/// descriptor.
			/// </summary>
			public override void EmitMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.CommitEmitter.EmitMembers (members, options, this.descr);
			}

			public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.CommitEmitter.EmitStatements (statements, options, this.descr);
			}

			public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
			{
				global::c.ConveyorEmitter.CommitEmitter.EmitStatementsAt (statements, options, index, this.descr);
			}

			public override void EmitPrologue (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.CommitEmitter.EmitPrologue (statements, options, this.descr);
			}

			public override void EmitEpilogue (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.CommitEmitter.EmitEpilogue (statements, options, this.descr);
			}
	
			public override string ToString ()
			{
				return "(... committing the conveyor update ...)";
			}

			public override global::ExpressionTree.Operand ToPlan ()
			{
				throw new NotSupportedException ();
			}
		}

		/// <summary>
		/// Represents the conveyor max inflow constructor.
		/// </summary>
		public partial class MaxInflowBlock: global::Translation.ComputationBase
		{
			protected partial class MaxInflowReference: global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
			{
				/// <summary>
				/// Same index and owner pair as ConveyorReference; null indices mean an unindexed
				/// reference.
				/// </summary>
				private System.CodeDom.CodeExpression[] indices;
				private global::App.Translation.ConveyorBlock.MaxInflowBlock owner;
				public MaxInflowReference (ConveyorBlock.MaxInflowBlock owner) : this (owner, (CodeExpression[])null)
				{
				}
				
				public MaxInflowReference (ConveyorBlock.MaxInflowBlock owner, CodeExpression[] indices) 
				{
					this.owner = owner;
					this.indices = indices;
				}

				private bool IsIndexed () 
				{
					// Indexing depends on the conveyer's dimension, not on any dimension of the
					// max inflow unit itself.
					return this.indices != null && this.owner.descr.Conveyer ().Dimension ().Index () != null;
				}

				/// <summary>
				/// Routes to MaxInflowEmitter. As with ConveyorReference, supplied indices are
				/// dropped when the conveyer's dimension has no Index.
				/// </summary>
				public virtual CodeExpression ValueExpression2 ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.MaxInflowEmitter.CreateValue (this.owner.descr);
					else
						return global::c.ConveyorEmitter.MaxInflowEmitter.CreateValue (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AssignExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.MaxInflowEmitter.CreateAssign (this.owner.descr);
					else
						return global::c.ConveyorEmitter.MaxInflowEmitter.CreateAssign (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AddressExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.MaxInflowEmitter.CreateAddress (this.owner.descr);
					else
						return global::c.ConveyorEmitter.MaxInflowEmitter.CreateAddress (this.indices, this.owner.descr);
				}
			}
	
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="descr">An input description of the port.</param>
			public MaxInflowBlock (B.BlockDescriptor descr)
			{
				// No handle is kept: this block resolves to the Action shape rather than the
				// conveyor entity.
				this.descr = descr;
			}

			/// <summary>
			/// Resolves the descriptor, asserts the unit is its MaxInflow, and makes max inflow
			/// depend only on the conveyer; this unit later feeds SyncInflow when present.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
			{
				B.BlockDescriptor idescr = this.descr.Resolve ();

				System.Diagnostics.Trace.Assert (
					unit == idescr.MaxInflow (),
					"unit == idescr.MaxInflow");

				idescr.MaxInflow ().Dependencies ().Add (idescr.Conveyer ());

				return new ConveyorBlock.MaxInflowBlock (idescr);
			}

			/// <summary>
			/// Same single dependency registered on the current descriptor; returns this instance.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (
					unit == this.descr.MaxInflow (),
					"unit == descr.MaxInflow");

				this.descr.MaxInflow ().Dependencies ().Add (this.descr.Conveyer ());

				return this;
			}

			/// <summary>
			/// Gated only by the conveyer: Unknown while its status is unknown, otherwise the
			/// Action shape.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
			{
				if (!this.descr.Conveyer ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Throws FlowException carrying the conveyer when the conveyer's status is unknown.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
			{			
				if (!this.descr.Conveyer ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.Conveyer ());

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			public override CodeExpressions.ValueExpression CreateExpression ()
			{
				return new ConveyorBlock.MaxInflowBlock.MaxInflowReference (this);
			}

			public override CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] indices)
			{
				return new ConveyorBlock.MaxInflowBlock.MaxInflowReference (this, indices);
			}

			/// <summary>
			/// The emission hooks forward to MaxInflowEmitter, with EmitDeclarations mapped to
			/// EmitPrologue and EmitPostStatements to EmitEpilogue.
			/// </summary>
			public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.MaxInflowEmitter.EmitMembers (members, options, this.descr);
			}

			public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.MaxInflowEmitter.EmitStatements (statements, options, this.descr);
			}

			public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
			{
				global::c.ConveyorEmitter.MaxInflowEmitter.EmitStatementsAt (statements, options, index, this.descr);
			}

			public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.MaxInflowEmitter.EmitPrologue (statements, options, this.descr);
			}

			public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.MaxInflowEmitter.EmitEpilogue (statements, options, this.descr);
			}
	
			public override string ToString ()
			{
				return "(... the conveyor maxinflow ...)";
			}

			/// <summary>
			/// Always throws NotSupportedException; only ConveyorBlock itself returns a plan.
			/// </summary>
			public override global::ExpressionTree.Operand ResolveBlock ()
			{
				throw new NotSupportedException ();
			}
		}

		/// <summary>
		/// Represents the conveyor outflow constructor.
		/// </summary>
		public partial class OutflowBlock: global::Translation.ComputationBase
		{
			protected partial class OutflowReference: global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
			{
				/// <summary>
				/// Index expressions, or null; paired with the owner whose descriptor picks the
				/// OutflowEmitter output.
				/// </summary>
				private System.CodeDom.CodeExpression[] indices;
				private global::App.Translation.ConveyorBlock.OutflowBlock owner;
				public OutflowReference (ConveyorBlock.OutflowBlock owner) : this (owner, (CodeExpression[])null)
				{
				}
				
				public OutflowReference (ConveyorBlock.OutflowBlock owner, CodeExpression[] indices) 
				{
					this.owner = owner;
					this.indices = indices;
				}

				private bool IsIndexed () 
				{
					return this.indices != null && this.owner.descr.Conveyer ().Dimension ().Index () != null;
				}

				/// <summary>
				/// Routes to OutflowEmitter, choosing the indexed overload only when indices exist
				/// and the conveyer's dimension has an Index.
				/// </summary>
				public virtual CodeExpression ValueExpression4 ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.OutflowEmitter.CreateValue (this.owner.descr);
					else
						return global::c.ConveyorEmitter.OutflowEmitter.CreateValue (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AssignExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.OutflowEmitter.CreateAssign (this.owner.descr);
					else
						return global::c.ConveyorEmitter.OutflowEmitter.CreateAssign (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AddressExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.OutflowEmitter.CreateAddress (this.owner.descr);
					else
						return global::c.ConveyorEmitter.OutflowEmitter.CreateAddress (this.indices, this.owner.descr);
				}
			}
	
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="descr">An input description of the port.</param>
			public OutflowBlock (B.BlockDescriptor descr)
			{
				this.descr = descr;
			}

			/// <summary>
			/// Resolves the descriptor and asserts the unit is its Outflow. Outflow is then made to
			/// depend on commit sync and the conveyer, so it sits after the whole synchronizer
			/// chain.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
			{
				B.BlockDescriptor idescr = this.descr.Resolve ();

				System.Diagnostics.Trace.Assert (
					unit == idescr.Outflow (),
					"unit == idescr.Outflow");

				idescr.Outflow ().Dependencies ().Add (idescr.SyncCommit ());
				idescr.Outflow ().Dependencies ().Add (idescr.Conveyer ());

				return new ConveyorBlock.OutflowBlock (idescr);
			}

			/// <summary>
			/// Registers the same two dependencies on the current descriptor; returns this
			/// instance.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (
					unit == this.descr.Outflow (),
					"unit == descr.Outflow");

				this.descr.Outflow ().Dependencies ().Add (this.descr.SyncCommit ());
				this.descr.Outflow ().Dependencies ().Add (this.descr.Conveyer ());

				return this;
			}

			/// <summary>
			/// Checks commit sync, then the conveyer; either one unknown yields Unknown, and
			/// otherwise the result is the Action shape.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
			{
				if (!this.descr.SyncCommit ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (!this.descr.Conveyer ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Throws FlowException for the first unknown unit, checking commit sync before the
			/// conveyer.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
			{			
				if (!this.descr.SyncCommit ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.SyncCommit ());

				if (!this.descr.Conveyer ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.Conveyer ());

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			public override CodeExpressions.ValueExpression CreateExpression ()
			{
				return new ConveyorBlock.OutflowBlock.OutflowReference (this);
			}

			public override CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] indices)
			{
				return new ConveyorBlock.OutflowBlock.OutflowReference (this, indices);
			}

			/// <summary>
			/// The emission hooks forward to OutflowEmitter with the descriptor.
			/// </summary>
			public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OutflowEmitter.EmitMembers (members, options, this.descr);
			}

			public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OutflowEmitter.EmitStatements (statements, options, this.descr);
			}

			public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
			{
				global::c.ConveyorEmitter.OutflowEmitter.EmitStatementsAt (statements, options, index, this.descr);
			}

			public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OutflowEmitter.EmitPrologue (statements, options, this.descr);
			}

			public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OutflowEmitter.EmitEpilogue (statements, options, this.descr);
			}
	
			public override string ToString ()
			{
				return "(... the conveyor outflow ...)";
			}

			/// <summary>
			/// Throws NotSupportedException; part blocks have no plan form.
			/// </summary>
			public override global::ExpressionTree.Operand ResolveBlock ()
			{
				throw new NotSupportedException ();
			}
		}

		/// <summary>
		/// Represents the conveyor overflow constructor.
		/// </summary>
		public partial class OverflowBlock: global::Translation.ComputationBase
		{
			protected partial class OverflowReference: global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
			{
				/// <summary>
				/// Index expressions, or null; IsIndexed below again consults the conveyer's
				/// dimension.
				/// </summary>
				private System.CodeDom.CodeExpression[] indices;
				private global::App.Translation.ConveyorBlock.OverflowBlock owner;
				public OverflowReference (ConveyorBlock.OverflowBlock owner) : this (owner, (CodeExpression[])null)
				{
				}

				public OverflowReference (ConveyorBlock.OverflowBlock owner, CodeExpression[] indices) 
				{
					this.owner = owner;
					this.indices = indices;
				}

				private bool IsIndexed () 
				{
					return this.indices != null && this.owner.descr.Conveyer ().Dimension ().Index () != null;
				}

				/// <summary>
				/// Routes to OverflowEmitter, with the same indexed or unindexed overload choice as
				/// the other references.
				/// </summary>
				public virtual CodeExpression ValueExpression3 ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.OverflowEmitter.CreateValue (this.owner.descr);
					else
						return global::c.ConveyorEmitter.OverflowEmitter.CreateValue (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AssignExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.OverflowEmitter.CreateAssign (this.owner.descr);
					else
						return global::c.ConveyorEmitter.OverflowEmitter.CreateAssign (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AddressExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.OverflowEmitter.CreateAddress (this.owner.descr);
					else
						return global::c.ConveyorEmitter.OverflowEmitter.CreateAddress (this.indices, this.owner.descr);
				}
			}
	
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="descr">An input description of the port.</param>
			public OverflowBlock (B.BlockDescriptor descr)
			{
				this.descr = descr;
			}

			/// <summary>
			/// Resolves the descriptor, asserts the unit is its Overflow, and gives overflow the
			/// same dependencies as outflow: commit sync and the conveyer.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
			{
				B.BlockDescriptor idescr = this.descr.Resolve ();

				System.Diagnostics.Trace.Assert (
					unit == idescr.Overflow (),
					"unit == idescr.Overflow");

				idescr.Overflow ().Dependencies ().Add (idescr.SyncCommit ());
				idescr.Overflow ().Dependencies ().Add (idescr.Conveyer ());

				return new ConveyorBlock.OverflowBlock (idescr);
			}

			/// <summary>
			/// Same registration without resolving; returns this instance.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (
					unit == this.descr.Overflow (),
					"unit == descr.Overflow");

				this.descr.Overflow ().Dependencies ().Add (this.descr.SyncCommit ());
				this.descr.Overflow ().Dependencies ().Add (this.descr.Conveyer ());

				return this;
			}

			/// <summary>
			/// Unknown while commit sync or the conveyer is unknown, checked in that order;
			/// otherwise the Action shape.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
			{
				if (!this.descr.SyncCommit ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (!this.descr.Conveyer ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Throws FlowException carrying commit sync if it is unknown; otherwise it throws for
			/// the conveyer if that is unknown.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
			{			
				if (!this.descr.SyncCommit ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.SyncCommit ());

				if (!this.descr.Conveyer ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.Conveyer ());

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			public override CodeExpressions.ValueExpression CreateExpression ()
			{
				return new ConveyorBlock.OverflowBlock.OverflowReference (this);
			}

			public override CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] indices)
			{
				return new ConveyorBlock.OverflowBlock.OverflowReference (this, indices);
			}

			/// <summary>
			/// The emission hooks forward to OverflowEmitter with the descriptor.
			/// </summary>
			public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OverflowEmitter.EmitMembers (members, options, this.descr);
			}

			public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OverflowEmitter.EmitStatements (statements, options, this.descr);
			}

			public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
			{
				global::c.ConveyorEmitter.OverflowEmitter.EmitStatementsAt (statements, options, index, this.descr);
			}

			public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OverflowEmitter.EmitPrologue (statements, options, this.descr);
			}

			public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.OverflowEmitter.EmitEpilogue (statements, options, this.descr);
			}
	
			public override string ToString ()
			{
				return "(... the conveyor overflow ...)";
			}

			/// <summary>
			/// Throws NotSupportedException; only ConveyorBlock resolves to a plan.
			/// </summary>
			public override global::ExpressionTree.Operand ResolveBlock ()
			{
				throw new NotSupportedException ();
			}
		}
	
		/// <summary>
		/// Represents the conveyor leakage flow constructor.
		/// </summary>
		public partial class LeakageFlowBlock: global::Translation.ComputationBase
		{
			protected partial class LeakageFlowReference: global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
			{
				/// <summary>
				/// Index expressions, or null; paired with the owner whose descriptor drives
				/// LeakageFlowEmitter.
				/// </summary>
				private System.CodeDom.CodeExpression[] indices;
				private global::App.Translation.ConveyorBlock.LeakageFlowBlock owner;
				public LeakageFlowReference (ConveyorBlock.LeakageFlowBlock owner) : this (owner, (CodeExpression[])null)
				{
				}
				
				public LeakageFlowReference (ConveyorBlock.LeakageFlowBlock owner, CodeExpression[] indices) 
				{
					this.owner = owner;
					this.indices = indices;
				}

				private bool IsIndexed () 
				{
					return this.indices != null && this.owner.descr.Conveyer ().Dimension ().Index () != null;
				}

				/// <summary>
				/// Routes to LeakageFlowEmitter, dropping indices when the conveyer's dimension
				/// defines no Index.
				/// </summary>
				public virtual CodeExpression ValueExpression5 ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.LeakageFlowEmitter.CreateValue (this.owner.descr);
					else
						return global::c.ConveyorEmitter.LeakageFlowEmitter.CreateValue (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AssignExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.LeakageFlowEmitter.CreateAssign (this.owner.descr);
					else
						return global::c.ConveyorEmitter.LeakageFlowEmitter.CreateAssign (this.indices, this.owner.descr);
				}

				public virtual CodeExpression AddressExpression ()
				{
					if (!this.IsIndexed ())
						return global::c.ConveyorEmitter.LeakageFlowEmitter.CreateAddress (this.owner.descr);
					else
						return global::c.ConveyorEmitter.LeakageFlowEmitter.CreateAddress (this.indices, this.owner.descr);
				}
			}

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="descr">An input description of the port.</param>
			public LeakageFlowBlock (B.BlockDescriptor descr)
			{
				this.descr = descr;
			}

			/// <summary>
			/// Resolves the descriptor, asserts the unit is its LeakageFlow, and makes it depend on
			/// commit sync and the conveyer, like outflow and overflow.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
			{
				B.BlockDescriptor idescr = this.descr.Resolve ();

				System.Diagnostics.Trace.Assert (
					unit == idescr.LeakageFlow (),
					"unit == idescr.LeakageFlow");

				idescr.LeakageFlow ().Dependencies ().Add (idescr.SyncCommit ());
				idescr.LeakageFlow ().Dependencies ().Add (idescr.Conveyer ());

				return new ConveyorBlock.LeakageFlowBlock (idescr);
			}

			/// <summary>
			/// Same registration on the current descriptor; returns this instance.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
			{
				System.Diagnostics.Trace.Assert (
					unit == this.descr.LeakageFlow (),
					"unit == descr.LeakageFlow");

				this.descr.LeakageFlow ().Dependencies ().Add (this.descr.SyncCommit ());
				this.descr.LeakageFlow ().Dependencies ().Add (this.descr.Conveyer ());

				return this;
			}

			/// <summary>
			/// Unknown until both commit sync and the conveyer are known; otherwise the Action
			/// shape.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
			{
				if (!this.descr.SyncCommit ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				if (!this.descr.Conveyer ().Status ().IsKnown ())
					return global::ExpressionSemantics.TypeRef.Unknown;

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			/// <summary>
			/// Throws FlowException for the first unknown unit, commit sync before the conveyer.
			/// </summary>
			public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
			{			
				if (!this.descr.SyncCommit ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.SyncCommit ());

				if (!this.descr.Conveyer ().Status ().IsKnown ())
					throw new global::d.FlowException (this.descr.Conveyer ());

				return new ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Action);
			}

			public override CodeExpressions.ValueExpression CreateExpression ()
			{
				return new ConveyorBlock.LeakageFlowBlock.LeakageFlowReference (this);
			}

			public override CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] indices)
			{
				return new ConveyorBlock.LeakageFlowBlock.LeakageFlowReference (this, indices);
			}

			/// <summary>
			/// The emission hooks forward to LeakageFlowEmitter with the descriptor.
			/// </summary>
			public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageFlowEmitter.EmitMembers (members, options, this.descr);
			}

			public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageFlowEmitter.EmitStatements (statements, options, this.descr);
			}

			public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
			{
				global::c.ConveyorEmitter.LeakageFlowEmitter.EmitStatementsAt (statements, options, index, this.descr);
			}

			public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageFlowEmitter.EmitPrologue (statements, options, this.descr);
			}

			public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
			{
				global::c.ConveyorEmitter.LeakageFlowEmitter.EmitEpilogue (statements, options, this.descr);
			}
	
			public override string ToString ()
			{
				return "(... the conveyor leakage flow ...)";
			}

			/// <summary>
			/// Throws NotSupportedException, as for every nested part block.
			/// </summary>
			public override global::ExpressionTree.Operand ResolveBlock ()
			{
				throw new NotSupportedException ();
			}
		}
	}
}
