using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

using App;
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
			nameBox.TextChanged += (sender, e) => SetModified(IsEdited());
			equationBox = new TextBox { Text = model.GetEquation(), AcceptsReturn = true, MinWidth = 300 };
			equationBox.TextChanged += (sender, e) => SetModified(IsEdited());
			KeypadPanel keypad = new KeypadPanel();
			keypad.ExpressionChanged += (sender, e) => e.Lexeme.ApplyTo(equationBox);
			keypad.BackspaceRequested += (sender, e) => RemoveBeforeCaret();
			keypad.ClearRequested += (sender, e) => equationBox.Text = "";
			descriptionEditor = new EquationDescriptionEditor();
			descriptionEditor.SetModel(model);
			descriptionEditor.ModifiedChanged += (sender, e) => SetModified(IsEdited());
			flowPanels = new EditorPanelBase[] { new InflowPanel(), new OutflowPanel(), new DiscriminantPanel() };
			errors = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap, Text = GetNodeMessage() };
			StackPanel panel = new StackPanel();
			panel.Children.Add(new Label { Content = nameText });
			panel.Children.Add(nameBox);
			panel.Children.Add(new Label { Content = equationText });
			panel.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { equationBox, keypad } });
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
		/// An applied change is a step of the page's change log, so the project is modified and
		/// the step is undone and redone.
		/// </summary>
		protected override void Apply()
		{
			if (model != null)
			{
				VariableValues values = new VariableValues(model);
				model.Name = nameBox.Text.Trim();
				model.SetEquation(equationBox.Text ?? "");
				descriptionEditor.Commit();
				foreach (EditorPanelBase flowPanel in flowPanels)
				{
					flowPanel.Commit();
					flowPanel.SetModel(model);
				}
				errors.Text = GetNodeMessage();
				if (GetPage() != null && !values.Equals(new VariableValues(model)))
				{
					global::Documents.ChangeLog changes = GetPage().GetDocument().Changes();
					changes.Record(values.Restore(changes));
					changes.Flush();
				}
			}
		}

		/// <summary>
		/// What the editor applies to a variable: its name, equation and description, for a stock
		/// its kind and the order and two-way flags of its flows, and for a flow its two-way flag and
		/// its kind. Putting them back records what puts the others back again.
		/// </summary>
		private sealed class VariableValues
		{
			private readonly EquationModel model;
			private readonly string name;
			private readonly string equation;
			private readonly string description;
			private readonly Flows.Stock stock;
			private readonly Abstractions.Scale stockType;
			private readonly Domain.IChartElement[][] flows;
			private readonly bool[] twoWay;
			private readonly Domain.StockFlow flow;
			private readonly bool flowTwoWay;
			private readonly Domain.TextAlignment2 flowKind;

			public VariableValues(EquationModel model)
			{
				this.model = model;
				name = model.Name;
				equation = model.GetEquation();
				description = model.GetDescription();
				stock = model.GetVariable() as Flows.Stock;
				if (stock != null)
				{
					stockType = stock.StockType();
					flows = new Domain.IChartElement[][] { SideFlows(Domain.Alignment.Left).ToArray(), SideFlows(Domain.Alignment.Right).ToArray() };
					twoWay = flows[0].Concat(flows[1]).Select(flow => flow.Dirty).ToArray();
				}
				flow = model.GetVariable() as Domain.StockFlow;
				if (flow != null)
				{
					flowTwoWay = flow.Dirty;
					flowKind = flow.Position;
				}
			}

			private IList<Domain.IChartElement> SideFlows(Domain.Alignment side)
			{
				return stock.GetConnections().GetFlows(side);
			}

			public bool Equals(VariableValues other)
			{
				return name == other.name && equation == other.equation && description == other.description
					&& (stock == null || (stockType == other.stockType && flows[0].SequenceEqual(other.flows[0])
						&& flows[1].SequenceEqual(other.flows[1]) && twoWay.SequenceEqual(other.twoWay)))
					&& (flow == null || (flowTwoWay == other.flowTwoWay && flowKind == other.flowKind));
			}

			public Action Restore(global::Documents.ChangeLog changes)
			{
				return () =>
				{
					changes.Record(new VariableValues(model).Restore(changes));
					model.Name = name;
					model.SetEquation(equation);
					model.SetDescription(description);
					if (flow != null)
					{
						flow.Dirty = flowTwoWay;
						flow.Position = flowKind;
					}
					if (stock != null)
					{
						stock.SetStockType(stockType);
						Domain.IChartElement[] all = flows[0].Concat(flows[1]).ToArray();
						for (int i = 0; i < all.Length; i++)
						{
							all[i].Dirty = twoWay[i];
						}
						for (int side = 0; side < 2; side++)
						{
							IList<Domain.IChartElement> list = SideFlows(side == 0 ? Domain.Alignment.Left : Domain.Alignment.Right);
							list.Clear();
							foreach (Domain.IChartElement flow in flows[side])
							{
								list.Add(flow);
							}
						}
					}
				};
			}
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

		/// <summary>
		/// The keypad's backspace: the selection, or else the character before the caret, is
		/// removed.
		/// </summary>
		private void RemoveBeforeCaret()
		{
			if (equationBox.SelectionStart == equationBox.SelectionEnd && equationBox.CaretIndex > 0)
			{
				equationBox.SelectionStart = equationBox.CaretIndex - 1;
			}
			equationBox.SelectedText = "";
		}

		/// <summary>
		/// Whether the boxes or panels differ from the variable; a box's change told after the
		/// editor has let go of its variable is none.
		/// </summary>
		private bool IsEdited()
		{
			if (model == null)
			{
				return false;
			}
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
