using System;
using System.Xml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Documents;
using Frames;
using Handles;
using Interaction;
using Microsoft.FSharp.Core;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// A link placed on a page between two elements: drawn from the middle of one to the middle
	/// of the other, it follows both when they move, and leaves the page with either of them.
	/// While on the page, a link of the model joins the variables it goes from and to, a link
	/// from a flow to a stock makes the flow an inflow of the stock, and a link from a stock to a
	/// flow makes it an outflow.
	/// </summary>
	public class DesignLink : EntryBase, Binding
	{
		private const double HitDistance = 4.0;

		private readonly DesignTool tool;
		private readonly DesignElement from;
		private readonly DesignElement to;
		private readonly LinkHandle handle;
		private readonly ElementWrapper wrapper;
		private readonly BindingTraits traits;
		private App.Diagrams.Descriptors.ParameterGroup linkedIn;

		public DesignLink(DesignTool tool, DesignElement from, DesignElement to)
		{
			this.tool = tool;
			this.from = from;
			this.to = to;
			handle = new LinkHandle(this);
			wrapper = new ElementWrapper(this);
			traits = new BindingTraits(
				new CanvasAttacher(new LineContent(this, Brushes.Black)),
				new CanvasAttacher(new LineContent(this, Brushes.Blue)),
				false, false, true);
			from.DisabledEvent().AddHandler(OnEndRemoved);
			to.DisabledEvent().AddHandler(OnEndRemoved);
			EnabledEvent().AddHandler(OnAdded);
			DisabledEvent().AddHandler(OnRemoved);
		}

		/// <summary>
		/// The tool the link was placed with: a link of the model or a drawn arrow.
		/// </summary>
		public DesignTool Tool
		{
			get { return tool; }
		}

		public DesignElement From
		{
			get { return from; }
		}

		public DesignElement To
		{
			get { return to; }
		}

		public ElementWrapper Wrapper()
		{
			return wrapper;
		}

		public CanvasEntries.EntryHandle Handle()
		{
			return handle;
		}

		public BindingTraits BK()
		{
			return traits;
		}

		/// <summary>
		/// The selected link is drawn again in the selection's color.
		/// </summary>
		public override bool SupportsClose()
		{
			return true;
		}

		/// <summary>
		/// Writes the link: its kind and the names of its ends.
		/// </summary>
		public void WriteXml(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			writer.WriteAttributeString("kind", tool.ToString());
			writer.WriteAttributeString("from", from.GetName());
			writer.WriteAttributeString("to", to.GetName());
			writer.WriteEndElement();
		}

		private static Point Middle(DesignElement element)
		{
			FrameModel frame = element.Frame;
			return new Point(frame.Left() + 0.5 * frame.Width(), frame.Top() + 0.5 * frame.Height());
		}

		private void OnAdded(object sender, EventArgs e)
		{
			if (tool == DesignTool.Link && from.GetEquation() != null && to.GetEquation() != null)
			{
				linkedIn = App.Diagrams.Descriptors.ParameterGroup.Of(Document().Value);
				linkedIn.Link(from.GetEquation(), to.GetEquation());
			}
			if (IsFlowLink())
			{
				Stock().GetConnections().Connect(Side(), Flow());
			}
		}

		private void OnRemoved(object sender, EventArgs e)
		{
			if (linkedIn != null)
			{
				linkedIn.Unlink(from.GetEquation(), to.GetEquation());
				linkedIn = null;
			}
			if (IsFlowLink())
			{
				Stock().GetConnections().Disconnect(Side(), Flow());
			}
		}

		/// <summary>
		/// The place of the link's flow among the flows of its side of the stock, or -1 for a link
		/// that is not a flow's.
		/// </summary>
		public int FlowIndex()
		{
			return IsFlowLink() ? Stock().GetConnections().GetFlows(Side()).IndexOf(Flow()) : -1;
		}

		/// <summary>
		/// Whether the link is a link of the model between a flow and a stock.
		/// </summary>
		private bool IsFlowLink()
		{
			return tool == DesignTool.Link && Stock() != null && Flow() != null;
		}

		private Flows.Stock Stock()
		{
			return to.GetStock() ?? from.GetStock();
		}

		private Domain.StockFlow Flow()
		{
			return from.GetFlow() ?? to.GetFlow();
		}

		/// <summary>
		/// A flow linked to a stock is one of its inflows; linked from it, one of its outflows.
		/// </summary>
		private Domain.Alignment Side()
		{
			return to.GetStock() != null ? Domain.Alignment.Left : Domain.Alignment.Right;
		}

		/// <summary>
		/// An end of the link left the page: the link leaves it too.
		/// </summary>
		private void OnEndRemoved(object sender, EventArgs e)
		{
			if (Document() != null)
			{
				Document().Value.Entries().Remove(this);
			}
		}

		/// <summary>
		/// The canvas model of a link: it is hit near the segment between the middles of its ends.
		/// </summary>
		private sealed class LinkHandle : CanvasEntries.EntryHandle
		{
			private readonly DesignLink link;

			public LinkHandle(DesignLink link) : base(link)
			{
				this.link = link;
			}

			public override bool Contains(double x, double y)
			{
				Point a = Middle(link.from);
				Point b = Middle(link.to);
				double dx = b.X - a.X;
				double dy = b.Y - a.Y;
				double length = dx * dx + dy * dy;
				double t = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / length));
				double px = a.X + t * dx - x;
				double py = a.Y + t * dy - y;
				return px * px + py * py <= HitDistance * HitDistance;
			}
		}

		/// <summary>
		/// Draws the link on a canvas, following its ends.
		/// </summary>
		private sealed class LineContent : FSharpFunc<Canvas, IDisposable>
		{
			private readonly DesignLink link;
			private readonly IBrush brush;

			public LineContent(DesignLink link, IBrush brush)
			{
				this.link = link;
				this.brush = brush;
			}

			public override IDisposable Invoke(Canvas canvas)
			{
				return new Drawn(link, canvas, brush);
			}
		}

		private sealed class Drawn : IDisposable, IObserver<EventArgs>
		{
			private readonly DesignLink link;
			private readonly Canvas canvas;
			private readonly Line line = new Line();
			private readonly IDisposable fromMoved;
			private readonly IDisposable toMoved;

			public Drawn(DesignLink link, Canvas canvas, IBrush brush)
			{
				this.link = link;
				this.canvas = canvas;
				line.Stroke = brush;
				line.StrokeThickness = link.tool == DesignTool.Arrow ? 2 : 1;
				line.IsHitTestVisible = false;
				Place();
				canvas.Children.Add(line);
				fromMoved = link.from.Frame.BoundsChanged().Subscribe(this);
				toMoved = link.to.Frame.BoundsChanged().Subscribe(this);
			}

			private void Place()
			{
				line.StartPoint = Middle(link.from);
				line.EndPoint = Middle(link.to);
			}

			public void OnNext(EventArgs value)
			{
				Place();
			}

			public void OnError(Exception error)
			{
			}

			public void OnCompleted()
			{
			}

			public void Dispose()
			{
				fromMoved.Dispose();
				toMoved.Dispose();
				canvas.Children.Remove(line);
			}
		}
	}
}
