using System;

namespace Diagrams.Parameters
{
	/// <summary>
	/// A named element of a diagram, drawn as its interface and its label.
	/// </summary>
	public abstract class DiagramElementControl
	{
		private readonly string name;
		private readonly DrawingView interfaceView = new DrawingView();
		private readonly DrawingView labelView = new DrawingView();

		protected DiagramElementControl(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The view that draws the outline of the element.
		/// </summary>
		public DrawingView InterfaceView
		{
			get { return interfaceView; }
		}

		/// <summary>
		/// The view that draws the label of the element.
		/// </summary>
		public DrawingView LabelView
		{
			get { return labelView; }
		}
	}

	/// <summary>
	/// A part of the drawing of an element; asking it to redraw tells its drawers.
	/// </summary>
	public class DrawingView
	{
		public event EventHandler Redrawn;

		public void Redraw()
		{
			if (Redrawn != null)
			{
				Redrawn(this, EventArgs.Empty);
			}
		}
	}
}
