/*
 * Defines the compute nodes for facility statistics (queue length, queue-length statistics, total
 * holding time, total wait time, utilisation count) and for gathering a block, each wrapping one
 * operand expression plus an optional scope. A node built with the public constructor has no
 * scope. Prepend returns a scoped copy whose operand is rewritten with Gradient for that scope,
 * and the scope then flows into the emit hooks and into the code writers that CreateExpression
 * returns. The five facility nodes check that the operand's options are looped: ToDescriptor falls
 * back to Marker.Tertiary when they are not, while ToReference throws. Their emit hooks and
 * writers forward to one static helper per node; BlockGather instead emits nothing and builds its
 * writer from the operand's own writer.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.CodeGeneration;
using App.Generators;
using ComputeNodes;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks {
	public partial class FacilityQueueLength : ComputeNodeBase {
		/// <summary>
		/// The operand expression. It is rewritten in Prepend, type-checked in ToDescriptor and
		/// ToReference, rendered in Translate and passed to every emit helper.
		/// </summary>
		private global::CodeDomAdapters.Expression fac;
		/// <summary>
		/// Null for a node made with the public constructor. It is set only through the protected
		/// constructor, which Prepend calls, and it is read by the emit hooks and copied into
		/// writers.
		/// </summary>
		private global::ModelGraph.DataUnit scope;
		/// <summary>
		/// Used by Prepend to build a scoped copy; the caller supplies an operand that is already
		/// rewritten.
		/// </summary>
		protected FacilityQueueLength (DataUnit scope, Expression fac) {
			this.scope = scope;
			this.fac = fac;
		}

		/// <summary>
		/// Builds an unscoped node. The helpers therefore receive a null scope unless the node is
		/// first passed through Prepend.
		/// </summary>
		public FacilityQueueLength (Expression fac) {
			this.scope = null;
			this.fac = fac;
		}

		/// <summary>
		/// Ignores fac entirely: the result is the emitter for the integer constant 0, appended to
		/// the given scope rather than to this node's scope.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new IExpressionEmitter (new global::App.FunctionTerms.ConstantReturn (0)).Append (scope);
		}

		/// <summary>
		/// Leaves this node unchanged and returns a new one that carries the scope and the
		/// operand's Gradient for that scope, so repeated calls each start again from the unscoped
		/// operand.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit scope) {
			return new FacilityQueueLength (scope, fac.Gradient (scope));
		}

		/// <summary>
		/// The operand is simplified before its options are tested. A looped operand yields a
		/// SizedNested marker; any other operand yields Marker.Tertiary without an error.
		/// </summary>
		public override Marker ToDescriptor () {
			if (TypeMask.IsLooped (fac.Simplify ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Unlike ToDescriptor, this tests the normalized operand and has no fallback. A non-looped
		/// operand raises InvalidTermException carrying fac, so callers that need a reference must
		/// handle that exception.
		/// </summary>
		public override Marker ToReference () {
			if (TypeMask.IsLooped (fac.Normalize ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				throw new InvalidTermException (fac, "Expected the facility entity");
			}
		}

		/// <summary>
		/// The doubled braces are String.Format escapes for literal braces. If fac.Describe(s)
		/// gives "f", the result is "simulation.Bind(f, function(r) {", a newline, the return line
		/// calling FacilityQueueLengthDynamicsExpression (r), a newline, and "})".
		/// </summary>
		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityQueueLengthDynamicsExpression (r);\n}})", fac.Describe (s));
		}

		/// <summary>
		/// The writer captures the node's scope at creation. A writer made from an unscoped node
		/// therefore holds null.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new QueueLengthCodeWriter (this, context);
		}

		/// <summary>
		/// Builds the same writer type as CreateExpression and takes the same scope from the node.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new QueueLengthCodeWriter (this, context, args);
		}

		/// <summary>
		/// Each emit hook passes its own scope and fac to the matching QueueCountHelper2 method;
		/// the index overload also passes the insertion position.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountHelper2.AddQueueCountMembers (ctms, context, h, scope, fac);
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountHelper2.AddQueueCountStatements (css, context, h, scope, fac);
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
			QueueCountHelper2.AddQueueCountStatementsAt (css, context, h, index, scope, fac);
		}

		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountHelper2.AddQueueCountStatementsRef (css, context, h, scope, fac);
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountHelper2.AddQueueCountStatementsDirect (css, context, h, scope, fac);
		}

		/// <summary>
		/// Builds a new App.Facility.FacilityQueueLength over the same fac. That is a different
		/// type from this class, and the scope is not passed to it.
		/// </summary>
		public override Expression GetStatements () {
			return new global::App.Facility.FacilityQueueLength (fac);
		}

		/// <summary>
		/// For an operand that prints as "f", this returns "Facility.queueLength(f)".
		/// </summary>
		public override String ToString () {
			return "Facility.queueLength(" + fac + ")";
		}

		/// <summary>
		/// Implements the three IRoundOperator renderings, and each one hands the context and the
		/// captured scope to the QueueCountHelper2 method of matching role.
		/// </summary>
		protected class QueueLengthCodeWriter : IRoundOperator, ICodeGenerator {
			/// <summary>
			/// Copied once from the node in the constructor; the node never reassigns its own scope
			/// afterwards.
			/// </summary>
			private global::ModelGraph.DataUnit Scope;

			public QueueLengthCodeWriter (FacilityQueueLength p, SimulationCodeTypes context) {
				Scope = p.scope;
			}

			public QueueLengthCodeWriter (FacilityQueueLength p, SimulationCodeTypes context, CodeExpression[] args) {
				Scope = p.scope;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes context) {
				return QueueCountHelper2.GenerateDelayValue (context, Scope);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes context) {
				return QueueCountHelper2.BuildQueueCountValue (context, Scope);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes context) {
				return QueueCountHelper2.BuildQueueCountBase (context, Scope);
			}

		}

	}

	public partial class FacilityQueueLengthStats : ComputeNodeBase {
		/// <summary>
		/// The operand, used as in the other facility nodes, with QueueCountStatsHelper2 as its
		/// helper.
		/// </summary>
		private global::CodeDomAdapters.Expression fac;
		/// <summary>
		/// Null unless the node was produced by Prepend.
		/// </summary>
		private global::ModelGraph.DataUnit scope;
		protected FacilityQueueLengthStats (DataUnit scope, Expression fac) {
			this.scope = scope;
			this.fac = fac;
		}

		public FacilityQueueLengthStats (Expression fac) {
			this.scope = null;
			this.fac = fac;
		}

		/// <summary>
		/// The default differs from the plain queue length: the emitter wraps a choice between an
		/// empty value and the constant 0, not a bare 0.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new IExpressionEmitter (new global::App.Facility.ChoiceExpression (new global::App.Evaluation.EmptyValueTerm (), new global::App.FunctionTerms.ConstantReturn (0))).Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope) {
			return new FacilityQueueLengthStats (scope, fac.Gradient (scope));
		}

		/// <summary>
		/// Same looped test as the other facility nodes, but a looped operand is marked LazyNested
		/// here.
		/// </summary>
		public override Marker ToDescriptor () {
			if (TypeMask.IsLooped (fac.Simplify ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Throws InvalidTermException for any non-looped normalized operand; the marker matches
		/// ToDescriptor's LazyNested.
		/// </summary>
		public override Marker ToReference () {
			if (TypeMask.IsLooped (fac.Normalize ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			} else {
				throw new InvalidTermException (fac, "Expected the facility entity");
			}
		}

		/// <summary>
		/// Same Bind template as the other facility nodes; only the called function name changes,
		/// to FacilityQueueLengthStatsDynamicsExpression.
		/// </summary>
		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityQueueLengthStatsDynamicsExpression (r);\n}})", fac.Describe (s));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new QueueLengthStatsCodeWriter (this, context);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new QueueLengthStatsCodeWriter (this, context, args);
		}

		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountStatsHelper2.AddQueueCountStatsMembers (ctms, context, h, scope, fac);
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountStatsHelper2.AddQueueCountStatsStatements (css, context, h, scope, fac);
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
			QueueCountStatsHelper2.AddQueueCountStatsStatementsAt (css, context, h, index, scope, fac);
		}

		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountStatsHelper2.AddQueueCountStatsStatementsRef (css, context, h, scope, fac);
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			QueueCountStatsHelper2.AddQueueCountStatsStatementsDirect (css, context, h, scope, fac);
		}

		/// <summary>
		/// Produces a Gamma1Node over fac, not a facility term, and does not pass the scope.
		/// </summary>
		public override Expression GetStatements () {
			return new global::App.Evaluation.Gamma1Node (fac);
		}

		public override String ToString () {
			return "Facility.queueLengthStats(" + fac + ")";
		}

		/// <summary>
		/// Implements IRangeNode instead of IRoundOperator, so it offers one rendering,
		/// GetPointerExpression, rather than three.
		/// </summary>
		protected class QueueLengthStatsCodeWriter : IRangeNode, ICodeGenerator {
			private global::ModelGraph.DataUnit Scope;

			public QueueLengthStatsCodeWriter (FacilityQueueLengthStats p, SimulationCodeTypes context) {
				Scope = p.scope;
			}

			public QueueLengthStatsCodeWriter (FacilityQueueLengthStats p, SimulationCodeTypes context, CodeExpression[] args) {
				Scope = p.scope;
			}

			/// <summary>
			/// Passes the captured scope, which is null for a writer built from an unscoped node,
			/// to the stats helper.
			/// </summary>
			public virtual CodeExpression GetPointerExpression (SimulationCodeTypes context) {
				return QueueCountStatsHelper2.GenerateDelayValue (context, Scope);
			}

		}

	}

	public partial class FacilityTotalHoldingTime : ComputeNodeBase {
		/// <summary>
		/// The operand, passed unchanged to every HoldingTimeHelper call.
		/// </summary>
		private global::CodeDomAdapters.Expression fac;
		/// <summary>
		/// Null unless the node came from Prepend.
		/// </summary>
		private global::ModelGraph.DataUnit scope;
		protected FacilityTotalHoldingTime (DataUnit scope, Expression fac) {
			this.scope = scope;
			this.fac = fac;
		}

		public FacilityTotalHoldingTime (Expression fac) {
			this.scope = null;
			this.fac = fac;
		}

		/// <summary>
		/// The default is the floating-point value 0.0, unlike the integer 0 that the queue-length
		/// and utilisation nodes emit.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new IExpressionEmitter (new DoubleValueTerm (0.0)).Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope) {
			return new FacilityTotalHoldingTime (scope, fac.Gradient (scope));
		}

		/// <summary>
		/// A looped operand is marked OptionalNested; the wait-time node uses the same marker.
		/// </summary>
		public override Marker ToDescriptor () {
			if (TypeMask.IsLooped (fac.Simplify ().Options ())) {
				return new Marker (TypeMask.OptionalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Same check as ToDescriptor but on the normalized operand, and it throws where
		/// ToDescriptor falls back to Tertiary.
		/// </summary>
		public override Marker ToReference () {
			if (TypeMask.IsLooped (fac.Normalize ().Options ())) {
				return new Marker (TypeMask.OptionalNested);
			} else {
				throw new InvalidTermException (fac, "Expected the facility entity");
			}
		}

		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityTotalHoldingTimeDynamicsExpression (r);\n}})", fac.Describe (s));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new HoldingTimeCodeWriter (this, context);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new HoldingTimeCodeWriter (this, context, args);
		}

		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
			HoldingTimeHelper.AddHoldingTimeMembers (ctms, context, h, scope, fac);
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			HoldingTimeHelper.AddHoldingTimeStatements (css, context, h, scope, fac);
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
			HoldingTimeHelper.AddHoldingTimeStatementsAt (css, context, h, index, scope, fac);
		}

		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			HoldingTimeHelper.AddHoldingTimeStatementsRef (css, context, h, scope, fac);
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			HoldingTimeHelper.AddHoldingTimeStatementsDirect (css, context, h, scope, fac);
		}

		/// <summary>
		/// Wraps fac in TotalHoldingTimeFunction; the scope is not carried over.
		/// </summary>
		public override Expression GetStatements () {
			return new global::App.Facility.TotalHoldingTimeFunction (fac);
		}

		public override String ToString () {
			return "Facility.totalHoldingTime(" + fac + ")";
		}

		/// <summary>
		/// Each rendering forwards the context and the captured scope to HoldingTimeHelper.
		/// </summary>
		protected class HoldingTimeCodeWriter : IRoundOperator, ICodeGenerator {
			private global::ModelGraph.DataUnit Scope;

			public HoldingTimeCodeWriter (FacilityTotalHoldingTime p, SimulationCodeTypes context) {
				Scope = p.scope;
			}

			public HoldingTimeCodeWriter (FacilityTotalHoldingTime p, SimulationCodeTypes context, CodeExpression[] args) {
				Scope = p.scope;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes context) {
				return HoldingTimeHelper.GenerateDelayValue (context, Scope);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes context) {
				return HoldingTimeHelper.BuildHoldingTimeValue (context, Scope);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes context) {
				return HoldingTimeHelper.BuildHoldingTimeBase (context, Scope);
			}

		}

	}

	public partial class FacilityTotalWaitTime : ComputeNodeBase {
		/// <summary>
		/// The operand, passed unchanged to every WaitTimeHelper call.
		/// </summary>
		private global::CodeDomAdapters.Expression fac;
		/// <summary>
		/// Null unless the node came from Prepend.
		/// </summary>
		private global::ModelGraph.DataUnit scope;
		protected FacilityTotalWaitTime (DataUnit scope, Expression fac) {
			this.scope = scope;
			this.fac = fac;
		}

		public FacilityTotalWaitTime (Expression fac) {
			this.scope = null;
			this.fac = fac;
		}

		/// <summary>
		/// Emits the floating-point default 0.0, the same as the holding-time node.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new IExpressionEmitter (new DoubleValueTerm (0.0)).Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope) {
			return new FacilityTotalWaitTime (scope, fac.Gradient (scope));
		}

		/// <summary>
		/// OptionalNested for looped operands, Tertiary otherwise.
		/// </summary>
		public override Marker ToDescriptor () {
			if (TypeMask.IsLooped (fac.Simplify ().Options ())) {
				return new Marker (TypeMask.OptionalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		public override Marker ToReference () {
			if (TypeMask.IsLooped (fac.Normalize ().Options ())) {
				return new Marker (TypeMask.OptionalNested);
			} else {
				throw new InvalidTermException (fac, "Expected the facility entity");
			}
		}

		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityTotalWaitTimeDynamicsExpression (r);\n}})", fac.Describe (s));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new WaitTimeCodeWriter (this, context);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new WaitTimeCodeWriter (this, context, args);
		}

		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
			WaitTimeHelper.AddWaitTimeMembers (ctms, context, h, scope, fac);
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			WaitTimeHelper.AddWaitTimeStatements (css, context, h, scope, fac);
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
			WaitTimeHelper.AddWaitTimeStatementsAt (css, context, h, index, scope, fac);
		}

		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			WaitTimeHelper.AddWaitTimeStatementsRef (css, context, h, scope, fac);
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			WaitTimeHelper.AddWaitTimeStatementsDirect (css, context, h, scope, fac);
		}

		/// <summary>
		/// Produces a Gamma2Node over fac; the queue-length stats node uses Gamma1Node.
		/// </summary>
		public override Expression GetStatements () {
			return new global::App.Evaluation.Gamma2Node (fac);
		}

		public override String ToString () {
			return "Facility.totalWaitTime(" + fac + ")";
		}

		/// <summary>
		/// The three renderings map to WaitTimeHelper's delay, value and base builders in that
		/// order.
		/// </summary>
		protected class WaitTimeCodeWriter : IRoundOperator, ICodeGenerator {
			private global::ModelGraph.DataUnit Scope;

			public WaitTimeCodeWriter (FacilityTotalWaitTime p, SimulationCodeTypes context) {
				Scope = p.scope;
			}

			public WaitTimeCodeWriter (FacilityTotalWaitTime p, SimulationCodeTypes context, CodeExpression[] args) {
				Scope = p.scope;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes context) {
				return WaitTimeHelper.GenerateDelayValue (context, Scope);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes context) {
				return WaitTimeHelper.BuildWaitTimeValue (context, Scope);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes context) {
				return WaitTimeHelper.BuildWaitTimeBase (context, Scope);
			}

		}

	}

	public partial class FacilityUtilisationCount : ComputeNodeBase {
		/// <summary>
		/// The operand, passed to every UtilisationCountGenerator call.
		/// </summary>
		private global::CodeDomAdapters.Expression fac;
		/// <summary>
		/// Null unless the node came from Prepend.
		/// </summary>
		private global::ModelGraph.DataUnit scope;
		protected FacilityUtilisationCount (DataUnit scope, Expression fac) {
			this.scope = scope;
			this.fac = fac;
		}

		public FacilityUtilisationCount (Expression fac) {
			this.scope = null;
			this.fac = fac;
		}

		/// <summary>
		/// Integer 0 default, the same as the queue-length node.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new IExpressionEmitter (new global::App.FunctionTerms.ConstantReturn (0)).Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope) {
			return new FacilityUtilisationCount (scope, fac.Gradient (scope));
		}

		/// <summary>
		/// Shares the SizedNested marker with the queue-length node.
		/// </summary>
		public override Marker ToDescriptor () {
			if (TypeMask.IsLooped (fac.Simplify ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				return Marker.Tertiary;
			}
		}

		public override Marker ToReference () {
			if (TypeMask.IsLooped (fac.Normalize ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			} else {
				throw new InvalidTermException (fac, "Expected the facility entity");
			}
		}

		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityUtilisationCountDynamicsExpression (r);\n}})", fac.Describe (s));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new UtilisationCodeWriter (this, context);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new UtilisationCodeWriter (this, context, args);
		}

		/// <summary>
		/// The helper here uses the plain names AddMembers, AddStatements and so on, but the
		/// argument order is the same as in the other nodes.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountGenerator.AddMembers (ctms, context, h, scope, fac);
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountGenerator.AddStatements (css, context, h, scope, fac);
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
			UtilisationCountGenerator.AddStatementsAtIndex (css, context, h, index, scope, fac);
		}

		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountGenerator.AddStatementsBase (css, context, h, scope, fac);
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountGenerator.AddStatementsWrapped (css, context, h, scope, fac);
		}

		public override Expression GetStatements () {
			return new global::App.Facility.UtilisationCountFunction (fac);
		}

		public override String ToString () {
			return "Facility.utilisationCount(" + fac + ")";
		}

		protected class UtilisationCodeWriter : IRoundOperator, ICodeGenerator {
			private global::ModelGraph.DataUnit Scope;

			public UtilisationCodeWriter (FacilityUtilisationCount p, SimulationCodeTypes context) {
				Scope = p.scope;
			}

			public UtilisationCodeWriter (FacilityUtilisationCount p, SimulationCodeTypes context, CodeExpression[] args) {
				Scope = p.scope;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes context) {
				return UtilisationCountGenerator.GenerateDelayValue (context, Scope);
			}

			/// <summary>
			/// RenderNegated maps to the helper's base expression and RenderAlt to its wrapped
			/// expression, mirroring the Value and Base pairs of the other writers.
			/// </summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes context) {
				return UtilisationCountGenerator.CreateBaseExpression (context, Scope);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes context) {
				return UtilisationCountGenerator.CreateWrappedExpression (context, Scope);
			}

		}

	}

	public partial class BlockGather : ComputeNodeBase {
		/// <summary>
		/// The operand block; unlike fac in the facility nodes, it must be optional-typed for a
		/// reference.
		/// </summary>
		private global::CodeDomAdapters.Expression blk;
		/// <summary>
		/// Null unless the node came from Prepend; GetStatements tests it before use.
		/// </summary>
		private global::ModelGraph.DataUnit scope;
		protected BlockGather (DataUnit scope, Expression blk) {
			this.scope = scope;
			this.blk = blk;
		}

		public BlockGather (Expression blk) {
			this.scope = null;
			this.blk = blk;
		}

		/// <summary>
		/// Has no constant default. It appends a fresh ExpressionBuilder to the given scope.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new ExpressionBuilder ().Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope) {
			return new BlockGather (scope, blk.Gradient (scope));
		}

		/// <summary>
		/// A lenient mapping: optional input gives TaggedOptional, and anything else gives
		/// CounterDefaults.None without an error.
		/// </summary>
		private TypeMask ResultMask (TypeMask s) {
			if (TypeMask.IsOptional (s)) {
				return TypeMask.TaggedOptional;
			} else {
				return CounterDefaults.None;
			}
		}

		/// <summary>
		/// A strict mapping: optional input gives TaggedOptional, and anything else throws
		/// InvalidTermException naming blk.
		/// </summary>
		private TypeMask SourceMask (TypeMask s) {
			if (TypeMask.IsOptional (s)) {
				return TypeMask.TaggedOptional;
			} else {
				throw new InvalidTermException (blk, "Expected a scalar expression");
			}
		}

		/// <summary>
		/// Runs the simplified operand's options through the lenient ResultMask, so this never
		/// throws for a non-optional operand.
		/// </summary>
		public override Marker ToDescriptor () {
			return new Marker (ResultMask (blk.Simplify ().Options ()));
		}

		/// <summary>
		/// Runs the normalized operand's options through SourceMask, which throws for a
		/// non-optional operand.
		/// </summary>
		public override Marker ToReference () {
			return new Marker (SourceMask (blk.Normalize ().Options ()));
		}

		/// <summary>
		/// Unlike the facility templates, the callback parameter is d, and the gathered result is
		/// wrapped in simulation.Return before it is returned.
		/// </summary>
		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(d) {{\n  return simulation.Return (TranslationOptionModule.GatherBlock(d));\n}})", blk.Describe (s));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new GatherCodeWriter (this, context);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new GatherCodeWriter (this, context, args);
		}

		/// <summary>
		/// All five emit hooks are empty, so this node adds no members or statements; its code
		/// comes only from GatherCodeWriter.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
		}

		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
		}

		/// <summary>
		/// Returns UniqueNode over blk unless a scope is set and it is an init unit, in which case
		/// it returns an IdentityBlock with no operand.
		/// </summary>
		public override Expression GetStatements () {
			// The null test comes first, so IsInitUnit is never called on a missing scope; an
			// unscoped node takes the UniqueNode branch.
			if (scope == null || !scope.IsInitUnit ()) {
				return new global::App.Evaluation.UniqueNode (blk);
			} else {
				return new global::App.Facility.IdentityBlock ();
			}
		}

		public override String ToString () {
			return "Block.gather(" + blk + ")";
		}

		/// <summary>
		/// Wraps the operand's own writer instead of a scope, and renders it through
		/// ArrayTimePointGenerator.
		/// </summary>
		protected class GatherCodeWriter : ISubtractOperator, ICodeGenerator {
			/// <summary>
			/// The operand's writer, viewed as an IRoundOperator.
			/// </summary>
			private global::CacheMetricExpressions.IRoundOperator Operand;

			public GatherCodeWriter (BlockGather p, SimulationCodeTypes context) {
				// The cast requires blk's writer to implement IRoundOperator; any other writer
				// type makes construction throw InvalidCastException.
				this.Operand = (IRoundOperator)p.blk.CreateExpression (context);
			}

			/// <summary>
			/// Same as the plain constructor, but it asks blk for an indexed writer with the given
			/// arguments, so the indexing happens inside the operand.
			/// </summary>
			public GatherCodeWriter (BlockGather p, SimulationCodeTypes context, CodeExpression[] args) {
				this.Operand = (IRoundOperator)p.blk.CreateIndexedExpression (context, args);
			}

			/// <summary>
			/// The result is whatever BuildArrayTimePoint builds from the context and the wrapped
			/// operand writer.
			/// </summary>
			public virtual CodeExpression Render (SimulationCodeTypes context) {
				return ArrayTimePointGenerator.BuildArrayTimePoint (context, Operand);
			}

		}
	}
}
