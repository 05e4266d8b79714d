/*
 * Routes changes of a CurveStyle to three entries, for its length, its start and its end. The
 * constructor creates the entries, and OnLinkChanged turns each change kind into a notice to the
 * matching entry. Attach and Detach manage the LinkChanged subscription. Each entry reads the
 * curve through the CurveStyle cast in CurveEntry.
 */
using System;

using App.Selection;
using App.Tabs;

namespace Modifications
{
	public partial class ModificationRouter : RouterBase
	{
		public ModificationRouter (CurveStyle curve)
			: base(curve)
		{
			lengthEntry = new LengthEntry (this);
			startEntry = new StartEntry (this);
			endEntry = new EndEntry (this);
		}

		public void Route (LinkKind kind)
		{
		}

		public void Unroute (LinkKind kind)
		{
		}

		private void OnLinkChanged (CurveStyle curve, LinkKind kind)
		{
			// Option1 goes to the length entry, Option2 to start and Option3 to end; any other
			// kind is ignored.
			switch (kind) {
			case LinkKind.Option1:
				lengthEntry.NotifyChanged ();
				break;
			case LinkKind.Option2:
				startEntry.NotifyChanged ();
				break;
			case LinkKind.Option3:
				endEntry.NotifyChanged ();
				break;
			}
		}

		protected override void Attach ()
		{
			base.Attach ();
			// HasHandlers is read after the base call, so it sees the entries as base.Attach left
			// them.
			if (!HasHandlers) {
				((CurveStyle)target).LinkChanged += OnLinkChanged;
			}
		}

		protected override void Detach ()
		{
			base.Detach ();
			if (!HasHandlers) {
				((CurveStyle)target).LinkChanged -= OnLinkChanged;
			}
		}

		private bool HasHandlers {
			get {
				return lengthEntry.HasHandlers || startEntry.HasHandlers || endEntry.HasHandlers;
			}
		}

		protected abstract class CurveEntry : RouterBase.Entry
		{
			protected CurveEntry (ModificationRouter owner)
				: base(owner)
			{
			}

			protected new CurveStyle GetTarget ()
			{
				// The cast throws InvalidCastException if the target is not a CurveStyle.
				return (CurveStyle)base.GetTarget ();
			}
		}

		protected class LengthEntry : CurveEntry
		{
			public LengthEntry (ModificationRouter owner)
				: base(owner)
			{
			}

			public override event EventHandler ValueChanged {
				add {
				}
				remove {
				}
			}

			public override bool IsAvailable {
				get {
					return true;
				}
			}

			public override object Value {
				get {
					return GetTarget ().GetLength ();
				}
				set {
					// The value must be a boxed int; any other type throws InvalidCastException on
					// unboxing.
					GetTarget ().SetLength ((int)value);
				}
			}
		}

		protected class StartEntry : CurveEntry
		{
			public StartEntry (ModificationRouter owner)
				: base(owner)
			{
			}

			public override event EventHandler ValueChanged {
				add {
				}
				remove {
				}
			}

			public override bool IsAvailable {
				get {
					return true;
				}
			}

			public override object Value {
				get {
					// The start and end entries only read; they define no setter here.
					return GetTarget ().GetStart ();
				}
			}
		}

		protected class EndEntry : CurveEntry
		{
			public EndEntry (ModificationRouter owner)
				: base(owner)
			{
			}

			public override event EventHandler ValueChanged {
				add {
				}
				remove {
				}
			}

			public override bool IsAvailable {
				get {
					return true;
				}
			}

			public override object Value {
				get {
					return GetTarget ().GetEnd ();
				}
			}
		}
	}
}
