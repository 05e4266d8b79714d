/*
 * Shows an equation's title and an editable multi-line description, keeping the text box in step
 * with the model that GetModel returns. Attaching subscribes to the model's name and description
 * events and loads both; detaching removes those subscriptions. Typing marks the editor modified,
 * but text reaches the model only through OnCommit. OnReset and description changes made on the
 * model side reload the box and discard the unsaved edit.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

using App.Diagrams.Descriptors;
using Collections;

namespace App.Tabs
{
	/// <summary>
	/// Edits the description of the equation.
	/// </summary>
	public class EquationDescriptionEditor: EditorPanelBase
	{
		private const int Spacing = 8;

		private TextBox titleBox;
		private TextBox descriptionBox;
		/// <summary>
		/// Holds the last text either loaded from the model or typed by the user. It is compared
		/// with the box so that only real changes set the modified flag.
		/// </summary>
		private string description;

		/// <summary>
		/// Removes the handlers that OnAttached added, using whatever model GetModel returns now,
		/// so a detached editor stops reacting to model events.
		/// </summary>
		protected override void OnDetached(EventArgs e)
		{
			EquationModel model = GetModel();
			if (model != null) {
				model.RemoveDescriptionChanged(OnModelDescriptionChanged);
				model.RemoveNameChanged(OnModelNameChanged);
			}
			base.OnDetached(e);
		}

		/// <summary>
		/// The modified flag is cleared after loading, so an edit left over from an earlier model
		/// does not stay flagged. With no model, the title and description are empty and the editor
		/// is inactive.
		/// </summary>
		protected override void OnAttached(EventArgs e)
		{
			EquationModel model = GetModel();
			if (model != null) {
				model.AddDescriptionChanged(OnModelDescriptionChanged);
				model.AddNameChanged(OnModelNameChanged);
			}
			RefreshTitle();
			LoadDescription();
			SetActive(model != null);
			SetModified(false);
			base.OnAttached(e);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public EquationDescriptionEditor()
		{
			titleBox = new TextBox();
			// Placeholder only; RefreshTitle overwrites it as soon as the editor is attached.
			titleBox.Text = "{Type} {Name}";
			titleBox.BorderThickness = new Thickness(0);
			titleBox.Margin = new Thickness(0);
			description = "";
			descriptionBox = new TextBox();
			descriptionBox.HorizontalAlignment = HorizontalAlignment.Stretch;
			descriptionBox.VerticalAlignment = VerticalAlignment.Stretch;
			descriptionBox.AcceptsReturn = true;
			descriptionBox.TextWrapping = TextWrapping.Wrap;
			// In a browser only the height is bounded, from 75 to 200, and the width is free to
			// stretch. Elsewhere the width is also held between 570 and 600.
			if (OperatingSystem.IsBrowser()) {
				descriptionBox.MinHeight = 75;
				descriptionBox.MaxHeight = 200;
			} else {
				descriptionBox.MinWidth = 570;
				descriptionBox.MaxWidth = 600;
				descriptionBox.MinHeight = 100;
				descriptionBox.MaxHeight = 200;
			}
			descriptionBox.Text = description;
			descriptionBox.TextChanged += OnDescriptionTextChanged;
			StackPanel panel = new StackPanel();
			panel.Children.Add(titleBox);
			panel.Children.Add(descriptionBox);
			panel.Margin = new Thickness(Spacing);
			Content = panel;
		}

		protected override void OnRefreshed(EventArgs e)
		{
			base.OnRefreshed(e);
			RefreshTitle();
		}

		private void OnModelDescriptionChanged(object sender, EventArgs e)
		{
			LoadDescription();
			SetModified(false);
		}

		private void OnModelNameChanged(object sender, EventArgs e)
		{
			RefreshTitle();
		}

		private void OnDescriptionTextChanged(object sender, TextChangedEventArgs e)
		{
			// LoadDescription assigns the field before the box text, so the TextChanged event that
			// assignment triggers finds both values equal and does not mark the editor modified.
			if (descriptionBox.Text != description) {
				description = descriptionBox.Text;
				SetModified(true);
			}
		}

		public override void OnCommit()
		{
			SaveDescription();
			base.OnCommit();
		}

		public override void OnReset()
		{
			LoadDescription();
			base.OnReset();
		}

		private void LoadDescription()
		{
			EquationModel model = GetModel();
			// A missing model yields an empty description rather than null.
			description = model == null ? "" : model.GetDescription();
			descriptionBox.Text = description;
		}

		private void RefreshTitle()
		{
			EquationModel model = GetModel();
			// The title is the formatted kind, a space, the model name and a trailing colon; with
			// no model the title is cleared.
			titleBox.Text = model == null ? "" : 
				VariableLabelFormatter.Format(model.GetKind()) + " " + GetModelName() + ":";
		}

		private void SaveDescription()
		{
			EquationModel model = GetModel();
			if (model != null) {
				model.SetDescription(descriptionBox.Text);
			}
		}
	}
}
