using System;
using App;
using RenreNex.Lang.Simulations;
using RenreNex.UI.Licensing;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The host of the project's model as the project window sees it: the model, the source made
	/// of it for a run, and the registration of the program.
	/// </summary>
	public interface IModelHost
	{
		/// <summary>
		/// Returns the source of the model for a run, or null until the model has been made into
		/// one.
		/// </summary>
		ModelSource A();

		/// <summary>
		/// Returns the model of the project.
		/// </summary>
		ProjectModel GetCurrent();

		/// <summary>
		/// Returns the options that hold the model and its source.
		/// </summary>
		ExportOptions GetOptions();

		/// <summary>
		/// Returns the registration held, or null when the program is not registered.
		/// </summary>
		Registration GetRegistration();

		/// <summary>
		/// Asks for a registration when none is held, or drops the one held.
		/// </summary>
		void ToggleRegistration();

		void AddRegistrationChanged(EventHandler handler);

		void RemoveRegistrationChanged(EventHandler handler);

		/// <summary>
		/// Gets the licence of the program, or null when none is held.
		/// </summary>
		License CurrentLicense { get; }
	}
}
