using Wrappers;


namespace App.Rules
{
	/// <summary>Represents a base range value.</summary>
	public abstract class RangeBase : ValueBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="RangeBase" /> class.</summary>
		protected RangeBase(IBindingSource source)
			: base(source)
		{
		}

		#endregion
	}
}
