using Wrappers;


namespace App.Rules
{
	/// <summary>Represents a base value connection.</summary>
	public abstract class ValueBase : ConnectionBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ValueBase" /> class.</summary>
		protected ValueBase(IBindingSource source)
			: base(source)
		{
		}

		#endregion
	}
}
