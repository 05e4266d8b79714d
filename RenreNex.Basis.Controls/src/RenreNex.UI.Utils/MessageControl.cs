/*
 * Shows a message above a centred OK button inside a thin black border, and raises Confirmed when
 * the button is clicked. Unlike the large variant, the text is not scrolled, so the control grows
 * with the message. MessageWindow subscribes to Confirmed to close itself.
 */
using System;
using System.Resources;

using Avalonia;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Controls;

namespace RenreNex.UI.Utils
{
	public class MessageControl : UserControl
	{
		static MessageControl()
		{
			// Loaded once for the type, so all instances share the same label.
			okText = new ResourceManager(typeof(MessageControl)).GetString("okText");
		}

		public event EventHandler Confirmed;

		public Button OkButton
		{
			get
			{
				return okButton;
			}
		}

		protected virtual void OnConfirmed(EventArgs e)
		{
			if (Confirmed != null)
            {
				Confirmed(this, e);
            }
		}

		public MessageControl(string message)
		{
			messageText = new TextBlock();
			messageText.Text = message;
			messageText.HorizontalAlignment = HorizontalAlignment.Center;
			messageText.Margin = new Thickness(3.0d);
			okButton = new Button();
			okButton.Content = okText;
			okButton.HorizontalAlignment = HorizontalAlignment.Center;
			okButton.Click += OnOkButtonClick;
			okButton.Margin = new Thickness(5.0d);
			var panel = new StackPanel();
			panel.Children.Add(messageText);
			panel.Children.Add(okButton);
			var border = new Border();
			border.BorderThickness = new Thickness(1.0d);
			border.BorderBrush = Brushes.Black;
			border.Child = panel;
			Content = border;
		}

		private void OnOkButtonClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			OnConfirmed(EventArgs.Empty);
		}

		public void ApplyTopLevelBackground(Control control)
		{
			// Takes the background of the top-level that holds the given control, which must
			// already be attached to one.
			Background = TopLevel.GetTopLevel(control).Background;
		}

		private static readonly string okText;

		private TextBlock messageText;

		private Button okButton;
	}
}
