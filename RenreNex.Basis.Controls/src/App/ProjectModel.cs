using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using App.Selection;
using Collections;

namespace App
{
	/// <summary>
	/// The document of a project: its pages, the equations that answer to its elements, the
	/// modules it names, and the history of its changes. It is written to and read from the XML
	/// of a .qualeto file.
	/// </summary>
	public class ProjectModel
	{
		private const string defaultName = "Model";
		private const string rootElement = "project";
		private const string pagesElement = "pages";
		private const string pageElement = "page";
		private const string elementElement = "element";
		private const string linkElement = "link";
		private const string modulesElement = "modules";
		private const string moduleElement = "module";
		private const string builtinElement = "builtin";
		private const string nameAttribute = "name";
		private const string shownAttribute = "shown";
		private const string specsElement = "specs";
		private const string queueElement = "queue";
		private const string subdomainsElement = "subdomains";

		private readonly DiagramList pages;
		private readonly ProjectInfo info;
		private readonly ProjectHistory history;
		private readonly ItemList<DiagramItem> equations = new ItemList<DiagramItem>();
		private readonly List<string> requestedObjects = new List<string>();
		private readonly List<string> builtinObjects = new List<string>();
		private SimulationSpecs specs = new SimulationSpecs();
		private SimulationQueue queue = new SimulationQueue();
		private readonly global::Model.SubdomainCollection subdomains = new global::Model.SubdomainCollection(new global::Model.SubdomainTemplate());
		private global::Model.Subdomain simulatedSubdomain;
		private EventHandler<ModelChangedArgs> modelChanged;

		public ProjectModel()
		{
			pages = new DiagramList(defaultName);
			info = new ProjectInfo(pages.GetName());
			history = new ProjectHistory(this);
			pages.GetName().AddChanged(OnNameChanged);
		}

		/// <summary>
		/// The name and the title of the project.
		/// </summary>
		public ProjectInfo Info()
		{
			return info;
		}

		/// <summary>
		/// The recorder of the changes that can be undone.
		/// </summary>
		public ProjectHistory History()
		{
			return history;
		}

		/// <summary>
		/// The equations of the elements, in the order they were made.
		/// </summary>
		public ItemList<DiagramItem> RespondingEquations()
		{
			return equations;
		}

		/// <summary>
		/// The pages of the project; the list's own name is the name of the project.
		/// </summary>
		public DiagramList LibraryObjects()
		{
			return pages;
		}

		/// <summary>
		/// The names of the external modules (libraries and functions) the project uses.
		/// </summary>
		public List<string> RequestedObjects()
		{
			return requestedObjects;
		}

		/// <summary>
		/// The names of the modules that come with the program.
		/// </summary>
		public List<string> BuiltinObjects()
		{
			return builtinObjects;
		}

		/// <summary>
		/// The specs of the project's simulation.
		/// </summary>
		public SimulationSpecs Specs()
		{
			return specs;
		}

		/// <summary>
		/// How the runs of the project's simulation are queued.
		/// </summary>
		public SimulationQueue Queue()
		{
			return queue;
		}

		/// <summary>
		/// The subdomains of the project: the parts of the model that can be simulated alone.
		/// </summary>
		public global::Model.SubdomainCollection Subdomains()
		{
			return subdomains;
		}

		/// <summary>
		/// The subdomain chosen to be simulated, or null for the entire model.
		/// </summary>
		public global::Model.Subdomain SimulatedSubdomain()
		{
			return subdomains.IndexOf(simulatedSubdomain) < 0 ? null : simulatedSubdomain;
		}

		public void SetSimulatedSubdomain(global::Model.Subdomain value)
		{
			simulatedSubdomain = value;
		}

		/// <summary>
		/// The subdomains written as XML, or an empty text when there are none.
		/// </summary>
		public string SubdomainsXml()
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			using (XmlWriter writer = XmlWriter.Create(text, settings))
			{
				subdomains.WriteXml(writer);
			}
			return text.ToString();
		}

		/// <summary>
		/// Takes the subdomains written by SubdomainsXml in place of the project's.
		/// </summary>
		public void SetSubdomainsXml(string xml)
		{
			for (int i = subdomains.Count - 1; i >= 0; i--)
			{
				subdomains.GetSubdomain(i).Deactivate();
				subdomains.RemoveAt(i);
			}
			if (xml.Length > 0)
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.IgnoreComments = true;
				settings.IgnoreWhitespace = true;
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
				{
					reader.MoveToContent();
					subdomains.ReadXml(reader);
				}
			}
			history.OnSubdomainsSet();
		}

		/// <summary>
		/// Gives the simulation the specs and the queue of a new project.
		/// </summary>
		public void ResetSimulation()
		{
			SetSimulation(new SimulationSpecs(), new SimulationQueue());
		}

		/// <summary>
		/// Gives the simulation other specs and another queue.
		/// </summary>
		public void SetSimulation(SimulationSpecs specs, SimulationQueue queue)
		{
			this.specs = specs;
			this.queue = queue;
			history.OnSimulationSet(specs, queue);
		}

		/// <summary>
		/// The model of the project's pages as the translator takes it: the start and stop times,
		/// the time, the step and the run count of its simulation, then each variable placed on a
		/// page, named as its element and given as a result by its equation. A stock integrates
		/// its inflows less its outflows (the flows linked to it and from it) from its equation,
		/// its initial value; a conveyor stock conveys its inflows over the transit time its
		/// equation gives, and a flow of the kind outflow, overflow or leakflow out of it is its
		/// outflow, overflow or leakage. Each unit defined here has its priority raised, so the
		/// modelling system keeps it and what it uses when it drops the units that nothing uses. A
		/// variable whose equation cannot be read stays without one, so the model is not resolved.
		/// </summary>
		public global::App.Expressions.Domain CreateDomain()
		{
			global::App.Expressions.Domain domain = new global::App.Expressions.ModelingSystem().GetOpenedView();
			global::ModelGraph.ITermCollection units = domain.GetClosedView().Children();
			Define(units, global::ModelGraph.ResourceStrings.FirstString, global::ModelGraph.Status.Value1, global::CodeDomAdapters.Expression.LiftDouble(specs.StartTime));
			Define(units, global::ModelGraph.ResourceStrings.SecondString, global::ModelGraph.Status.Value1, global::CodeDomAdapters.Expression.LiftDouble(specs.StopTime));
			Define(units, global::ModelGraph.ResourceStrings.ThirdString, global::ModelGraph.Status.Value4, new global::ComputeNodes.TimeBlock());
			Define(units, global::ModelGraph.ResourceStrings.FourthString, global::ModelGraph.Status.Value1, global::CodeDomAdapters.Expression.LiftDouble(specs.DTime));
			Define(units, global::ModelGraph.ResourceStrings.SeventhString, global::ModelGraph.Status.Value1, global::CodeDomAdapters.Expression.LiftInt32(queue.RunCount));
			for (int i = 0; i < pages.Count; i++)
			{
				global::Documents.Document page = pages.GetItem(i).GetDocument();
				foreach (global::Documents.EntryBase entry in page.Entries())
				{
					RenreNex.UI.Documents.DesignElement element = entry as RenreNex.UI.Documents.DesignElement;
					if (element == null || element.GetEquation() == null)
					{
						continue;
					}
					global::ModelGraph.DataUnit unit = units.Find(element.GetName());
					global::CodeDomAdapters.Expression value = element.Tool == RenreNex.UI.Documents.DesignTool.Flow ? Conveyed(page, element) : null;
					try
					{
						value = value ?? global::Core.EquationBinder.Bind(global::Core.EquationParser.Parse(element.GetEquation().GetEquation()));
					}
					catch (global::Core.ErrorBase)
					{
						continue;
					}
					if (element.Tool == RenreNex.UI.Documents.DesignTool.Stock && element.GetStock().StockType() == global::Abstractions.Scale.Conveyer)
					{
						value = global::CodeDomAdapters.Expression.Convolve(Flows(page, element, true), value);
					}
					else if (element.Tool == RenreNex.UI.Documents.DesignTool.Stock)
					{
						value = new global::App.Facility.IntegrateExpression(Flows(page, element, true) - Flows(page, element, false), value);
					}
					unit.SetValue(new global::App.Blocks.ResultComputation(value));
					unit.SetPriority(unit.GetPriority() + 1);
				}
			}
			return domain;
		}

		private static void Define(global::ModelGraph.ITermCollection units, string name, global::ModelGraph.Status level, global::CodeDomAdapters.CodeGenerator value)
		{
			global::ModelGraph.DataUnit unit = units.Find(name);
			unit.SetCategory(level);
			unit.SetValue(value);
			unit.SetPriority(unit.GetPriority() + 1);
		}

		/// <summary>
		/// What a flow of the kind outflow, overflow or leakflow takes from the conveyor stock it
		/// flows out of on its page: the conveyor's outflow, overflow or leakage; null for a flow of
		/// no kind or out of no conveyor, which keeps its own equation.
		/// </summary>
		private static global::CodeDomAdapters.Expression Conveyed(global::Documents.Document page, RenreNex.UI.Documents.DesignElement flow)
		{
			foreach (global::Documents.EntryBase entry in page.Entries())
			{
				RenreNex.UI.Documents.DesignLink link = entry as RenreNex.UI.Documents.DesignLink;
				if (link != null && link.Tool == RenreNex.UI.Documents.DesignTool.Link && link.To == flow && link.From.Tool == RenreNex.UI.Documents.DesignTool.Stock && link.From.GetStock().StockType() == global::Abstractions.Scale.Conveyer)
				{
					global::CodeDomAdapters.Expression conveyor = global::CodeDomAdapters.Expression.Reference(link.From.GetName());
					switch (flow.GetFlow().Position)
					{
						case global::Domain.TextAlignment2.Middle:
							return global::CodeDomAdapters.Expression.OptionDelta(conveyor);
						case global::Domain.TextAlignment2.Bottom:
							return global::CodeDomAdapters.Expression.OptionGamma(conveyor);
						case global::Domain.TextAlignment2.Baseline:
							return global::CodeDomAdapters.Expression.OptionVega(conveyor);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The sum of the flows linked to the stock on its page (inflows), or from it (outflows).
		/// </summary>
		private static global::CodeDomAdapters.Expression Flows(global::Documents.Document page, RenreNex.UI.Documents.DesignElement stock, bool inflows)
		{
			global::CodeDomAdapters.Expression sum = null;
			foreach (global::Documents.EntryBase entry in page.Entries())
			{
				RenreNex.UI.Documents.DesignLink link = entry as RenreNex.UI.Documents.DesignLink;
				if (link == null || link.Tool != RenreNex.UI.Documents.DesignTool.Link)
				{
					continue;
				}
				RenreNex.UI.Documents.DesignElement flow = inflows ? link.From : link.To;
				if ((inflows ? link.To : link.From) == stock && flow.Tool == RenreNex.UI.Documents.DesignTool.Flow)
				{
					global::CodeDomAdapters.Expression reference = global::CodeDomAdapters.Expression.Reference(flow.GetName());
					sum = sum == null ? reference : sum + reference;
				}
			}
			return sum ?? global::CodeDomAdapters.Expression.LiftDouble(0.0);
		}

		/// <summary>
		/// The title of the project.
		/// </summary>
		public string Title
		{
			get
			{
				return info.Title();
			}
		}

		/// <summary>
		/// Whether the project is one of the models that come with the program.
		/// </summary>
		public bool IsBuiltin()
		{
			return false;
		}

		public void AddModelChanged(EventHandler<ModelChangedArgs> handler)
		{
			modelChanged += handler;
		}

		public void RemoveModelChanged(EventHandler<ModelChangedArgs> handler)
		{
			modelChanged -= handler;
		}

		/// <summary>
		/// Writes the project as XML and returns the number of bytes written. The external
		/// modules are written only when asked for; hasExternalModules tells that some were left
		/// out.
		/// </summary>
		public long SaveToStream(Stream stream, bool containsExternalFiles, out bool hasExternalModules)
		{
			long start = stream.Position;
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.CloseOutput = false;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement(rootElement);
				writer.WriteAttributeString(nameAttribute, pages.GetName().GetText());
				writer.WriteStartElement(pagesElement);
				for (int i = 0; i < pages.Count; i++)
				{
					DiagramList page = pages.GetItem(i);
					writer.WriteStartElement(pageElement);
					writer.WriteAttributeString(nameAttribute, page.GetName().GetText());
					writer.WriteAttributeString(shownAttribute, XmlConvert.ToString(page.IsShown()));
					foreach (Documents.EntryBase entry in page.GetDocument().Entries())
					{
						RenreNex.UI.Documents.DesignElement element = entry as RenreNex.UI.Documents.DesignElement;
						if (element != null && !element.IsPending())
						{
							element.WriteXml(writer, elementElement);
						}
					}
					// The links of a stock's flows are read back in the order of its flows.
					foreach (RenreNex.UI.Documents.DesignLink link in page.GetDocument().Entries().OfType<RenreNex.UI.Documents.DesignLink>().OrderBy(link => link.FlowIndex()))
					{
						link.WriteXml(writer, linkElement);
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteStartElement(specsElement);
				writer.WriteAttributeString("start", XmlConvert.ToString(specs.StartTime));
				writer.WriteAttributeString("stop", XmlConvert.ToString(specs.StopTime));
				writer.WriteAttributeString("dt", XmlConvert.ToString(specs.DTime));
				writer.WriteAttributeString("method", specs.Method.ToString());
				writer.WriteAttributeString("randomness", specs.Randomness.ToString());
				writer.WriteAttributeString("seed", XmlConvert.ToString(specs.RandomSeed));
				writer.WriteAttributeString("runs", XmlConvert.ToString(specs.RunCount));
				writer.WriteEndElement();
				writer.WriteStartElement(queueElement);
				writer.WriteAttributeString("runs", XmlConvert.ToString(queue.RunCount));
				writer.WriteAttributeString("logging", XmlConvert.ToString(queue.IsLogging));
				writer.WriteAttributeString("period", XmlConvert.ToString(queue.TimePeriod));
				writer.WriteAttributeString("logged", XmlConvert.ToString(queue.SpecsLoggingMaxCount));
				writer.WriteEndElement();
				subdomains.WriteXml(writer);
				writer.WriteStartElement(modulesElement);
				if (containsExternalFiles)
				{
					foreach (string module in requestedObjects)
					{
						writer.WriteElementString(moduleElement, module);
					}
				}
				foreach (string module in builtinObjects)
				{
					writer.WriteElementString(builtinElement, module);
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			hasExternalModules = !containsExternalFiles && requestedObjects.Count > 0;
			return stream.Position - start;
		}

		/// <summary>
		/// Reads a project written by SaveToStream into this one, which must be empty.
		/// </summary>
		public void OpenFromStream(Stream stream)
		{
			XmlDocument document = new XmlDocument();
			document.Load(stream);
			XmlElement root = document.DocumentElement;
			if (root == null || root.Name != rootElement)
			{
				throw new InvalidDataException();
			}
			history.Listeners().Handlers().Disable();
			try
			{
				pages.GetName().SetText(root.GetAttribute(nameAttribute));
				foreach (XmlNode node in root.ChildNodes)
				{
					if (node.Name == pagesElement)
					{
						foreach (XmlNode pageNode in node.ChildNodes)
						{
							XmlElement pageElementNode = pageNode as XmlElement;
							if (pageElementNode != null && pageElementNode.Name == pageElement)
							{
								DiagramList page = new DiagramList(pageElementNode.GetAttribute(nameAttribute));
								page.SetShown(pageElementNode.GetAttribute(shownAttribute) != XmlConvert.ToString(false));
								page.IsConfirmed = true;
								Dictionary<string, RenreNex.UI.Documents.DesignElement> elements = new Dictionary<string, RenreNex.UI.Documents.DesignElement>();
								foreach (XmlNode elementNode in pageElementNode.ChildNodes)
								{
									if (elementNode.Name == elementElement)
									{
										RenreNex.UI.Documents.DesignElement element = RenreNex.UI.Documents.DesignElement.ReadXml((XmlElement)elementNode);
										page.GetDocument().Entries().Add(element);
										element.Complete();
										elements[element.GetName()] = element;
									}
									else if (elementNode.Name == linkElement)
									{
										XmlElement linkNode = (XmlElement)elementNode;
										RenreNex.UI.Documents.DesignElement from;
										RenreNex.UI.Documents.DesignElement to;
										if (elements.TryGetValue(linkNode.GetAttribute("from"), out from) && elements.TryGetValue(linkNode.GetAttribute("to"), out to))
										{
											RenreNex.UI.Documents.DesignLink link = new RenreNex.UI.Documents.DesignLink(Enum.Parse<RenreNex.UI.Documents.DesignTool>(linkNode.GetAttribute("kind")), from, to);
											page.GetDocument().Entries().Add(link);
											link.Complete();
										}
									}
								}
								foreach (RenreNex.UI.Documents.DesignElement element in elements.Values)
								{
									element.ResolvePlotted(elements);
								}
								pages.Add(page);
							}
						}
					}
					else if (node.Name == specsElement)
					{
						XmlElement element = (XmlElement)node;
						SimulationSpecs specs = new SimulationSpecs();
						specs.StartTime = XmlConvert.ToDouble(element.GetAttribute("start"));
						specs.StopTime = XmlConvert.ToDouble(element.GetAttribute("stop"));
						specs.DTime = XmlConvert.ToDouble(element.GetAttribute("dt"));
						specs.Method = Enum.Parse<ViewState>(element.GetAttribute("method"));
						specs.Randomness = Enum.Parse<PriorityLevel>(element.GetAttribute("randomness"));
						specs.RandomSeed = XmlConvert.ToInt32(element.GetAttribute("seed"));
						specs.RunCount = XmlConvert.ToInt32(element.GetAttribute("runs"));
						SetSimulation(specs, queue);
					}
					else if (node.Name == queueElement)
					{
						XmlElement element = (XmlElement)node;
						SimulationQueue queue = new SimulationQueue();
						queue.RunCount = XmlConvert.ToInt32(element.GetAttribute("runs"));
						queue.IsLogging = XmlConvert.ToBoolean(element.GetAttribute("logging"));
						queue.TimePeriod = XmlConvert.ToDouble(element.GetAttribute("period"));
						queue.SpecsLoggingMaxCount = XmlConvert.ToInt32(element.GetAttribute("logged"));
						SetSimulation(specs, queue);
					}
					else if (node.Name == subdomainsElement)
					{
						SetSubdomainsXml(node.OuterXml);
					}
					else if (node.Name == modulesElement)
					{
						foreach (XmlNode moduleNode in node.ChildNodes)
						{
							if (moduleNode.Name == moduleElement)
							{
								requestedObjects.Add(moduleNode.InnerText);
							}
							else if (moduleNode.Name == builtinElement)
							{
								builtinObjects.Add(moduleNode.InnerText);
							}
						}
					}
				}
			}
			finally
			{
				history.Listeners().Handlers().Enable();
			}
		}

		private void OnNameChanged(object sender, EventArgs e)
		{
			modelChanged?.Invoke(this, new ModelChangedArgs(this));
		}
	}

	/// <summary>
	/// The name of a project and the title made of it.
	/// </summary>
	public class ProjectInfo
	{
		private readonly DiagramInfo name;

		public ProjectInfo(DiagramInfo name)
		{
			this.name = name;
		}

		public string Name()
		{
			return name.GetText();
		}

		public string Title()
		{
			return name.GetTitle();
		}
	}

	/// <summary>
	/// A list of items read by index.
	/// </summary>
	public class ItemList<T> : List<T>
	{
		public T Get(int index)
		{
			return this[index];
		}
	}
}
