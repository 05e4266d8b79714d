namespace Domain
{
	/// <summary>
	/// An equation of the model that is neither a stock nor a reservoir: the name of its variable
	/// and the equation that gives its value.
	/// </summary>
	public class VariableEquation
	{
		private string name;
		private string equation;

		public VariableEquation(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Equation
		{
			get { return equation; }
			set { equation = value; }
		}

		public override string ToString()
		{
			return name;
		}
	}
}
