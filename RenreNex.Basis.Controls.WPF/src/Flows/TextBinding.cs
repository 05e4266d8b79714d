using System;
using App.Layout;
using SfmElements;
using Contracts;

namespace Flows
{
	/// <summary>
	/// Represents a text bound to an equation.
	/// </summary>
	public class TextBinding: Banner
	{
		/// <summary>
		/// The source equation.
		/// </summary>
		protected readonly Equation Source;

		/// <summary>
		/// Creates a new text binding.
		/// </summary>
		/// <param name="source">The source.</param>
		public TextBinding(Equation source)
		{
			Source = source;
		}

		/// <summary>
		/// Returns the source.
		/// </summary>
		public Equation GetSource()
		{
			return Source;
		}

		/// <summary>
		/// Returns the default text.
		/// </summary>
		protected override string GetDefaultText()
		{
			return "";
		}

		/// <summary>
		/// Stops observing the source.
		/// </summary>
		protected override void RaiseParentChanged(EventArgs e)
		{
			base.RaiseParentChanged(e);
			// Unsubscribes only while an owner tree is present; a binding detached before this
			// runs stays subscribed to the source.
			if (GetOwnerTree() != null)
			{
				Source.SpecsViewModelChanged -= SpecsViewModelChanged;
			}
		}

		/// <summary>
		/// Starts observing the source and updates the text.
		/// </summary>
		protected override void RaiseSelectionChanged(EventArgs e)
		{
			base.RaiseSelectionChanged(e);
			if (GetOwnerTree() != null)
			{
				// Each call while attached adds another subscription, so repeated selection
				// changes make one source change update the text several times.
				Source.SpecsViewModelChanged += SpecsViewModelChanged;
			}
			if (GetOwnerTree() != null)
			{
				// Text is filled only once attached to a tree; before that it keeps the default
				// empty text.
				UpdateText();
			}
		}

		private void SpecsViewModelChanged(object sender, EventArgs e)
		{
			UpdateText();
		}

		private void UpdateText()
		{
			string s = Method.GetTextValue(Source);
			// A null text from the source is shown as empty text.
			if (s == null)
			{
				s = "";
			}
			Text = s;
		}
	}
}
