using System;
using System.Collections.Generic;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

using App.Diagrams.Descriptors;
using App.Selection;
using App.Tabs;
using Collections;
using Documents;
using RenreNex.UI.Documents;
using RenreNex.UI.Projects;
using Core;
using NamedBinding = Model.NamedBinding;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// The editor of the equation of the variable selected on the current page: its name, its
	/// equation, its description, and the inflows, outflows and kind of a stock. An empty or
	/// repeated name, or an equation that names a variable the page does not have, is shown as an
	/// error and not applied; the errors that the variable's node states are shown with it. Without
	/// a selected variable it says so.
	/// </summary>
	public class EquationEditor : DiagramEditor
	{
		private static readonly ResourceManager resources = new ResourceManager(typeof(EquationEditor));
		private static readonly string noSelectedVariableText = resources.GetString("noSelectedVariableText");
		private static readonly string nameText = resources.GetString("nameText");
		private static readonly string equationText = resources.GetString("equationText");
		private static readonly string emptyNameText = resources.GetString("emptyNameText");
		private static readonly string duplicatedNameText = resources.GetString("duplicatedNameText");
		private static readonly string undefinedVariableText = resources.GetString("undefinedVariableText");

		private EquationModel model;
		private TextBox nameBox;
		private TextBox equationBox;
		private EquationDescriptionEditor descriptionEditor;
		private EditorPanelBase[] flowPanels;
		private TextBlock errors;

		protected override string GetTitle(object element)
		{
			EquationModel equation = element as EquationModel;
			if (equation != null)
			{
				return VariableLabelFormatter.Format(equation.GetKind()) + " " + equation.Name;
			}
			NodeDescriptor descriptor = element as NodeDescriptor;
			return descriptor == null ? "" : descriptor.GetName();
		}

		protected override Control CreateContent(object element)
		{
			if (flowPanels != null)
			{
				foreach (EditorPanelBase flowPanel in flowPanels)
				{
					flowPanel.Reset();
					flowPanel.SetModel(null);
				}
				flowPanels = null;
			}
			model = element as EquationModel;
			if (model == null)
			{
				return new DescriptionPanelStub();
			}
			nameBox = new TextBox { Text = model.Name };
			nameBox.TextChanged += (sender, e) => SetModified(true);
			equationBox = new TextBox { Text = model.GetEquation(), AcceptsReturn = true, MinWidth = 300 };
			equationBox.TextChanged += (sender, e) => SetModified(true);
			descriptionEditor = new EquationDescriptionEditor();
			descriptionEditor.SetModel(model);
			descriptionEditor.ModifiedChanged += (sender, e) => SetModified(IsEdited());
			flowPanels = new EditorPanelBase[] { new InflowPanel(), new OutflowPanel(), new DiscriminantPanel() };
			errors = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap, Text = GetNodeMessage() };
			StackPanel panel = new StackPanel();
			panel.Children.Add(new Label { Content = nameText });
			panel.Children.Add(nameBox);
			panel.Children.Add(new Label { Content = equationText });
			panel.Children.Add(equationBox);
			panel.Children.Add(descriptionEditor);
			foreach (EditorPanelBase flowPanel in flowPanels)
			{
				flowPanel.SetModel(model);
				flowPanel.ModifiedChanged += (sender, e) => SetModified(IsEdited());
				panel.Children.Add(flowPanel);
			}
			panel.Children.Add(errors);
			return panel;
		}

		/// <summary>
		/// The errors of the edits are shown; the edits are applied only without errors.
		/// </summary>
		protected override bool CanApply()
		{
			if (model == null)
			{
				return true;
			}
			List<string> found = Validate(nameBox.Text ?? "", equationBox.Text ?? "");
			errors.Text = string.Join(Environment.NewLine, found);
			return found.Count == 0;
		}

		/// <summary>
		/// A changed name, equation or description is a step of the page's change log, so the
		/// project is modified and the step is undone and redone.
		/// </summary>
		protected override void Apply()
		{
			if (model != null)
			{
				string name = model.Name, equation = model.GetEquation(), description = model.GetDescription();
				model.Name = nameBox.Text.Trim();
				model.SetEquation(equationBox.Text ?? "");
				descriptionEditor.Commit();
				foreach (EditorPanelBase flowPanel in flowPanels)
				{
					flowPanel.Commit();
				}
				errors.Text = GetNodeMessage();
				if (GetPage() != null && (name != model.Name || equation != model.GetEquation() || description != model.GetDescription()))
				{
					global::Documents.ChangeLog changes = GetPage().GetDocument().Changes();
					changes.Record(Restore(changes, model, name, equation, description));
					changes.Flush();
				}
			}
		}

		/// <summary>
		/// Puts the name, equation and description back, recording what puts them forward again.
		/// </summary>
		private static Action Restore(global::Documents.ChangeLog changes, EquationModel model, string name, string equation, string description)
		{
			return () =>
			{
				changes.Record(Restore(changes, model, model.Name, model.GetEquation(), model.GetDescription()));
				model.Name = name;
				model.SetEquation(equation);
				model.SetDescription(description);
			};
		}

		/// <summary>
		/// The error that the node of the variable states, or none.
		/// </summary>
		private string GetNodeMessage()
		{
			DiagramList page = GetPage();
			if (page != null)
			{
				foreach (EntryBase entry in page.GetDocument().Entries())
				{
					DesignElement element = entry as DesignElement;
					if (element != null && element.GetEquation() == model)
					{
						return element.GetNode().GetMessage() ?? "";
					}
				}
			}
			return "";
		}

		private bool IsEdited()
		{
			foreach (EditorPanelBase flowPanel in flowPanels)
			{
				if (flowPanel.IsModified())
				{
					return true;
				}
			}
			return descriptionEditor.IsModified() || nameBox.Text != model.Name || equationBox.Text != model.GetEquation();
		}

		/// <summary>
		/// The errors of a name and an equation on the element's page.
		/// </summary>
		private List<string> Validate(string name, string equation)
		{
			List<string> found = new List<string>();
			HashSet<string> others = new HashSet<string>();
			HashSet<string> names = new HashSet<string>();
			DiagramList page = GetPage();
			if (page != null)
			{
				foreach (EntryBase entry in page.GetDocument().Entries())
				{
					DesignElement element = entry as DesignElement;
					if (element != null && element.GetEquation() != null)
					{
						names.Add(element.GetName());
						if (element.GetEquation() != model)
						{
							others.Add(element.GetName());
						}
					}
				}
			}
			string trimmed = name.Trim();
			names.Remove(model.Name);
			names.Add(trimmed);
			if (trimmed.Length == 0)
			{
				found.Add(emptyNameText);
			}
			else if (others.Contains(trimmed))
			{
				found.Add(duplicatedNameText.Replace("{0}", trimmed));
			}
			if (equation.Trim().Length > 0)
			{
				try
				{
					Expr tree = EquationParser.Parse(equation);
					EquationBinder.Bind(tree);
					foreach (NamedBinding word in EquationParser.CollectNames(tree))
					{
						if (!names.Contains(word.GetName()))
						{
							found.Add(undefinedVariableText.Replace("{0}", word.GetName()));
						}
					}
				}
				catch (ErrorBase e)
				{
					found.Add(e.Message);
				}
			}
			return found;
		}
	}
}
