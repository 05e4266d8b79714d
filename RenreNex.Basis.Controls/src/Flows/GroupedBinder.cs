/*
 * Keeps four bindings of a label element current. While active, it listens for the label's
 * measured notice and refreshes the bindings that depend on the kind of change. Style changes
 * refresh the index, item and value bindings, which all read from the style, and count changes
 * refresh the line-count binding. Subscribing is skipped while any binding is in the middle of an
 * update.
 */
using System;
using Factories;
using Model;

namespace Flows
{
	/// <summary>
	/// It observes a label element and refreshes the bindings of its properties.
	/// </summary>
	public partial class GroupedBinder : LayerObserver
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="label">The observed label.</param>
		public GroupedBinder(LabelElement label) : base(label)
		{
			countBinding = new CountBinding(this);
			indexBinding = new IndexBinding(this);
			itemBinding = new ItemBinding(this);
			valueBinding = new ValueBinding(this);
		}

		public void ApplyState(Sizing change)
		{
		}

		public void ResetState(Sizing change)
		{
		}

		private void Label_Measured(LabelElement label, Sizing change)
		{
			// Any Sizing value other than Style and Count refreshes nothing.
			switch (change)
			{
				case Sizing.Style:
					indexBinding.Refresh();
					itemBinding.Refresh();
					valueBinding.Refresh();
					break;
				case Sizing.Count:
					countBinding.Refresh();
					break;
			}
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// The handler is not added or removed while a binding updates, so a write made through
			// a binding leaves the subscription unchanged.
			if (!IsUpdating)
			{
				((LabelElement)element).AddMeasuredHandler(new FocusHandler(Label_Measured));
			}
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			if (!IsUpdating)
			{
				((LabelElement)element).RemoveMeasuredHandler(new FocusHandler(Label_Measured));
			}
		}

		private bool IsUpdating
		{
			// True when any of the four bindings reports an update in progress.
			get { return countBinding.IsUpdating() || indexBinding.IsUpdating() || itemBinding.IsUpdating() || valueBinding.IsUpdating(); }
		}

		private CountBinding countBinding;
		private IndexBinding indexBinding;
		private ItemBinding itemBinding;
		private ValueBinding valueBinding;

		protected abstract class BinderBase : LayerObserver.Binding
		{
			protected BinderBase(GroupedBinder owner) : base(owner)
			{
			}

			/// <summary>
			/// Gives each nested binding its owner as a LabelElement; the cast throws if the owner
			/// is not one.
			/// </summary>
			protected new LabelElement GetOwner()
			{
				return (LabelElement)base.GetOwner();
			}
		}

		protected class CountBinding : BinderBase
		{
			public CountBinding(GroupedBinder owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				// Only the item and value bindings override SetValue.
				return GetOwner().GetLineCount();
			}
		}

		protected class IndexBinding : BinderBase
		{
			public IndexBinding(GroupedBinder owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				return GetOwner().GetStyle();
			}
		}

		protected partial class ItemBinding : BinderBase
		{
			public ItemBinding(GroupedBinder owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				return ReadItem(GetOwner());
			}

			public override void SetValue(object value)
			{
				WriteItem(GetOwner(), value);
			}

			protected static object ReadItem(LabelElement label)
			{
				// Reads the item from the label's current style, so it changes whenever the style
				// does, which is why Style changes refresh this binding.
				return label.GetStyle().GetItem();
			}
		}

		protected partial class ValueBinding : BinderBase
		{
			public ValueBinding(GroupedBinder owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				return ReadValue(GetOwner());
			}

			public override void SetValue(object value)
			{
				WriteValue(GetOwner(), value);
			}

			protected static object ReadValue(LabelElement label)
			{
				// Follows the same pattern as ReadItem, taking the value from the label's style.
				return label.GetStyle().GetValue();
			}
		}
	}
}
