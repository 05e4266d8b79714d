using System;
using System.Windows;

namespace RenreNex.UI.Documents
{
	public partial class DesignToolBar
	{
		private DesignTool tool = DesignTool.Pointer;

		/// <summary>
		/// The element whose placing is under way, or null.
		/// </summary>
		private object pendingObject;

		/// <summary>
		/// The surface that places the pending element.
		/// </summary>
		private IPendingSource pendingSource;

		/// <summary>
		/// Gets the tool chosen: what a click on the design surface places.
		/// </summary>
		public DesignTool Tool
		{
			get { return tool; }
		}

		/// <summary>
		/// Follows the placing of an element until it is done, cancelled or the tool changes;
		/// disposing the subscription gives the placing up.
		/// </summary>
		public void SetPending(object value, IPendingSource source, IDisposable subscription)
		{
			if (pendingObject != null)
			{
				sub.Dispose();
				pendingSource.Changed -= pendingSourceChanged;
				pendingSource.Cancelled -= pendingSourceCancelled;
			}
			pendingObject = value;
			pendingSource = source;
			sub = subscription;
			if (pendingObject != null)
			{
				pendingSource.Changed += pendingSourceChanged;
				pendingSource.Cancelled += pendingSourceCancelled;
			}
			UpdateManual();
		}

		/// <summary>
		/// Sets the buttons again from the tool chosen.
		/// </summary>
		public void Update()
		{
			UpdateManual();
		}

		/// <summary>
		/// Only the button of the tool chosen is pressed.
		/// </summary>
		private void UpdateManual()
		{
			pointerButton.IsChecked = tool == DesignTool.Pointer;
			stockButton.IsChecked = tool == DesignTool.Stock;
			flowButton.IsChecked = tool == DesignTool.Flow;
			auxiliaryButton.IsChecked = tool == DesignTool.Auxiliary;
			linkButton.IsChecked = tool == DesignTool.Link;
			referenceButton.IsChecked = tool == DesignTool.Reference;
			sectorButton.IsChecked = tool == DesignTool.Graph;
			textButton.IsChecked = tool == DesignTool.Text;
			arrowButton.IsChecked = tool == DesignTool.Arrow;
		}

		private void pointerClick(object sender, RoutedEventArgs e)
		{
			OnSelectionChanged(SelectTool(DesignTool.Pointer));
		}

		private ToolEventArgs CreateStockEventArgs()
		{
			return SelectTool(DesignTool.Stock);
		}

		private ToolEventArgs CreateFlowEventArgs()
		{
			return SelectTool(DesignTool.Flow);
		}

		private ToolEventArgs CreateAuxiliaryEventArgs()
		{
			return SelectTool(DesignTool.Auxiliary);
		}

		private ToolEventArgs CreateLinkEventArgs()
		{
			return SelectTool(DesignTool.Link);
		}

		private ToolEventArgs CreateReferenceEventArgs()
		{
			return SelectTool(DesignTool.Reference);
		}

		private ToolEventArgs CreateGraphEventArgs()
		{
			return SelectTool(DesignTool.Graph);
		}

		private ToolEventArgs CreateTextEventArgs()
		{
			return SelectTool(DesignTool.Text);
		}

		private ToolEventArgs CreateArrowEventArgs()
		{
			return SelectTool(DesignTool.Arrow);
		}

		/// <summary>
		/// Chooses the tool and tells the listeners of the tool.
		/// </summary>
		private ToolEventArgs SelectTool(DesignTool value)
		{
			tool = value;
			UpdateManual();
			if (ToolChanged != null)
			{
				ToolChanged(this, EventArgs.Empty);
			}
			return new ToolEventArgs(value);
		}
	}

	/// <summary>
	/// The tool chosen on the design toolbar.
	/// </summary>
	public class ToolEventArgs : EventArgs
	{
		private readonly DesignTool tool;

		public ToolEventArgs(DesignTool tool)
		{
			this.tool = tool;
		}

		public DesignTool Tool
		{
			get { return tool; }
		}
	}

	/// <summary>
	/// A surface that places an element in more than one step.
	/// </summary>
	public interface IPendingSource
	{
		/// <summary>
		/// Raised when the placing has moved on.
		/// </summary>
		event EventHandler Changed;

		/// <summary>
		/// Raised when the placing was given up.
		/// </summary>
		event EventHandler Cancelled;
	}
}
