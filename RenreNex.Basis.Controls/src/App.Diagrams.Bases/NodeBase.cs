/*
 * A node base that owns an inline text box editor and turns the editor's key and focus events into
 * editing steps. Escape cancels the edit, while plain Enter, losing focus while the editor shows,
 * or detaching the node finishes it. An update applies the text before the base update runs, but
 * only when the node is attached and may commit.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// Represents a node with an inline text editor.
	/// </summary>
	public abstract partial class NodeBase : AlignedControlBase
	{
		private TextBox editor;

		public NodeBase (string name) : base (name)
		{
		}

		protected override bool HasFocus {
			get {
				// Editing counts as open while the editor exists and is visible, whatever holds
				// keyboard focus.
				return editor != null && editor.IsVisible;
			}
		}

		protected virtual bool CanCommit {
			get {
				return true;
			}
		}

		public void Commit ()
		{
			ApplyText ();
		}

		private void Editor_TextChanged (object sender, TextChangedEventArgs e)
		{
			OnTextEdited ();
		}

		private void Editor_KeyDown (object sender, KeyEventArgs e)
		{
			if (editor.IsFocused) {
				if (e.Key == Key.Escape) {
					CancelEditing ();
					return;
				}
				// Control+Enter does not finish editing; only Enter without Control does.
				if (e.Key == Key.Enter && (e.KeyModifiers & KeyModifiers.Control) != KeyModifiers.Control) {
					FinishEditing ();
				}
			}
		}

		private void Editor_LostFocus (object sender, RoutedEventArgs e)
		{
			if (HasFocus) {
				FinishEditing ();
			}
		}

		public override void OnDetach ()
		{
			base.OnDetach ();
			if (HasFocus) {
				FinishEditing ();
			}
		}

		public override void OnUpdate (EventArgs e)
		{
			if (base.IsAttached () && CanCommit) {
				ApplyText ();
			}
			base.OnUpdate (e);
		}

		protected class TextEditorState : AlignedControlBehavior
		{
			private readonly NodeBase owner;

			public TextEditorState (NodeBase owner) : base (owner)
			{
				this.owner = owner;
			}
		}
	}
}
