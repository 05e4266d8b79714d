using Avalonia.Controls;
using Avalonia.Input;

namespace App.Diagrams.Bases
{
	public abstract partial class NodeBase
	{
		/// <summary>
		/// The inline editor of the label, or null before the first edit.
		/// </summary>
		public TextBox GetEditor()
		{
			return editor;
		}

		/// <summary>
		/// Opens the inline editor with the label's text.
		/// </summary>
		public void BeginEditing()
		{
			if (editor == null)
			{
				editor = new TextBox { AcceptsReturn = true };
				editor.TextChanged += Editor_TextChanged;
				editor.KeyDown += Editor_KeyDown;
				editor.LostFocus += Editor_LostFocus;
			}
			editor.Text = LabelText.Text;
			editor.IsVisible = true;
		}

		/// <summary>
		/// Writes the edited text into the label.
		/// </summary>
		private void ApplyText()
		{
			if (editor != null && editor.IsVisible)
			{
				LabelText.Text = editor.Text;
			}
		}

		/// <summary>
		/// The text of the editor changed.
		/// </summary>
		protected virtual void OnTextEdited()
		{
		}

		/// <summary>
		/// Closes the editor; the label keeps its text.
		/// </summary>
		public void CancelEditing()
		{
			editor.IsVisible = false;
		}

		/// <summary>
		/// Writes the edited text into the label, when it may be committed, and closes the editor.
		/// </summary>
		public void FinishEditing()
		{
			if (CanCommit)
			{
				ApplyText();
			}
			editor.IsVisible = false;
		}
	}
}
