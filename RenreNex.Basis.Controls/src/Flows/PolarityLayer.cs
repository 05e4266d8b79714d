/*
 * Records undoable changes to a PolarityElement's polarized flag. The element calls ApplyChange
 * before setting the flag and RevertChange after it, and each call dispatches a PolarityChange
 * holding one side of the edit. A before-half then merges with the next after-half on the same
 * layer into one change. Apply writes back the before value and Revert the after value, with the
 * layer's suppressed flag set for the write-back.
 */
namespace Flows
{
	public class PolarityLayer : global::Factories.LayerBase
	{
		public PolarityLayer(global::Flows.PolarityElement element) : base(element)
		{
		}

		/// <summary>
		/// Polarity has a single member, so any other member throws.
		/// </summary>
		public void ApplyChange(global::Model.Hint member)
		{
			// Skips recording when no listener exists, or while a PolarityChange is writing a
			// value back.
			if (base.HasListeners() && !this.suppressed)
			{
				if (member != global::Model.Hint.A)
				{
					throw new global::System.ArgumentException("Invalid polarity layer member: " + member.ToString());
				}
				// Records the old value before the change.
				base.DispatchChange(new global::Flows.PolarityLayer.PolarityChange(this.HasListeners().GetPolarized(), this));
			}
		}

		public void RevertChange(global::Model.Hint member)
		{
			if (base.HasListeners() && !this.suppressed)
			{
				if (member != global::Model.Hint.A)
				{
					throw new global::System.ArgumentException("Invalid polarity layer member: " + member.ToString());
				}
				// Records the new value after the change.
				base.DispatchChange(new global::Flows.PolarityLayer.PolarityChange(this, this.HasListeners().GetPolarized()));
			}
		}

		/// <summary>
		/// Gives the element typed as PolarityElement; base.HasListeners() still reaches the
		/// listener check.
		/// </summary>
		protected new global::Flows.PolarityElement HasListeners()
		{
			return (global::Flows.PolarityElement)this.element;
		}

		protected class PolarityChange : global::App.Layout.UndoableCommand
		{
			private global::Flows.PolarityLayer layer;

			private bool hasBefore;

			private bool hasAfter;

			private bool before;

			private bool after;

			public PolarityChange(bool value, global::Flows.PolarityLayer layer)
			{
				this.layer = layer;
				this.hasBefore = true;
				this.before = value;
			}

			public PolarityChange(global::Flows.PolarityLayer layer, bool value)
			{
				this.layer = layer;
				this.hasAfter = true;
				this.after = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (this.hasBefore)
				{
					// Suppression keeps SetPolarized's own notifications from dispatching a second
					// change during undo or redo.
					this.layer.suppressed = true;
					this.layer.HasListeners().SetPolarized(this.before);
					this.layer.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (this.hasAfter)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetPolarized(this.after);
					this.layer.suppressed = false;
				}
			}

			public override bool CanMerge(global::Factories.ChangeRecord record)
			{
				global::Flows.PolarityLayer.PolarityChange change = record as global::Flows.PolarityLayer.PolarityChange;
				// Merging stops once this change has an after value, so each edit takes exactly
				// one after-half.
				return change != null && !this.hasAfter && change.layer == this.layer;
			}

			public override void MergeFrom(global::Factories.ChangeRecord record)
			{
				global::Flows.PolarityLayer.PolarityChange change = (global::Flows.PolarityLayer.PolarityChange)record;
				// Keeps this change's before value and takes the later after value.
				this.hasAfter = change.hasAfter;
				this.after = change.after;
			}

			public override bool IsNoOp()
			{
				// Needs both halves present. For true set to false and back to true, merging gives
				// before true and after true, so the edit counts as a no-op.
				return this.hasBefore && this.hasAfter && this.before == this.after;
			}
		}
	}
}
