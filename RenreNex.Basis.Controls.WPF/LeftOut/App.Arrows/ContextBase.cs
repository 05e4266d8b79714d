using Switching;

namespace App.Arrows
{
	/// <summary>
	/// Represents the chart control that owns a context helper.
	/// </summary>
	public abstract partial class ContextBase : GraphicalChartControl
	{
		private readonly ContextHelper helper;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected ContextBase(string n) : base(n)
		{
			// The helper is created once per control and bound to it for its whole lifetime.
			helper = new ContextHelper(this);
		}

		/// <summary>
		/// Reads the current switch state on every access; nothing is cached.
		/// </summary>
		private SwitchState CurrentSwitch {
			get { return GetSwitching().GetCurrent(); }
		}

		/// <summary>
		/// Returns the context helper.
		/// </summary>
		protected ContextHelper GetHelper()
		{
			return helper;
		}
	}
}
