/*
 * Turns one data unit of the model graph into an expression term. Type queries, numeric reads,
 * code generation and ToString all pass straight through to the unit or its value. Derivative and
 * Gradient redirect the reference to a related unit chosen by the target's key, record that unit
 * as an input of the target, and return a term for it.
 */
using ModelGraph;
using Core;
using CodeDomAdapters;
using App.Expressions;

namespace App.Facility {
	public partial class InstanceExpression : SamplingTermBase {
		private global::ModelGraph.DataUnit unit;
		public InstanceExpression(DataUnit unit) {
			this.unit = unit;
		}
		public override Marker Simplify() {
			return unit.GetStyle();
		}
		public override Marker Normalize() {
			return unit.GetStyle();
		}
		/// <summary>
		/// Both units must share a scope. If the keys match, the layer must agree when the unit has
		/// one, and the result points at the unit's init unit. Otherwise the target's key is looked
		/// up in the activations of the unit's init owner, and the result points at that
		/// activation's init unit.
		/// </summary>
		public override Expression Derivative(DataUnit target) {
			if (target.GetScope() != unit.GetScope()) {
				throw new System.ArgumentException("The system of equations must be the same");
			}
			DataUnit initUnit;
			if (target.GetUnitKey() == unit.GetUnitKey()) {
				if (unit.GetContext().GetLayer() != null && !unit.GetContext().GetLayer().Matches(target.GetContext().GetLayer())) {
					throw new System.ArgumentException("The instance index is invalid");
				}
				initUnit = unit.GetInitUnit();
				target.GetInputs().Append(initUnit);
				// This returns the same instance when the unit is already its own init unit, so no
				// new term is allocated.
				if (initUnit != unit) {
					return new InstanceExpression(initUnit);
				}
				return this;
			}
			DataUnit activation = unit.GetInitOwner().GetActivations().Lookup(target.GetUnitKey());
			target.GetInputs().Append(activation.GetInitUnit());
			return new InstanceExpression(activation.GetInitUnit());
		}
		/// <summary>
		/// Unlike Derivative, a matching key keeps the unit itself. For other keys, an init unit
		/// resolves through its owner's activations and yields that activation's init unit. Any
		/// other unit resolves through its own activations and yields the activation itself.
		/// </summary>
		public override Expression Gradient(DataUnit target) {
			if (target.GetScope() != unit.GetScope()) {
				throw new System.ArgumentException("The system of equations must be the same");
			}
			if (target.GetUnitKey() == unit.GetUnitKey()) {
				if (unit.GetContext().GetLayer() != null && !unit.GetContext().GetLayer().Matches(target.GetContext().GetLayer())) {
					throw new System.ArgumentException("The instance index is invalid");
				}
				target.GetInputs().Append(unit);
				return this;
			}
			DataUnit ownerActivation;
			if (unit.IsInitUnit()) {
				ownerActivation = unit.GetInitOwner().GetActivations().Lookup(target.GetUnitKey());
				target.GetInputs().Append(ownerActivation.GetInitUnit());
				return new InstanceExpression(ownerActivation.GetInitUnit());
			}
			DataUnit activation = unit.GetActivations().Lookup(target.GetUnitKey());
			target.GetInputs().Append(activation);
			return new InstanceExpression(activation);
		}
		public override string Describe(string source) {
			return string.Format("{0}.get_Map().eval().get_Item({1})", source, unit.GetId());
		}
		/// <summary>
		/// Both numeric reads return whatever the unit's current value reports and may be null.
		/// </summary>
		public override System.Nullable<double> AsNullableDouble() {
			return unit.GetValue().GetWeightOrNull();
		}
		public override System.Nullable<int> AsNullableInt32() {
			return unit.GetValue().GetDepthOrNull();
		}
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types) {
			return unit.GetValue().CreateExpression(types);
		}
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) {
			return unit.GetValue().CreateIndexedExpression(types, indices);
		}
		public override string ToString() {
			return unit.Describe();
		}
	}
}
