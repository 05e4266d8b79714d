/*
 * Links a combo box of plot styles to the PlotType of an IGraphicStyle model in both directions.
 * Setting Model unsubscribes from the old model, swaps in the new one, subscribes to it and
 * selects its current type. A selection made by the user writes the chosen style back to the
 * model. The items list fixes which DisplayMode each combo index stands for.
 */
using System;
using System.Collections.Generic;
using System.Resources;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;

using Collections;
using Commands;

namespace RenreNex.UI.Graphs
{
    /// <summary>
    /// This component allows editing the output type for a simulation run.
    /// </summary>
	public class PlotTypeBox: UserControl
	{
		private static readonly string resultTypeText = 
			new ResourceManager(typeof(PlotTypeBox)).GetString("resultTypeText");
		
		private Label label;
		private ComboBox box;

		/// <summary>
		/// Index i in this list is index i in the combo box, because the titles are added in this
		/// order; the two must stay aligned.
		/// </summary>
		private List<DisplayMode> items;
		private IGraphicStyle service;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public PlotTypeBox()
		{
			items = new List<DisplayMode>();
			items.Add(DisplayMode.Line);
			items.Add(DisplayMode.FillUpperArea);
			items.Add(DisplayMode.FillLowerArea);
			items.Add(DisplayMode.Points);
			items.Add(DisplayMode.Sticks);
			items.Add(DisplayMode.ConnectLine);
			items.Add(DisplayMode.HorizStairs);
			items.Add(DisplayMode.VertStairs);
			items.Add(DisplayMode.BeforeHorizStairs);
			label = new Label();
			label.Content = resultTypeText;
			label.HorizontalContentAlignment = HorizontalAlignment.Center;
			box = new ComboBox();
			foreach (DisplayMode x in items) {
				box.Items.Add(x.Title());
			}
			box.SelectionChanged += BoxSelectionChanged;
			StackPanel s = new StackPanel();
			s.Orientation = Orientation.Horizontal;
			s.Children.Add(label);
			s.Children.Add(box);
			Content = s;
		}
				
		/// <summary>
		/// Get or set the model.
		/// </summary>
		public IGraphicStyle Model
		{
			get {
				return service;
			}
			set {
				if (service != value) {
					// OnModelChanged runs while service still holds the old model, so it
					// unsubscribes from that one; OnRefreshed then runs with the new model.
					OnModelChanged(EventArgs.Empty);
					service = value;
					OnRefreshed(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Occurs before the model is changed.
		/// </summary>
		public event EventHandler ModelChanged;
		
		/// <summary>
		/// Occurs after the model is changed.
		/// </summary>
		public event EventHandler Refreshed;
		
		/// <summary>
		/// Raise the event.
		/// </summary>
		protected virtual void OnModelChanged(EventArgs e)
		{
			if (service != null) {
				service.PlotTypeChanged -= OnBoxServiceValueChanged;
			}
			var handler = ModelChanged;
			if (handler != null) {
				handler(this, e);
			}
		}
		
		/// <summary>
		/// Raise the event.
		/// </summary>
		protected virtual void OnRefreshed(EventArgs e)
		{
			if (service != null) {
				service.PlotTypeChanged += OnBoxServiceValueChanged;
			}
			RunService();
			var handler = Refreshed;
			if (handler != null) {
				handler(this, e);
			}
		}
				
		private void OnBoxServiceValueChanged(object sender, EventArgs e)
		{			
			RunService();
		}
		
		private void RunService()
		{
			if (service != null) {
				// A plot type that is not in items leaves the current selection unchanged.
				int index = items.IndexOf(service.PlotType);
				if (index >= 0) {
					box.SelectedIndex = index;
				}
			}
		}
		
		private void BoxSelectionChanged(object sender, 
			SelectionChangedEventArgs e)
		{
			// Setting SelectedIndex in RunService also raises this handler, which then writes the
			// model's own value back to it. A selection of -1, meaning nothing is chosen, is
			// ignored.
			int x = box.SelectedIndex;
			if (0 <= x && x < items.Count) {
				if (service != null) {
					service.PlotType = items[x];
				}
			}
		}
	}
}
