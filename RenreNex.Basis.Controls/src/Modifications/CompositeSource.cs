/*
 * Connects a label layer to four editor bindings: the text, the whole font, the font name and the
 * font size. While bound, it listens to the layer's change notifications and tells only the
 * bindings that a change concerns: font changes go to the three font bindings and text changes to
 * the text binding. The listener is added after PushToTarget and removed after PullFromTarget, but
 * only when no binding is in the middle of an update.
 */
using System;
using App.Selection;
using App.Tabs;
using Panels;

namespace Modifications
{
	/// <summary>
	/// Binds the text and font of a label layer to the property editors.
	/// </summary>
	public class CompositeSource : BindingController
	{
		/// <summary>
		/// The four bindings are created in the constructor and live as long as this controller.
		/// </summary>
		private readonly EventBinder eventBinder;
		private readonly ItemBinder itemBinder;
		private readonly NamedItemBinder namedItemBinder;
		private readonly NamedScaleBinder namedScaleBinder;

		public CompositeSource(LabelLayer layer) : base(layer)
		{
			eventBinder = new EventBinder(this);
			itemBinder = new ItemBinder(this);
			namedItemBinder = new NamedItemBinder(this);
			namedScaleBinder = new NamedScaleBinder(this);
		}

		public void SetState(EdgeKind kind)
		{
		}

		public void ResetState(EdgeKind kind)
		{
		}

		/// <summary>
		/// Any change kind other than Font and Text is ignored.
		/// </summary>
		private void OnLayerChanged(LabelLayer layer, EdgeKind kind)
		{
			switch (kind)
			{
				case EdgeKind.Font:
					itemBinder.NotifyValueChanged();
					namedItemBinder.NotifyValueChanged();
					namedScaleBinder.NotifyValueChanged();
					return;
				case EdgeKind.Text:
					eventBinder.NotifyValueChanged();
					return;
			}
		}

		/// <summary>
		/// The base push runs first; the subscription is then skipped whenever any of the four
		/// bindings reports an update in progress.
		/// </summary>
		protected override void PushToTarget()
		{
			base.PushToTarget();
			if (!IsAnyUpdating)
			{
				((LabelLayer)target).AddChangedHandler(new RecordHandler(OnLayerChanged));
			}
		}

		/// <summary>
		/// A fresh delegate is built here; delegates over the same method and instance compare
		/// equal, so a removal that relies on delegate equality matches the one added in
		/// PushToTarget.
		/// </summary>
		protected override void PullFromTarget()
		{
			base.PullFromTarget();
			if (!IsAnyUpdating)
			{
				((LabelLayer)target).RemoveChangedHandler(new RecordHandler(OnLayerChanged));
			}
		}

		/// <summary>
		/// Checks the bindings in the order text, font, name, size and stops at the first one that
		/// is updating.
		/// </summary>
		private bool IsAnyUpdating
		{
			get
			{
				return eventBinder.IsUpdating() || itemBinder.IsUpdating() || namedItemBinder.IsUpdating() || namedScaleBinder.IsUpdating();
			}
		}

		protected abstract class BinderBase : BindingController.Binding
		{
			protected BinderBase(CompositeSource source) : base(source)
			{
			}

			/// <summary>
			/// Hides the base Target with the same call cast to LabelLayer; the controller is built
			/// on a LabelLayer, so the cast holds for it.
			/// </summary>
			protected new LabelLayer Target()
			{
				return (LabelLayer)base.Target();
			}
		}

		/// <summary>
		/// Binds the label text.
		/// </summary>
		protected class EventBinder : BinderBase
		{
			public EventBinder(CompositeSource source) : base(source)
			{
			}

			public override event EventHandler ValueChanged
			{
				add
				{
				}
				remove
				{
				}
			}

			/// <summary>
			/// Always true, whatever state the layer is in.
			/// </summary>
			public override bool CanBind
			{
				get
				{
					return true;
				}
			}

			public override object Value
			{
				get
				{
					return Target().Text;
				}
			}
		}

		/// <summary>
		/// Binds the label font.
		/// </summary>
		protected class ItemBinder : BinderBase
		{
			public ItemBinder(CompositeSource source) : base(source)
			{
			}

			public override event EventHandler ValueChanged
			{
				add
				{
				}
				remove
				{
				}
			}

			public override bool CanBind
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// A set needs a FontDescriptor; any other object makes the cast throw.
			/// </summary>
			public override object Value
			{
				get
				{
					return Target().Font;
				}
				set
				{
					Target().Font = (FontDescriptor)value;
				}
			}
		}

		/// <summary>
		/// Binds the font name of the label.
		/// </summary>
		protected class NamedItemBinder : BinderBase
		{
			public NamedItemBinder(CompositeSource source) : base(source)
			{
			}

			public override event EventHandler ValueChanged
			{
				add
				{
				}
				remove
				{
				}
			}

			public override bool CanBind
			{
				get
				{
					return true;
				}
			}

			public override object Value
			{
				get
				{
					return ReadValue(Target());
				}
				set
				{
					WriteValue(Target(), value);
				}
			}

			protected static object ReadValue(LabelLayer layer)
			{
				return layer.Font.Name;
			}

			/// <summary>
			/// Builds a new font from the new name and the current size, so only the name changes:
			/// a font named A at size 12, given B, becomes B at 12. The value must be a string.
			/// </summary>
			protected static void WriteValue(LabelLayer layer, object value)
			{
				FontDescriptor font = layer.Font;
				string name = (string)value;
				float size = font.Size;
				layer.Font = new FontDescriptor(name, size);
			}
		}

		/// <summary>
		/// Binds the font size of the label.
		/// </summary>
		protected class NamedScaleBinder : BinderBase
		{
			public NamedScaleBinder(CompositeSource source) : base(source)
			{
			}

			public override event EventHandler ValueChanged
			{
				add
				{
				}
				remove
				{
				}
			}

			public override bool CanBind
			{
				get
				{
					return true;
				}
			}

			public override object Value
			{
				get
				{
					return ReadValue(Target());
				}
				set
				{
					WriteValue(Target(), value);
				}
			}

			protected static object ReadValue(LabelLayer layer)
			{
				return layer.Font.Size;
			}

			/// <summary>
			/// Keeps the name and swaps the size. (float)value unboxes, so it accepts only a boxed
			/// float and throws for a boxed double or int. Example: A at 12, given 14f, becomes A
			/// at 14.
			/// </summary>
			protected static void WriteValue(LabelLayer layer, object value)
			{
				string name = layer.Font.Name;
				float size = (float)value;
				layer.Font = new FontDescriptor(name, size);
			}
		}
	}
}
