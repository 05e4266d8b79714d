using System;
using App.Layout;
using SfmElements;
using Contracts;

namespace Flows
{
	/// <summary>
	/// Represents a text bound to an equation that is filled on creation.
	/// </summary>
	public class EagerTextBinding: Banner
	{
		/// <summary>
		/// The source equation.
		/// </summary>
		protected readonly Equation Source;

		/// <summary>
		/// Creates a new text binding.
		/// </summary>
		/// <param name="source">The source.</param>
		public EagerTextBinding(Equation source)
		{
			Source = source;
			// Fills the text at construction, before any tree exists, so the view shows the
			// equation at once.
			UpdateText();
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
			if (GetOwnerTree() != null)
			{
				// Detaching is handled only when an owner tree exists; otherwise the ValueChanged
				// handler remains attached.
				Source.ValueChanged -= ValueChanged;
			}
		}

		/// <summary>
		/// Starts observing the source.
		/// </summary>
		protected override void RaiseSelectionChanged(EventArgs e)
		{
			base.RaiseSelectionChanged(e);
			if (GetOwnerTree() != null)
			{
				// Unlike the lazy binding, this does not refresh the text here; it relies on
				// construction and later ValueChanged events.
				Source.ValueChanged += ValueChanged;
			}
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			UpdateText();
		}

		private void UpdateText()
		{
			string s = Method.GetText(Source);
			// Null from GetText becomes an empty string.
			if (s == null)
			{
				s = "";
			}
			Text = s;
		}
	}
}
