using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

using App.Selection;
using RenreNex.UI.Utils;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The help of the project window: the documentation, the feedback mail and the about text.
	/// </summary>
	public class ProjectHelp
	{
		private static readonly string appVersion;
		private static readonly string copyrightNotice;
		private static readonly string docFileName;
		private static readonly string docOpenError;
		private static readonly string licenseeHeader;
		private static readonly string licenseHeader;
		private static readonly string legalNoticeHeader;
		private static readonly string legalNoticeText;
		private static readonly string feedbackAddress;

		private ProjectForm form;
		private EventHandler formChanging;
		private EventHandler formChanged;

		static ProjectHelp()
		{
			feedbackAddress = "feedback@mailhost.example";
			ResourceManager resources = new ResourceManager(typeof(ProjectHelp));
			appVersion = resources.GetString("appVersion");
			copyrightNotice = resources.GetString("copyrightNotice");
			docFileName = resources.GetString("docFileName");
			docOpenError = resources.GetString("docOpenError");
			licenseeHeader = resources.GetString("licenseeHeader");
			licenseHeader = resources.GetString("licenseHeader");
			legalNoticeHeader = resources.GetString("legalNoticeHeader");
			legalNoticeText = resources.GetString("legalNoticeText");
		}

		public ProjectForm GetForm()
		{
			return form;
		}

		public void SetForm(ProjectForm value)
		{
			if (form != value)
			{
				OnFormChanging(EventArgs.Empty);
				form = value;
				OnFormChanged(EventArgs.Empty);
			}
		}

		public void AddFormChanging(EventHandler handler)
		{
			formChanging += handler;
		}

		public void RemoveFormChanging(EventHandler handler)
		{
			formChanging -= handler;
		}

		public void AddFormChanged(EventHandler handler)
		{
			formChanged += handler;
		}

		public void RemoveFormChanged(EventHandler handler)
		{
			formChanged -= handler;
		}

		protected virtual void OnFormChanging(EventArgs e)
		{
			formChanging?.Invoke(this, e);
		}

		protected virtual void OnFormChanged(EventArgs e)
		{
			formChanged?.Invoke(this, e);
		}

		/// <summary>
		/// The mail link of the feedback, with the program's version in its subject.
		/// </summary>
		public static Uri FeedbackUri
		{
			get
			{
				AssemblyName assemblyName = typeof(ProjectHelp).Assembly.GetName();
				return new Uri("mailto:" + feedbackAddress + "?subject=" + Uri.EscapeDataString("RenreNex v" + assemblyName.Version));
			}
		}

		/// <summary>
		/// The documentation file, in the folder above the program's folder.
		/// </summary>
		public static string DocumentationPath
		{
			get
			{
				char ch = Path.DirectorySeparatorChar;
				return Path.GetFullPath(Path.GetDirectoryName(AppContext.BaseDirectory) + ch + ".." + ch + docFileName);
			}
		}

		/// <summary>
		/// Opens the documentation with the program that the system gives its type.
		/// </summary>
		public void ShowTopics()
		{
			Launch(string.Format(docOpenError, DocumentationPath), launcher => launcher.LaunchFileInfoAsync(new FileInfo(DocumentationPath)));
		}

		/// <summary>
		/// Opens a feedback mail in the mail program.
		/// </summary>
		public void SendFeedback()
		{
			Launch(FeedbackUri.ToString(), launcher => launcher.LaunchUriAsync(FeedbackUri));
		}

		/// <summary>
		/// Opens a feedback mail, as SendFeedback.
		/// </summary>
		public void OpenFeedback()
		{
			SendFeedback();
		}

		/// <summary>
		/// Shows the version, the registration and the legal notice.
		/// </summary>
		public void ShowAbout()
		{
			if (form != null)
			{
				form.ShowPopup(ShowAboutMessage);
			}
		}

		private string About()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("===== " + licenseeHeader + " =====\n\n");
			sb.Append(licenseHeader + ": ");
			// The registration service names no licensee, so a registration that it refused, or
			// none, shows the dashes.
			sb.Append("---");
			sb.Append("\n\n====== " + legalNoticeHeader + " =====\n\n");
			sb.Append(appVersion);
			sb.Append("\n\n");
			sb.Append(copyrightNotice);
			sb.Append("\n\n");
			sb.Append(legalNoticeText);
			return sb.ToString();
		}

		private void ShowAboutMessage(ProjectPopup p)
		{
			LargeMessageControl messageControl = new LargeMessageControl(About());
			messageControl.ApplyTopLevelBackground(form.MainDiagram.GetControl());
			messageControl.Confirmed += (sender, e) => p.SetShown(false);
			p.SetContent(messageControl);
		}

		/// <summary>
		/// Hands the request to the launcher of the window; a failure is shown in a popup, with
		/// the given text when the launcher could not open the target.
		/// </summary>
		private async void Launch(string failure, Func<Avalonia.Platform.Storage.ILauncher, Task<bool>> request)
		{
			if (form == null)
			{
				return;
			}
			string error = null;
			try
			{
				TopLevel topLevel = TopLevel.GetTopLevel(form.RootControl);
				if (topLevel == null || !await request(topLevel.Launcher))
				{
					error = failure;
				}
			}
			catch (Exception exception)
			{
				error = exception.Message;
			}
			if (error != null)
			{
				form.ShowPopup(p =>
				{
					MessageControl messageControl = new MessageControl(error);
					messageControl.ApplyTopLevelBackground(form.MainDiagram.GetControl());
					messageControl.Confirmed += (sender, e) => p.SetShown(false);
					p.SetContent(messageControl);
				});
			}
		}
	}
}
