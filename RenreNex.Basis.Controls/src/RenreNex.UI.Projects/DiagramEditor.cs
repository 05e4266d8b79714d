using System;
using System.Resources;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

using Collections;
using RenreNex.UI.Documents;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// An editor of the element selected on the project's current page: a header that names it,
	/// the editor's own content, and the OK, Apply and Cancel buttons. It asks to be closed when
	/// OK or Cancel is pressed, and tells that it is detached when the page of its element is
	/// removed.
	/// </summary>
	public abstract class DiagramEditor : UserControl
	{
		private static readonly string okText;
		private static readonly string applyText;
		private static readonly string cancelText;

		private const int margin = 8;

		private readonly TextBlock header;
		private readonly ContentControl body;
		private readonly Button okButton;
		private readonly Button applyButton;
		private readonly Button cancelButton;
		private ProjectForm form;
		private DiagramList page;
		private object element;
		private bool readOnly;
		private bool modified;

		/// <summary>
		/// Raised when the editor asks its host to close it.
		/// </summary>
		public event EventHandler CloseRequested;

		/// <summary>
		/// Raised when the element of the editor has gone with its page.
		/// </summary>
		public event EventHandler Detached;

		static DiagramEditor()
		{
			ResourceManager resources = new ResourceManager(typeof(DiagramEditor));
			okText = resources.GetString("okText");
			applyText = resources.GetString("applyText");
			cancelText = resources.GetString("cancelText");
		}

		protected DiagramEditor()
		{
			header = new TextBlock();
			header.Margin = new Thickness(margin);
			body = new ContentControl();
			body.Margin = new Thickness(margin, 0);
			okButton = CreateButton(okText, OnOkClick);
			applyButton = CreateButton(applyText, OnApplyClick);
			cancelButton = CreateButton(cancelText, OnCancelClick);
			StackPanel buttons = new StackPanel();
			buttons.Orientation = Orientation.Horizontal;
			buttons.HorizontalAlignment = HorizontalAlignment.Right;
			buttons.Margin = new Thickness(margin);
			buttons.Children.Add(okButton);
			buttons.Children.Add(applyButton);
			buttons.Children.Add(cancelButton);
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(header, Dock.Top);
			DockPanel.SetDock(buttons, Dock.Bottom);
			panel.Children.Add(header);
			panel.Children.Add(buttons);
			panel.Children.Add(body);
			Content = panel;
			UpdateButtons();
		}

		/// <summary>
		/// Set by the form on each editor it opens; the edits and the buttons do not depend on it.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				if (readOnly != value)
				{
					readOnly = value;
					UpdateButtons();
				}
			}
		}

		/// <summary>
		/// The element shown, or null.
		/// </summary>
		public object Element
		{
			get
			{
				return element;
			}
		}

		public ProjectForm GetForm()
		{
			return form;
		}

		/// <summary>
		/// Binds the editor to a project window, or unbinds it with null.
		/// </summary>
		public void SetForm(ProjectForm value)
		{
			if (form != value)
			{
				if (form != null)
				{
					form.SimulationState.GetDiagrams().RemoveItemRemoved(OnPageRemoved);
				}
				form = value;
				if (form != null)
				{
					form.SimulationState.GetDiagrams().AddItemRemoved(OnPageRemoved);
				}
				RefreshDiagram();
			}
		}

		/// <summary>
		/// Shows the element selected on the current page of the form, dropping the edits not
		/// applied.
		/// </summary>
		public void RefreshDiagram()
		{
			element = form == null ? null : form.MainDiagram.ActiveDiagram;
			DiagramPage current = form == null ? null : form.MainDiagram.GetCurrentDocument() as DiagramPage;
			page = current == null ? null : current.GetModel();
			header.Text = GetTitle(element);
			body.Content = CreateContent(element);
			SetModified(false);
		}

		/// <summary>
		/// The text that names the element.
		/// </summary>
		protected abstract string GetTitle(object element);

		/// <summary>
		/// The controls that show and edit the element.
		/// </summary>
		protected abstract Control CreateContent(object element);

		/// <summary>
		/// Reimplement this to write the edits into the element.
		/// </summary>
		protected virtual void Apply()
		{
		}

		/// <summary>
		/// Tells that the content holds edits not yet applied.
		/// </summary>
		protected void SetModified(bool value)
		{
			modified = value;
			UpdateButtons();
		}

		protected virtual void OnCloseRequested(EventArgs e)
		{
			CloseRequested?.Invoke(this, e);
		}

		protected virtual void OnDetached(EventArgs e)
		{
			Detached?.Invoke(this, e);
		}

		private void UpdateButtons()
		{
			applyButton.IsEnabled = modified;
		}

		/// <summary>
		/// The page of the element, or null.
		/// </summary>
		protected DiagramList GetPage()
		{
			return page;
		}

		/// <summary>
		/// Reimplement this to refuse edits that cannot be applied; the editor then stays open
		/// with its edits.
		/// </summary>
		protected virtual bool CanApply()
		{
			return true;
		}

		private void OnOkClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (modified)
			{
				if (!CanApply())
				{
					return;
				}
				ApplyEdits();
			}
			OnCloseRequested(EventArgs.Empty);
		}

		private void OnApplyClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (!CanApply())
			{
				return;
			}
			ApplyEdits();
		}

		/// <summary>
		/// The header names the element as the applied edits left it.
		/// </summary>
		private void ApplyEdits()
		{
			Apply();
			header.Text = GetTitle(element);
			SetModified(false);
		}

		private void OnCancelClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			RefreshDiagram();
			OnCloseRequested(EventArgs.Empty);
		}

		private void OnPageRemoved(object sender, ItemChangeArgs e)
		{
			if (page != null && e.GetItem() == page)
			{
				OnDetached(EventArgs.Empty);
			}
		}

		private static Button CreateButton(string text, EventHandler<Avalonia.Interactivity.RoutedEventArgs> handler)
		{
			Button button = new Button();
			button.Content = text;
			button.Margin = new Thickness(margin / 2, 0);
			button.Click += handler;
			return button;
		}
	}
}
