using System;
using System.Resources;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;

namespace RenreNex.UI.Utils
{
	// Contains a dialog to enter a text.
	public class TextPromptControl : UserControl
	{

		// The resource manager.
		private readonly static ResourceManager resourceManager =
			new ResourceManager (typeof(TextPromptControl));

		// Get the localized strings.
		private readonly static string okText = resourceManager.GetString("okText");
		/// <summary>
		/// A missing resource name gives null and leaves the button caption empty.
		/// </summary>
		private readonly static string cancelText = resourceManager.GetString("cancelText");

		// The control components.
		private TextBlock promptLabel;
		private TextBox textBox;
		private Button okButton;
		private Button cancelButton;

		private EventHandler okClick;
		private EventHandler cancelClick;

		public TextPromptControl (string prompt)
		{
			this.promptLabel = new TextBlock ();
			this.promptLabel.Text = prompt;
			this.promptLabel.HorizontalAlignment = HorizontalAlignment.Center;
			this.promptLabel.Margin = new Thickness (3.0);

			this.textBox = new TextBox ();

			// Create the text panel.
			this.promptLabel.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.promptLabel.VerticalAlignment = VerticalAlignment.Stretch;
			var textPanel = new StackPanel ();
			textPanel.Children.Add (this.promptLabel);
			textPanel.Children.Add (this.textBox);
			textPanel.Margin = new Thickness (15.0);

			// OkButton
			this.okButton = new Button ();
			this.okButton.Content = okText;
			this.okButton.Click += OkButtonClicked;
			this.okButton.Margin = new Thickness (5.0);

			// CancelButton
			this.cancelButton = new Button ();
			this.cancelButton.Content = cancelText;
			this.cancelButton.Click += CancelButtonClicked;
			this.cancelButton.Margin = new Thickness (5.0);

			// Create the button panel.
			var buttonPanel = new StackPanel ();
			buttonPanel.Orientation = Orientation.Horizontal;
			buttonPanel.HorizontalAlignment = HorizontalAlignment.Center;
			buttonPanel.Children.Add (this.okButton);
			buttonPanel.Children.Add (this.cancelButton);

			// LayoutPanel.
			var layoutPanel = new StackPanel ();
			layoutPanel.Children.Add (textPanel);
			layoutPanel.Children.Add (buttonPanel);

			// DialogView.
			var dialogView = new Border ();
			dialogView.BorderThickness = new Thickness (1.0);
			dialogView.BorderBrush = Brushes.Black;
			dialogView.Child = layoutPanel;

			Content = dialogView;
		}

		// Occurs when the user clicked the OK button.
		private void OkButtonClicked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			OnOkClicked (EventArgs.Empty);
		}

		// Occurs when the user clicked the Cancel button.
		private void CancelButtonClicked(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			OnCancelClicked (EventArgs.Empty);
		}

		/// Adds a handler invoked when the OK button is clicked.
		public void AddOkHandler(EventHandler value)
		{
			okClick += value;
		}

		/// Removes a handler invoked when the OK button is clicked.
		public void RemoveOkHandler(EventHandler value)
		{
			okClick -= value;
		}

		/// Adds a handler invoked when the Cancel button is clicked.
		public void AddCancelHandler(EventHandler value)
		{
			cancelClick += value;
		}

		/// Removes a handler invoked when the Cancel button is clicked.
		public void RemoveCancelHandler(EventHandler value)
		{
			cancelClick -= value;
		}

		/// Gets the OK button.
		public Button GetOkButton()
		{
			return this.okButton;
		}

		/// Gets the Cancel button.
		public Button GetCancelButton()
		{
			return this.cancelButton;
		}

		/// Gets the text.
		public string GetText()
		{
			return this.textBox.Text;
		}

		/// Sets the text.
		public void SetText(string value)
		{
			this.textBox.Text = value;
		}

		/// Focuses the input whenever the control is loaded.
		static TextPromptControl()
		{
			// A class handler registered once in the static constructor runs for every UserControl
			// load, so the type check filters out the other controls.
			UserControl.LoadedEvent.AddClassHandler<UserControl>(
				(u, e) =>
				{
					var c = u as TextPromptControl;
					if (c != null) 
					{
						c.FocusInput ();
					}
				});
		}

		/// Selects the text and focuses the input.
		public void FocusInput()
		{
			this.textBox.SelectionStart = 0;
			// Text may be null before anything is typed; the fallback of 0 makes an empty
			// selection instead of throwing.
			this.textBox.SelectionEnd = this.textBox.Text?.Length ?? 0;
			// Selecting first lets typing replace the preset text in a single step.
			this.textBox.Focus ();
		}

		// You can raise an OkClicked event with this method.
		protected virtual void OnOkClicked(EventArgs e)
		{
			// The copy to a local guards against a handler being removed between the check and the
			// call.
			var handler = this.okClick;
			if (handler != null) {
				handler (this, e);
			}
		}

		// You can raise a CancelClicked event with this method.
		protected virtual void OnCancelClicked(EventArgs e)
		{
			var handler = this.cancelClick;
			if (handler != null) {
				handler (this, e);
			}
		}

		/// Applies the background of the top level of the given control.
		public void ApplyBackground(Control control)
		{
			// This fails if the given control has no top level yet, because the background is read
			// from the result without a check.
			var rootControl = TopLevel.GetTopLevel (control);
			Background = rootControl.Background;
		}

	}

}
