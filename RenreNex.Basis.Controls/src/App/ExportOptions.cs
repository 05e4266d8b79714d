using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;
using RenreNex.Lang.Simulations;
using RenreNex.UI.Utils;

namespace App
{
	/// <summary>
	/// The host of the project's model: the model itself, the source made of it for a run, and
	/// the registration of the program.
	/// </summary>
	public class ExportOptions
	{
		private static readonly string registerTitle;
		private static readonly string registrationRefusedText;

		private readonly ProjectModel model = new ProjectModel();
		private Registration registration;
		private TopLevel topLevel;
		private EventHandler registrationChanged;

		static ExportOptions()
		{
			ResourceManager resources = new ResourceManager(typeof(ExportOptions));
			registerTitle = resources.GetString("registerTitle");
			registrationRefusedText = resources.GetString("registrationRefusedText");
		}

		/// <summary>
		/// The model of the project.
		/// </summary>
		public ProjectModel Model()
		{
			return model;
		}

		/// <summary>
		/// The source of the model for a run, once the model has been made into one.
		/// </summary>
		public ModelSource ModelSource { get; set; }

		/// <summary>
		/// The window that the host shows its messages over.
		/// </summary>
		public void Load(TopLevel value)
		{
			topLevel = value;
		}

		/// <summary>
		/// The last registration asked for, or null.
		/// </summary>
		public Registration Registration()
		{
			return registration;
		}

		/// <summary>
		/// Asks the registration service to register the program and tells what it answered.
		/// </summary>
		public void Register(TopLevel owner)
		{
			registration = RegistrationService.Register();
			OnRegistrationChanged(EventArgs.Empty);
			if (!registration.IsValid())
			{
				ShowMessage(owner ?? topLevel, registrationRefusedText);
			}
		}

		public void AddRegistrationChanged(EventHandler handler)
		{
			registrationChanged += handler;
		}

		public void RemoveRegistrationChanged(EventHandler handler)
		{
			registrationChanged -= handler;
		}

		protected virtual void OnRegistrationChanged(EventArgs e)
		{
			registrationChanged?.Invoke(this, e);
		}

		private static void ShowMessage(TopLevel owner, string text)
		{
			Window window = new Window();
			window.Title = registerTitle;
			window.CanResize = false;
			window.SizeToContent = SizeToContent.WidthAndHeight;
			window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			MessageControl message = new MessageControl(text);
			message.Confirmed += (sender, e) => window.Close();
			window.Content = message;
			Window ownerWindow = owner as Window;
			if (ownerWindow != null)
			{
				window.ShowDialog(ownerWindow);
			}
			else
			{
				window.Show();
			}
		}
	}
}
