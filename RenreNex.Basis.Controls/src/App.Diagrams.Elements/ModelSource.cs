using Diagrams.Styles;
using Domain;

namespace App.Diagrams.Elements
{
	/// <summary>
	/// The name item of an equation of the model: its variable's name.
	/// </summary>
	public class ModelSource : TextLabel
	{
		public ModelSource(global::Domain.VariableEquation model)
		{
			SetText(model.Name);
		}
	}

	/// <summary>
	/// The name item of a stock of the model.
	/// </summary>
	public class ConstantModelFactory : TextLabel
	{
		public ConstantModelFactory(Flows.Stock model)
		{
			SetText("Stock");
		}
	}

	/// <summary>
	/// The name item of a reservoir of the model.
	/// </summary>
	public class ParameterModelFactory : TextLabel
	{
		public ParameterModelFactory(Reservoir model)
		{
			SetText("Reservoir");
		}
	}

	/// <summary>
	/// The item of a node whose model is of no known kind: the node's name.
	/// </summary>
	public class DefaultModelFactory : TextLabel
	{
		public DefaultModelFactory(App.Diagrams.Links.ElementNodeBase node)
		{
			object name = node.GetName();
			SetText(name == null ? string.Empty : name.ToString());
		}
	}
}
