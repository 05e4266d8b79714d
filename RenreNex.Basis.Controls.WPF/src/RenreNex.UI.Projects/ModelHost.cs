using System;
using System.Resources;
using System.Windows;
using App;
using RenreNex.Lang.Simulations;
using RenreNex.UI.Licensing;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The model host of the project window: the options with the project's model and its source,
	/// and the registration, which the registration service always refuses.
	/// </summary>
	public class ModelHost : IModelHost
	{
		private static readonly string registerTitle;
		private static readonly string registrationRefusedText;

		private readonly ExportOptions options = new ExportOptions();
		private Registration registration;
		private EventHandler registrationChanged;

		static ModelHost()
		{
			ResourceManager resources = new ResourceManager(typeof(ModelHost));
			registerTitle = resources.GetString("registerTitle");
			registrationRefusedText = resources.GetString("registrationRefusedText");
		}

		public ModelSource A()
		{
			return options.ModelSource;
		}

		public ProjectModel GetCurrent()
		{
			return options.Model();
		}

		public ExportOptions GetOptions()
		{
			return options;
		}

		public Registration GetRegistration()
		{
			return registration;
		}

		/// <summary>
		/// Only an answer that the service accepted is kept; a refusal is told in a message box.
		/// </summary>
		public void ToggleRegistration()
		{
			if (registration != null)
			{
				registration = null;
			}
			else
			{
				Registration answer = RegistrationService.Register();
				if (answer.IsValid())
				{
					registration = answer;
				}
				else
				{
					MessageBox.Show(registrationRefusedText, registerTitle, MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
			OnRegistrationChanged(EventArgs.Empty);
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
			if (registrationChanged != null)
			{
				registrationChanged(this, e);
			}
		}

		/// <summary>
		/// No licence is held: none is ever issued here.
		/// </summary>
		public License CurrentLicense
		{
			get { return null; }
		}
	}
}
