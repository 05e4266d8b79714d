/*
 * Style layer for LabelElement that turns each member change into an undo command. The element
 * calls ApplyChange before a field changes, which builds a command holding the old value. It calls
 * RevertChange after the change, which builds a command holding the new value; merging the second
 * command into the first gives one command with both values. Commands write back through the
 * element's setters with suppressed set, so replaying them records nothing new. Nothing is
 * recorded while the layer has no listeners.
 */
namespace Flows
{
	public partial class LabelLayer2 : global::Factories.LayerBase
	{
		public LabelLayer2(global::Flows.LabelElement element) : base(element)
		{
		}

		public void ApplyChange(global::Model.Sizing member)
		{
			// base.HasListeners checks the listener list, while the unqualified HasListeners calls
			// below return the owning LabelElement.
			if (base.HasListeners() && !this.suppressed)
			{
				// Maps A to TextChange, a to SecondaryTextChange, B to TitleChange, b to
				// FlagChange and C to StyleChange; each command receives the value still in place
				// before the assignment.
				switch (member)
				{
				case global::Model.Sizing.A:
					base.DispatchChange(new global::Flows.LabelLayer2.TextChange(this.HasListeners().GetText(), this));
					return;
				case global::Model.Sizing.a:
					base.DispatchChange(new global::Flows.LabelLayer2.SecondaryTextChange(this.HasListeners().GetSecondary(), this));
					return;
				case global::Model.Sizing.B:
					base.DispatchChange(new global::Flows.LabelLayer2.TitleChange(this.HasListeners().GetTitle(), this));
					return;
				case global::Model.Sizing.b:
					base.DispatchChange(new global::Flows.LabelLayer2.FlagChange(this.HasListeners().GetTertiary(), this));
					return;
				case global::Model.Sizing.C:
					base.DispatchChange(new global::Flows.LabelLayer2.StyleChange(this.HasListeners().GetStyle2(), this));
					return;
				}
				// Reached only for a Sizing value outside the five handled members.
				throw new global::System.ArgumentException("Invalid label layer member: " + member.ToString());
			}
		}

		public void RevertChange(global::Model.Sizing member)
		{
			if (base.HasListeners() && !this.suppressed)
			{
				switch (member)
				{
				case global::Model.Sizing.A:
					// The layer-first argument order selects the constructor that stores the value
					// as the after side.
					base.DispatchChange(new global::Flows.LabelLayer2.TextChange(this, this.HasListeners().GetText()));
					return;
				case global::Model.Sizing.a:
					base.DispatchChange(new global::Flows.LabelLayer2.SecondaryTextChange(this, this.HasListeners().GetSecondary()));
					return;
				case global::Model.Sizing.B:
					base.DispatchChange(new global::Flows.LabelLayer2.TitleChange(this, this.HasListeners().GetTitle()));
					return;
				case global::Model.Sizing.b:
					base.DispatchChange(new global::Flows.LabelLayer2.FlagChange(this, this.HasListeners().GetTertiary()));
					return;
				case global::Model.Sizing.C:
					base.DispatchChange(new global::Flows.LabelLayer2.StyleChange(this, this.HasListeners().GetStyle2()));
					return;
				}
				throw new global::System.ArgumentException("Invalid label layer member: " + member.ToString());
			}
		}

		/// <summary>
		/// Hides the base HasListeners with a different return type; inside this class and its
		/// nested commands, an unqualified call yields the element.
		/// </summary>
		protected new global::Flows.LabelElement HasListeners()
		{
			return (global::Flows.LabelElement)this.element;
		}

		/// <summary>
		/// A null before or after means that side was not captured. Example: a text change from "x"
		/// to "y" produces {before "x"}, then {after "y"}. Merging them gives {before "x", after
		/// "y"}; Apply then writes "x" back and Revert writes "y".
		/// </summary>
		protected class TextChange : global::App.Layout.UndoableCommand
		{
			private global::Flows.LabelLayer2 layer;

			private string before;

			private string after;

			public TextChange(string value, global::Flows.LabelLayer2 layer)
			{
				this.layer = layer;
				this.before = value;
				this.after = null;
			}

			public TextChange(global::Flows.LabelLayer2 layer, string value)
			{
				this.layer = layer;
				this.before = null;
				this.after = value;
			}

			public override void Apply()
			{
				base.Apply();
				if (this.before != null)
				{
					// Suppressing around the setter stops ApplyChange and RevertChange from
					// recording this write as a new command.
					this.layer.suppressed = true;
					this.layer.HasListeners().SetText(this.before);
					this.layer.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (this.after != null)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetText(this.after);
					this.layer.suppressed = false;
				}
			}

			public override bool CanMerge(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.TextChange change = record as global::Flows.LabelLayer2.TextChange;
				// Only a command still lacking its after value can absorb another, and only one
				// for the same layer, so a completed pair is never extended.
				return change != null && this.after == null && change.layer == this.layer;
			}

			public override void MergeFrom(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.TextChange change = (global::Flows.LabelLayer2.TextChange)record;
				// Keeps this command's before value and takes the other command's after value,
				// completing the pair.
				this.after = change.after;
			}

			public override bool IsNoOp()
			{
				// True when both sides are equal, including both null; a before-only record counts
				// as a no-op only if its before value is null.
				return global::System.Object.Equals(this.before, this.after);
			}
		}

		protected partial class SecondaryTextChange : global::App.Layout.UndoableCommand
		{
			private global::Flows.LabelLayer2 layer;

			/// <summary>
			/// Unlike TextChange, flags mark which side was captured, so whether a side is present
			/// does not depend on the stored value.
			/// </summary>
			private bool hasBefore;

			private bool hasAfter;

			public override void Apply()
			{
				base.Apply();
				if (this.hasBefore)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetSecondary(this.cgr);
					this.layer.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (this.hasAfter)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetSecondary(this.cgs);
					this.layer.suppressed = false;
				}
			}

			public override bool CanMerge(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.SecondaryTextChange change = record as global::Flows.LabelLayer2.SecondaryTextChange;
				return change != null && !this.hasAfter && change.layer == this.layer;
			}

			public override void MergeFrom(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.SecondaryTextChange change = (global::Flows.LabelLayer2.SecondaryTextChange)record;
				this.hasAfter = change.hasAfter;
				this.cgs = change.cgs;
			}

			public override bool IsNoOp()
			{
				// Requires both sides to be present; a half-filled record is never a no-op.
				return this.hasBefore && this.hasAfter && this.cgr == this.cgs;
			}
		}

		protected partial class TitleChange : global::App.Layout.UndoableCommand
		{
			private global::Flows.LabelLayer2 layer;

			public override void Apply()
			{
				base.Apply();
				if (this.cgu != null)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetTitle(this.cgu);
					this.layer.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (this.a != null)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetTitle(this.a);
					this.layer.suppressed = false;
				}
			}

			public override bool CanMerge(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.TitleChange change = record as global::Flows.LabelLayer2.TitleChange;
				// A merge is allowed only while a is null and the layer matches.
				return change != null && this.a == null && change.layer == this.layer;
			}

			public override void MergeFrom(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.TitleChange change = (global::Flows.LabelLayer2.TitleChange)record;
				this.a = change.a;
			}

			public override bool IsNoOp()
			{
				return global::System.Object.Equals(this.cgu, this.a);
			}
		}

		protected partial class FlagChange : global::App.Layout.UndoableCommand
		{
			private global::Flows.LabelLayer2 layer;

			/// <summary>
			/// Uses the same flag-based scheme as SecondaryTextChange.
			/// </summary>
			private bool hasBefore;

			private bool hasAfter;

			public override void Apply()
			{
				base.Apply();
				if (this.hasBefore)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetTertiary(this.cgx);
					this.layer.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (this.hasAfter)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetTertiary(this.cgy);
					this.layer.suppressed = false;
				}
			}

			public override bool CanMerge(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.FlagChange change = record as global::Flows.LabelLayer2.FlagChange;
				return change != null && !this.hasAfter && change.layer == this.layer;
			}

			public override void MergeFrom(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.FlagChange change = (global::Flows.LabelLayer2.FlagChange)record;
				this.hasAfter = change.hasAfter;
				this.cgy = change.cgy;
			}

			public override bool IsNoOp()
			{
				return this.hasBefore && this.hasAfter && this.cgx == this.cgy;
			}
		}

		protected class StyleChange : global::App.Layout.UndoableCommand
		{
			private global::Flows.LabelLayer2 layer;

			private bool hasBefore;

			private bool hasAfter;

			private global::Model.Tool before;

			private global::Model.Tool after;

			/// <summary>
			/// The value-first order records the style before the change and sets hasBefore; the
			/// layer-first overload below records the after side.
			/// </summary>
			public StyleChange(global::Model.Tool value, global::Flows.LabelLayer2 layer)
			{
				this.layer = layer;
				this.hasBefore = true;
				this.before = value;
			}

			public StyleChange(global::Flows.LabelLayer2 layer, global::Model.Tool value)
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
					this.layer.suppressed = true;
					this.layer.HasListeners().SetStyle(this.before);
					this.layer.suppressed = false;
				}
			}

			public override void Revert()
			{
				base.Revert();
				if (this.hasAfter)
				{
					this.layer.suppressed = true;
					this.layer.HasListeners().SetStyle(this.after);
					this.layer.suppressed = false;
				}
			}

			public override bool CanMerge(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.StyleChange change = record as global::Flows.LabelLayer2.StyleChange;
				return change != null && !this.hasAfter && change.layer == this.layer;
			}

			public override void MergeFrom(global::Factories.ChangeRecord record)
			{
				global::Flows.LabelLayer2.StyleChange change = (global::Flows.LabelLayer2.StyleChange)record;
				// hasAfter is copied too, so merging a record without an after side leaves this
				// one still open.
				this.hasAfter = change.hasAfter;
				this.after = change.after;
			}

			public override bool IsNoOp()
			{
				// Both sides must be present and the two styles equal under ==.
				return this.hasBefore && this.hasAfter && this.before == this.after;
			}
		}
	}
}
