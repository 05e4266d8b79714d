using System;
using Contracts;
using SfmNodes;

namespace Auxiliaries
{
	/// <summary>
	/// Represents an abstract named node bound to the referenced element.
	/// </summary>
	public abstract class ReferenceBoundNode : NamedNodeBase
	{
		/// <summary>
		/// The reference is held together with the tick and align handlers attached to it; both are
		/// replaced together in SetReference.
		/// </summary>
		private IStyleSettings reference;
		private EventHandler referenceChanging;
		private EventHandler referenceChanged;
		private string sourceText;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public ReferenceBoundNode(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// The referenced element.
		/// </summary>
		public IStyleSettings Reference
		{
			get { return reference; }
		}

		private void SetReference(IStyleSettings value)
		{
			// An unchanged reference raises no events and leaves handlers untouched.
			if (reference == value)
			{
				return;
			}
			// Changing is raised while the old reference is still set, so overrides can detach
			// from it.
			OnReferenceChanging(EventArgs.Empty);
			if (reference != null)
			{
				reference.RemoveTickChanged(ReferenceTickChanged);
				reference.RemoveAlignChanged(ReferenceAlignChanged);
				// Cleared before the new value is assigned, so a null value leaves no reference
				// behind.
				reference = null;
			}
			if (value != null)
			{
				reference = value;
				reference.AddTickChanged(ReferenceTickChanged);
				reference.AddAlignChanged(ReferenceAlignChanged);
			}
			// Source text is recomputed before ReferenceChanged, so handlers of that event read
			// the new text.
			UpdateSourceText();
			OnReferenceChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Adds a handler called before the reference changes.
		/// </summary>
		public void AddReferenceChanging(EventHandler handler)
		{
			referenceChanging += handler;
		}

		/// <summary>
		/// Removes a handler called before the reference changes.
		/// </summary>
		public void RemoveReferenceChanging(EventHandler handler)
		{
			referenceChanging -= handler;
		}

		/// <summary>
		/// Adds a handler called after the reference has changed.
		/// </summary>
		public void AddReferenceChanged(EventHandler handler)
		{
			referenceChanged += handler;
		}

		/// <summary>
		/// Removes a handler called after the reference has changed.
		/// </summary>
		public void RemoveReferenceChanged(EventHandler handler)
		{
			referenceChanged -= handler;
		}

		/// <summary>
		/// Raises the ReferenceChanging event.
		/// </summary>
		/// <param name="e">not used</param>
		protected virtual void OnReferenceChanging(EventArgs e)
		{
			if (referenceChanging != null)
			{
				referenceChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the ReferenceChanged event.
		/// </summary>
		/// <param name="e">not used</param>
		protected virtual void OnReferenceChanged(EventArgs e)
		{
			if (referenceChanged != null)
			{
				referenceChanged(this, e);
			}
		}

		protected override void OnUpdated(EventArgs e)
		{
			base.OnUpdated(e);
			// The reference follows Connectors on every update; a value that is not IStyleSettings
			// sets it to null.
			SetReference(base.Connectors as IStyleSettings);
		}

		private void ReferenceTickChanged(object sender, EventArgs e)
		{
			UpdateSourceText();
		}

		private void ReferenceAlignChanged(object sender, EventArgs e)
		{
			UpdateSourceText();
		}

		private void UpdateSourceText()
		{
			// With no reference, or a reference whose title is hidden, the source text is null.
			if (reference != null && reference.GetShowTitle())
			{
				SetSourceText(ParameterNames.GetName(reference));
			}
			else
			{
				SetSourceText(null);
			}
		}

		/// <summary>
		/// The source text taken from the referenced element.
		/// </summary>
		public override string GetSourceText()
		{
			return sourceText;
		}

		private void SetSourceText(string value)
		{
			// Equal text raises nothing; otherwise the binding hears about it before the value
			// changes, and the value event after.
			if (sourceText != value)
			{
				RaiseBindingChanged(EventArgs.Empty);
				sourceText = value;
				RaiseValueChangedEvent(EventArgs.Empty);
			}
		}
	}
}
