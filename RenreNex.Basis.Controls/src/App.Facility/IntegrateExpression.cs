/*
 * Replaces an integral term with a small group of graph nodes. Each Gradient call creates a
 * uniquely numbered node plus two child nodes, pulls four named units from them, and wires one
 * shared IntegrationState into the units. It then returns a reference to the value unit.
 * Derivative skips all of this and only differentiates the initial value.
 */
using ModelGraph;
using Core;
using CodeDomAdapters;
using Expressions;
using Models;
using App.Blocks;
using App.Expressions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Facility {
	public partial class IntegrateExpression : ComputationFunction {
		/// <summary>
		/// Starts at 1 in the static constructor and grows by one per Gradient call, so the first
		/// node is named "(integ-1)", the next "(integ-2)", and so on.
		/// </summary>
		private static long counter;
		private global::CodeDomAdapters.Expression initial;
		private global::CodeDomAdapters.Expression derivative;
		public IntegrateExpression(Expression derivative, Expression initial) {
			this.derivative = derivative;
			this.initial = initial;
		}
		public override Expression Derivative(DataUnit target) {
			return this.initial.Derivative(target);
		}
		public override Expression Gradient(DataUnit target) {
			ChangeArgs context = target.GetContext();
			string prefix = "(integ-";
			long current = counter;
			counter = current + 1L;
			ChangeNotice entity;
			ChangeNotice delay;
			DataUnit valueUnit;
			DataUnit diffUnit;
			DataUnit synchUnit;
			DataUnit entityUnit;
			IntegrationState state;
			IntegrationState.IntegrationDerivative stateDerivative;
			IntegrationState.IntegrationProxy proxy;
			long id = current;
			entity = new TimerNode(context, string.Concat(prefix, id.ToString(), ")"));
			// Child node paths are built from the parent's full path, so each group stays under
			// its own numbered node.
			delay = new ResultNode(target.GetContext(), string.Concat(entity.FullPath(), ".(delay)"));
			ListNode singular = new ListNode(target.GetContext(), string.Concat(entity.FullPath(), ".(singular)"));
			valueUnit = entity.Value().Lookup("(value)");
			diffUnit = delay.Value().Lookup("(diff)");
			synchUnit = singular.Value().Lookup("(synch)");
			entityUnit = entity.Value().Lookup("(entity)");
			valueUnit.GetInitUnit();
			// Records the value unit as an input of the target before the units get their values.
			target.GetInputs().Append(valueUnit);
			state = new IntegrationState(valueUnit, diffUnit, synchUnit, entityUnit, this.initial);
			stateDerivative = new IntegrationState.IntegrationDerivative(state, derivative);
			proxy = new IntegrationState.IntegrationProxy(state);
			// The diff unit holds the raw derivative, the synch unit wraps it with the shared
			// state, and the entity unit holds a proxy over that same state.
			diffUnit.SetValue((CodeGenerator)derivative);
			synchUnit.SetValue(stateDerivative);
			entityUnit.SetValue(proxy);
			valueUnit.SetCategory(Status.Value4);
			valueUnit.SetValue(state);
			// Callers see only the value unit; the other three units are reached through the
			// shared state.
			return new MapReference(valueUnit);
		}
		public override string ToString() {
			return string.Concat(new string[]{"integ (", derivative?.ToString(), ", ", this.initial?.ToString(), ")"});
		}
		static IntegrateExpression() {
			counter = 1L;
		}
	}
}
