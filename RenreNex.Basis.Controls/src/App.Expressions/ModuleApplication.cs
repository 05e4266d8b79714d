/*
 * Turns an application of a module to its inputs into a new module instance placed next to the
 * unit it is applied to. Derivative and Gradient both go through Apply, which fills the instance's
 * units and returns a reference to its value unit in place of the call.
 */
using System.Text;
using ModelGraph;
using CodeDomAdapters;
using Expressions;
using Models;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Expressions
{
	/// <summary>
	/// Applies a module definition to its inputs: the module instance, held in a unit of its own
	/// whose module part and inputs are units beside it.
	/// </summary>
	public class ModuleApplication : ComputationFunction
	{
		/// <summary>
		/// Shared by all instances of the class and incremented once per Apply, so every module
		/// instance gets its own name; the first is "(module-instance-1)".
		/// </summary>
		private static long counter = 1L;
		private readonly Expression module;
		private readonly Expression[] inputs;

		public ModuleApplication(Expression module, Expression[] inputs)
		{
			this.module = module;
			this.inputs = inputs;
		}

		public override Expression Derivative(DataUnit target)
		{
			return this.Apply(target);
		}

		public override Expression Gradient(DataUnit target)
		{
			return this.Apply(target);
		}

		private Expression Apply(DataUnit target)
		{
			ChangeNotice entity = new TimerNode(target.GetContext(), "(module-instance-" + (counter++).ToString() + ")");
			DataUnit moduleUnit = entity.Value().Lookup("(module)");
			// The cast throws InvalidCastException if the module expression is not a
			// CodeGenerator; the same holds for each input below.
			moduleUnit.SetValue((CodeGenerator)this.module);
			DataUnit[] inputUnits = new DataUnit[this.inputs.Length];
			for (int i = 0; i < this.inputs.Length; i++)
			{
				// The input's position is part of its unit name, so the third input goes into
				// "(input-2)".
				inputUnits[i] = entity.Value().Lookup("(input-" + i.ToString() + ")");
				inputUnits[i].SetValue((CodeGenerator)this.inputs[i]);
			}
			DataUnit valueUnit = entity.Value().Lookup("(value)");
			// Adding the value unit as an input of the target makes the target depend on the
			// instance's result.
			target.GetInputs().Append(valueUnit);
			valueUnit.SetValue(new App.Blocks.LookupComponent(moduleUnit, inputUnits));
			return new MapReference(valueUnit);
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(this.module).Append("(");
			for (int i = 0; i < this.inputs.Length; i++)
			{
				// A separator goes only between inputs, so module m with inputs a and b prints
				// "m(a, b)" and a module with no inputs prints "m()".
				if (i > 0)
				{
					builder.Append(", ");
				}
				builder.Append(this.inputs[i]);
			}
			return builder.Append(")").ToString();
		}
	}
}
