/*
 * Shows a message inside an 800 by 600 scroll viewer with automatic scroll bars, above a centred
 * OK button, all inside a thin black border. Clicking the button raises Confirmed and leaves the
 * response to whatever subscribes. The button label is loaded once for the type from a resource
 * manager tied to this class.
 */
using System;
using System.Resources;

using Avalonia;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Controls;

namespace RenreNex.UI.Utils
{
	public class LargeMessageControl : UserControl
	{
		static LargeMessageControl()
		{
			// Runs once for the type before any instance is built, so every instance shares one
			// label.
			okText = new ResourceManager(typeof(LargeMessageControl)).GetString("okText");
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

		public LargeMessageControl(string message)
		{
			messageText = new TextBlock();
			messageText.Text = message;
			messageText.HorizontalAlignment = HorizontalAlignment.Center;
			messageText.Margin = new Thickness(3.0d);
			var scrollViewer = new ScrollViewer();
			scrollViewer.Content = messageText;
			scrollViewer.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			scrollViewer.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			scrollViewer.Width = 800.0d;
			scrollViewer.Height = 600.0d;
			okButton = new Button();
			okButton.Content = okText;
			okButton.HorizontalAlignment = HorizontalAlignment.Center;
			okButton.Click += OnOkButtonClick;
			okButton.Margin = new Thickness(5.0d);
			var panel = new StackPanel();
			panel.Children.Add(scrollViewer);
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
			// Copies the background of the top-level that holds the given control, so that control
			// must already be attached to one.
			Background = TopLevel.GetTopLevel(control).Background;
		}

		private static readonly string okText;

		private TextBlock messageText;

		private Button okButton;
	}
}
