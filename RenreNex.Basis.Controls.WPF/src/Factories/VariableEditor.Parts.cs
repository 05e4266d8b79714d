using System;

using SfmElements;

namespace Factories
{
	public partial class VariableEditor
	{
		/// <summary>
		/// Reads the equation again into the input box and the label.
		/// </summary>
		public void UpdateView()
		{
			UpdateInstruction();
			UpdateControlText();
		}

		/// <summary>
		/// Lets go of the equation edited so far.
		/// </summary>
		protected override void OnModelChanging(EventArgs e)
		{
			Equation y = base.Model;
			if (y != null)
			{
				y.RemoveExpressionChanged(new EventHandler(Equation_Changed));
			}
			base.OnModelChanging(e);
		}

		/// <summary>
		/// Follows the new equation: the editor is enabled while it has one, and starts with the
		/// equation's own text.
		/// </summary>
		protected override void OnModelChanged(EventArgs e)
		{
			base.OnModelChanged(e);
			Equation y = base.Model;
			if (y != null)
			{
				y.AddExpressionChanged(new EventHandler(Equation_Changed));
			}
			SetIsEnabled(y != null);
			UpdateInstruction();
			SetIsActive(false);
		}
	}
}
