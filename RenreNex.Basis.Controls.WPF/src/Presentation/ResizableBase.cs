using System;
using System.Globalization;
using System.Windows;
using System.Xml;

using App.Controls;
using App.Layout;
using Flows;
using Model;

namespace Presentation
{
	/// <summary>
	/// A node of a diagram that has bounds on the canvas of its host and can be resized with
	/// handles. It holds its elements (its shape, image, description, stock and label); its
	/// layout (the room it
	/// takes) and its overlay (what is drawn over it) are made by the subclass on first use and
	/// kept until invalidated. Changes made between BeginUpdate and EndUpdate lock the node, so
	/// the host is refreshed once, when the last update ends.
	/// </summary>
	public abstract class ResizableBase : IDisposable
	{
		private const string boundsElement = "bounds";	// do not localize

		private readonly string name;
		private readonly ShapeElement data;
		private readonly LabelElement label;
		private readonly ImageItem image;
		private readonly DescribedItem description;
		private readonly Stock stock;
		private readonly NodeBorder border;
		private Rect bounds;
		private NodeHost host;
		private ResizableBase parent;
		private LayoutAdapter layout;
		private BaseOverlay overlay;
		private bool loaded;
		private bool active;
		private bool frozen;
		private int updateCount;

		/// <summary>
		/// Creates a node with the given name, 80 by 40 at the origin.
		/// </summary>
		protected ResizableBase(string name)
		{
			this.name = name;
			data = new ShapeElement();
			label = new LabelElement();
			image = new ImageItem();
			description = new DescribedItem();
			stock = new Stock();
			border = new NodeBorder(this);
			bounds = new Rect(0, 0, 80, 40);
		}

		#region Elements

		/// <summary>
		/// Returns the name of the node.
		/// </summary>
		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// Gets the element that holds the shape of the node.
		/// </summary>
		public virtual ShapeElement Data
		{
			get { return data; }
		}

		/// <summary>
		/// Returns the label of the node.
		/// </summary>
		public virtual LabelElement GetLabelLayer()
		{
			return label;
		}

		/// <summary>
		/// Returns the label of the node.
		/// </summary>
		public LabelElement GetLabel()
		{
			return GetLabelLayer();
		}

		/// <summary>
		/// Returns the description of the node.
		/// </summary>
		public virtual DescribedItem GetDescriptiveLayer()
		{
			return description;
		}

		/// <summary>
		/// Returns the stock the node names.
		/// </summary>
		public virtual Stock GetNamedNode()
		{
			return stock;
		}

		/// <summary>
		/// Gets the image item of the node.
		/// </summary>
		public virtual ImageItem Display
		{
			get { return image; }
		}

		/// <summary>
		/// Returns the image item of the node.
		/// </summary>
		public virtual ImageItem GetImageLayer()
		{
			return Display;
		}

		/// <summary>
		/// Returns the image item of the node.
		/// </summary>
		public ImageItem GetImageItem()
		{
			return GetImageLayer();
		}

		/// <summary>
		/// Returns the element that holds the shape of the node: its outline and border.
		/// </summary>
		public virtual ShapeElement GetShapeLayer()
		{
			return Data;
		}

		/// <summary>
		/// Returns the border of the node.
		/// </summary>
		public NodeBorder GetBorder()
		{
			return border;
		}

		/// <summary>
		/// Returns the elements of the node, in the order they are written: the shape, the image,
		/// the description, the stock and the label.
		/// </summary>
		public virtual IShape[] GetElements()
		{
			return new IShape[] { data, image, description, stock, label };
		}

		/// <summary>
		/// Returns the layers of the node: its elements, in their order.
		/// </summary>
		public IShape[] GetLayers()
		{
			return GetElements();
		}

		/// <summary>
		/// Returns the descriptor of the node's kind; null when the kind has none.
		/// </summary>
		public virtual NodeDescriptor GetDescriptor()
		{
			return null;
		}

		#endregion

		#region Bounds

		/// <summary>
		/// Returns the bounds of the node on the canvas.
		/// </summary>
		public Rect GetBounds()
		{
			return bounds;
		}

		/// <summary>
		/// Moves and resizes the node.
		/// </summary>
		public void SetBounds(Rect value)
		{
			if (bounds == value)
			{
				return;
			}
			bool moved = bounds.Location != value.Location;
			bool resized = bounds.Size != value.Size;
			bounds = value;
			if (moved)
			{
				OnMoved(EventArgs.Empty);
			}
			if (resized)
			{
				OnSizeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns the left edge of the node.
		/// </summary>
		public double GetLeftEdge()
		{
			return bounds.Left;
		}

		/// <summary>
		/// Returns the right edge of the node.
		/// </summary>
		public double GetRightEdge()
		{
			return bounds.Right;
		}

		/// <summary>
		/// Returns the left edge of the node.
		/// </summary>
		public double GetLeft()
		{
			return bounds.Left;
		}

		/// <summary>
		/// Returns the right edge of the node.
		/// </summary>
		public double GetRight()
		{
			return bounds.Right;
		}

		/// <summary>
		/// Returns the first of the four edges GetX, GetWidth, GetY and GetDepth give: the left
		/// edge.
		/// </summary>
		public double GetX()
		{
			return bounds.Left;
		}

		/// <summary>
		/// Returns the second of the four edges: the top edge.
		/// </summary>
		public double GetWidth()
		{
			return bounds.Top;
		}

		/// <summary>
		/// Returns the third of the four edges: the right edge.
		/// </summary>
		public double GetY()
		{
			return bounds.Right;
		}

		/// <summary>
		/// Returns the fourth of the four edges: the bottom edge.
		/// </summary>
		public double GetDepth()
		{
			return bounds.Bottom;
		}

		/// <summary>
		/// Returns the line the node stands on: its bottom edge.
		/// </summary>
		public double GetBaseSpacing()
		{
			return bounds.Bottom;
		}

		/// <summary>
		/// Returns the line the node reaches up to: its top edge.
		/// </summary>
		public double GetExtendedSpacing()
		{
			return bounds.Top;
		}

		/// <summary>
		/// Makes the node large enough for its label: the label's text with a margin of the
		/// border around it, never smaller than the node is now.
		/// </summary>
		public void Snap()
		{
			string text = label.GetText();
			if (String.IsNullOrEmpty(text))
			{
				return;
			}
			Tuple<double, double> size = TextMeasure.MeasureText(text);
			double margin = 2 * (4 + (border.IsVisible() ? border.GetThickness() : 0));
			double width = Math.Max(bounds.Width, Math.Ceiling(size.Item1 + margin));
			double height = Math.Max(bounds.Height, Math.Ceiling(size.Item2 + margin));
			SetBounds(new Rect(bounds.Left, bounds.Top, width, height));
		}

		#endregion

		#region Layout and overlay

		/// <summary>
		/// Creates the layout of the node.
		/// </summary>
		protected virtual LayoutAdapter CreateLayout()
		{
			return new PlainLayout(this);
		}

		/// <summary>
		/// Creates the layout of the node as the view of its kind.
		/// </summary>
		protected virtual LayoutAdapter CreateView()
		{
			return CreateLayout();
		}

		/// <summary>
		/// Creates the layout of the node as the state of its type.
		/// </summary>
		protected virtual LayoutAdapter CreateState()
		{
			return CreateView();
		}

		/// <summary>
		/// Creates the layout of the node as the adapter of the items it holds.
		/// </summary>
		protected virtual LayoutAdapter CreateAdapter()
		{
			return CreateState();
		}

		/// <summary>
		/// Creates the overlay drawn over the node.
		/// </summary>
		protected virtual BaseOverlay CreateOverlay()
		{
			return new BaseOverlay(this);
		}

		/// <summary>
		/// Gets the decorator of the node while it is edited; null when it shows no handles.
		/// </summary>
		protected virtual INodeDecorator Decorator
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the decorator of the node while it is edited.
		/// </summary>
		public INodeDecorator GetDecorator()
		{
			return Decorator;
		}

		/// <summary>
		/// Returns the layout of the node, made on first use.
		/// </summary>
		public LayoutAdapter GetLayoutCache()
		{
			if (layout == null)
			{
				layout = CreateAdapter();
			}
			return layout;
		}

		/// <summary>
		/// Returns the overlay of the node, made on first use.
		/// </summary>
		public BaseOverlay GetRenderCache()
		{
			if (overlay == null)
			{
				overlay = CreateOverlay();
			}
			return overlay;
		}

		/// <summary>
		/// Marks the layout as stale and tells the node that it changed.
		/// </summary>
		public void InvalidateLayout()
		{
			GetLayoutCache().InvalidateBounds();
			OnLayoutUpdated(EventArgs.Empty);
		}

		#endregion

		#region Host

		/// <summary>
		/// Returns the host whose canvas shows the node; null while the node is not attached.
		/// </summary>
		public NodeHost GetHost()
		{
			return host;
		}

		/// <summary>
		/// Returns the diagram the node is on: its host.
		/// </summary>
		public NodeHost GetDiagram()
		{
			return host;
		}

		/// <summary>
		/// Returns the node that contains this one; null for a node at the top.
		/// </summary>
		public ResizableBase GetParent()
		{
			return parent;
		}

		/// <summary>
		/// Puts the node into another node, or at the top with null.
		/// </summary>
		public void SetParent(ResizableBase value)
		{
			if (parent != value)
			{
				parent = value;
				OnParentChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Attaches the node to the host.
		/// </summary>
		internal void AttachTo(NodeHost value)
		{
			host = value;
			loaded = true;
			OnAttached(EventArgs.Empty);
		}

		/// <summary>
		/// Detaches the node from its host.
		/// </summary>
		internal void DetachFrom(NodeHost value)
		{
			if (host == value)
			{
				OnDetached(EventArgs.Empty);
				host = null;
			}
		}

		/// <summary>
		/// Returns whether the node was ever put on a host, so that it has bounds to update.
		/// </summary>
		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>
		/// Returns whether the node is on a host now.
		/// </summary>
		public bool IsAttached()
		{
			return host != null;
		}

		/// <summary>
		/// Called when the node has been put on a host.
		/// </summary>
		public virtual void OnAttached(EventArgs e)
		{
			GetLayoutCache().InvalidateBounds();
		}

		/// <summary>
		/// Called when the node is taken off its host.
		/// </summary>
		public virtual void OnDetached(EventArgs e)
		{
			GetRenderCache().Clear();
		}

		/// <summary>
		/// Called when the node has been moved to another parent.
		/// </summary>
		public virtual void OnParentChanged(EventArgs e)
		{
			GetLayoutCache().InvalidateBounds();
		}

		/// <summary>
		/// Called when the node has been enabled or disabled.
		/// </summary>
		public virtual void OnEnabledChanged(EventArgs e)
		{
			GetRenderCache().InvalidateRendering();
		}

		/// <summary>
		/// Called when the node has been moved.
		/// </summary>
		public virtual void OnMoved(EventArgs e)
		{
			GetLayoutCache().InvalidateBounds();
			GetRenderCache().InvalidateRendering();
		}

		/// <summary>
		/// Called when the size of the node has changed.
		/// </summary>
		protected virtual void OnSizeChanged(EventArgs e)
		{
			GetLayoutCache().InvalidateBounds();
		}

		/// <summary>
		/// Called when the layout of the node has been updated.
		/// </summary>
		protected virtual void OnLayoutUpdated(EventArgs e)
		{
		}

		/// <summary>
		/// Takes a change recorded by one of the node's elements: the host records it and the
		/// node is drawn again.
		/// </summary>
		public void Update(UndoableCommand change)
		{
			if (host != null)
			{
				host.RecordChange(change);
			}
			GetRenderCache().InvalidateRendering();
		}

		#endregion

		#region State

		/// <summary>
		/// Returns whether the node is being updated, so that it is not drawn until the update
		/// ends.
		/// </summary>
		public bool IsLocked()
		{
			return updateCount > 0;
		}

		/// <summary>
		/// Starts an update of the node.
		/// </summary>
		public void BeginUpdate()
		{
			updateCount++;
		}

		/// <summary>
		/// Ends an update of the node; the last one refreshes the host.
		/// </summary>
		public void EndUpdate()
		{
			if (updateCount > 0 && --updateCount == 0 && host != null)
			{
				host.Refresh();
			}
		}

		/// <summary>
		/// Returns whether the node refuses every interaction.
		/// </summary>
		public bool IsFrozen()
		{
			return frozen;
		}

		/// <summary>
		/// Makes the node refuse or accept interaction.
		/// </summary>
		public void SetFrozen(bool value)
		{
			frozen = value;
		}

		/// <summary>
		/// Returns whether the node is the one being edited.
		/// </summary>
		public bool IsActive()
		{
			return active;
		}

		/// <summary>
		/// Makes the node the one being edited.
		/// </summary>
		public virtual void Activate()
		{
			active = true;
			GetRenderCache().InvalidateRendering();
		}

		/// <summary>
		/// Ends the editing of the node.
		/// </summary>
		public virtual void Deactivate(EventArgs e)
		{
			active = false;
			GetRenderCache().InvalidateRendering();
		}

		/// <summary>
		/// Lays the node out and draws it again.
		/// </summary>
		protected void RefreshState()
		{
			GetLayoutCache().InvalidateBounds();
			GetRenderCache().InvalidateRendering();
		}

		/// <summary>
		/// Releases the node: it is taken off its host.
		/// </summary>
		public void Dispose()
		{
			OnDisposing(EventArgs.Empty);
			if (host != null)
			{
				host.Remove(this);
			}
		}

		/// <summary>
		/// Called when the node is being released.
		/// </summary>
		protected virtual void OnDisposing(EventArgs e)
		{
		}

		/// <summary>
		/// Returns whether the node may be joined to another node by more than one link.
		/// </summary>
		protected virtual bool SupportsParallelLinks()
		{
			return true;
		}

		/// <summary>
		/// Returns whether the node shows an editor of its own over the canvas.
		/// </summary>
		protected virtual bool IsTargetVisible()
		{
			return false;
		}

		#endregion

		#region Reading and writing

		/// <summary>
		/// Puts the elements of the node back to their defaults.
		/// </summary>
		public virtual void Reset()
		{
			foreach (IShape element in GetElements())
			{
				element.Reset();
			}
			OnReset(EventArgs.Empty);
		}

		/// <summary>
		/// Called when the elements of the node have been put back to their defaults.
		/// </summary>
		protected virtual void OnReset(EventArgs e)
		{
			RefreshState();
		}

		/// <summary>
		/// Writes the bounds and the elements of the node.
		/// </summary>
		public virtual void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement(boundsElement);
			writer.WriteAttributeString("x", bounds.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("y", bounds.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("width", bounds.Width.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("height", bounds.Height.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
			foreach (IShape element in GetElements())
			{
				element.WriteXml(writer);
			}
		}

		/// <summary>
		/// Reads the bounds or one of the elements from the element the reader stands on, and
		/// returns whether it was one of them.
		/// </summary>
		public virtual bool ReadXml(XmlReader reader)
		{
			if (reader.NodeType == XmlNodeType.Element && reader.Name == boundsElement)
			{
				SetBounds(new Rect(
					ReadDouble(reader, "x"), ReadDouble(reader, "y"),
					Math.Max(0, ReadDouble(reader, "width")), Math.Max(0, ReadDouble(reader, "height"))));
				return true;
			}
			foreach (IShape element in GetElements())
			{
				if (element.ReadXml(reader))
				{
					return true;
				}
			}
			return false;
		}

		private static double ReadDouble(XmlReader reader, string attribute)
		{
			string value = reader.GetAttribute(attribute);
			return value == null ? 0 : Double.Parse(value, CultureInfo.InvariantCulture);
		}

		#endregion

		/// <summary>
		/// The border of a node, kept in its shape element.
		/// </summary>
		public sealed class NodeBorder
		{
			private readonly ResizableBase node;

			internal NodeBorder(ResizableBase node)
			{
				this.node = node;
			}

			/// <summary>
			/// Returns whether the border is drawn.
			/// </summary>
			public bool IsVisible()
			{
				return node.Data.GetBordered();
			}

			/// <summary>
			/// Returns the thickness of the border.
			/// </summary>
			public int GetThickness()
			{
				return node.Data.GetBorderWidth();
			}
		}

		/// <summary>
		/// The layout of a node that takes no room beyond its bounds.
		/// </summary>
		private sealed class PlainLayout : BaseLayoutAdapter
		{
			public PlainLayout(ResizableBase node)
				: base(node)
			{
			}
		}
	}
}
