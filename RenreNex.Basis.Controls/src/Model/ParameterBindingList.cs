using System.Collections;

namespace Model
{
	/// <summary>
	/// The parameters of a model in the order of the generated parameter array: each binding
	/// pairs the unit that gives the value with the unit that gives the id, label and style.
	/// </summary>
	public class ParameterBindingList : IEnumerable
	{
		private readonly ArrayList bindings;

		public ParameterBindingList (IList bindings)
		{
			this.bindings = new ArrayList (bindings);
		}

		/// <summary>
		/// The number of parameters.
		/// </summary>
		public int Count {
			get { return this.bindings.Count; }
		}

		/// <summary>
		/// The binding of the parameter at the specified index.
		/// </summary>
		public ValuePair GetBinding (int index)
		{
			return (ValuePair)this.bindings [index];
		}

		public IEnumerator GetEnumerator ()
		{
			return this.bindings.GetEnumerator ();
		}
	}

	/// <summary>
	/// The parameter list that SimulationModelGenerator.BuildParameterList collects.
	/// </summary>
	public class ParameterSet : ParameterBindingList
	{
		public ParameterSet (IList bindings) : base (bindings)
		{
		}
	}
}
