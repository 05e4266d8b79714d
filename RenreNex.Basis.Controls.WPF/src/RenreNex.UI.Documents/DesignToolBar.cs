/*
 * Builds a WPF toolbar of image toggle buttons for picking a design element and reports each pick
 * through SelectionChanged. The static constructor reads the tooltip texts from the class
 * resources once. Each instance then loads its 24x24 icons from pack URIs, wraps them in toggle
 * buttons with tooltips and lays the buttons out in groups. Each element button's click handler
 * builds its own event arguments and passes them to OnSelectionChanged, which first drops any
 * pending source subscription and then raises the event, while an attached pending source's
 * Changed event drives UpdateManual.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using App.Tree;
using SfmNodes;
using Abstractions;

namespace RenreNex.UI.Documents
{
	public partial class DesignToolBar : ToolBar
	{
		/// <summary>
		/// Raised by OnSelectionChanged, with the toolbar as sender, after any pending source has
		/// been detached.
		/// </summary>
		public event EventHandler SelectionChanged;
		public event EventHandler ToolChanged;
		
		/// <summary>
		/// Held alongside pendingSource; OnSelectionChanged disposes it and sets it to null in the
		/// same step that detaches the pending source's handlers.
		/// </summary>
		private IDisposable sub;
		private System.Windows.Controls.Primitives.ToggleButton pointerButton;
		private System.Windows.Controls.Primitives.ToggleButton stockButton;
		private System.Windows.Controls.Primitives.ToggleButton flowButton;
		private System.Windows.Controls.Primitives.ToggleButton auxiliaryButton;
		private System.Windows.Controls.Primitives.ToggleButton linkButton;
		private System.Windows.Controls.Primitives.ToggleButton referenceButton;
		/// <summary>
		/// This button carries the graph image, the graph tooltip and the graphClick handler.
		/// </summary>
		private System.Windows.Controls.Primitives.ToggleButton sectorButton;
		private System.Windows.Controls.Primitives.ToggleButton textButton;
		private System.Windows.Controls.Primitives.ToggleButton arrowButton;
		
		/// <summary>
		/// Shared by all instances and filled once by the static constructor; each instance wraps
		/// these strings in its own ToolTip objects.
		/// </summary>
		private static readonly string pointerToolTip;
		private static readonly string stockToolTip;
		private static readonly string flowToolTip;
		private static readonly string auxiliaryToolTip;
		private static readonly string linkToolTip;
		private static readonly string refToolTip;
		private static readonly string graphToolTip;
		private static readonly string textToolTip;
		private static readonly string arrowToolTip;
		
		private Image pointerImage;
		private Image stockImage;
		private Image flowImage;
		private Image auxiliaryImage;
		private Image linkImage;
		private Image referenceImage;
		private Image textImage;
		private Image arrowImage;
		private Image graphImage;
		
		/// <summary>
		/// Passes a freshly loaded bitmap through BitmapConverter.ConvertToBgra32 and returns that
		/// result, so every button icon goes through the same conversion before it becomes an Image
		/// source.
		/// </summary>
		private static System.Windows.Media.Imaging.BitmapSource Adjust(System.Windows.Media.Imaging.BitmapImage image)
		{
			return BitmapConverter.ConvertToBgra32(image);
		}
		
		static DesignToolBar()
		{
			// Looks up resources named after this type in its assembly; GetString returns null for
			// a key it cannot find, which leaves that button's tooltip without text.
			System.Resources.ResourceManager r = new System.Resources.ResourceManager(typeof(DesignToolBar));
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
			pointerImage = new Image();
			stockImage = new Image();
			flowImage = new Image();
			auxiliaryImage = new Image();
			linkImage = new Image();
			referenceImage = new Image();
			graphImage = new Image();
			arrowImage = new Image();
			textImage = new Image();
			
			// Each icon is loaded from the control library's embedded resources through a pack URI
			// when the toolbar is constructed, then adjusted before display.
			pointerImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Pointer.png")));
			stockImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Stock.png")));
			flowImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Flow.png")));
			auxiliaryImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Auxiliary.png")));
			linkImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Link.png")));
			referenceImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Reference.png")));
			graphImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Graph.png")));
			textImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Text.png")));
			arrowImage.Source = Adjust(new BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/DesignToolBar24x24/Arrow.png")));
			
			// Layout rounding snaps each image to whole device pixels so the small icons are not
			// drawn blurred across pixel boundaries.
			pointerImage.UseLayoutRounding = true;
			stockImage.UseLayoutRounding = true;
			flowImage.UseLayoutRounding = true;
			auxiliaryImage.UseLayoutRounding = true;
			linkImage.UseLayoutRounding = true;
			referenceImage.UseLayoutRounding = true;
			graphImage.UseLayoutRounding = true;
			textImage.UseLayoutRounding = true;
			arrowImage.UseLayoutRounding = true;
			
			pointerButton = new System.Windows.Controls.Primitives.ToggleButton();
			pointerButton.Content = pointerImage;
			pointerButton.Click += pointerClick;
			
			stockButton = new System.Windows.Controls.Primitives.ToggleButton();
			stockButton.Content = stockImage;
			stockButton.Click += stockClick;
			
			flowButton = new System.Windows.Controls.Primitives.ToggleButton();
			flowButton.Content = flowImage;
			flowButton.Click += flowClick;
			
			auxiliaryButton = new System.Windows.Controls.Primitives.ToggleButton();
			auxiliaryButton.Content = auxiliaryImage;
			auxiliaryButton.Click += auxiliaryClick;
			
			linkButton = new System.Windows.Controls.Primitives.ToggleButton();
			linkButton.Content = linkImage;
			linkButton.Click += linkClick;
			
			referenceButton = new System.Windows.Controls.Primitives.ToggleButton();
			referenceButton.Content = referenceImage;
			referenceButton.Click += referenceClick;
			
			sectorButton = new System.Windows.Controls.Primitives.ToggleButton();
			sectorButton.Content = graphImage;
			sectorButton.Click += graphClick;
			
			textButton = new System.Windows.Controls.Primitives.ToggleButton();
			textButton.Content = textImage;
			textButton.Click += textClick;
			
			arrowButton = new System.Windows.Controls.Primitives.ToggleButton();
			arrowButton.Content = arrowImage;
			arrowButton.Click += arrowClick;
			
			// These locals share names with the static string fields, so the strings must be
			// reached through the DesignToolBar qualifier; a bare name here refers to the local
			// ToolTip.
			ToolTip pointerToolTip = new ToolTip();
			pointerToolTip.Content = DesignToolBar.pointerToolTip;
			
			ToolTip stockToolTip = new ToolTip();
			stockToolTip.Content = DesignToolBar.stockToolTip;
			
			ToolTip flowToolTip = new ToolTip();
			flowToolTip.Content = DesignToolBar.flowToolTip;
			
			ToolTip auxiliaryToolTip = new ToolTip();
			auxiliaryToolTip.Content = DesignToolBar.auxiliaryToolTip;
			
			ToolTip linkToolTip = new ToolTip();
			linkToolTip.Content = DesignToolBar.linkToolTip;
			
			ToolTip refToolTip = new ToolTip();
			refToolTip.Content = DesignToolBar.refToolTip;
			
			ToolTip graphToolTip = new ToolTip();
			graphToolTip.Content = DesignToolBar.graphToolTip;
			
			ToolTip textToolTip = new ToolTip();
			textToolTip.Content = DesignToolBar.textToolTip;
			
			ToolTip arrowToolTip = new ToolTip();
			arrowToolTip.Content = DesignToolBar.arrowToolTip;
			
			pointerButton.ToolTip = pointerToolTip;
			stockButton.ToolTip = stockToolTip;
			flowButton.ToolTip = flowToolTip;
			auxiliaryButton.ToolTip = auxiliaryToolTip;
			linkButton.ToolTip = linkToolTip;
			referenceButton.ToolTip = refToolTip;
			sectorButton.ToolTip = graphToolTip;
			textButton.ToolTip = textToolTip;
			arrowButton.ToolTip = arrowToolTip;
			
			// Runs once before the buttons are placed in Items, and again from
			// pendingSourceChanged whenever an attached pending source changes.
			UpdateManual();
			
			// Order: pointer, spacers, separator, the five element buttons, spacers, separator,
			// sector, spacers, separator, then text and arrow; each spacer is a disabled Label
			// holding one space that pads the gap before a separator.
			Items.Add(pointerButton);
			Items.Add(new Label { Content = " ", IsEnabled = false });
			Items.Add(new Label { Content = " ", IsEnabled = false });
			Items.Add(new Separator());
			Items.Add(auxiliaryButton);
			Items.Add(stockButton);
			Items.Add(flowButton);
			Items.Add(linkButton);
			Items.Add(referenceButton);
			Items.Add(new Label { Content = " ", IsEnabled = false });
			Items.Add(new Label { Content = " ", IsEnabled = false });
			Items.Add(new Separator());
			Items.Add(sectorButton);
			Items.Add(new Label { Content = " ", IsEnabled = false });
			Items.Add(new Label { Content = " ", IsEnabled = false });
			Items.Add(new Separator());
			Items.Add(textButton);
			Items.Add(arrowButton);
		}
		
		/// <summary>
		/// Each element handler builds that element's arguments with its Create method and goes
		/// through OnSelectionChanged, so the pending-source teardown precedes the event.
		/// </summary>
		private void stockClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateStockEventArgs());
		}
		
		private void flowClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateFlowEventArgs());
		}
		
		private void auxiliaryClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateAuxiliaryEventArgs());
		}
		
		private void linkClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateLinkEventArgs());
		}
		
		private void referenceClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateReferenceEventArgs());
		}
		
		private void graphClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateGraphEventArgs());
		}
		
		private void textClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateTextEventArgs());
		}
		
		private void arrowClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(CreateArrowEventArgs());
		}
		
		/// <summary>
		/// Teardown runs before the event so subscribers do not see the old pending source
		/// attached. The test is on pendingObject, so while it is set, sub and pendingSource must
		/// both be non-null or the calls below throw NullReferenceException.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (pendingObject != null)
			{
				sub.Dispose();
				sub = null;
				// Removing both handlers stops later change or cancel events on the old source
				// from calling back into this toolbar.
				pendingSource.Changed -= pendingSourceChanged;
				pendingSource.Cancelled -= pendingSourceCancelled;
				pendingSource = null;
			}
			
			// With no subscribers the event field is null and nothing is raised.
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}
		
		/// <summary>
		/// Takes no action on cancel; OnSelectionChanged detaches it together with
		/// pendingSourceChanged.
		/// </summary>
		private void pendingSourceCancelled(object sender, EventArgs e)
		{
		}
		
		private void pendingSourceChanged(object sender, EventArgs e)
		{
			UpdateManual();
		}
		
		/// <summary>
		/// True when the node's design reports Scale.Pointer; the node and its GetDesign() result
		/// must be non-null.
		/// </summary>
		private static bool IsPointer(StockNodeBase node)
		{
			return node.GetDesign().GetScale() == Scale.Pointer;
		}
		
		/// <summary>
		/// Same test as IsPointer, against Scale.Arrow.
		/// </summary>
		private static bool IsArrow(StockNodeBase node)
		{
			return node.GetDesign().GetScale() == Scale.Arrow;
		}
	}
}
