/*
 * Shows a message in a fixed-size window whose MessageControl closes it on confirmation;
 * ShowMessageDialog builds one, sets its title and returns the task of showing it modally over the
 * owner.
 */
using System;
using System.Threading.Tasks;

using Avalonia.Controls;

using RenreNex.UI.Utils;

namespace App
{
	public class MessageWindow : Window
	{
		public MessageWindow(string message)
		{
			var messageControl = new MessageControl(message);
			messageControl.Confirmed += OnMessageConfirmed;
			Content = messageControl;
			Width = 875.0d;
			Height = 150.0d;
		}

		public static Task ShowMessageDialog(Window owner, string message, string title)
		{
			var window = new MessageWindow(message);
			window.Title = title;
			return window.ShowDialog(owner);
		}

		private void OnMessageConfirmed(object sender, EventArgs e)
		{
			Close();
		}
	}
}
