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
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace App.Expressions
{
	/// <summary>
	/// The node that holds the state of integ (derivative, initial): the value unit integrates the
	/// diff unit's rate, the synchronization unit stores that rate into the stage fields and the
	/// entity unit ties the value to its initial unit.
	/// </summary>
	public class IntegrationState : ComputeNodeBase
	{
		private DataUnit value;

		private DataUnit diff;

		private DataUnit synch;

		private DataUnit entity;

		private Expression initial;

		/// <summary>
		/// Initializes a new instance of the <see cref="IntegrationState"/> class.
		/// </summary>
		/// <param name="value">The unit where the equation is declared.</param>
		/// <param name="diff">The unit of the derivative.</param>
		/// <param name="synch">The synchronization unit.</param>
		/// <param name="entity">The entity unit.</param>
		/// <param name="initial">The initial value expression.</param>
		public IntegrationState(DataUnit value, DataUnit diff, DataUnit synch, DataUnit entity, Expression initial)
		{
			this.value = value;
			this.diff = diff;
			this.synch = synch;
			this.entity = entity;
			this.initial = initial;
		}

		/// <summary>
		/// Returns the generator for the initial unit, bound to the initial expression.
		/// </summary>
		public override CodeGenerator Append(DataUnit unit)
		{
			Trace.Assert(unit == this.value.GetInitUnit(), "unit == value.Initial");
			return new BindingWrapper(unit, this.initial.Derivative(unit));
		}

		/// <summary>
		/// Registers the diff, synchronization and entity units within the value unit; the entity
		/// unit is also its input.
		/// </summary>
		public override CodeGenerator Prepend(DataUnit unit)
		{
			Trace.Assert(unit == this.value, "unit == value");
			Trace.Assert(unit.IsInitOwned(), "unit.HasInitial");
			unit.GetChildren().Append(this.diff);
			unit.GetChildren().Append(this.synch);
			unit.GetChildren().Append(this.entity);
			unit.GetInputs().Append(this.entity);
			return this;
		}

		public override Marker ToDescriptor()
		{
			if (!this.value.GetInitUnit().GetStyle().IsOption2())
			{
				return Marker.Tertiary;
			}
			return new Marker(TypeMask.Optional);
		}

		/// <summary>
		/// The initial value must be a scalar; the error points at the initial expression.
		/// </summary>
		public override Marker ToReference()
		{
			if (this.value.GetInitUnit().GetStyle().IsOption2())
			{
				return new Marker(TypeMask.Optional);
			}
			throw new InvalidTermException(this.initial, global::Core.ResourceStrings.Get("Scalar_Init_Integ"));
		}

		/// <summary>
		/// Binds the initial unit's item and reads the diff unit's item lazily, inside the function.
		/// </summary>
		public override string Translate(string map)
		{
			return string.Format(@"simulation.Bind({0}.get_Map().eval().get_Item({1}), function(i) {{
  var f = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({2}); }});
  return simulation.Return(TranslationOptionModule.Integ(f, i));
}})",
				map,
				this.value.GetInitUnit().GetId(),
				this.diff.GetId());
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return new IntegrationBinding(this, types);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			return new IntegrationBinding(this, types, args);
		}

		/// <summary>
		/// Every emit step goes to the integration method's builder with the value unit only; the
		/// rate is stored by the synchronization unit.
		/// </summary>
		public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
		{
			RungeKuttaCodeBuilder.AddFieldDeclarations(members, types, options, this.value);
		}

		public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			RungeKuttaCodeBuilder.AddUpdateStatements(statements, types, options, this.value);
		}

		public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
		{
			RungeKuttaCodeBuilder.AddUpdateStatementsAtStep(statements, types, options, step, this.value);
		}

		public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			RungeKuttaCodeBuilder.AddInitStatements(statements, types, options, this.value);
		}

		public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			RungeKuttaCodeBuilder.AddFinalStatements(statements, types, options, this.value);
		}

		public override string ToString()
		{
			if (this.value.GetPriority() == 0)
			{
				return "integ..";
			}
			return this.value.Describe();
		}

		/// <summary>
		/// The integ term of the diff unit's and the initial unit's current values.
		/// </summary>
		public override Expression GetStatements()
		{
			return new App.Facility.IntegrateExpression(
				CodeGenerator.Unwrap(this.diff.GetValue()),
				CodeGenerator.Unwrap(this.value.GetInitUnit().GetValue()));
		}

		/// <summary>
		/// Reads the integrated value as Double, Int32 and Boolean.
		/// </summary>
		protected class IntegrationBinding : IRoundOperator, ICodeGenerator
		{
			private IntegrationState owner;

			private CodeExpression[] arguments;

			public IntegrationBinding(IntegrationState owner, SimulationCodeTypes types) : this(owner, types, null)
			{
			}

			public IntegrationBinding(IntegrationState owner, SimulationCodeTypes types, CodeExpression[] args)
			{
				this.owner = owner;
				this.arguments = args;
			}

			/// <summary>
			/// Arguments count only when the value unit's context has an indexer.
			/// </summary>
			private bool HasArguments()
			{
				return this.arguments != null && this.owner.value.GetContext().GetLayer() != null;
			}

			public virtual CodeExpression Render5(SimulationCodeTypes types)
			{
				if (!this.HasArguments())
				{
					return RungeKuttaCodeBuilder.ToExpression(types, this.owner.value);
				}
				return RungeKuttaCodeBuilder.ToExpressionWithArgs(types, this.arguments, this.owner.value);
			}

			public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
			{
				if (!this.HasArguments())
				{
					return RungeKuttaCodeBuilder.ToWrappedExpression(types, this.owner.value);
				}
				return RungeKuttaCodeBuilder.ToWrappedExpressionWithArgs(types, this.arguments, this.owner.value);
			}

			public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
			{
				if (!this.HasArguments())
				{
					return RungeKuttaCodeBuilder.ToAlternateExpression(types, this.owner.value);
				}
				return RungeKuttaCodeBuilder.ToAlternateExpressionWithArgs(types, this.arguments, this.owner.value);
			}
		}

		/// <summary>
		/// The synchronization unit of an integral: stores the diff unit's rate into the value
		/// unit's stage fields.
		/// </summary>
		public class IntegrationDerivative : UnsupportedComputeNode
		{
			private IntegrationState owner;

			/// <summary>
			/// Held only to point the type error at the derivative term.
			/// </summary>
			private Expression derivative;

			public IntegrationDerivative(IntegrationState owner, Expression derivative)
			{
				this.owner = owner;
				this.derivative = derivative;
			}

			public override CodeGenerator Append(DataUnit unit)
			{
				throw new InvalidOperationException();
			}

			/// <summary>
			/// The diff, value and entity units become inputs of the synchronization unit.
			/// </summary>
			public override CodeGenerator Prepend(DataUnit unit)
			{
				Trace.Assert(unit == this.owner.synch, "unit == integ.synch");
				unit.GetInputs().Append(this.owner.diff);
				unit.GetInputs().Append(this.owner.value);
				unit.GetInputs().Append(this.owner.entity);
				return this;
			}

			public override Marker ToDescriptor()
			{
				if (!this.owner.diff.GetStyle().IsOption2())
				{
					return Marker.Tertiary;
				}
				return new Marker(TypeMask.Optional);
			}

			public override Marker ToReference()
			{
				if (this.owner.diff.GetStyle().IsOption2())
				{
					return new Marker(TypeMask.Optional);
				}
				throw new InvalidTermException(this.derivative, global::Core.ResourceStrings.Get("Scalar_Diff_Integ"));
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
				RungeKuttaCodeBuilder.StageUpdateWriter.DeclareNoStageFields(members, types, options, this.owner.value, this.owner.diff);
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				RungeKuttaCodeBuilder.StageUpdateWriter.AddStageAssignments(statements, types, options, this.owner.value, this.owner.diff);
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
				RungeKuttaCodeBuilder.StageUpdateWriter.AddIndexedStageAssignments(statements, types, options, step, this.owner.value, this.owner.diff);
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				RungeKuttaCodeBuilder.StageUpdateWriter.AddStageAssignmentsUnsupported(statements, types, options, this.owner.value, this.owner.diff);
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
				RungeKuttaCodeBuilder.StageUpdateWriter.AddNoStageAssignments(statements, types, options, this.owner.value, this.owner.diff);
			}

			public override string ToString()
			{
				return "(... integral synchronization unit ...)";
			}

			public override Expression GetStatements()
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// The entity unit of an integral: emits no code and only makes the value depend on its
		/// initial unit.
		/// </summary>
		public class IntegrationProxy : UnsupportedComputeNode
		{
			private IntegrationState owner;

			public IntegrationProxy(IntegrationState owner)
			{
				this.owner = owner;
			}

			public override CodeGenerator Append(DataUnit unit)
			{
				throw new InvalidOperationException();
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				Trace.Assert(unit == this.owner.entity, "unit == integ.entity");
				unit.GetInputs().Append(this.owner.value.GetInitUnit());
				return this;
			}

			public override Marker ToDescriptor()
			{
				return new Marker(TypeMask.Volatile);
			}

			public override Marker ToReference()
			{
				return new Marker(TypeMask.Volatile);
			}

			public override string Translate(string map)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step)
			{
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override string ToString()
			{
				return "(... integral entity unit ...)";
			}

			public override Expression GetStatements()
			{
				throw new NotSupportedException();
			}
		}
	}
}
