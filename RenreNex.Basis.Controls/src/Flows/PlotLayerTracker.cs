/*
 * Turns Plot member changes into undo records. Plot's OnLayerChanging calls ApplyMember before a
 * field is assigned, and OnLayerChanged calls RestoreMember after it; each dispatches a record of
 * the member's own type holding only the old value or only the new value. A record that still
 * lacks its new value accepts a same-type record from the same tracker through IsMergeableWith and
 * MergeFrom, which lets the two halves of one setter call form a single old/new pair. Apply writes
 * the old value back to the plot and Revert writes the new one, with the tracker's suppressed flag
 * raised so that the setter they call records nothing.
 */
using System;

using App.Layout;
using Bindings;
using Factories;

namespace Flows
{
	/// <summary>
	/// This class records the plot member changes as undoable commands.
	/// </summary>
	public partial class PlotLayerTracker: LayerBase
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public PlotLayerTracker(
			Plot plot)
			: base(plot)
		{
		}

		/// <summary>
		/// Records the current value of a plot member before it changes.
		/// </summary>
		public void ApplyMember(
			Stage member)
		{
			// Nothing is recorded unless the base reports listeners and suppressed is false; the
			// record classes set suppressed while they write a value back, so replaying an undo or
			// redo creates no new records.
			if (base.HasListeners() && !suppressed)
			{
				switch (member)
				{
					// Plot calls this before assigning the field, so the getter still returns the
					// value about to be replaced; putting the value first selects the constructor
					// that fills only the old half.
					case Stage.Template:
						base.DispatchChange(
							new TemplateChange(HasListeners().GetTemplate(), this));
						return;

					case Stage.Kind:
						base.DispatchChange(
							new TypeChange(HasListeners().GetKind(), this));
						return;

					case Stage.Title:
						base.DispatchChange(
							new TitleChange(HasListeners().GetTitle(), this));
						return;

					case Stage.DataStep:
						base.DispatchChange(
							new DataStepChange(HasListeners().GetDataStep(), this));
						return;

					case Stage.ShowMarks:
						base.DispatchChange(
							new MarkChange(HasListeners().GetShowMarks(), this));
						return;

					case Stage.ShowGrid:
						base.DispatchChange(
							new GridChange(HasListeners().GetShowGrid(), this));
						return;

					// Any other Stage value throws ArgumentException, so a setter that passes such
					// a member to OnLayerChanging fails as soon as listeners exist and suppressed
					// is false.
					default: throw new ArgumentException(
						"Invalid plot layer member: " + member.ToString());
				}
			}
		}

		/// <summary>
		/// Records the new value of a plot member after it has changed.
		/// </summary>
		public void RestoreMember(
			Stage member)
		{
			// Same guard as in ApplyMember, so a write-back made by Apply or Revert produces no
			// new-value record either.
			if (base.HasListeners() && !suppressed)
			{
				switch (member)
				{
					// This runs after the assignment, so the getter returns the new value. Putting
					// the tracker first selects the new-only constructor; for example, SetKind
					// from A to B yields TypeChange(old A) here and TypeChange(new B) from
					// ApplyMember.
					case Stage.Template:
						base.DispatchChange(
							new TemplateChange(this, HasListeners().GetTemplate()));
						return;

					case Stage.Kind:
						base.DispatchChange(
							new TypeChange(this, HasListeners().GetKind()));
						return;

					case Stage.Title:
						base.DispatchChange(
							new TitleChange(this, HasListeners().GetTitle()));
						return;

					case Stage.DataStep:
						base.DispatchChange(
							new DataStepChange(this, HasListeners().GetDataStep()));
						return;

					case Stage.ShowMarks:
						base.DispatchChange(
							new MarkChange(this, HasListeners().GetShowMarks()));
						return;

					case Stage.ShowGrid:
						base.DispatchChange(
							new GridChange(this, HasListeners().GetShowGrid()));
						return;

					default: throw new ArgumentException(
						"Invalid plot layer member: " + member.ToString());
				}
			}
		}

		/// <summary>
		/// Gets the plot this tracker depends on.
		/// </summary>
		protected new Plot HasListeners()
		{
			// This hides the base member of the same name with new, while the guards above call
			// base.HasListeners explicitly. The cast throws InvalidCastException if element holds
			// anything other than a Plot.
			return (Plot)element;
		}

		private partial class TemplateChange: UndoableCommand
		{
			private PlotLayerTracker tracker;
			/// <summary>
			/// hasOldValue and hasNewValue tell which half of the pair is filled: a record from
			/// ApplyMember has only the old half and one from RestoreMember has only the new half,
			/// until a merge joins them.
			/// </summary>
			private bool hasOldValue;
			private bool hasNewValue;

			public override void Apply()
			{
				base.Apply();
				if (hasOldValue)
				{
					// suppressed is raised around the setter so its OnLayerChanging/OnLayerChanged
					// calls reach ApplyMember and RestoreMember without dispatching; the setter
					// also skips notification entirely when the value is already equal.
					tracker.suppressed = true;
					tracker.HasListeners().SetTemplate(oldValue);
					tracker.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				// Revert is the mirror of Apply: it writes the new half back, and does nothing if
				// no new value was merged in.
				if (hasNewValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetTemplate(newValue);
					tracker.suppressed = false;
				}
			}

			public override bool IsMergeableWith(ChangeRecord record)
			{
				TemplateChange other = record as TemplateChange;
				// A merge is accepted only while this record lacks a new value. Once MergeFrom
				// sets hasNewValue, further merges are refused, so each setter call yields at most
				// one old/new pair.
				return other != null && !hasNewValue && other.tracker == tracker;
			}

			public override void MergeFrom(ChangeRecord record)
			{
				TemplateChange other = (TemplateChange)record;
				// Only the new half is taken from the other record; the old value captured before
				// the change is kept.
				hasNewValue = other.hasNewValue;
				newValue = other.newValue;
			}

			public override bool IsNoOp()
			{
				// object.Equals handles null on either side, so a null old value and a null new
				// value count as equal.
				return hasOldValue && hasNewValue && object.Equals(oldValue, newValue);
			}
		}

		/// <summary>
		/// Same scheme for the plot kind: the constructor's argument order selects the half,
		/// (value, tracker) for old and (tracker, value) for new.
		/// </summary>
		private class TypeChange: UndoableCommand
		{
			private PlotLayerTracker tracker;
			private bool hasOldValue;
			private bool hasNewValue;
			private Units oldValue;
			private Units newValue;

			public TypeChange(Units value, PlotLayerTracker tracker)
			{
				this.tracker = tracker;
				hasOldValue = true;
				oldValue = value;
			}

			public TypeChange(PlotLayerTracker tracker, Units value)
			{
				this.tracker = tracker;
				hasNewValue = true;
				newValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (hasOldValue)
				{
					tracker.suppressed = true;
					// With old A and new B, Apply sets the kind to A and Revert sets it back to B.
					tracker.HasListeners().SetKind(oldValue);
					tracker.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasNewValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetKind(newValue);
					tracker.suppressed = false;
				}
			}

			public override bool IsMergeableWith(ChangeRecord record)
			{
				TypeChange other = record as TypeChange;
				// Example: TypeChange(old A) accepts TypeChange(new B) from the same tracker;
				// after the merge, hasNewValue is true, so a later TypeChange is refused.
				return other != null && !hasNewValue && other.tracker == tracker;
			}

			public override void MergeFrom(ChangeRecord record)
			{
				TypeChange other = (TypeChange)record;
				hasNewValue = other.hasNewValue;
				newValue = other.newValue;
			}

			public override bool IsNoOp()
			{
				// A record with only one half is never a no-op; with old A and new A it is.
				return hasOldValue && hasNewValue && oldValue == newValue;
			}
		}

		/// <summary>
		/// Records title changes; here the values may be null, which the setter assigns as given.
		/// </summary>
		private class TitleChange: UndoableCommand
		{
			private PlotLayerTracker tracker;
			private bool hasOldValue;
			private bool hasNewValue;
			private string oldValue;
			private string newValue;

			public TitleChange(string value, PlotLayerTracker tracker)
			{
				this.tracker = tracker;
				hasOldValue = true;
				oldValue = value;
			}

			public TitleChange(PlotLayerTracker tracker, string value)
			{
				this.tracker = tracker;
				hasNewValue = true;
				newValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (hasOldValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetTitle(oldValue);
					tracker.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasNewValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetTitle(newValue);
					tracker.suppressed = false;
				}
			}

			public override bool IsMergeableWith(ChangeRecord record)
			{
				TitleChange other = record as TitleChange;
				return other != null && !hasNewValue && other.tracker == tracker;
			}

			public override void MergeFrom(ChangeRecord record)
			{
				TitleChange other = (TitleChange)record;
				hasNewValue = other.hasNewValue;
				newValue = other.newValue;
			}

			public override bool IsNoOp()
			{
				// string == compares contents, so old "A" and new "A" held in different string
				// instances is a no-op, and so is null with null.
				return hasOldValue && hasNewValue && oldValue == newValue;
			}
		}

		/// <summary>
		/// Records data-step changes as short values, following the same old/new scheme.
		/// </summary>
		private class DataStepChange: UndoableCommand
		{
			private PlotLayerTracker tracker;
			private bool hasOldValue;
			private bool hasNewValue;
			private short oldValue;
			private short newValue;

			public DataStepChange(short value, PlotLayerTracker tracker)
			{
				this.tracker = tracker;
				hasOldValue = true;
				oldValue = value;
			}

			public DataStepChange(PlotLayerTracker tracker, short value)
			{
				this.tracker = tracker;
				hasNewValue = true;
				newValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (hasOldValue)
				{
					tracker.suppressed = true;
					// The value is restored exactly as recorded, with no range check, because
					// SetDataStep only compares and assigns.
					tracker.HasListeners().SetDataStep(oldValue);
					tracker.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasNewValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetDataStep(newValue);
					tracker.suppressed = false;
				}
			}

			public override bool IsMergeableWith(ChangeRecord record)
			{
				DataStepChange other = record as DataStepChange;
				return other != null && !hasNewValue && other.tracker == tracker;
			}

			public override void MergeFrom(ChangeRecord record)
			{
				DataStepChange other = (DataStepChange)record;
				hasNewValue = other.hasNewValue;
				newValue = other.newValue;
			}

			public override bool IsNoOp()
			{
				// Example: old 3 with new 3 returns true, old 3 with new 7 returns false, and old
				// 3 alone returns false because hasNewValue is still false.
				return hasOldValue && hasNewValue && oldValue == newValue;
			}
		}

		/// <summary>
		/// Records ShowMarks changes, following the same old/new scheme with bool values.
		/// </summary>
		private class MarkChange: UndoableCommand
		{
			private PlotLayerTracker tracker;
			private bool hasOldValue;
			private bool hasNewValue;
			private bool oldValue;
			private bool newValue;

			public MarkChange(bool value, PlotLayerTracker tracker)
			{
				this.tracker = tracker;
				hasOldValue = true;
				oldValue = value;
			}

			public MarkChange(PlotLayerTracker tracker, bool value)
			{
				this.tracker = tracker;
				hasNewValue = true;
				newValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (hasOldValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetShowMarks(oldValue);
					tracker.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasNewValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetShowMarks(newValue);
					tracker.suppressed = false;
				}
			}

			public override bool IsMergeableWith(ChangeRecord record)
			{
				MarkChange other = record as MarkChange;
				// The tracker is compared by reference, so records from two different plots'
				// trackers never merge, even for the same member.
				return other != null && !hasNewValue && other.tracker == tracker;
			}

			public override void MergeFrom(ChangeRecord record)
			{
				MarkChange other = (MarkChange)record;
				hasNewValue = other.hasNewValue;
				newValue = other.newValue;
			}

			public override bool IsNoOp()
			{
				return hasOldValue && hasNewValue && oldValue == newValue;
			}
		}

		/// <summary>
		/// Records ShowGrid changes, following the same old/new scheme with bool values.
		/// </summary>
		private class GridChange: UndoableCommand
		{
			private PlotLayerTracker tracker;
			private bool hasOldValue;
			private bool hasNewValue;
			private bool oldValue;
			private bool newValue;

			public GridChange(bool value, PlotLayerTracker tracker)
			{
				this.tracker = tracker;
				hasOldValue = true;
				oldValue = value;
			}

			public GridChange(PlotLayerTracker tracker, bool value)
			{
				this.tracker = tracker;
				hasNewValue = true;
				newValue = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (hasOldValue)
				{
					tracker.suppressed = true;
					tracker.HasListeners().SetShowGrid(oldValue);
					tracker.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (hasNewValue)
				{
					tracker.suppressed = true;
					// Revert leaves the plot showing the grid state it had after the change, for
					// example true again after Apply restored false.
					tracker.HasListeners().SetShowGrid(newValue);
					tracker.suppressed = false;
				}
			}

			public override bool IsMergeableWith(ChangeRecord record)
			{
				GridChange other = record as GridChange;
				return other != null && !hasNewValue && other.tracker == tracker;
			}

			public override void MergeFrom(ChangeRecord record)
			{
				GridChange other = (GridChange)record;
				hasNewValue = other.hasNewValue;
				newValue = other.newValue;
			}

			public override bool IsNoOp()
			{
				// For a bool pair, the only no-op cases are true to true and false to false.
				return hasOldValue && hasNewValue && oldValue == newValue;
			}
		}
	}
}
