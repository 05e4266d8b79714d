using System.Windows;
using System.Windows.Controls;

namespace Presentation
{
	/// <summary>
	/// The text box of the node's label: shown over the node on the host's canvas while the
	/// label is edited, written back to the label when the edit is committed.
	/// </summary>
	public abstract partial class TextEditorBase
	{
		private TextBox textBox;
		private string oldText;
		private bool modified;

		/// <summary>
		/// Shows the text box over the node with the label's text and focuses it.
		/// </summary>
		public void BeginEditing()
		{
			NodeHost host = GetHost();
			if (host == null)
			{
				return;
			}
			if (textBox == null)
			{
				textBox = new TextBox();
				textBox.AcceptsReturn = false;
				textBox.TextWrapping = TextWrapping.Wrap;
				textBox.TextChanged += new TextChangedEventHandler(OnTextChanged);
				textBox.KeyDown += new System.Windows.Input.KeyEventHandler(OnKeyDown);
				textBox.LostFocus += new RoutedEventHandler(OnLostFocus);
			}
			if (textBox.Parent == null)
			{
				host.GetCanvas().Children.Add(textBox);
			}
			Rect bounds = GetBounds();
			Canvas.SetLeft(textBox, bounds.Left);
			Canvas.SetTop(textBox, bounds.Top);
			textBox.Width = bounds.Width;
			textBox.MinHeight = bounds.Height;
			oldText = GetLabel().GetText() ?? "";
			textBox.Text = oldText;
			modified = false;
			textBox.Visibility = Visibility.Visible;
			textBox.Focus();
		}

		/// <summary>
		/// Marks the text in the box as changed since the last commit.
		/// </summary>
		private void MarkModified()
		{
			modified = true;
		}

		/// <summary>
		/// Writes a changed text of the box to the label.
		/// </summary>
		private void Commit()
		{
			if (textBox != null && modified)
			{
				oldText = textBox.Text;
				modified = false;
				GetLabel().SetText(oldText);
			}
		}

		/// <summary>
		/// Puts the text the label had back into the box and hides it.
		/// </summary>
		private void CancelEditing()
		{
			textBox.Text = oldText;
			modified = false;
			HideEditor();
		}

		/// <summary>
		/// Commits the text and hides the box.
		/// </summary>
		private void FinishEditing()
		{
			Commit();
			HideEditor();
		}

		private void HideEditor()
		{
			textBox.Visibility = Visibility.Collapsed;
			Panel panel = textBox.Parent as Panel;
			if (panel != null)
			{
				panel.Children.Remove(textBox);
			}
		}
	}
}
