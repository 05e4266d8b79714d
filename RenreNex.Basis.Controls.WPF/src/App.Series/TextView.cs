using App.Graphing;
using SfmElements;

namespace App.Series
{
	/// <summary>
	/// Represents a view for the equation text.
	/// </summary>
	public class TextView: WPFCommand
	{
		/// <summary>
		/// Creates a view for the equation.
		/// </summary>
		/// <param name="model">The equation.</param>
		public TextView(Equation model): base(model)
		{
		}

		/// <summary>
		/// Creates a view with the given name.
		/// </summary>
		public TextView(string name): base(name)
		{
		}

		/// <summary>
		/// Has the signature of a handler taking ArrowStyle; this class never subscribes it itself.
		/// </summary>
		private void SpecsViewModelChanged(object sender, ArrowStyle e)
		{
			// Passes the style change on unchanged to observers of this view.
			Notify(e);
		}
	}
}
