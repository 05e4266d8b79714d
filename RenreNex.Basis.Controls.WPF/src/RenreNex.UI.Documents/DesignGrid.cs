using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using App.Layout;
using Collections;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// The design surface of a diagram page: the elements of the page's document drawn at their
	/// frames and the links between them, at the page's zoom. A click selects, a drag moves the
	/// selection, and with a tool of the design toolbar a click places a new element, or links two
	/// elements. The edit commands act on the selection; copies are kept on a clipboard shared by
	/// the pages. Every edit is sent to be recorded in the project's history.
	/// </summary>
	public class DesignGrid : UserControl, IPendingSource
	{
		private const double PasteOffset = 10.0;

		private static readonly List<DesignElement> clipboard = new List<DesignElement>();
		private static EventHandler clipboardChanged;

		private readonly DesignToolBar toolBar;
		private readonly Canvas canvas = new Canvas();
		private readonly ScaleTransform scale = new ScaleTransform(1, 1);
		private readonly List<DesignElement> selection = new List<DesignElement>();
		private readonly DesignHistory history = new DesignHistory();
		private readonly ICommand cutCommand;
		private readonly ICommand copyCommand;
		private readonly ICommand pasteCommand;
		private readonly ICommand deleteCommand;
		private readonly ICommand selectAllCommand;
		private ZoomTransform zoom = new ZoomTransform(1.0);
		private global::Documents.Document document;
		private DesignElement linkStart;
		private Point dragStart;
		private Point dragLast;
		private bool dragging;

		/// <summary>
		/// Raised when the selection has changed.
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Raised when elements were added or removed.
		/// </summary>
		public event EventHandler ElementsChanged;

		/// <summary>
		/// Raised when the zoom has changed.
		/// </summary>
		public event EventHandler ZoomChanged;

		/// <summary>
		/// Raised when an edit is to be recorded.
		/// </summary>
		public event EventHandler<global::Model.CommandSentArgs> EditMade;

		/// <summary>
		/// Raised when the clipboard shared by the pages has changed.
		/// </summary>
		public event EventHandler ClipboardChanged;

		/// <summary>
		/// Raised when the start of a link was chosen.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Raised when the link begun was given up.
		/// </summary>
		public event EventHandler Cancelled;

		public DesignGrid(DesignToolBar toolBar)
		{
			this.toolBar = toolBar;
			cutCommand = new GridCommand(this, GridAction.Cut);
			copyCommand = new GridCommand(this, GridAction.Copy);
			pasteCommand = new GridCommand(this, GridAction.Paste);
			deleteCommand = new GridCommand(this, GridAction.Delete);
			selectAllCommand = new GridCommand(this, GridAction.SelectAll);
			canvas.Background = Brushes.White;
			canvas.Width = 2000;
			canvas.Height = 2000;
			canvas.LayoutTransform = scale;
			canvas.MouseLeftButtonDown += OnMouseDown;
			canvas.MouseMove += OnMouseMove;
			canvas.MouseLeftButtonUp += OnMouseUp;
			ScrollViewer scroller = new ScrollViewer();
			scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			scroller.Content = canvas;
			Content = scroller;
			clipboardChanged += OnClipboardChanged;
		}

		/// <summary>
		/// Gets or sets the zoom of the surface; a new value is drawn at once.
		/// </summary>
		public ZoomTransform zoomTransform
		{
			get { return zoom; }
			set
			{
				if (zoom.zoom != value.zoom)
				{
					zoom = value;
					scale.ScaleX = zoom.zoom;
					scale.ScaleY = zoom.zoom;
					if (ZoomChanged != null)
					{
						ZoomChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Gets the count of the edits made on the surface.
		/// </summary>
		public DesignHistory History
		{
			get { return history; }
		}

		/// <summary>
		/// Shows the document of the model page.
		/// </summary>
		public void Bind(DiagramList page)
		{
			document = page == null ? null : page.GetDocument();
			selection.Clear();
			Update();
		}

		/// <summary>
		/// Draws the document again.
		/// </summary>
		public void Update()
		{
			selection.RemoveAll(element => !Contains(element));
			Redraw();
			OnSelectionChanged();
			if (ElementsChanged != null)
			{
				ElementsChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns the element selected alone, or null.
		/// </summary>
		public object GetSelectedItem()
		{
			return selection.Count == 1 ? selection[0] : null;
		}

		public ICommand MyCutCommand()
		{
			return cutCommand;
		}

		public ICommand MyCopyCommand()
		{
			return copyCommand;
		}

		public ICommand MyPasteCommand()
		{
			return pasteCommand;
		}

		public ICommand MyDeleteCommand()
		{
			return deleteCommand;
		}

		public ICommand MySelectAllCommand()
		{
			return selectAllCommand;
		}

		private bool Contains(DesignElement element)
		{
			return document != null && document.Entries().Contains(element);
		}

		private IEnumerable<DesignElement> Elements()
		{
			if (document != null)
			{
				foreach (global::Documents.EntryBase entry in document.Entries())
				{
					if (entry is DesignElement)
					{
						yield return (DesignElement)entry;
					}
				}
			}
		}

		private IEnumerable<DesignLink> Links()
		{
			if (document != null)
			{
				foreach (global::Documents.EntryBase entry in document.Entries())
				{
					if (entry is DesignLink)
					{
						yield return (DesignLink)entry;
					}
				}
			}
		}

		private void Redraw()
		{
			canvas.Children.Clear();
			foreach (DesignLink link in Links())
			{
				Line line = new Line();
				line.X1 = link.From.Frame.Left() + link.From.Frame.Width() / 2;
				line.Y1 = link.From.Frame.Top() + link.From.Frame.Height() / 2;
				line.X2 = link.To.Frame.Left() + link.To.Frame.Width() / 2;
				line.Y2 = link.To.Frame.Top() + link.To.Frame.Height() / 2;
				line.Stroke = Brushes.DimGray;
				line.StrokeThickness = 1.5;
				canvas.Children.Add(line);
			}
			foreach (DesignElement element in Elements())
			{
				Border border = new Border();
				border.Width = element.Frame.Width();
				border.Height = element.Frame.Height();
				border.BorderThickness = new Thickness(selection.Contains(element) ? 2 : 1);
				border.BorderBrush = selection.Contains(element) ? Brushes.RoyalBlue : Brushes.Black;
				border.Background = Brushes.WhiteSmoke;
				border.CornerRadius = new CornerRadius(element.Tool == DesignTool.Auxiliary ? element.Frame.Height() / 2 : 0);
				TextBlock name = new TextBlock();
				name.Text = element.GetName();
				name.HorizontalAlignment = HorizontalAlignment.Center;
				name.VerticalAlignment = VerticalAlignment.Center;
				border.Child = name;
				border.Tag = element;
				Canvas.SetLeft(border, element.Frame.Left());
				Canvas.SetTop(border, element.Frame.Top());
				canvas.Children.Add(border);
			}
		}

		private DesignElement ElementAt(Point point)
		{
			DesignElement found = null;
			foreach (DesignElement element in Elements())
			{
				if (element.Frame.Contains(point.X, point.Y))
				{
					found = element;
				}
			}
			return found;
		}

		private void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (document == null)
			{
				return;
			}
			Point point = e.GetPosition(canvas);
			DesignElement element = ElementAt(point);
			DesignTool tool = toolBar.Tool;
			if (tool == DesignTool.Link || tool == DesignTool.Arrow)
			{
				if (element == null)
				{
					SetLinkStart(null);
				}
				else if (linkStart == null)
				{
					SetLinkStart(element);
				}
				else if (linkStart != element)
				{
					DesignLink link = new DesignLink(tool, linkStart, element);
					SetLinkStart(null);
					Apply(new ElementsEdit(this, new global::Documents.EntryBase[] { link }, new global::Documents.EntryBase[0]));
				}
				return;
			}
			if (element == null && tool != DesignTool.Pointer)
			{
				DesignElement created = new DesignElement(Guid.NewGuid().ToString().ToLower(), tool, DesignElement.NewName(document, tool));
				created.Frame.SetBounds(point.X, point.Y, created.Frame.Width(), created.Frame.Height());
				Apply(new ElementsEdit(this, new global::Documents.EntryBase[] { created }, new global::Documents.EntryBase[0]));
				Select(new DesignElement[] { created });
				return;
			}
			if (element == null)
			{
				Select(new DesignElement[0]);
				return;
			}
			if (!selection.Contains(element))
			{
				if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
				{
					List<DesignElement> elements = new List<DesignElement>(selection);
					elements.Add(element);
					Select(elements);
				}
				else
				{
					Select(new DesignElement[] { element });
				}
			}
			dragStart = point;
			dragLast = point;
			dragging = true;
			canvas.CaptureMouse();
		}

		/// <summary>
		/// The toolbar follows the link begun, and gives it up when the tool changes.
		/// </summary>
		private void SetLinkStart(DesignElement element)
		{
			bool cancelled = linkStart != null && element == null;
			linkStart = element;
			if (element != null)
			{
				toolBar.SetPending(element, this, new PendingLink(this));
				if (Changed != null)
				{
					Changed(this, EventArgs.Empty);
				}
			}
			else if (cancelled && Cancelled != null)
			{
				Cancelled(this, EventArgs.Empty);
			}
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (dragging)
			{
				Point point = e.GetPosition(canvas);
				foreach (DesignElement element in selection)
				{
					element.Frame.MoveBy(point.X - dragLast.X, point.Y - dragLast.Y);
				}
				dragLast = point;
				Redraw();
			}
		}

		private void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (dragging)
			{
				dragging = false;
				canvas.ReleaseMouseCapture();
				double dx = dragLast.X - dragStart.X;
				double dy = dragLast.Y - dragStart.Y;
				if (dx != 0 || dy != 0)
				{
					Record(new MoveEdit(this, new List<DesignElement>(selection), dx, dy));
				}
			}
		}

		private void Select(IEnumerable<DesignElement> elements)
		{
			selection.Clear();
			selection.AddRange(elements);
			Redraw();
			OnSelectionChanged();
		}

		private void OnSelectionChanged()
		{
			if (SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		private void OnClipboardChanged(object sender, EventArgs e)
		{
			if (ClipboardChanged != null)
			{
				ClipboardChanged(this, e);
			}
		}

		/// <summary>
		/// Makes the edit and records it.
		/// </summary>
		private void Apply(UndoableCommand edit)
		{
			edit.Redo();
			Record(edit);
		}

		private void Record(UndoableCommand edit)
		{
			history.undoStepsCount++;
			if (EditMade != null)
			{
				EditMade(this, new global::Model.CommandSentArgs(edit));
			}
		}

		/// <summary>
		/// The selection with the links that have both ends in it.
		/// </summary>
		private List<global::Documents.EntryBase> SelectionWithLinks()
		{
			List<global::Documents.EntryBase> entries = new List<global::Documents.EntryBase>(selection);
			foreach (DesignLink link in Links())
			{
				if (selection.Contains(link.From) || selection.Contains(link.To))
				{
					entries.Add(link);
				}
			}
			return entries;
		}

		private bool CanExecute(GridAction action)
		{
			switch (action)
			{
				case GridAction.Paste:
					return document != null && clipboard.Count > 0;
				case GridAction.SelectAll:
					return document != null && document.Entries().Count > 0;
				default:
					return selection.Count > 0;
			}
		}

		private void Execute(GridAction action)
		{
			if (!CanExecute(action))
			{
				return;
			}
			switch (action)
			{
				case GridAction.Copy:
					CopySelection();
					break;
				case GridAction.Cut:
					CopySelection();
					Apply(new ElementsEdit(this, new global::Documents.EntryBase[0], SelectionWithLinks()));
					Select(new DesignElement[0]);
					break;
				case GridAction.Delete:
					Apply(new ElementsEdit(this, new global::Documents.EntryBase[0], SelectionWithLinks()));
					Select(new DesignElement[0]);
					break;
				case GridAction.Paste:
					List<DesignElement> copies = new List<DesignElement>();
					foreach (DesignElement element in clipboard)
					{
						DesignElement copy = element.Copy(PasteOffset, PasteOffset);
						copy.SetName(DesignElement.NewName(document, copy.Tool));
						copies.Add(copy);
					}
					Apply(new ElementsEdit(this, copies.ToArray(), new global::Documents.EntryBase[0]));
					Select(copies);
					break;
				case GridAction.SelectAll:
					Select(new List<DesignElement>(Elements()));
					break;
			}
		}

		private void CopySelection()
		{
			clipboard.Clear();
			foreach (DesignElement element in selection)
			{
				clipboard.Add(element.Copy(0, 0));
			}
			if (clipboardChanged != null)
			{
				clipboardChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A link begun; disposing it gives the link up.
		/// </summary>
		private class PendingLink : IDisposable
		{
			private readonly DesignGrid grid;

			public PendingLink(DesignGrid grid)
			{
				this.grid = grid;
			}

			public void Dispose()
			{
				grid.linkStart = null;
			}
		}

		private enum GridAction
		{
			Cut,
			Copy,
			Paste,
			Delete,
			SelectAll
		}

		/// <summary>
		/// An edit command of the surface, offered while it can act.
		/// </summary>
		private class GridCommand : ICommand
		{
			private readonly DesignGrid grid;
			private readonly GridAction action;

			public GridCommand(DesignGrid grid, GridAction action)
			{
				this.grid = grid;
				this.action = action;
				grid.SelectionChanged += OnStateChanged;
				grid.ElementsChanged += OnStateChanged;
				grid.ClipboardChanged += OnStateChanged;
			}

			public event EventHandler CanExecuteChanged;

			public bool CanExecute(object parameter)
			{
				return grid.CanExecute(action);
			}

			public void Execute(object parameter)
			{
				grid.Execute(action);
			}

			private void OnStateChanged(object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged(this, e);
				}
			}
		}

		/// <summary>
		/// Entries added to and taken from the document.
		/// </summary>
		private class ElementsEdit : UndoableCommand
		{
			private readonly DesignGrid grid;
			private readonly global::Documents.Document document;
			private readonly IList<global::Documents.EntryBase> added;
			private readonly IList<global::Documents.EntryBase> removed;

			public ElementsEdit(DesignGrid grid, IList<global::Documents.EntryBase> added, IList<global::Documents.EntryBase> removed)
			{
				this.grid = grid;
				this.document = grid.document;
				this.added = added;
				this.removed = removed;
			}

			public override void Undo()
			{
				foreach (global::Documents.EntryBase entry in added)
				{
					document.Entries().Remove(entry);
				}
				foreach (global::Documents.EntryBase entry in removed)
				{
					document.Entries().Add(entry);
				}
				grid.Update();
			}

			public override void Redo()
			{
				foreach (global::Documents.EntryBase entry in removed)
				{
					document.Entries().Remove(entry);
				}
				foreach (global::Documents.EntryBase entry in added)
				{
					document.Entries().Add(entry);
				}
				grid.Update();
			}
		}

		/// <summary>
		/// Elements moved by an offset.
		/// </summary>
		private class MoveEdit : UndoableCommand
		{
			private readonly DesignGrid grid;
			private readonly List<DesignElement> elements;
			private readonly double dx;
			private readonly double dy;

			public MoveEdit(DesignGrid grid, List<DesignElement> elements, double dx, double dy)
			{
				this.grid = grid;
				this.elements = elements;
				this.dx = dx;
				this.dy = dy;
			}

			public override void Undo()
			{
				foreach (DesignElement element in elements)
				{
					element.Frame.MoveBy(-dx, -dy);
				}
				grid.Update();
			}

			public override void Redo()
			{
				foreach (DesignElement element in elements)
				{
					element.Frame.MoveBy(dx, dy);
				}
				grid.Update();
			}
		}
	}

	/// <summary>
	/// The zoom of a design surface: a value from a quarter to four times the size, that steps up
	/// and down by a quarter.
	/// </summary>
	public class ZoomTransform
	{
		private const double Step = 1.25;
		private const double Smallest = 0.25;
		private const double Largest = 4.0;

		public readonly double zoom;

		public ZoomTransform(double zoom)
		{
			this.zoom = Math.Max(Smallest, Math.Min(Largest, zoom));
		}

		public ZoomTransform withZoom(double value)
		{
			return new ZoomTransform(value);
		}

		public ZoomTransform plus()
		{
			return new ZoomTransform(zoom * Step);
		}

		public ZoomTransform minus()
		{
			return new ZoomTransform(zoom / Step);
		}
	}

	/// <summary>
	/// The count of the edits made on a design surface since it was made.
	/// </summary>
	public class DesignHistory
	{
		public int undoStepsCount;
	}
}
