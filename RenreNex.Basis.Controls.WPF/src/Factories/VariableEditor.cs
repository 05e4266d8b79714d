/*
 * Hosts the editing panel for one variable's equation, stacked top to bottom: a DiscriminantPanel,
 * a read-only label, a multi-line expression box, a read-only text box, a row with the argument
 * view and keypad, and the assistant palette. Keypad tokens, argument picks and palette picks are
 * all inserted into the expression box, and focus goes back to it. Each real text change, measured
 * against oldText, refreshes the footer and marks the editor active. Deactivate writes the text
 * back to the base Equation model, while Disable and Equation_Changed reload the text from it.
 */
#pragma warning disable 0105
using System;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using App.Tree;
using SfmElements;
using RenreNex.UI.Equations;

namespace Factories
{
	/// <summary>
	/// Represents a panel that is used for editing the equation
	/// of an arbitrary variable.
	/// </summary>
	public partial class VariableEditor : ItemEditor
	{
		const int spacing = 8;
		
		private DiscriminantPanel dp;
		private TextBox labelTextBox;
		private TextBox textBox;
		private string oldText;
		private TextBox panelText;
		private KeypadControl keypad;
		private ArgumentView args;
		private AssistantPanel assistant;
		
		protected override void OnTitleChanged(EventArgs e)
		{
			base.OnTitleChanged(e);
			UpdateControlText();
		}
		
		protected override void OnTagChanged(EventArgs e)
		{
			base.OnTagChanged(e);
			UpdateControlText();
		}
		
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public VariableEditor()
		{
			// Tab index 1 here and 2 on the expression box put the DiscriminantPanel before the
			// expression box in keyboard order.
			this.dp = new DiscriminantPanel();
			this.dp.HorizontalAlignment = HorizontalAlignment.Left;
			this.dp.VerticalAlignment = VerticalAlignment.Top;
			this.dp.TabIndex = 1;
			this.labelTextBox = new TextBox();
			this.labelTextBox.IsReadOnly = true;
			this.labelTextBox.VerticalAlignment = VerticalAlignment.Top;
			// This placeholder shows until UpdateControlText runs on a Title or Tag change.
			this.labelTextBox.Text = "{Name} = ...";
			this.labelTextBox.BorderThickness = new Thickness(0);
			this.labelTextBox.Margin = new Thickness(4);
			// oldText must always equal the text last loaded or seen, so TextBox_TextChanged can
			// tell user edits from programmatic reloads.
			this.oldText = "";
			this.textBox = new TextBox();
			this.textBox.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.textBox.VerticalAlignment = VerticalAlignment.Stretch;
			this.textBox.MaxWidth = 600;
			// MinHeight and MaxHeight are both 100, which fixes the height; longer text scrolls
			// vertically instead of growing the panel.
			this.textBox.MinHeight = 100;
			this.textBox.MaxHeight = 100;
			this.textBox.AcceptsReturn = true;
			this.textBox.TextWrapping = TextWrapping.Wrap;
			this.textBox.VerticalScrollBarVisibility =
				ScrollBarVisibility.Auto;
			this.textBox.Text = this.oldText;
			this.textBox.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
			this.textBox.TabIndex = 2;
			this.panelText = new TextBox();
			this.panelText.IsReadOnly = true;
			this.panelText.BorderThickness = new Thickness(0);
			this.assistant = new AssistantPanel();
			this.assistant.HorizontalAlignment =
				HorizontalAlignment.Stretch;
			this.assistant.VerticalAlignment =
				VerticalAlignment.Stretch;
			// Activating a palette item inserts it into the expression box, while Confirmed only
			// returns focus there.
			this.assistant.GetPalette().IsDetailVisible = true;
			this.assistant.GetPalette().ItemActivated +=
				new EventHandler(Assistant_Root);
			this.assistant.GetPalette().Confirmed +=
				new EventHandler(Text_LostFocus);
			this.keypad = new KeypadControl();
			this.keypad.AddTokenSelected(new SeriesAddedHandler(Keypad_TokenSelected));
			this.keypad.AddBackspaceRequested(new EventHandler(Backspace_Pressed));
			StackPanel panelSummation = new StackPanel();
			panelSummation.VerticalAlignment = VerticalAlignment.Center;
			panelSummation.HorizontalAlignment = HorizontalAlignment.Center;
			panelSummation.Children.Add(this.keypad);
			this.args = new ArgumentView();
			this.args.HorizontalAlignment = HorizontalAlignment.Left;
			this.args.Editor.ItemActivated += new EventHandler(Arg_Root);
			this.args.Margin = new Thickness(0, 0, spacing, 0);
			StackPanel panelEquation = new StackPanel();
			panelEquation.Orientation = Orientation.Horizontal;
			panelEquation.Children.Add(this.args);
			panelEquation.Children.Add(panelSummation);
			panelEquation.Margin = new Thickness(0, spacing, 0, spacing);
			StackPanel panel = new StackPanel();
			panel.Children.Add(this.dp);
			panel.Children.Add(this.labelTextBox);
			panel.Children.Add(this.textBox);
			panel.Children.Add(this.panelText);
			panel.Children.Add(panelEquation);
			panel.Children.Add(this.assistant);
			panel.Margin = new Thickness(spacing);
			this.Content = panel;
		}
		
		/// <summary>
		/// Return the DiscriminantPanel
		/// </summary>
		public new DiscriminantPanel Model
		{
			get
			{
				return this.dp;
			}
		}

		/// <summary>
		/// Select the text input control
		/// </summary>
		public new void Title()
		{
			// Puts the caret after the last character with no selection, so typing after focus
			// appends to the expression.
			textBox.Select(textBox.Text.Length, 0);
			textBox.Focus();
		}
		
		void Keypad_TokenSelected(object sender, LexemeEventArgs e)
		{
			e.Subject.InsertInto(textBox);
			textBox.Focus();
		}
		
		void Backspace_Pressed(object sender, EventArgs e)
		{
			// A selection is deleted whole; otherwise the character before the caret goes. For
			// example, "abc" with the caret at 2 becomes "ac" with the caret at 1. At caret 0
			// nothing is removed.
			if (textBox.SelectionLength > 0)
			{
				textBox.SelectedText = "";
			}
			else if (textBox.SelectionStart > 0)
			{
				// Assigning Text resets the caret, so its position is saved first and restored one
				// step left.
				int p = textBox.SelectionStart;
				textBox.Text =
					textBox.Text.Remove(textBox.SelectionStart - 1, 1);
				textBox.SelectionStart = p - 1;
			}
			textBox.Focus();
		}
		
		void TextBox_TextChanged(object sender, EventArgs e)
		{
			// Programmatic reloads set oldText before Text, so they pass this check without
			// marking the editor active.
			if (textBox.Text != oldText)
			{
				oldText = textBox.Text;
				UpdateFooter();
				SetIsActive(true);
			}
		}
		
		void Arg_Root(object sender, EventArgs e)
		{
			if (args.Editor.Selected != null)
			{
				args.Editor.Selected.InsertInto(textBox);
			}
			textBox.Focus();
		}
		
		void Assistant_Root(object sender, EventArgs e)
		{
			if (assistant.GetPalette().Selected != null)
			{
				assistant.GetPalette().Selected.InsertInto(textBox);
			}
			textBox.Focus();
		}
		
		void Text_LostFocus(object sender, EventArgs e)
		{
			textBox.Focus();
		}
		
		private void UpdateInstruction()
		{
			Equation y = base.Model;
			if (y != null)
			{
				// oldText is assigned before textBox.Text so TextBox_TextChanged sees equal
				// strings and does not update the footer or call SetIsActive(true).
				this.oldText = y.Expression;
				this.textBox.Text = this.oldText;
			}
			else
			{
				this.oldText = "";
				this.textBox.Text = this.oldText;
			}
		}
		
		void Equation_Changed(object sender, EventArgs e)
		{
			UpdateInstruction();
			// A reload from the model discards pending edits, so the active flag is cleared after
			// the text is replaced.
			SetIsActive(false);
		}
		
		void Model_Changed(object sender, EventArgs e)
		{
			this.UpdateView();
		}
		
		void Model_Refreshed(object sender, EventArgs e)
		{
			this.UpdateView();
		}

		/// <summary>
		/// Apply the changes.
		/// </summary>
		public override void Deactivate()
		{
			Equation y = base.Model;
			if (y != null)
			{
				// The typed text is stored into the equation before base.Deactivate runs; with no
				// equation, the text is simply dropped.
				y.Expression = textBox.Text;
			}
			base.Deactivate();
		}
		
		/// <summary>
		/// Update the data of the control
		/// </summary>
		public override void Disable()
		{
			Equation y = base.Model;
			if (y != null)
			{
				// If there is no equation, the text box keeps whatever it holds; oldText is set
				// first here too, so no active change is raised.
				this.oldText = y.Expression;
				this.textBox.Text = this.oldText;
			}
			base.Disable();
		}
		
		private void UpdateControlText()
		{
			// Tag takes priority over Caption. For example, Tag "x" and Title "a+b" give "x =
			// a+b". If both Tag and Caption are null, the label text becomes null.
			string text = base.Tag;
			if (text == null)
			{
				text = base.Caption;
			}
			if (text != null)
			{
				text = text + " = " + base.Title;
			}
			this.labelTextBox.Text = text;
		}
		
		private void UpdateFooter()
		{
			this.SetFooter(this.textBox.Text);
		}
	}
}
#pragma warning restore 0105
