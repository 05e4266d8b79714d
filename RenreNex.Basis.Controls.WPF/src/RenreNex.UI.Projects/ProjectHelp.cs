using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

using RenreNex.UI.Utils;
using RenreNex.UI.Licensing;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// This is a project help.
	/// </summary>
	public class ProjectHelp
	{
		private static string appVersion;
		private static string copyrightNotice;
		private static string docFileName;
		private static string licenseeHeader;
		private static string licenseHeader;
		private static string legalNoticeHeader;
		private static string legalNoticeText;
		private static string feedbackAddress;
		static ProjectHelp()
		{
			feedbackAddress = "feedback@mailhost.example";
			// Strings come from the resources embedded for this type; GetString returns null for a
			// missing name, and a null header or notice then appends as empty text in the about
			// message.
			System.Resources.ResourceManager defaultResourceManager = new System.Resources.ResourceManager(typeof(ProjectHelp));
			appVersion = defaultResourceManager.GetString("appVersion");
			copyrightNotice = defaultResourceManager.GetString("copyrightNotice");
			docFileName = defaultResourceManager.GetString("docFileName");
			licenseeHeader = defaultResourceManager.GetString("licenseeHeader");
			licenseHeader = defaultResourceManager.GetString("licenseHeader");
			legalNoticeHeader = defaultResourceManager.GetString("legalNoticeHeader");
			legalNoticeText = defaultResourceManager.GetString("legalNoticeTextWPF");
		}

		// The project form.
		private ProjectForm form;

		// The project form changing event.
		private EventHandler formChanging;

		// The project form changed event.
		private EventHandler formChanged;
		
		/// <summary>
		/// Gets the project form.
		/// </summary>
		/// <returns></returns>
		public ProjectForm GetForm()
		{
			return form;
		}

		/// <summary>
		/// Sets the project form.
		/// </summary>
		/// <param name="value">The new project form.</param>
		public void SetForm(ProjectForm value)
		{
			// Setting the same form again raises neither event, so handlers run only on a real
			// change.
			if (!object.ReferenceEquals(form, value))
			{
				// Subscribers to the changing event still see the old form through GetForm;
				// changed handlers see the new one.
				OnFormChanging(EventArgs.Empty);
				form = value;
				OnFormChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Subscribes to the notification raised before the project form is changed.
		/// </summary>
		public void AddFormChanging(EventHandler value)
		{
			EventHandler handler = formChanging;
			EventHandler subscription;

			do
			{
				subscription = handler;
				EventHandler newSubscription = (EventHandler)Delegate.Combine(subscription, value);
				// Lock-free add: the new list is stored only if the field still holds the list it
				// was built from; otherwise another thread changed it, and the loop rebuilds from
				// the value just read.
				handler = Interlocked.CompareExchange(ref formChanging, newSubscription, subscription);
			}
			while (handler != subscription);
		}

		/// <summary>
		/// Unsubscribes from the notification raised before the project form is changed.
		/// </summary>
		public void RemoveFormChanging(EventHandler value)
		{
			EventHandler handler = formChanging;
			EventHandler subscription;

			do
			{
				subscription = handler;
				// Delegate.Remove leaves the list unchanged when the handler was never subscribed,
				// and gives null when the last one goes, which the raise methods check for.
				EventHandler newSubscription = (EventHandler)Delegate.Remove(subscription, value);
				handler = Interlocked.CompareExchange(ref formChanging, newSubscription, subscription);
			}
			while (handler != subscription);
		}

		/// <summary>
		/// Subscribes to the notification raised after the project form is changed.
		/// </summary>
		public void AddFormChanged(EventHandler value)
		{
			EventHandler handler = formChanged;
			EventHandler subscription;

			do
			{
				subscription = handler;
				EventHandler newSubscription = (EventHandler)Delegate.Combine(subscription, value);
				handler = Interlocked.CompareExchange(ref formChanged, newSubscription, subscription);
			}
			while (handler != subscription);
		}

		/// <summary>
		/// Unsubscribes from the notification raised after the project form is changed.
		/// </summary>
		public void RemoveFormChanged(EventHandler value)
		{
			EventHandler handler = formChanged;
			EventHandler subscription;

			do
			{
				subscription = handler;
				EventHandler newSubscription = (EventHandler)Delegate.Remove(subscription, value);
				handler = Interlocked.CompareExchange(ref formChanged, newSubscription, subscription);
			}
			while (handler != subscription);
		}

		/// <summary>
		/// Notifies that the project form is about to change.
		/// </summary>
		/// <param name="e">Event data</param>
		protected virtual void OnFormChanging(EventArgs e)
		{
			// The field is read twice here, so a handler removed on another thread between the
			// check and the call can leave a null to invoke.
			if (formChanging != null)
			{
				formChanging(this, e);
			}
		}

		/// <summary>
		/// Notifies that the project form has changed.
		/// </summary>
		/// <param name="e">Event data</param>
		protected virtual void OnFormChanged(EventArgs e)
		{
			if (formChanged != null)
			{
				formChanged(this, e);
			}
		}

		/// <summary>
		/// Opens a feedback e-mail.
		/// </summary>
		public void SendFeedbackEmail()
		{
			try
			{
				AssemblyName assemblyName = Assembly.GetAssembly(typeof(ProjectHelp)).GetName();
				string subject = "RenreNex";

				ProcessStartInfo startInfo = new ProcessStartInfo("mailto:" + feedbackAddress + "?subject=" + subject + " v" + assemblyName.Version?.ToString());
				// Shell execution hands the mailto address to the default mail handler; it is not
				// an executable path.
				startInfo.UseShellExecute = true;

				Process process = new Process();
				process.StartInfo = startInfo;
				process.Start();
			}
			catch (Exception exception)
			{
				// Failures go to a popup on the current form, so this path needs a form to be set.
				form.ShowPopup(
					delegate(ProjectPopup p)
					{
						RenreNex.UI.Utils.MessageControl messageControl = new RenreNex.UI.Utils.MessageControl(exception.Message);
						messageControl.CopyBackground(form.Diagram().Host());
						messageControl.Confirmed +=
							delegate(object sender, EventArgs ea)
							{
								// Confirming the message hides the popup that hosts it.
								p.IsShown = false;
							};
						p.Content = messageControl;
					});
			}
		}

		/// <summary>
		/// Opens the specified file located in the parent directory of the application directory.
		/// </summary>
		/// <param name="fileName">Specifies the file name.</param>
		public void OpenAppFile(string fileName)
		{
			try
			{
				char ch = Path.DirectorySeparatorChar;
				// The file is looked up one level above the application folder, e.g. base
				// "C:\App\bin\" and "doc.pdf" give "C:\App\doc.pdf" after ".." is resolved.
				string dir = Path.GetDirectoryName(AppContext.BaseDirectory) + ch + ".." + ch + fileName;

				ProcessStartInfo startInfo = new ProcessStartInfo(dir);
				// Opening through the shell uses the program registered for the file type instead
				// of starting the file itself.
				startInfo.UseShellExecute = true;

				Process process = new Process();
				process.StartInfo = startInfo;
				process.Start();
			}
			catch (Exception exception)
			{
				form.ShowPopup(
					delegate(ProjectPopup p)
					{
						RenreNex.UI.Utils.MessageControl messageControl = new RenreNex.UI.Utils.MessageControl(exception.Message);
						messageControl.CopyBackground(form.Diagram().Host());
						messageControl.Confirmed +=
							delegate(object sender, EventArgs ea)
							{
								p.IsShown = false;
							};
						p.Content = messageControl;
					});
			}
		}

		/// <summary>
		/// Opens the documentation file.
		/// </summary>
		public void OpenDocumentation()
		{
			// The documentation name comes from resources, so changing the file only needs a
			// resource edit.
			OpenAppFile(docFileName);
		}
		
		/// <summary>
		/// Shows the license.
		/// </summary>
		public void ShowHelp()
		{
			// Without a form there is nowhere to show the text, so the request is ignored.
			if (form != null)
			{
				form.ShowPopup(ShowLargeMessageInPopup);
			}
		}
		
		private string About()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("===== " + licenseeHeader + " =====\n\n");
			sb.Append(licenseHeader + ": ");
			License license = form.Model.CurrentLicense;
			// The licensee shows only for a present, valid licence; anything else shows "---".
			if (license != null && license.IsLicenseValid)
			{
				sb.Append(license.LicensedTo);
			}
			else
			{
				sb.Append("---");
			}
			sb.Append("\n\n====== " + legalNoticeHeader + " =====\n\n");
			sb.Append(appVersion);
			sb.Append("\n\n");
			sb.Append(copyrightNotice);
			sb.Append("\n\n");
			sb.Append(legalNoticeText);
			return sb.ToString();
		}

		private void ShowLargeMessageInPopup(ProjectPopup p)
		{
			RenreNex.UI.Utils.LargeMessageControl messageControl = new RenreNex.UI.Utils.LargeMessageControl(About());
			messageControl.CopyBackground(form.Diagram().Host());
			messageControl.Confirmed +=
				delegate(object sender, EventArgs ea)
				{
					p.IsShown = false;
				};
			p.Content = messageControl;
		}
	}
}
