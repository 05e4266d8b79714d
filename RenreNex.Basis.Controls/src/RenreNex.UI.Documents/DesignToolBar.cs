using System;
using System.Collections.Generic;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// The tools of the design of a page, in the order of the toolbar.
	/// </summary>
	public enum DesignTool
	{
		Pointer,
		Auxiliary,
		Stock,
		Flow,
		Link,
		Reference,
		Graph,
		Text,
		Arrow
	}

	/// <summary>
	/// The tool chosen on the design toolbar.
	/// </summary>
	public class DesignToolEventArgs : EventArgs
	{
		private readonly DesignTool tool;

		public DesignToolEventArgs(DesignTool tool)
		{
			this.tool = tool;
		}

		public DesignTool Tool
		{
			get { return tool; }
		}
	}

	/// <summary>
	/// The toolbar of the design of a page: the pointer, then the model elements (auxiliary,
	/// stock, flow, link, reference), then the graph, then the text and the arrow. One tool is
	/// chosen at a time; choosing one tells the page which element a press places.
	/// </summary>
	public class DesignToolBar : StackPanel
	{
		private static readonly string pointerToolTip;
		private static readonly string stockToolTip;
		private static readonly string flowToolTip;
		private static readonly string auxiliaryToolTip;
		private static readonly string linkToolTip;
		private static readonly string refToolTip;
		private static readonly string graphToolTip;
		private static readonly string textToolTip;
		private static readonly string arrowToolTip;

		private readonly Dictionary<DesignTool, ToggleButton> buttons = new Dictionary<DesignTool, ToggleButton>();
		private DesignTool selectedTool = DesignTool.Pointer;

		public event EventHandler<DesignToolEventArgs> SelectionChanged;

		static DesignToolBar()
		{
			ResourceManager r = new ResourceManager(typeof(DesignToolBar));
			pointerToolTip = r.GetString("pointerToolTip");
			stockToolTip = r.GetString("stockToolTip");
			flowToolTip = r.GetString("flowToolTip");
			auxiliaryToolTip = r.GetString("auxiliaryToolTip");
			linkToolTip = r.GetString("linkToolTip");
			refToolTip = r.GetString("refToolTip");
			graphToolTip = r.GetString("graphToolTip");
			textToolTip = r.GetString("textToolTip");
			arrowToolTip = r.GetString("arrowToolTip");
		}

		public DesignToolBar()
		{
			Orientation = Orientation.Horizontal;
			Children.Add(CreateButton(DesignTool.Pointer, "Pointer", pointerToolTip));
			Children.Add(new Separator());
			Children.Add(CreateButton(DesignTool.Auxiliary, "Auxiliary", auxiliaryToolTip));
			Children.Add(CreateButton(DesignTool.Stock, "Stock", stockToolTip));
			Children.Add(CreateButton(DesignTool.Flow, "Flow", flowToolTip));
			Children.Add(CreateButton(DesignTool.Link, "Link", linkToolTip));
			Children.Add(CreateButton(DesignTool.Reference, "Reference", refToolTip));
			Children.Add(new Separator());
			Children.Add(CreateButton(DesignTool.Graph, "Graph", graphToolTip));
			Children.Add(new Separator());
			Children.Add(CreateButton(DesignTool.Text, "Text", textToolTip));
			Children.Add(CreateButton(DesignTool.Arrow, "Arrow", arrowToolTip));
			buttons[DesignTool.Pointer].IsChecked = true;
		}

		/// <summary>
		/// The tool chosen.
		/// </summary>
		public DesignTool SelectedTool
		{
			get { return selectedTool; }
		}

		/// <summary>
		/// Chooses a tool; its button alone is checked, and the change is told when the tool is
		/// another.
		/// </summary>
		public void SelectTool(DesignTool tool)
		{
			foreach (KeyValuePair<DesignTool, ToggleButton> pair in buttons)
			{
				pair.Value.IsChecked = pair.Key == tool;
			}
			if (selectedTool != tool)
			{
				selectedTool = tool;
				OnSelectionChanged(new DesignToolEventArgs(tool));
			}
		}

		protected virtual void OnSelectionChanged(DesignToolEventArgs e)
		{
			if (SelectionChanged != null)
			{
				SelectionChanged(this, e);
			}
		}

		private ToggleButton CreateButton(DesignTool tool, string image, string toolTip)
		{
			Image content = new Image();
			content.Source = new Bitmap(AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/DesignToolBar24x24/" + image + ".png")));
			content.Width = 24;
			content.Height = 24;
			ToggleButton button = new ToggleButton();
			button.Content = content;
			ToolTip.SetTip(button, toolTip);
			button.Click += (sender, e) => SelectTool(tool);
			buttons[tool] = button;
			return button;
		}
	}
}
