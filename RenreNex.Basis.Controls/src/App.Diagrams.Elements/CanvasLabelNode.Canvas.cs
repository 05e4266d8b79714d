using System;

using App.Diagrams.Links;
using Avalonia.Controls;
using Avalonia.Media;
using Collections;
using Modifications;

namespace App.Diagrams.Elements
{
	/// <summary>
	/// The node is drawn on the canvas of its page: its shape is an image that fills its range,
	/// its label the box of its description.
	/// </summary>
	public abstract partial class CanvasLabelNode
	{
		private Panel canvas;
		private readonly Image shape = new Image();
		private readonly TextBlock descriptionBox = new TextBlock();
		private ModeKind mode;

		/// <summary>
		/// Shows the node on the given canvas of its page; null takes it off the one it is on.
		/// </summary>
		public void SetCanvas(Panel value)
		{
			if (canvas != null)
			{
				canvas.Children.Remove(shape);
				canvas.Children.Remove(descriptionBox);
			}
			canvas = value;
			if (canvas != null)
			{
				shape.IsHitTestVisible = false;
				shape.Stretch = Stretch.Fill;
				descriptionBox.IsHitTestVisible = false;
				descriptionBox.TextWrapping = TextWrapping.Wrap;
				descriptionBox.Foreground = Brushes.Black;
				canvas.Children.Add(shape);
				canvas.Children.Add(descriptionBox);
				ArrangeAll();
			}
		}

		/// <summary>
		/// The image the node's shape shows.
		/// </summary>
		public Image GetShape()
		{
			return shape;
		}

		public ModeKind GetMode()
		{
			return mode;
		}

		public void SetMode(ModeKind value)
		{
			mode = value;
		}

		/// <summary>
		/// Draws the node again in its host.
		/// </summary>
		public void RefreshLayout()
		{
			GetHost().Redraw();
		}

		/// <summary>
		/// The description of the node is its label.
		/// </summary>
		private void ArrangeLabel()
		{
			DescriptionLayer description = GetGraphDescriptionLayer();
			descriptionBox.Text = description == null ? null : description.GetText();
		}

		/// <summary>
		/// The shape fills the node's range on the canvas.
		/// </summary>
		private void ArrangeShape()
		{
			if (canvas != null)
			{
				OnBeforeLayout(EventArgs.Empty);
				Canvas.SetLeft(shape, GetStart());
				Canvas.SetTop(shape, GetPosition());
				shape.Width = GetLength();
				shape.Height = GetMaximum() - GetPosition();
				OnAfterLayout(EventArgs.Empty);
			}
		}

		protected override ViewHandle CreateContext()
		{
			return new CanvasLayerAdapter(this);
		}
	}
}
