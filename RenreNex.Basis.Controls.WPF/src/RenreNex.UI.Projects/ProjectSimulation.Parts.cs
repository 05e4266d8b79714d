using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using App;
using ModelHosting;
using RenreNex.Lang.Simulations;
using RenreNex.UI.Utils;
using Simulation.Qualeto.Experiments;

namespace RenreNex.UI.Projects
{
	public partial class ProjectSimulation
	{
		/// <summary>
		/// The project as its simulation sees it: the specs and the queue of the model, its
		/// results and its log.
		/// </summary>
		private SimulationProject aiw;

		/// <summary>
		/// Tells whether the source of the model has errors that keep it from running.
		/// </summary>
		private ModelValidator ajc;

		/// <summary>
		/// Leaves the model host of the form that is replaced.
		/// </summary>
		private void A(EventArgs e)
		{
			if (form != null)
			{
				aiw.RemoveControlsUpdated(OnParametersChanged);
				session.RemoveModelUpdated(OnModelUpdated);
				session.RemoveResultUpdated(OnResultUpdated);
				session.RemoveRefreshed(OnSessionChanged);
				form.Content.RemoveModifiedChanged(OnContentChanged);
				form.Content.RemoveChanged(OnParametersLoaded);
				modelHost.GetCurrent().RemoveModelChanged(OnModelChanged);
				dispatcher.JobStopped -= OnJobStopped;
				session.Close();
				session = null;
				ajc = null;
				aiw = null;
				modelHost = null;
				dispatcher = null;
			}
		}

		/// <summary>
		/// Takes the model host of the new form and brings the states up to date.
		/// </summary>
		private void a(EventArgs e)
		{
			if (form != null)
			{
				modelHost = form.Model;
				dispatcher = new DispatcherInvoker(form.Diagram());
				aiw = new SimulationProject(modelHost.GetCurrent(), form.Content);
				aiw.AddControlsUpdated(OnParametersChanged);
				session = new SimulationRun(modelHost.GetOptions(), aiw, dispatcher);
				session.AddModelUpdated(OnModelUpdated);
				session.AddResultUpdated(OnResultUpdated);
				session.AddRefreshed(OnSessionChanged);
				form.Content.AddModifiedChanged(OnContentChanged);
				form.Content.AddChangedHandler(OnParametersLoaded);
				modelHost.GetCurrent().AddModelChanged(OnModelChanged);
				dispatcher.JobStopped += OnJobStopped;
				ajc = new ModelValidator(session);
			}
			OnSessionChanged(this, e);
			OnPopupStateChanged(this, e);
			UpdateCanExport();
			UpdateCanExportApplication();
			if (formChanged != null)
			{
				formChanged(this, e);
			}
			if (modelChanged != null)
			{
				modelChanged(this, e);
			}
		}

		private void OnModelUpdated(object sender, ModelUpdatedArgs e)
		{
			OnModelStateChanged(sender, e);
			UpdateCanStop();
			UpdateCanExport();
		}

		private void OnJobStopped(object sender, EventArgs e)
		{
			OnRunStopped(sender, new RunStoppedArgs());
		}

		private void OnResultUpdated(object sender, StateUpdatedArgs e)
		{
			UpdateCanStop();
			OnModelStateChanged(sender, e);
		}

		/// <summary>
		/// The providers of the runs' output: charts, statistics, a table and the run reports,
		/// each in its panel of a results window.
		/// </summary>
		private IEnumerable<IExperimentProvider<ExperimentWriter>> N()
		{
			StackPanel results = new StackPanel();
			Window window = new Window();
			window.Title = runTitle;
			window.Width = 720;
			window.Height = 640;
			window.Content = new ScrollViewer { Content = results };
			window.Show();
			List<IExperimentProvider<ExperimentWriter>> providers = new List<IExperimentProvider<ExperimentWriter>>();
			providers.Add(new global::Charts.ReportHost(AddResultsPanel(results)));
			providers.Add(new global::Charts.ExperimentControl(AddResultsPanel(results)));
			providers.Add(new global::Charts.StatisticsChartProvider(AddResultsPanel(results)));
			providers.Add(new global::Charts.ResultTableView(AddResultsPanel(results)));
			providers.Add(new global::Charts.RunReportProvider(AddResultsPanel(results)));
			return providers;
		}

		private static Panel AddResultsPanel(StackPanel results)
		{
			StackPanel panel = new StackPanel();
			results.Children.Add(panel);
			return panel;
		}

		/// <summary>
		/// Writes the model's code, the project files and the readme into the folder, and tells
		/// that the application has been exported.
		/// </summary>
		private void A(string folder, string projectFile)
		{
			ModelSource source = session.CurrentDocument;
			using (StreamWriter writer = File.CreateText(folder + Path.DirectorySeparatorChar + "Model.cs"))
			{
				new Microsoft.CSharp.CSharpCodeProvider().GenerateCodeFromCompileUnit(
					ModelSourceParser.GenerateCodeFromModel(source), new IndentedTextWriter(writer, "\t"), new CodeGeneratorOptions());
			}
			WriteProjectFiles(folder, ModelSourceParser.CollectExternalAssemblies(source), projectFile);
			form.ShowPopup(ShowExportDonePopup);
		}

		/// <summary>
		/// Shows the code generated from the current model, or that the model is unresolved.
		/// </summary>
		public void Generate()
		{
			ModelSource source = session == null ? null : session.CurrentDocument;
			if (source == null || !source.IsResolved)
			{
				form.ShowPopup(ShowUnresolvedPopup);
				return;
			}
			StringWriter code = new StringWriter(CultureInfo.InvariantCulture);
			new Microsoft.CSharp.CSharpCodeProvider().GenerateCodeFromCompileUnit(
				ModelSourceParser.GenerateCodeFromModel(source), code, new CodeGeneratorOptions());
			ShowText(code.ToString());
		}

		/// <summary>
		/// Shows the title of the model and the specs of its simulation.
		/// </summary>
		public void Describe()
		{
			SimulationSpecs specs = aiw.SpecsControl;
			StringBuilder text = new StringBuilder();
			text.Append(aiw.Document.Info().Title()).Append('\n');
			text.Append("start ").Append(FormatReal(specs.StartTime));
			text.Append(", stop ").Append(FormatReal(specs.StopTime));
			text.Append(", dt ").Append(FormatReal(specs.DTime));
			text.Append(", ").Append(specs.Method).Append(", ").Append(specs.Randomness);
			text.Append(", seed ").Append(FormatInt(specs.RandomSeed));
			text.Append(", runs ").Append(FormatInt(aiw.SimulationQueue.RunCount));
			ShowText(text.ToString());
		}

		private void ShowText(string text)
		{
			form.ShowPopup(delegate(ProjectPopup popup)
			{
				LargeMessageControl message = new LargeMessageControl(text);
				message.CopyBackground(form.Diagram().Host());
				message.Confirmed += delegate(object sender, EventArgs e)
				{
					popup.IsShown = false;
				};
				popup.Content = message;
			});
		}
	}
}
