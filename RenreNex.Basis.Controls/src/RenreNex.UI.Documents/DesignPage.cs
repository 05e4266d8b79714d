using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Microsoft.FSharp.Core;

using Collections;
using Documents;
using Editing;
using Interaction;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// The control of a diagram page's elements: the design toolbar over the canvas of the page's
	/// document. The tool chosen on the toolbar places its element where the canvas is pressed;
	/// the link and arrow tools connect the element pressed to the element released on; the
	/// pointer selects, moves and resizes the elements. An element enters the page by
	/// ImportElement and leaves it by DeportElement, and the design actions on them are kept in
	/// its history.
	/// </summary>
	public class DesignPage : UserControl
	{
		private readonly DiagramPage page;
		private readonly DesignActionHistory designHistory = new DesignActionHistory();
		private readonly DesignToolBar toolBar = new DesignToolBar();
		private readonly SelectionHolder holder = new SelectionHolder();
		private readonly Panel host = new Panel();
		private readonly List<IDisposable> subscriptions = new List<IDisposable>();
		private DiagramList model;
		private EditorView view;
		private DesignElement linkSource;
		private double zoom = 1.0;

		public DesignPage(DiagramPage page)
		{
			this.page = page;
			toolBar.SelectionChanged += OnToolChanged;
			holder.AddSelectedHandler(OnHolderSelected);
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(toolBar, Avalonia.Controls.Dock.Top);
			panel.Children.Add(toolBar);
			panel.Children.Add(host);
			Content = panel;
		}

		/// <summary>
		/// The page of the elements.
		/// </summary>
		public DiagramPage Page
		{
			get
			{
				return page;
			}
		}

		/// <summary>
		/// The design actions on the elements.
		/// </summary>
		public DesignActionHistory DesignHistory
		{
			get
			{
				return designHistory;
			}
		}

		/// <summary>
		/// The toolbar of the design tools.
		/// </summary>
		public DesignToolBar ToolBar
		{
			get
			{
				return toolBar;
			}
		}

		/// <summary>
		/// The canvas of the page's document, or null before the page has a model.
		/// </summary>
		public EditorView View
		{
			get
			{
				return view;
			}
		}

		/// <summary>
		/// The scale of the canvas.
		/// </summary>
		public double Zoom
		{
			get
			{
				return zoom;
			}
			set
			{
				zoom = value;
				if (view != null)
				{
					view.Zoom.Scale = value;
				}
			}
		}

		/// <summary>
		/// Shows the document of another page model: the canvas is made again over it.
		/// </summary>
		public void ShowModel(DiagramList value)
		{
			if (model == value)
			{
				return;
			}
			foreach (IDisposable subscription in subscriptions)
			{
				subscription.Dispose();
			}
			subscriptions.Clear();
			holder.Selection = null;
			model = value;
			view = null;
			host.Children.Clear();
			if (model != null)
			{
				view = EditorView.Create(model.GetDocument());
				view.Zoom.Scale = zoom;
				host.Children.Add(view);
				subscriptions.Add(InteractionHandlers.BeginInteraction(holder, view, null));
				subscriptions.Add(PressSubscriptions.ObserveLeftPress(view));
				subscriptions.Add(PressSubscriptions.ObserveLeftPressVariant(view));
				subscriptions.Add(PressSubscriptions.ObserveLeftPressWithoutShift(view));
				((CenteringView)view).Overlay.AddHandler(InputElement.PointerPressedEvent, OnLinkPressed, RoutingStrategies.Tunnel);
				((CenteringView)view).Overlay.AddHandler(InputElement.PointerReleasedEvent, OnLinkReleased, RoutingStrategies.Tunnel);
			}
		}

		/// <summary>
		/// Brings the element into the page.
		/// </summary>
		public void ImportElement(DiagramList item)
		{
			OnElementImport(item);
		}

		/// <summary>
		/// Takes the element out of the page.
		/// </summary>
		public void DeportElement(DiagramList item)
		{
			OnElementDeport(item);
		}

		/// <summary>
		/// Reimplement this to follow an element that enters the page.
		/// </summary>
		protected virtual void OnElementImport(DiagramList item)
		{
		}

		/// <summary>
		/// Reimplement this to follow an element that leaves the page.
		/// </summary>
		protected virtual void OnElementDeport(DiagramList item)
		{
		}

		/// <summary>
		/// A design tool makes the element that a press on the canvas places; the pointer places
		/// nothing.
		/// </summary>
		private void OnToolChanged(object sender, DesignToolEventArgs e)
		{
			DesignTool tool = e.Tool;
			linkSource = null;
			holder.Selection = tool == DesignTool.Pointer || IsLinkTool(tool)
				? null
				: FSharpOption<EditorWorkspace>.Some(new EditorWorkspace(id => new DesignElement(id, tool, DesignElement.NewName(model.GetDocument(), tool))));
		}

		/// <summary>
		/// Once the element is placed the canvas drops the tool; the toolbar goes back to the
		/// pointer.
		/// </summary>
		private void OnHolderSelected(object sender, EventArgs e)
		{
			if (holder.Selection == null && toolBar.SelectedTool != DesignTool.Pointer)
			{
				toolBar.SelectTool(DesignTool.Pointer);
			}
		}

		private static bool IsLinkTool(DesignTool tool)
		{
			return tool == DesignTool.Link || tool == DesignTool.Arrow;
		}

		/// <summary>
		/// With a link tool, a press on an element starts a link from it; the canvas does not take
		/// the press.
		/// </summary>
		private void OnLinkPressed(object sender, PointerPressedEventArgs e)
		{
			if (IsLinkTool(toolBar.SelectedTool))
			{
				linkSource = ElementAt(e.GetPosition(((CenteringView)view).Overlay));
				e.Handled = linkSource != null;
			}
		}

		/// <summary>
		/// The release on another element ends the link there; the toolbar goes back to the
		/// pointer.
		/// </summary>
		private void OnLinkReleased(object sender, PointerReleasedEventArgs e)
		{
			if (linkSource == null)
			{
				return;
			}
			DesignElement target = ElementAt(e.GetPosition(((CenteringView)view).Overlay));
			if (target != null && target != linkSource)
			{
				Document document = model.GetDocument();
				DesignLink link = new DesignLink(toolBar.SelectedTool, linkSource, target);
				document.BeginUpdate("Link");
				document.Entries().Add(link);
				link.Complete();
				document.EndUpdate();
			}
			linkSource = null;
			e.Handled = true;
			toolBar.SelectTool(DesignTool.Pointer);
		}

		/// <summary>
		/// The topmost element of the page under a point of the canvas, or null.
		/// </summary>
		private DesignElement ElementAt(Point point)
		{
			DesignElement found = null;
			foreach (EntryBase entry in model.GetDocument().Entries())
			{
				DesignElement element = entry as DesignElement;
				if (element != null && element.Frame.Contains(point.X, point.Y))
				{
					found = element;
				}
			}
			return found;
		}
	}

	/// <summary>
	/// The design action in progress on a page, if any.
	/// </summary>
	public class DesignActionHistory
	{
		public DesignAction Current { get; set; }
	}

	/// <summary>
	/// An action of the design of a page: run when it starts, completed when it ends.
	/// </summary>
	public abstract class DesignAction
	{
		public abstract void Run();

		public virtual void Complete()
		{
		}
	}

	/// <summary>
	/// An element attached to the page: running the action confirms the element as the page's.
	/// </summary>
	public class AttachedElementAction : DesignAction
	{
		private readonly DiagramList item;

		public AttachedElementAction(DiagramList item)
		{
			this.item = item;
		}

		public override void Run()
		{
			item.IsConfirmed = true;
		}
	}
}
