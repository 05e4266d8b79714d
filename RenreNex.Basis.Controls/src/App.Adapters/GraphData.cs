/*
 * Holds one set of plotted points, as parallel x, y and row-id arrays, together with the plot
 * settings copied from a PlotModel when it is built, and turns it into text or XML and back. Both
 * public constructors copy Bounds, Table, Steps, Tolerance and Selection from the model; ReadXml
 * fills a fresh PlotModel and three ArrayLists from child elements, then hands them to the
 * collection constructor. Each setting is compared with its PlotModel default, so WriteXml and
 * ToGraphString emit only values that differ, and values left out come back as defaults on
 * reading. String forms and collection wrappers are built on first request and cached in fields.
 */
namespace App.Adapters
{
	public class GraphData
	{
		/// <summary>
		/// Backs the static Empty instance: it has no points, so IsEmpty is true, and it has every
		/// setting at its PlotModel default and no template, so WriteXml writes nothing and
		/// ToGraphString returns null for it.
		/// </summary>
		private GraphData()
		{
			xs = null;
			ys = null;
			rows = null;
			bounds = PlotModel.DefaultBounds;
			graphType = PlotModel.DefaultTable;
			cardinality = PlotModel.DefaultSteps;
			epsilon = PlotModel.DefaultTolerance;
			template = null;
		}

		/// <summary>
		/// Keeps the three arrays as given, without copying them. When rowIds is null, x and y must
		/// also be null; otherwise all three must have the same length, checked with Trace.Assert,
		/// because index i in each array describes the same point.
		/// </summary>
		public GraphData(PlotModel model, double[] x, double[] y, int[] rowIds)
		{
			if (rowIds == null)
			{
				global::System.Diagnostics.Trace.Assert(x == null, "x == null");
				global::System.Diagnostics.Trace.Assert(y == null, "y == null");
			}
			else
			{
				global::System.Diagnostics.Trace.Assert(x.Length == rowIds.Length, "x.Length == rows.Length");
				global::System.Diagnostics.Trace.Assert(y.Length == rowIds.Length, "y.Length == rows.Length");
			}
			xs = x;
			ys = y;
			rows = rowIds;
			bounds = model.Bounds;
			graphType = model.Table;
			cardinality = model.Steps;
			epsilon = model.Tolerance;
			template = model.Selection;
		}

		/// <summary>
		/// Copies the collections into new arrays, so their CopyTo must yield values that fit
		/// double or int; ReadXml passes ArrayLists of boxed doubles and ints. Zero rows leave all
		/// three arrays null rather than empty, and IsEmpty is true either way.
		/// </summary>
		public GraphData(PlotModel model, global::System.Collections.ICollection xColl, global::System.Collections.ICollection yColl, global::System.Collections.ICollection rowColl)
		{
			global::System.Diagnostics.Trace.Assert(xColl.Count == rowColl.Count, "xcoll.Count == rowcoll.Count");
			global::System.Diagnostics.Trace.Assert(yColl.Count == rowColl.Count, "ycoll.Count == rowcoll.Count");
			if (rowColl.Count > 0)
			{
				xs = new double[xColl.Count];
				ys = new double[yColl.Count];
				rows = new int[rowColl.Count];
				xColl.CopyTo(xs, 0);
				yColl.CopyTo(ys, 0);
				rowColl.CopyTo(rows, 0);
			}
			else
			{
				xs = null;
				ys = null;
				rows = null;
			}
			bounds = model.Bounds;
			graphType = model.Table;
			cardinality = model.Steps;
			epsilon = model.Tolerance;
			template = model.Selection;
		}

		/// <summary>
		/// Builds the point list once and caches it in text. Empty data gives an empty string,
		/// Linear gives the FormatPoints output unchanged and Step wraps it as "step (...)". Any
		/// other graph type throws InvalidOperationException, and because nothing is cached in that
		/// case, it throws again on every call.
		/// </summary>
		public override string ToString()
		{
			if (text == null)
			{
				if (IsEmpty())
				{
					text = "";
				}
				else
				{
					if (graphType == Alignment.Linear)
					{
						text = global::App.Controls.ScopeNode.FormatPoints(xs, ys);
					}
					else
					{
						if (graphType == Alignment.Step)
						{
							text = "step (" + global::App.Controls.ScopeNode.FormatPoints(xs, ys) + ")";
						}
						else
						{
							throw new global::System.InvalidOperationException();
						}
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Works like ToString but passes 64 to FormatPoints and caches its result in detailedText.
		/// It throws in the same case.
		/// </summary>
		public virtual string ToDetailedString()
		{
			if (detailedText == null)
			{
				if (IsEmpty())
				{
					detailedText = "";
				}
				else
				{
					if (graphType == Alignment.Linear)
					{
						detailedText = global::App.Controls.ScopeNode.FormatPoints(xs, ys, 64);
					}
					else
					{
						if (graphType == Alignment.Step)
						{
							detailedText = "step (" + global::App.Controls.ScopeNode.FormatPoints(xs, ys, 64) + ")";
						}
						else
						{
							throw new global::System.InvalidOperationException();
						}
					}
				}
			}
			return detailedText;
		}

		/// <summary>
		/// True when there are no x values. Both constructors leave xs null when there are no
		/// points, and the array constructor can also receive a zero-length array.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool IsEmpty()
		{
			return (xs == null || xs.Length == 0);
		}

		/// <summary>
		/// The Min and Max accessors read the stored bounds: X runs from GetX to GetRight, and Y
		/// runs from GetY to GetBottom.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public double MinX()
		{
			return bounds.GetX();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double MaxX()
		{
			return bounds.GetRight();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double MinY()
		{
			return bounds.GetY();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double MaxY()
		{
			return bounds.GetBottom();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::App.Core.RectangleD Bounds()
		{
			return bounds;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public Alignment GraphType()
		{
			return graphType;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public int Cardinality()
		{
			return cardinality;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public double Epsilon()
		{
			return epsilon;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public TemplateKey Template()
		{
			return template;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public IndexedCollectionBase XCollection()
		{
			// Wraps xs on the first call and returns the same wrapper afterwards; a null xs is
			// passed to the wrapper unchanged.
			if (xCollection == null)
			{
				xCollection = new global::Wrappers.DoubleArrayCollection(xs);
			}
			return xCollection;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public IndexedCollectionBase YCollection()
		{
			if (yCollection == null)
			{
				yCollection = new global::Wrappers.DoubleArrayCollection(ys);
			}
			return yCollection;
		}

		/// <summary>
		/// Returns the row ids, wrapped once in an IntArrayCollection; when rows is null the
		/// wrapper reports a Count of 0.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public IndexedCollectionBase2 Formatting()
		{
			if (rowCollection == null)
			{
				rowCollection = new global::Wrappers.IntArrayCollection(rows);
			}
			return rowCollection;
		}

		/// <summary>
		/// Writes nothing at all when every setting equals its PlotModel default and there is
		/// neither a template nor any point. Otherwise the children come in the order bounds, type,
		/// template, data, each only when needed; ReadXml matches them regardless of order.
		/// </summary>
		public virtual void WriteXml(global::System.Xml.XmlWriter writer, global::Hosting.ResourceSet resources, string elementName)
		{
			var hasBounds = bounds != PlotModel.DefaultBounds;
			var hasType = graphType != PlotModel.DefaultTable;
			var hasCardinality = cardinality != PlotModel.DefaultSteps;
			var hasEpsilon = epsilon != PlotModel.DefaultTolerance;
			// A data element is also needed when only card or epsilon differ, so those values
			// survive a round trip even with no points.
			var hasData = hasCardinality || hasEpsilon || !IsEmpty();
			var hasTemplate = template != null;
			if (hasBounds || hasType || hasData || hasTemplate)
			{
				writer.WriteStartElement(elementName);
				if (hasBounds)
				{
					writer.WriteStartElement("bounds");
					writer.WriteElementString("p", global::App.Core.GeometryCodec.PointToText(bounds.GetLocation()));
					writer.WriteElementString("dp", global::App.Core.GeometryCodec.SizeToText(bounds.GetSize()));
					writer.WriteEndElement();
				}
				if (hasType)
				{
					writer.WriteElementString("type", TableTypeConverter.ToDisplayName(graphType));
				}
				if (hasTemplate)
				{
					// A template that is also listed in resources.Templates is written as a
					// 1-based reference: a match at list index 0 becomes template-id 1, which
					// ReadTemplateRef turns back into index 0. Otherwise the format and content
					// are written inline.
					int templateIndex = resources.Templates.IndexOf(template);
					if (templateIndex >= 0)
					{
						writer.WriteStartElement("ref-template");
						writer.WriteAttributeString("template-id", global::System.Xml.XmlConvert.ToString(1 + templateIndex));
						writer.WriteEndElement();
					}
					else
					{
						writer.WriteStartElement("template");
						writer.WriteAttributeString("format", template.Format);
						writer.WriteString(template.Content);
						writer.WriteEndElement();
					}
				}
				if (hasData)
				{
					writer.WriteStartElement("data");
					if (hasCardinality)
					{
						writer.WriteAttributeString("card", global::System.Xml.XmlConvert.ToString(cardinality));
					}
					if (hasEpsilon)
					{
						writer.WriteAttributeString("epsilon", global::System.Xml.XmlConvert.ToString(epsilon));
					}
					if (!IsEmpty())
					{
						// Each point becomes one p element whose id attribute is the row id and
						// whose text is the x,y pair encoded by GeometryCodec. This indexes rows
						// with every index of xs.
						for (var index = 0; index < xs.Length; index++)
						{
							writer.WriteStartElement("p");
							writer.WriteAttributeString("id", global::System.Xml.XmlConvert.ToString(rows[index]));
							writer.WriteString(global::App.Core.GeometryCodec.PointToText(new global::App.Core.PointD(xs[index], ys[index])));
							writer.WriteEndElement();
						}
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Same layout as the overload above, except that a template is always written inline
		/// because there is no resource list to refer to.
		/// </summary>
		public virtual void WriteXml(global::System.Xml.XmlWriter writer, string elementName)
		{
			var hasBounds = bounds != PlotModel.DefaultBounds;
			var hasType = graphType != PlotModel.DefaultTable;
			var hasCardinality = cardinality != PlotModel.DefaultSteps;
			var hasEpsilon = epsilon != PlotModel.DefaultTolerance;
			var hasData = hasCardinality || hasEpsilon || !IsEmpty();
			var hasTemplate = template != null;
			if (hasBounds || hasType || hasData || hasTemplate)
			{
				writer.WriteStartElement(elementName);
				if (hasBounds)
				{
					writer.WriteStartElement("bounds");
					writer.WriteElementString("p", global::App.Core.GeometryCodec.PointToText(bounds.GetLocation()));
					writer.WriteElementString("dp", global::App.Core.GeometryCodec.SizeToText(bounds.GetSize()));
					writer.WriteEndElement();
				}
				if (hasType)
				{
					writer.WriteElementString("type", TableTypeConverter.ToDisplayName(graphType));
				}
				if (hasTemplate)
				{
					writer.WriteStartElement("template");
					writer.WriteAttributeString("format", template.Format);
					writer.WriteString(template.Content);
					writer.WriteEndElement();
				}
				if (hasData)
				{
					writer.WriteStartElement("data");
					if (hasCardinality)
					{
						writer.WriteAttributeString("card", global::System.Xml.XmlConvert.ToString(cardinality));
					}
					if (hasEpsilon)
					{
						writer.WriteAttributeString("epsilon", global::System.Xml.XmlConvert.ToString(epsilon));
					}
					if (!IsEmpty())
					{
						for (var index = 0; index < xs.Length; index++)
						{
							writer.WriteStartElement("p");
							writer.WriteAttributeString("id", global::System.Xml.XmlConvert.ToString(rows[index]));
							writer.WriteString(global::App.Core.GeometryCodec.PointToText(new global::App.Core.PointD(xs[index], ys[index])));
							writer.WriteEndElement();
						}
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		public static GraphData ReadXml(global::System.Xml.XmlReader reader, global::Hosting.ResourceSet resources, string elementName)
		{
			// Returns null when the reader is not on a start element named elementName, and also
			// when that element is empty, so an empty element does not give back Empty. Otherwise
			// it reads direct children until the reader leaves the element, sets the matching
			// PlotModel fields and builds the result from the collected points.
			if (reader.IsStartElement(elementName))
			{
				if (!reader.IsEmptyElement)
				{
					var model = new PlotModel();
					global::System.Collections.IList xList = new global::System.Collections.ArrayList();
					global::System.Collections.IList yList = new global::System.Collections.ArrayList();
					global::System.Collections.IList rowList = new global::System.Collections.ArrayList();
					var boundsRead = false;
					var typeRead = false;
					var templateRead = false;
					var dataRead = false;
					var depth = reader.Depth;
					while (reader.Read())
					{
						// A depth at or below the start element's own depth means the reader has
						// reached its end tag.
						if (!(reader.Depth > depth))
						{
							break;
						}
						// Only direct children are matched, and nested reads consume deeper nodes.
						// Each kind is taken once, so a second bounds, type or data child is
						// ignored.
						if (reader.Depth == 1 + depth)
						{
							if (!boundsRead && reader.IsStartElement("bounds"))
							{
								model.Bounds = ReadBounds(reader);
								boundsRead = true;
							}
							if (!typeRead && reader.IsStartElement("type"))
							{
								model.Table = TableTypeConverter.FromDisplayName(reader.ReadString());
								typeRead = true;
							}
							// ref-template and template share one flag, so whichever child comes
							// first sets Selection.
							if (!templateRead && reader.IsStartElement("ref-template"))
							{
								model.Selection = ReadTemplateRef(reader, resources.Templates);
								templateRead = true;
							}
							if (!templateRead && reader.IsStartElement("template"))
							{
								model.Selection = ReadTemplate(reader);
								templateRead = true;
							}
							if (!dataRead && reader.IsStartElement("data"))
							{
								// A missing card or epsilon attribute leaves the PlotModel default
								// in place; a present one is parsed with XmlConvert, which throws
								// on malformed text.
								var cardText = reader.GetAttribute("card");
								var epsilonText = reader.GetAttribute("epsilon");
								if (cardText != null)
								{
									model.Steps = global::System.Xml.XmlConvert.ToInt32(cardText);
								}
								if (epsilonText != null)
								{
									model.Tolerance = global::System.Xml.XmlConvert.ToDouble(epsilonText);
								}
								ReadPoints(reader, xList, yList, rowList);
								dataRead = true;
							}
						}
					}
					return new GraphData(model, xList, yList, rowList);
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same as the overload above but without resources, so a ref-template child matches
		/// nothing and the model keeps its default Selection.
		/// </summary>
		public static GraphData ReadXml(global::System.Xml.XmlReader reader, string elementName)
		{
			if (reader.IsStartElement(elementName))
			{
				if (!reader.IsEmptyElement)
				{
					var model = new PlotModel();
					global::System.Collections.IList xList = new global::System.Collections.ArrayList();
					global::System.Collections.IList yList = new global::System.Collections.ArrayList();
					global::System.Collections.IList rowList = new global::System.Collections.ArrayList();
					var boundsRead = false;
					var typeRead = false;
					var templateRead = false;
					var dataRead = false;
					var depth = reader.Depth;
					while (reader.Read())
					{
						if (!(reader.Depth > depth))
						{
							break;
						}
						if (reader.Depth == 1 + depth)
						{
							if (!boundsRead && reader.IsStartElement("bounds"))
							{
								model.Bounds = ReadBounds(reader);
								boundsRead = true;
							}
							if (!typeRead && reader.IsStartElement("type"))
							{
								model.Table = TableTypeConverter.FromDisplayName(reader.ReadString());
								typeRead = true;
							}
							if (!templateRead && reader.IsStartElement("template"))
							{
								model.Selection = ReadTemplate(reader);
								templateRead = true;
							}
							if (!dataRead && reader.IsStartElement("data"))
							{
								var cardText = reader.GetAttribute("card");
								var epsilonText = reader.GetAttribute("epsilon");
								if (cardText != null)
								{
									model.Steps = global::System.Xml.XmlConvert.ToInt32(cardText);
								}
								if (epsilonText != null)
								{
									model.Tolerance = global::System.Xml.XmlConvert.ToDouble(epsilonText);
								}
								ReadPoints(reader, xList, yList, rowList);
								dataRead = true;
							}
						}
					}
					return new GraphData(model, xList, yList, rowList);
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		private static TemplateKey ReadTemplateRef(global::System.Xml.XmlReader reader, TemplateTable table)
		{
			// Turns the 1-based template-id back into a list index; for example, 3 reads entry 2
			// of Formats and Contents. An entry that is not a string comes back as null through
			// the as cast.
			var index = global::System.Xml.XmlConvert.ToInt32(reader.GetAttribute("template-id")) - 1;
			var format = table.Formats[index] as string;
			var content = table.Contents[index] as string;
			return new TemplateKey(format, content);
		}

		private static TemplateKey ReadTemplate(global::System.Xml.XmlReader reader)
		{
			// The format attribute is read before ReadString, because ReadString moves the reader
			// past the element's text.
			var format = reader.GetAttribute("format");
			var content = reader.ReadString();
			return new TemplateKey(format, content);
		}

		private static global::App.Core.RectangleD ReadBounds(global::System.Xml.XmlReader reader)
		{
			// Starts from PlotModel.DefaultBounds, then sets the location from the first p child
			// and the size from the first dp child; a child that is left out keeps the starting
			// value.
			global::App.Core.RectangleD result = PlotModel.DefaultBounds;
			if (!reader.IsEmptyElement)
			{
				var locationRead = false;
				var sizeRead = false;
				var depth = reader.Depth;
				while (reader.Read())
				{
					if (!(reader.Depth > depth))
					{
						break;
					}
					if (reader.Depth == 1 + depth)
					{
						if (!locationRead && reader.IsStartElement("p"))
						{
							result.SetLocation(global::App.Core.GeometryCodec.ParsePoint(reader.ReadString()));
							locationRead = true;
						}
						if (!sizeRead && reader.IsStartElement("dp"))
						{
							result.SetSize(global::App.Core.GeometryCodec.ParseSize(reader.ReadString()));
							sizeRead = true;
						}
					}
				}
			}
			return result;
		}

		private static void ReadPoints(global::System.Xml.XmlReader reader, global::System.Collections.IList xList, global::System.Collections.IList yList, global::System.Collections.IList rowList)
		{
			// Appends one entry to each of the three lists for every direct p child, so the lists
			// stay equal in length as the GraphData constructor requires. An empty data element
			// adds nothing, which leaves the result with null arrays.
			if (!reader.IsEmptyElement)
			{
				var depth = reader.Depth;
				while (reader.Read())
				{
					if (!(reader.Depth > depth))
					{
						break;
					}
					if (reader.Depth == 1 + depth && reader.IsStartElement("p"))
					{
						var id = global::System.Xml.XmlConvert.ToInt32(reader.GetAttribute("id"));
						global::App.Core.PointD point = global::App.Core.GeometryCodec.ParsePoint(reader.ReadString());
						xList.Add(point.GetX());
						yList.Add(point.GetY());
						rowList.Add(id);
					}
				}
			}
		}

		/// <summary>
		/// Builds a bracketed summary of the non-default settings and caches it. The range is
		/// always included once any of the four settings differs. If all four equal their defaults
		/// the result is null, and it is recomputed on each call. The template never appears in it.
		/// </summary>
		public string ToGraphString()
		{
			if (graphText == null)
			{
				var hasBounds = bounds != PlotModel.DefaultBounds;
				var hasType = graphType != PlotModel.DefaultTable;
				var hasCardinality = cardinality != PlotModel.DefaultSteps;
				var hasEpsilon = epsilon != PlotModel.DefaultTolerance;
				if (hasBounds || hasType || hasCardinality || hasEpsilon)
				{
					var builder = new global::System.Text.StringBuilder();
					builder.Append("[<graph (range=").Append(FormatRange(bounds));
					if (hasType) builder.Append(", type=").Append(TableTypeConverter.ToKeyName(graphType));
					if (hasCardinality) builder.Append(", card=").Append(FormatNumber(cardinality));
					if (hasEpsilon) builder.Append(", epsilon=").Append(FormatNumber(epsilon));
					builder.Append(")>]");
					graphText = builder.ToString();
				}
			}
			return graphText;
		}

		private static string FormatRange(global::App.Core.RectangleD range)
		{
			// Lists X from GetX to GetRight and Y from GetY to GetBottom; a rectangle with GetX 1,
			// GetRight 4, GetY 2 and GetBottom 6 prints as [1, 4]x[2, 6].
			return "[" + FormatNumber(range.GetX()) + ", " + FormatNumber(range.GetRight()) + "]x[" + FormatNumber(range.GetY()) + ", " + FormatNumber(range.GetBottom()) + "]";
		}

		private static string FormatNumber(double value)
		{
			// The invariant culture keeps "." as the decimal separator whatever the current
			// culture, so 0.5 always prints as 0.5.
			return global::System.Convert.ToString(value, global::System.Globalization.NumberFormatInfo.InvariantInfo);
		}

		private static string FormatNumber(int value)
		{
			return global::System.Convert.ToString(value, global::System.Globalization.NumberFormatInfo.InvariantInfo);
		}

		public static readonly GraphData Empty = new GraphData();
		private double[] xs;
		private double[] ys;
		private int[] rows;
		private global::App.Core.RectangleD bounds;
		private Alignment graphType;
		private int cardinality;
		private double epsilon;
		private TemplateKey template;
		/// <summary>
		/// Caches filled on first use by ToString, ToDetailedString, ToGraphString and the
		/// collection accessors; no member clears them.
		/// </summary>
		private string text;
		private string detailedText;
		private IndexedCollectionBase xCollection;
		private IndexedCollectionBase yCollection;
		private IndexedCollectionBase2 rowCollection;
		private string graphText;
	}
}
