/*
 * Models one conveyor as a family of compute nodes that share a ConveyorBuilder: the value node,
 * four flow nodes and three sync nodes. Each node's Append rebinds to the builder's root from
 * GetOrCreateRoot, while Prepend works on the builder the node already holds; both register the
 * unit's inputs, which set the order of the graph. The value unit reads its optional inputs, the
 * inflow and the transit time. The inflow sync reads the inflow, the leakage sync reads the inflow
 * sync, the commit sync reads both syncs, and every flow unit reads the commit sync. Code emission
 * goes to ConveyerGenerator rule classes, and bindings pick indexed or plain expression forms.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using App.CodeGeneration;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace Model
{
	/// <summary>
	/// The value of a conveyor: the content of the conveyer object that its units keep, with the
	/// units of its flows and of its synchronization nested here.
	/// </summary>
	public class ConveyorValue : ComputeNodeBase
	{
		/// <summary>
		/// The descriptor this node reads its units from and hands to the generators; Append never
		/// changes it but returns a new node that holds the root instead.
		/// </summary>
		private readonly ConveyorBuilder builder;

		public ConveyorValue(ConveyorBuilder builder)
		{
			this.builder = builder;
		}

		/// <summary>
		/// Rebinds to the root builder: the unit must be the root's value unit, its inputs come
		/// from the root, and the returned node holds the root rather than this builder. Unlike
		/// Prepend, it does not add the sync units as children of the value unit.
		/// </summary>
		public override CodeGenerator Append(DataUnit unit)
		{
			ConveyorBuilder root = this.builder.GetOrCreateRoot();
			// Checks the precondition that the caller passed the root's value unit and not some
			// other unit; the inputs added next assume it.
			Trace.Assert(unit == root.Value(), "unit == descr.Conveyer");
			AddInputs(unit, root);
			return new ConveyorValue(root);
		}

		/// <summary>
		/// Works on this builder as it stands and returns this node. Besides the inputs, it
		/// attaches the inflow, leakage and commit sync units as children, in that order, which
		/// matches the chain in which each sync unit reads the one before it.
		/// </summary>
		public override CodeGenerator Prepend(DataUnit unit)
		{
			Trace.Assert(unit == this.builder.Value(), "unit == descr.Conveyer");
			AddInputs(unit, this.builder);
			unit.GetChildren().Add(this.builder.SyncInflow());
			unit.GetChildren().Add(this.builder.SyncLeakage());
			unit.GetChildren().Add(this.builder.SyncCommit());
			return this;
		}

		/// <summary>
		/// The optional units come first, then the inflow and the transit time, which every
		/// conveyor has.
		/// </summary>
		private static void AddInputs(DataUnit unit, ConveyorBuilder descr)
		{
			// Each optional unit is fetched once for the null test and again to add it, so a null
			// unit is never added. With only a capacity set, the inputs end up as capacity,
			// inflow, transit time; with all three optional units set there are five inputs, decay
			// rate first.
			if (descr.DecayRate() != null)
			{
				unit.GetInputs().Add(descr.DecayRate());
			}
			if (descr.Capacity() != null)
			{
				unit.GetInputs().Add(descr.Capacity());
			}
			if (descr.ValueInit() != null)
			{
				unit.GetInputs().Add(descr.ValueInit());
			}
			// Inflow and transit time are added without a null test, and the scalar checks below
			// also call them unguarded.
			unit.GetInputs().Add(descr.Inflow());
			unit.GetInputs().Add(descr.TransitTime());
		}

		/// <summary>
		/// Returns null as soon as a required scalar fails: inflow and transit time are always
		/// checked, decay rate only when present, and capacity and initial value never. When every
		/// check passes, it returns a Conveyer mask built over this builder.
		/// </summary>
		private TypeMask CheckInputs()
		{
			// The || short-circuits, so a non-scalar inflow returns null without the transit time
			// being looked at.
			if (!this.builder.Inflow().GetStyle().IsOption2() || !this.builder.TransitTime().GetStyle().IsOption2())
			{
				return null;
			}
			if (this.builder.DecayRate() != null && !this.builder.DecayRate().GetStyle().IsOption2())
			{
				return null;
			}
			return new Conveyer(this.builder);
		}

		/// <summary>
		/// The non-throwing form of the checks: a null mask from CheckInputs becomes
		/// Marker.Tertiary instead of an error.
		/// </summary>
		public override Marker ToDescriptor()
		{
			TypeMask mask = CheckInputs();
			return mask != null ? new Marker(mask) : Marker.Tertiary;
		}

		/// <summary>
		/// Repeats the checks of CheckInputs in the same order but throws InvalidUnitException
		/// naming the first failing unit. So with both a non-scalar inflow and a non-scalar transit
		/// time, only the inflow is reported.
		/// </summary>
		public override Marker ToReference()
		{
			if (!this.builder.Inflow().GetStyle().IsOption2())
			{
				throw new InvalidUnitException(this.builder.Inflow(), "The inflow of the conveyor must be a scalar");
			}
			if (!this.builder.TransitTime().GetStyle().IsOption2())
			{
				throw new InvalidUnitException(this.builder.TransitTime(), "The transit time of the conveyor must be a scalar");
			}
			if (this.builder.DecayRate() != null && !this.builder.DecayRate().GetStyle().IsOption2())
			{
				throw new InvalidUnitException(this.builder.DecayRate(), "The decay rate of the conveyor must be a scalar");
			}
			return new Marker(new Conveyer(this.builder));
		}

		/// <summary>
		/// Uses only the value unit's id from the builder; for a map text "m" and an id that prints
		/// as 7, the result is "m.get_Map().eval().get_Item(7)".
		/// </summary>
		public override string Translate(string map)
		{
			return string.Format("{0}.get_Map().eval().get_Item({1})", map, this.builder.Value().GetId());
		}

		/// <summary>
		/// Null args make the binding render only the plain forms.
		/// </summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return new ConveyorBinding(this.builder, null);
		}

		/// <summary>
		/// The args are kept, but the binding uses the indexed forms only if the conveyor's context
		/// has a layer.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			return new ConveyorBinding(this.builder, args);
		}

		/// <summary>
		/// None of the Emit methods add anything themselves; each passes this builder and the given
		/// options to one ConveyerGenerator method.
		/// </summary>
		public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
		{
			ConveyerGenerator.AddConveyerMembers(members, types, options, this.builder);
		}

		public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			ConveyerGenerator.AddConveyerStatements(statements, types, options, this.builder);
		}

		public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
		{
			ConveyerGenerator.AddConveyerStepStatements(statements, types, options, step, this.builder);
		}

		public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			ConveyerGenerator.AddUnsupportedStatements(statements, types, options, this.builder);
		}

		public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			ConveyerGenerator.AddLinkedStatements(statements, types, options, this.builder);
		}

		/// <summary>
		/// Only the value node has statements, and they come from the builder's BuildFlow; every
		/// flow and sync node in this file throws NotSupportedException here.
		/// </summary>
		public override Expression GetStatements()
		{
			return this.builder.BuildFlow();
		}

		/// <summary>
		/// A value unit with a nonzero priority describes itself; with priority zero the text is a
		/// fixed placeholder.
		/// </summary>
		public override string ToString()
		{
			if (this.builder.Value().GetPriority() != 0)
			{
				return this.builder.Value().Describe();
			}
			return "conveyor..";
		}

		/// <summary>
		/// Reads the content of the conveyor, and gives the code forms of its flows.
		/// </summary>
		protected class ConveyorBinding : IRoundOperator, IFlowGenerator
		{
			/// <summary>
			/// Passed on unchanged to every flow binding this binding creates.
			/// </summary>
			private readonly ConveyorBuilder builder;
			/// <summary>
			/// Index arguments, or null for a plain binding.
			/// </summary>
			private readonly CodeExpression[] args;

			public ConveyorBinding(ConveyorBuilder builder, CodeExpression[] args)
			{
				this.builder = builder;
				this.args = args;
			}

			/// <summary>
			/// Both conditions are needed for the indexed forms. Null args short-circuit before the
			/// conveyor's context is read, and args given while the context has no layer fall back
			/// to the plain forms, so those args are then not passed to the generator.
			/// </summary>
			private bool HasArgs()
			{
				return this.args != null && this.builder.Conveyer().GetContext().GetLayer() != null;
			}

			/// <summary>
			/// Each Render method makes the same indexed-or-plain choice: Render5 asks for the
			/// value form, RenderNegated for the scaled form and RenderAlt for the raw form.
			/// </summary>
			public virtual CodeExpression Render5(SimulationCodeTypes types)
			{
				return HasArgs() ? ConveyerGenerator.GetIndexedValueExpression(types, this.args, this.builder) : ConveyerGenerator.GetValueExpression(types, this.builder);
			}

			public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
			{
				return HasArgs() ? ConveyerGenerator.GetScaledIndexedValueExpression(types, this.args, this.builder) : ConveyerGenerator.GetScaledValueExpression(types, this.builder);
			}

			public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
			{
				return HasArgs() ? ConveyerGenerator.GetRawIndexedValueExpression(types, this.args, this.builder) : ConveyerGenerator.GetRawValueExpression(types, this.builder);
			}

			/// <summary>
			/// The flow factories pass this binding's builder and args on, so a flow taken from an
			/// indexed conveyor binding is indexed by the same arguments.
			/// </summary>
			public virtual ICodeGenerator CreateOutflow(SimulationCodeTypes types)
			{
				return new OutflowNode.FlowBinding(this.builder, this.args);
			}

			public virtual ICodeGenerator CreateOverflow(SimulationCodeTypes types)
			{
				return new OverflowNode.FlowBinding(this.builder, this.args);
			}

			public virtual ICodeGenerator CreateLeakFlow(SimulationCodeTypes types)
			{
				return new LeakageFlowNode.FlowBinding(this.builder, this.args);
			}

			public virtual ICodeGenerator CreateMaxInflow(SimulationCodeTypes types)
			{
				return new MaxInflowNode.FlowBinding(this.builder, this.args);
			}
		}

		/// <summary>
		/// The maximum inflow of the conveyor.
		/// </summary>
		public class MaxInflowNode : ComputeNodeBase
		{
			/// <summary>
			/// Set once; Append returns a new node with the root instead of changing this field.
			/// </summary>
			private readonly ConveyorBuilder builder;

			public MaxInflowNode(ConveyorBuilder builder)
			{
				this.builder = builder;
			}

			/// <summary>
			/// Rebinds to the root the way the value node's Append does; the only input is the
			/// root's commit sync unit, so the maximum inflow depends on the commit sync.
			/// </summary>
			public override CodeGenerator Append(DataUnit unit)
			{
				ConveyorBuilder root = this.builder.GetOrCreateRoot();
				Trace.Assert(unit == root.MaxInflow(), "unit == descr.C");
				unit.GetInputs().Add(root.SyncCommit());
				return new MaxInflowNode(root);
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				// Adds the same single input, taken from this builder, and returns this node
				// unchanged.
				Trace.Assert(unit == this.builder.MaxInflow(), "unit == descr.C");
				unit.GetInputs().Add(this.builder.SyncCommit());
				return this;
			}

			/// <summary>
			/// Descriptor and reference are both the fixed OptionalNested mask, with none of the
			/// scalar checks the value node makes.
			/// </summary>
			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			/// <summary>
			/// Ignores the map and returns a fixed text that does not depend on the builder; the
			/// other flow and sync nodes return this text too.
			/// </summary>
			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
			{
				return new FlowBinding(this.builder, null);
			}

			public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
			{
				return new FlowBinding(this.builder, args);
			}

			/// <summary>
			/// Emission is delegated to the inflow rule of ConveyerGenerator, passing this builder
			/// each time.
			/// </summary>
			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.InflowConveyerRule.AddInflowMembers(members, types, options, this.builder);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.InflowConveyerRule.AddInflowStatements(statements, types, options, this.builder);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				ConveyerGenerator.InflowConveyerRule.AddInflowStepStatements(statements, types, options, step, this.builder);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.InflowConveyerRule.ThrowUnsupportedStatements(statements, types, options, this.builder);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.InflowConveyerRule.AddNoLinkedStatements(statements, types, options, this.builder);
			}

			/// <summary>
			/// This node has no statements of its own, so asking for them fails.
			/// </summary>
			public override Expression GetStatements()
			{
				throw new NotSupportedException();
			}

			public override string ToString()
			{
				return "(... the maximum inflow of the conveyor ...)";
			}

			/// <summary>
			/// Applies the HasArgs choice of ConveyorBinding to the inflow rule's expression forms;
			/// unlike ConveyorBinding, it offers no flow factories. ConveyorBinding.CreateMaxInflow
			/// builds it with its own args.
			/// </summary>
			public class FlowBinding : IRoundOperator, ICodeGenerator
			{
				private readonly ConveyorBuilder builder;
				private readonly CodeExpression[] args;

				public FlowBinding(ConveyorBuilder builder, CodeExpression[] args)
				{
					this.builder = builder;
					this.args = args;
				}

				private bool HasArgs()
				{
					// Args given while the context has no layer fall back to the plain inflow
					// form.
					return this.args != null && this.builder.Conveyer().GetContext().GetLayer() != null;
				}

				public virtual CodeExpression Render5(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.InflowConveyerRule.GetInflowValueExpression(types, this.args, this.builder) : ConveyerGenerator.InflowConveyerRule.GetInflowExpression(types, this.builder);
				}

				public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.InflowConveyerRule.GetScaledIndexedInflowExpression(types, this.args, this.builder) : ConveyerGenerator.InflowConveyerRule.GetScaledInflowExpression(types, this.builder);
				}

				public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.InflowConveyerRule.GetRawIndexedInflowExpression(types, this.args, this.builder) : ConveyerGenerator.InflowConveyerRule.GetRawInflowExpression(types, this.builder);
				}
			}
		}

		/// <summary>
		/// The outflow of the conveyor.
		/// </summary>
		public class OutflowNode : ComputeNodeBase
		{
			private readonly ConveyorBuilder builder;

			public OutflowNode(ConveyorBuilder builder)
			{
				this.builder = builder;
			}

			/// <summary>
			/// Follows the pattern of MaxInflowNode for the outflow unit: the unit must be the
			/// root's outflow unit, and its only input is the root's commit sync unit.
			/// </summary>
			public override CodeGenerator Append(DataUnit unit)
			{
				ConveyorBuilder root = this.builder.GetOrCreateRoot();
				Trace.Assert(unit == root.Outflow(), "unit == descr.c");
				unit.GetInputs().Add(root.SyncCommit());
				return new OutflowNode(root);
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				// Keeps this builder and returns this node after adding the commit sync input.
				Trace.Assert(unit == this.builder.Outflow(), "unit == descr.c");
				unit.GetInputs().Add(this.builder.SyncCommit());
				return this;
			}

			/// <summary>
			/// Fixed OptionalNested mask for both descriptor and reference, with no scalar checks.
			/// </summary>
			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
			{
				return new FlowBinding(this.builder, null);
			}

			public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
			{
				return new FlowBinding(this.builder, args);
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				// Emission is delegated to the outflow rule, passing this builder each time.
				ConveyerGenerator.OutflowConveyerRule.AddOutflowMembers(members, types, options, this.builder);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.OutflowConveyerRule.AddOutflowStatements(statements, types, options, this.builder);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				ConveyerGenerator.OutflowConveyerRule.AddOutflowStepStatements(statements, types, options, step, this.builder);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.OutflowConveyerRule.ThrowUnsupportedStatements(statements, types, options, this.builder);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.OutflowConveyerRule.AddNoLinkedStatements(statements, types, options, this.builder);
			}

			/// <summary>
			/// The outflow node has no statements of its own, so asking for them fails.
			/// </summary>
			public override Expression GetStatements()
			{
				throw new NotSupportedException();
			}

			public override string ToString()
			{
				return "(... the outflow of the conveyor ...)";
			}

			/// <summary>
			/// Plain or indexed outflow forms, chosen as in ConveyorBinding;
			/// ConveyorBinding.CreateOutflow builds these with its own args.
			/// </summary>
			public class FlowBinding : IRoundOperator, ICodeGenerator
			{
				private readonly ConveyorBuilder builder;
				private readonly CodeExpression[] args;

				public FlowBinding(ConveyorBuilder builder, CodeExpression[] args)
				{
					this.builder = builder;
					this.args = args;
				}

				private bool HasArgs()
				{
					return this.args != null && this.builder.Conveyer().GetContext().GetLayer() != null;
				}

				public virtual CodeExpression Render5(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.OutflowConveyerRule.GetIndexedOutflowExpression(types, this.args, this.builder) : ConveyerGenerator.OutflowConveyerRule.GetOutflowExpression(types, this.builder);
				}

				public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.OutflowConveyerRule.GetScaledIndexedOutflowExpression(types, this.args, this.builder) : ConveyerGenerator.OutflowConveyerRule.GetScaledOutflowExpression(types, this.builder);
				}

				public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.OutflowConveyerRule.GetRawIndexedOutflowExpression(types, this.args, this.builder) : ConveyerGenerator.OutflowConveyerRule.GetRawOutflowExpression(types, this.builder);
				}
			}
		}

		/// <summary>
		/// The overflow of the conveyor.
		/// </summary>
		public class OverflowNode : ComputeNodeBase
		{
			private readonly ConveyorBuilder builder;

			public OverflowNode(ConveyorBuilder builder)
			{
				this.builder = builder;
			}

			/// <summary>
			/// Same pattern for the overflow unit: it must be the root's overflow unit and reads
			/// only the root's commit sync unit.
			/// </summary>
			public override CodeGenerator Append(DataUnit unit)
			{
				ConveyorBuilder root = this.builder.GetOrCreateRoot();
				Trace.Assert(unit == root.Overflow(), "unit == descr.D");
				unit.GetInputs().Add(root.SyncCommit());
				return new OverflowNode(root);
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				// Keeps this builder and returns this node after adding the commit sync input.
				Trace.Assert(unit == this.builder.Overflow(), "unit == descr.D");
				unit.GetInputs().Add(this.builder.SyncCommit());
				return this;
			}

			/// <summary>
			/// Fixed OptionalNested mask, as for the other flow nodes.
			/// </summary>
			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
			{
				return new FlowBinding(this.builder, null);
			}

			public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
			{
				return new FlowBinding(this.builder, args);
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				// Emission is delegated to the overflow rule, passing this builder each time.
				ConveyerGenerator.OverflowConveyerRule.AddOverflowMembers(members, types, options, this.builder);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.OverflowConveyerRule.AddOverflowStatements(statements, types, options, this.builder);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				ConveyerGenerator.OverflowConveyerRule.AddOverflowStepStatements(statements, types, options, step, this.builder);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.OverflowConveyerRule.ThrowUnsupportedStatements(statements, types, options, this.builder);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.OverflowConveyerRule.AddNoLinkedStatements(statements, types, options, this.builder);
			}

			/// <summary>
			/// The overflow node has no statements of its own, so asking for them fails.
			/// </summary>
			public override Expression GetStatements()
			{
				throw new NotSupportedException();
			}

			public override string ToString()
			{
				return "(... the overflow of the conveyor ...)";
			}

			/// <summary>
			/// Built by ConveyorBinding.CreateOverflow; it renders indexed forms only when args are
			/// given and the context has a layer.
			/// </summary>
			public class FlowBinding : IRoundOperator, ICodeGenerator
			{
				private readonly ConveyorBuilder builder;
				private readonly CodeExpression[] args;

				public FlowBinding(ConveyorBuilder builder, CodeExpression[] args)
				{
					this.builder = builder;
					this.args = args;
				}

				private bool HasArgs()
				{
					return this.args != null && this.builder.Conveyer().GetContext().GetLayer() != null;
				}

				public virtual CodeExpression Render5(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.OverflowConveyerRule.GetIndexedOverflowExpression(types, this.args, this.builder) : ConveyerGenerator.OverflowConveyerRule.GetOverflowExpression(types, this.builder);
				}

				public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.OverflowConveyerRule.GetScaledIndexedOverflowExpression(types, this.args, this.builder) : ConveyerGenerator.OverflowConveyerRule.GetScaledOverflowExpression(types, this.builder);
				}

				public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.OverflowConveyerRule.GetRawIndexedOverflowExpression(types, this.args, this.builder) : ConveyerGenerator.OverflowConveyerRule.GetRawOverflowExpression(types, this.builder);
				}
			}
		}

		/// <summary>
		/// The leakage flow of the conveyor.
		/// </summary>
		public class LeakageFlowNode : ComputeNodeBase
		{
			private readonly ConveyorBuilder builder;

			public LeakageFlowNode(ConveyorBuilder builder)
			{
				this.builder = builder;
			}

			/// <summary>
			/// Same pattern for the leakage flow unit: it must be the root's leakage flow unit and
			/// reads only the root's commit sync unit.
			/// </summary>
			public override CodeGenerator Append(DataUnit unit)
			{
				ConveyorBuilder root = this.builder.GetOrCreateRoot();
				Trace.Assert(unit == root.LeakageFlow(), "unit == descr.d");
				unit.GetInputs().Add(root.SyncCommit());
				return new LeakageFlowNode(root);
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				// Keeps this builder and returns this node after adding the commit sync input.
				Trace.Assert(unit == this.builder.LeakageFlow(), "unit == descr.d");
				unit.GetInputs().Add(this.builder.SyncCommit());
				return this;
			}

			/// <summary>
			/// Fixed OptionalNested mask, as for the other flow nodes.
			/// </summary>
			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.OptionalNested);
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
			{
				return new FlowBinding(this.builder, null);
			}

			public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
			{
				return new FlowBinding(this.builder, args);
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				// Emission is delegated to the leakage rule, passing this builder each time.
				ConveyerGenerator.LeakageConveyerRule.AddLeakageMembers(members, types, options, this.builder);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.LeakageConveyerRule.AddLeakageStatements(statements, types, options, this.builder);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				ConveyerGenerator.LeakageConveyerRule.AddLeakageStepStatements(statements, types, options, step, this.builder);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.LeakageConveyerRule.ThrowUnsupportedStatements(statements, types, options, this.builder);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.LeakageConveyerRule.AddNoLinkedStatements(statements, types, options, this.builder);
			}

			/// <summary>
			/// The leakage flow node has no statements of its own, so asking for them fails.
			/// </summary>
			public override Expression GetStatements()
			{
				throw new NotSupportedException();
			}

			public override string ToString()
			{
				return "(... the leakage flow of the conveyor ...)";
			}

			/// <summary>
			/// Built by ConveyorBinding.CreateLeakFlow; it renders indexed forms only when args are
			/// given and the context has a layer.
			/// </summary>
			public class FlowBinding : IRoundOperator, ICodeGenerator
			{
				private readonly ConveyorBuilder builder;
				private readonly CodeExpression[] args;

				public FlowBinding(ConveyorBuilder builder, CodeExpression[] args)
				{
					this.builder = builder;
					this.args = args;
				}

				private bool HasArgs()
				{
					return this.args != null && this.builder.Conveyer().GetContext().GetLayer() != null;
				}

				public virtual CodeExpression Render5(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.LeakageConveyerRule.GetIndexedLeakageExpression(types, this.args, this.builder) : ConveyerGenerator.LeakageConveyerRule.GetLeakageExpression(types, this.builder);
				}

				public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.LeakageConveyerRule.GetScaledIndexedLeakageExpression(types, this.args, this.builder) : ConveyerGenerator.LeakageConveyerRule.GetScaledLeakageExpression(types, this.builder);
				}

				public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
				{
					return HasArgs() ? ConveyerGenerator.LeakageConveyerRule.GetRawIndexedLeakageExpression(types, this.args, this.builder) : ConveyerGenerator.LeakageConveyerRule.GetRawLeakageExpression(types, this.builder);
				}
			}
		}

		/// <summary>
		/// The unit that synchronizes the inflow of the conveyor: it runs after the units it reads.
		/// </summary>
		public class InflowSyncNode : UnsupportedComputeNode
		{
			private readonly ConveyorBuilder builder;

			public InflowSyncNode(ConveyorBuilder builder)
			{
				this.builder = builder;
			}

			/// <summary>
			/// Append registers against the root and Prepend against this builder. Both go through
			/// Register, so even Prepend returns a new node holding the builder rather than this
			/// node.
			/// </summary>
			public override CodeGenerator Append(DataUnit unit)
			{
				return Register(unit, this.builder.GetOrCreateRoot());
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				return Register(unit, this.builder);
			}

			/// <summary>
			/// Makes the inflow sync unit read the value unit and the inflow; it is the first link
			/// of the chain that the leakage and commit syncs read.
			/// </summary>
			private static InflowSyncNode Register(DataUnit unit, ConveyorBuilder descr)
			{
				// Checks the precondition that the caller passed this builder's inflow sync unit
				// and not some other unit.
				Trace.Assert(unit == descr.SyncInflow(), "unit == descr.qr");
				unit.GetInputs().Add(descr.Value());
				unit.GetInputs().Add(descr.Inflow());
				return new InflowSyncNode(descr);
			}

			/// <summary>
			/// A plain Optional mask, unlike the OptionalNested mask of the flow nodes.
			/// </summary>
			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.Optional);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.Optional);
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				// Emission is delegated to the idle rule, passing this builder each time.
				ConveyerGenerator.IdleConveyerRule.AddNoMembers(members, types, options, this.builder);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.IdleConveyerRule.AddStatements(statements, types, options, this.builder);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				ConveyerGenerator.IdleConveyerRule.AddStepStatements(statements, types, options, step, this.builder);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.IdleConveyerRule.ThrowUnsupportedStatements(statements, types, options, this.builder);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.IdleConveyerRule.AddNoLinkedStatements(statements, types, options, this.builder);
			}

			/// <summary>
			/// Sync nodes have no statements of their own, so asking for them fails.
			/// </summary>
			public override Expression GetStatements()
			{
				throw new NotSupportedException();
			}

			public override string ToString()
			{
				return "(... synchronizing the inflow of the conveyor ...)";
			}
		}

		/// <summary>
		/// The unit that synchronizes the leakage of the conveyor: it runs after the units it reads.
		/// </summary>
		public class LeakageSyncNode : UnsupportedComputeNode
		{
			private readonly ConveyorBuilder builder;

			public LeakageSyncNode(ConveyorBuilder builder)
			{
				this.builder = builder;
			}

			public override CodeGenerator Append(DataUnit unit)
			{
				// Same split as InflowSyncNode: the root for Append, this builder for Prepend, and
				// a new node returned either way.
				return Register(unit, this.builder.GetOrCreateRoot());
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				return Register(unit, this.builder);
			}

			/// <summary>
			/// Reads the value unit and the inflow sync unit rather than the inflow itself, so the
			/// leakage sync depends on the inflow sync.
			/// </summary>
			private static LeakageSyncNode Register(DataUnit unit, ConveyorBuilder descr)
			{
				// Checks the precondition that the caller passed this builder's leakage sync unit.
				Trace.Assert(unit == descr.SyncLeakage(), "unit == descr.qs");
				unit.GetInputs().Add(descr.Value());
				unit.GetInputs().Add(descr.SyncInflow());
				return new LeakageSyncNode(descr);
			}

			/// <summary>
			/// A plain Optional mask, like the other sync nodes.
			/// </summary>
			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.Optional);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.Optional);
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				// Emission is delegated to the passive rule, passing this builder each time.
				ConveyerGenerator.PassiveConveyerRule.AddNoMembers(members, types, options, this.builder);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.PassiveConveyerRule.AddStatements(statements, types, options, this.builder);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				ConveyerGenerator.PassiveConveyerRule.AddStepStatements(statements, types, options, step, this.builder);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.PassiveConveyerRule.ThrowUnsupportedStatements(statements, types, options, this.builder);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.PassiveConveyerRule.AddNoLinkedStatements(statements, types, options, this.builder);
			}

			public override Expression GetStatements()
			{
				// The leakage sync node has no statements of its own, so asking for them fails.
				throw new NotSupportedException();
			}

			public override string ToString()
			{
				return "(... synchronizing the leakage of the conveyor ...)";
			}
		}

		/// <summary>
		/// The unit that synchronizes the commit of the conveyor: it runs after the units it reads.
		/// </summary>
		public class CommitSyncNode : UnsupportedComputeNode
		{
			private readonly ConveyorBuilder builder;

			public CommitSyncNode(ConveyorBuilder builder)
			{
				this.builder = builder;
			}

			public override CodeGenerator Append(DataUnit unit)
			{
				// Same split as the other sync nodes: the root for Append, this builder for
				// Prepend, and a new node returned either way.
				return Register(unit, this.builder.GetOrCreateRoot());
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				return Register(unit, this.builder);
			}

			/// <summary>
			/// Reads the value unit and both other sync units, closing the chain. Every flow unit
			/// reads this commit sync unit, so each flow depends, through it, on all three syncs.
			/// </summary>
			private static CommitSyncNode Register(DataUnit unit, ConveyorBuilder descr)
			{
				// Checks the precondition that the caller passed this builder's commit sync unit.
				Trace.Assert(unit == descr.SyncCommit(), "unit == descr.qt");
				unit.GetInputs().Add(descr.Value());
				unit.GetInputs().Add(descr.SyncInflow());
				unit.GetInputs().Add(descr.SyncLeakage());
				return new CommitSyncNode(descr);
			}

			/// <summary>
			/// A plain Optional mask, like the other sync nodes.
			/// </summary>
			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.Optional);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.Optional);
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				// Emission is delegated to the iterative rule, passing this builder each time.
				ConveyerGenerator.IterativeConveyerRule.AddNoMembers(members, types, options, this.builder);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.IterativeConveyerRule.AddStatements(statements, types, options, this.builder);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				ConveyerGenerator.IterativeConveyerRule.AddStepStatements(statements, types, options, step, this.builder);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.IterativeConveyerRule.ThrowUnsupportedStatements(statements, types, options, this.builder);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				ConveyerGenerator.IterativeConveyerRule.AddNoLinkedStatements(statements, types, options, this.builder);
			}

			public override Expression GetStatements()
			{
				// The commit sync node has no statements of its own, so asking for them fails.
				throw new NotSupportedException();
			}

			public override string ToString()
			{
				return "(... synchronizing the commit of the conveyor ...)";
			}
		}
	}
}
