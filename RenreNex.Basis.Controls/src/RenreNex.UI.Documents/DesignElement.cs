using System;
using System.Xml;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Media;
using Collections;
using App.Diagrams.Descriptors;
using Commands;
using Diagrams.Parameters;
using Domain;
using Frames;
using Interaction;
using Microsoft.FSharp.Core;
using RenreNex.Diagrams.Equations.Nodes;
using GraphNode = App.Diagrams.Nodes.GraphNode;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// An element of the model placed on a page by a design tool: its kind, its name and the
	/// frame it takes on the canvas. The name is drawn in the middle of the frame. A variable of
	/// the model (auxiliary, stock, flow, reference) holds its equation, which the equation editor
	/// edits and whose name is the element's, and the node that states its errors among the
	/// variables of its page while it is on one; a stock holds its stock, with its type and the flows
	/// linked to it, and a flow its flow, with its two-way flag and its kind; a graph holds its
	/// chart node, whose plot is the style the plot editor edits, which takes the frame of the
	/// element and is drawn in it.
	/// </summary>
	public class DesignElement : FrameElement, IStyleProvider
	{
		private const string kindAttribute = "kind";
		private const string nameAttribute = "name";

		private readonly DesignTool tool;
		private readonly GraphNode graph;
		private readonly Plot plot;
		private readonly EquationModel equation;
		private readonly Flows.Stock stock;
		private readonly StockFlow flow;
		private readonly EquationNode node;
		private string name;
		private event EventHandler nameChanged;

		public DesignElement(string id, DesignTool tool, string name)
			: base(id, KindOf(tool), WidthOf(tool), HeightOf(tool))
		{
			this.tool = tool;
			this.name = name;
			graph = tool == DesignTool.Graph ? new GraphNode(name) : null;
			plot = graph == null ? null : graph.GetPlot();
			stock = tool == DesignTool.Stock ? new Flows.Stock() : null;
			flow = tool == DesignTool.Flow ? new StockFlow(name) : null;
			if (IsVariable(tool))
			{
				equation = new EquationModel(tool.ToString(), name);
				equation.SetVariable(stock != null ? stock : flow);
				equation.AddNameChanged(OnEquationNameChanged);
				node = new EquationNode();
				EnabledEvent().AddHandler(OnAdded);
				DisabledEvent().AddHandler(OnRemoved);
			}
			FrameShapeModel shape = (FrameShapeModel)Handle();
			if (tool == DesignTool.Reference || tool == DesignTool.Text)
			{
				shape.SetStrokeDash(new AvaloniaList<double> { 3, 3 });
			}
			this.traits = new global::Documents.BindingTraits(
				new CanvasAttacher(new LabelledContent(this, this.traits.aj())), this.traits.aK(), true, true, false);
			PlaceGraph();
		}

		/// <summary>
		/// The tool the element was placed with: the kind of the element.
		/// </summary>
		public DesignTool Tool
		{
			get { return tool; }
		}

		/// <summary>
		/// The plot of a graph; null for the other kinds.
		/// </summary>
		public IGraphicStyle GetStyle()
		{
			return plot;
		}

		/// <summary>
		/// The chart node of a graph; null for the other kinds.
		/// </summary>
		public GraphNode GetGraph()
		{
			return graph;
		}

		/// <summary>
		/// The chart node takes the frame of the graph.
		/// </summary>
		private void PlaceGraph()
		{
			if (graph != null)
			{
				graph.SetStart(Frame.Left());
				graph.SetPosition(Frame.Top());
				graph.SetLength(Frame.Width());
				graph.SetValue(Frame.Height());
				graph.GetHost().NotifyLayoutChanged();
			}
		}

		/// <summary>
		/// The equation of a variable of the model; null for the other kinds.
		/// </summary>
		public EquationModel GetEquation()
		{
			return equation;
		}

		/// <summary>
		/// The node of the equation of a variable; null for the other kinds.
		/// </summary>
		public EquationNode GetNode()
		{
			return node;
		}

		/// <summary>
		/// The variable joins the variables of its page, and its node follows it among them.
		/// </summary>
		private void OnAdded(object sender, EventArgs e)
		{
			equation.Scope = Document().Value;
			equation.GetVariables().Add(equation);
			node.SetModel(equation);
			node.OnAttached(EventArgs.Empty);
		}

		private void OnRemoved(object sender, EventArgs e)
		{
			node.OnDetached(EventArgs.Empty);
			node.SetModel(null);
			equation.GetVariables().Remove(equation);
			equation.Scope = null;
		}

		/// <summary>
		/// The stock of a stock; null for the other kinds.
		/// </summary>
		public Flows.Stock GetStock()
		{
			return stock;
		}

		/// <summary>
		/// The flow of a flow; null for the other kinds.
		/// </summary>
		public StockFlow GetFlow()
		{
			return flow;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string value)
		{
			if (name != value)
			{
				name = value;
				if (equation != null)
				{
					equation.Name = value;
				}
				if (flow != null)
				{
					flow.Name = value;
				}
				nameChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void OnEquationNameChanged(object sender, EventArgs e)
		{
			SetName(equation.Name);
		}

		private static bool IsVariable(DesignTool tool)
		{
			return tool == DesignTool.Auxiliary || tool == DesignTool.Stock || tool == DesignTool.Flow || tool == DesignTool.Reference;
		}

		public void AddNameChanged(EventHandler handler)
		{
			nameChanged += handler;
		}

		public void RemoveNameChanged(EventHandler handler)
		{
			nameChanged -= handler;
		}

		/// <summary>
		/// The frame of the element on the canvas.
		/// </summary>
		public FrameModel Frame
		{
			get { return (FrameModel)Handle(); }
		}

		/// <summary>
		/// Writes the element: its kind, name and frame.
		/// </summary>
		public void WriteXml(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			writer.WriteAttributeString(kindAttribute, tool.ToString());
			writer.WriteAttributeString(nameAttribute, name);
			writer.WriteAttributeString("left", XmlConvert.ToString(Frame.Left()));
			writer.WriteAttributeString("top", XmlConvert.ToString(Frame.Top()));
			writer.WriteAttributeString("width", XmlConvert.ToString(Frame.Width()));
			writer.WriteAttributeString("height", XmlConvert.ToString(Frame.Height()));
			if (stock != null)
			{
				writer.WriteAttributeString("stockType", Abstractions.StockTypeConverter.ToLabel(stock.StockType()));
			}
			if (flow != null && flow.Dirty)
			{
				writer.WriteAttributeString("bidirectional", XmlConvert.ToString(true));
			}
			if (flow != null && flow.Position != TextAlignment2.Top)
			{
				writer.WriteAttributeString("speciality", flow.Position.ToString());
			}
			if (equation != null)
			{
				writer.WriteAttributeString("equation", equation.GetEquation());
				writer.WriteElementString("description", equation.GetDescription());
			}
			if (plot != null)
			{
				plot.WriteXml(writer);
				graph.WriteXml(writer);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads an element written by WriteXml.
		/// </summary>
		public static DesignElement ReadXml(XmlElement element)
		{
			DesignTool tool = Enum.Parse<DesignTool>(element.GetAttribute(kindAttribute));
			DesignElement result = new DesignElement(Guid.NewGuid().ToString().ToLower(), tool, element.GetAttribute(nameAttribute));
			result.Frame.SetBounds(
				XmlConvert.ToDouble(element.GetAttribute("left")),
				XmlConvert.ToDouble(element.GetAttribute("top")),
				XmlConvert.ToDouble(element.GetAttribute("width")),
				XmlConvert.ToDouble(element.GetAttribute("height")));
			if (result.equation != null)
			{
				result.equation.SetEquation(element.GetAttribute("equation"));
				XmlElement descriptionElement = element["description"];
				result.equation.SetDescription(descriptionElement == null ? "" : descriptionElement.InnerText);
			}
			if (result.stock != null && element.HasAttribute("stockType"))
			{
				result.stock.SetStockType(Abstractions.StockTypeConverter.ParseStockType(element.GetAttribute("stockType")));
			}
			if (result.flow != null && element.HasAttribute("bidirectional"))
			{
				result.flow.Dirty = XmlConvert.ToBoolean(element.GetAttribute("bidirectional"));
			}
			if (result.flow != null && element.HasAttribute("speciality"))
			{
				result.flow.Position = Enum.Parse<TextAlignment2>(element.GetAttribute("speciality"));
			}
			if (result.graph != null)
			{
				foreach (XmlNode child in element.ChildNodes)
				{
					XmlElement childElement = child as XmlElement;
					if (childElement != null)
					{
						using (XmlReader reader = new XmlNodeReader(childElement))
						{
							reader.MoveToContent();
							if (!result.plot.ReadXml(reader))
							{
								result.graph.ReadXml(reader);
							}
						}
					}
				}
				result.graph.Reset();
			}
			return result;
		}

		/// <summary>
		/// A graph read from a project plots again the variables of its page it plotted, by
		/// their names; a pasted graph plots the pasted copies of the variables pasted with it.
		/// </summary>
		public void ResolvePlotted(System.Collections.Generic.IDictionary<string, DesignElement> elements)
		{
			if (graph != null)
			{
				graph.ResolveParameters(delegate(string plottedName)
				{
					DesignElement variable;
					return elements.TryGetValue(plottedName, out variable) ? variable.equation : null;
				});
			}
		}

		/// <summary>
		/// A copy of the element, with the same kind, name and size, moved by the offsets; a graph's
		/// copy plots the same variables.
		/// </summary>
		public DesignElement Copy(double dx, double dy)
		{
			DesignElement copy = new DesignElement(Guid.NewGuid().ToString().ToLower(), tool, name);
			if (plot != null)
			{
				copy.plot.CopyFrom(plot);
				foreach (object parameter in graph.GetParameters())
				{
					copy.graph.GetParameters().Add(parameter);
				}
			}
			if (equation != null)
			{
				copy.equation.SetEquation(equation.GetEquation());
				copy.equation.SetDescription(equation.GetDescription());
			}
			if (stock != null)
			{
				copy.stock.SetStockType(stock.StockType());
			}
			if (flow != null)
			{
				copy.flow.Dirty = flow.Dirty;
				copy.flow.Position = flow.Position;
			}
			copy.Frame.SetBounds(Frame.Left() + dx, Frame.Top() + dy, Frame.Width(), Frame.Height());
			return copy;
		}

		/// <summary>
		/// The first name of the tool's kind, numbered, that no element of the document has.
		/// </summary>
		public static string NewName(global::Documents.Document document, DesignTool tool)
		{
			System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>();
			foreach (global::Documents.EntryBase entry in document.Entries())
			{
				DesignElement element = entry as DesignElement;
				if (element != null)
				{
					names.Add(element.GetName());
				}
			}
			int number = 1;
			while (names.Contains(tool.ToString() + number))
			{
				number++;
			}
			return tool.ToString() + number;
		}

		private static ShapeKind KindOf(DesignTool tool)
		{
			return tool == DesignTool.Auxiliary || tool == DesignTool.Flow ? ShapeKind.Ellipse : ShapeKind.Rectangle;
		}

		private static double WidthOf(DesignTool tool)
		{
			switch (tool)
			{
				case DesignTool.Flow:
					return 20;
				case DesignTool.Auxiliary:
					return 40;
				case DesignTool.Graph:
					return 160;
				case DesignTool.Text:
					return 80;
				default:
					return 60;
			}
		}

		private static double HeightOf(DesignTool tool)
		{
			switch (tool)
			{
				case DesignTool.Flow:
					return 20;
				case DesignTool.Graph:
					return 120;
				case DesignTool.Text:
					return 24;
				default:
					return 40;
			}
		}

		/// <summary>
		/// Draws the shape of the element and its name over it, centred in the frame.
		/// </summary>
		private sealed class LabelledContent : FSharpFunc<Canvas, IDisposable>
		{
			private readonly DesignElement owner;
			private readonly FSharpFunc<Canvas, IDisposable> shape;

			public LabelledContent(DesignElement owner, FSharpFunc<Canvas, IDisposable> shape)
			{
				this.owner = owner;
				this.shape = shape;
			}

			public override IDisposable Invoke(Canvas canvas)
			{
				return new Label(owner, canvas, shape.Invoke(canvas));
			}
		}

		private sealed class Label : IDisposable
		{
			private readonly DesignElement owner;
			private readonly Canvas canvas;
			private readonly IDisposable shape;
			private readonly IDisposable bounds;
			private readonly TextBlock text = new TextBlock();

			public Label(DesignElement owner, Canvas canvas, IDisposable shape)
			{
				this.owner = owner;
				this.canvas = canvas;
				this.shape = shape;
				text.Foreground = Brushes.Black;
				text.TextAlignment = TextAlignment.Center;
				text.IsHitTestVisible = false;
				Place();
				canvas.Children.Add(text);
				if (owner.graph != null)
				{
					owner.graph.SetCanvas(canvas);
				}
				bounds = owner.Frame.BoundsChanged().Subscribe(new Observer(this));
				owner.AddNameChanged(OnNameChanged);
			}

			public void Place()
			{
				owner.PlaceGraph();
				FrameModel frame = owner.Frame;
				text.Text = owner.name;
				text.Width = Math.Max(frame.Width(), 80);
				Canvas.SetLeft(text, frame.Left() + 0.5 * frame.Width() - 0.5 * text.Width);
				Canvas.SetTop(text, owner.tool == DesignTool.Text ? frame.Top() + 4 : frame.Top() + frame.Height() + 2);
			}

			private void OnNameChanged(object sender, EventArgs e)
			{
				Place();
			}

			public void Dispose()
			{
				owner.RemoveNameChanged(OnNameChanged);
				bounds.Dispose();
				if (owner.graph != null)
				{
					owner.graph.SetCanvas(null);
				}
				canvas.Children.Remove(text);
				shape.Dispose();
			}

			private sealed class Observer : IObserver<EventArgs>
			{
				private readonly Label label;

				public Observer(Label label)
				{
					this.label = label;
				}

				public void OnNext(EventArgs value)
				{
					label.Place();
				}

				public void OnError(Exception error)
				{
				}

				public void OnCompleted()
				{
				}
			}
		}
	}
}
