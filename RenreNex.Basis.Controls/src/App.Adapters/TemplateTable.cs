using System;
using System.Collections;

namespace App.Adapters
{
    // Immutable items of this type to store a format-template pair
   	public sealed class TemplateKey
	{
		// create a new instance
		public TemplateKey (String format, String content)
		{
			this.Format = format;
			this.Content = content;
		}

		// string format
		public String Format { get; }

		// string template
		public String Content { get; }

		// whether the pair is the same as the specified one
		public bool Matches(TemplateKey other)
		{
			// Plain string comparison, so two null members count as equal.
			return other.Content == this.Content && other.Format == this.Format;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is TemplateKey))
			{
				return false;
			}
			// obj is known to be a TemplateKey here, so the cast cannot yield null.
			return this.Matches(obj as TemplateKey);
		}

		public override int GetHashCode()
		{
			// Throws if either Format or Content is null.
			return this.Format.GetHashCode() ^ this.Content.GetHashCode();
		}

		public static bool operator ==(TemplateKey x, TemplateKey y)
		{
			// Same reference, including both null, is equal before any member is touched.
			if (object.ReferenceEquals(x, y))
			{
				return true;
			}
			if (object.ReferenceEquals(x, null))
			{
				return false;
			}
			if (object.ReferenceEquals(y, null))
			{
				return false;
			}
			return x.Matches(y);
		}

		public static bool operator !=(TemplateKey x, TemplateKey y)
		{
			return !(x == y);
		}
	}

	// The items of this type are immutable copies of the corresponding objects
	public sealed class TemplateTable
	{
		// Create a new container with the initial 2 empty collections
		public TemplateTable() {
			this.formatList = new ArrayList();
			this.templateList = new ArrayList();
		}

		// Create a new container with the specified collections
		public TemplateTable(ArrayList formatList, ArrayList templateList)
		{
			this.formatList = formatList;
			this.templateList = templateList;
		}

		// Gets the list of formats
		public IList Formats
		{
			get { return this.formatList; }
		}

		// Gets the list of templates
		public IList Contents
		{
			get { return this.templateList; }
		}

		// Return -1 if the format-template pair wasn't found: otherwise
		// return the position of the pair.
		public int IndexOf(TemplateKey template) 
		{
			return this.IndexOf(template.Format, template.Content);
		}

		// Return -1 if the format-template pair wasn't found: otherwise
		// return the position of the pair.
		public int IndexOf(string format, string template)
		{
			// Searches by content first, then walks later matches until one has the same format at
			// the same position.
			int index1 = this.templateList.IndexOf(template);
			// The bound on formatList keeps a longer template list from indexing past the formats.
			while (0 <= index1 && index1 < this.formatList.Count)
			{
				if (format == this.formatList[index1] as String)
				{
					break;
				}
				else 
				{
					index1 = this.templateList.IndexOf(template, index1 + 1);
				}
			}
			return index1;
		}

		// whether the templates contains the specified format-template backage
		public bool Contains(TemplateKey template) 
		{
			return this.Contains(template.Format, template.Content);
		}

		// whether the templates contains the specified format-template backage
		public bool Contains(string format, string template) 
		{
			return 0 <= IndexOf(format, template);
		}

		// Save the collection in the specified XML-file
		public void WriteTemplates(System.Xml.XmlWriter writer)
		{
			// Nothing is written for an empty table, so a later read finds no templates element
			// and returns false.
			if (this.templateList.Count > 0)
			{
				writer.WriteComment(" This section defines templates ");
				writer.WriteStartElement("templates");
				for (int i = 0; i < this.templateList.Count; i++)
				{
					writer.WriteStartElement("template");
					string id = System.Xml.XmlConvert.ToString(1 + i);
					string format = this.formatList[i] as string;
					string template = this.templateList[i] as string;
					writer.WriteAttributeString("id", id);
					writer.WriteAttributeString("format", format);
					// Templates go in CDATA so markup characters in them need no escaping.
					writer.WriteCData(template);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		// Read the collection from the specified XML-file
		public bool ReadTemplates(System.Xml.XmlReader reader)
		{
			this.formatList.Clear();
			this.templateList.Clear();
			if (reader.IsStartElement("templates"))
			{
				if (!(reader.IsEmptyElement))
				{
					int depth = reader.Depth;
					while (reader.Read())
					{
						if (reader.Depth <= depth)
						{
							break;
						}
						if (reader.Depth == 1 + depth && reader.IsStartElement("template"))
						{
							string id = reader.GetAttribute("id");
							string format = reader.GetAttribute("format");
							// ReadString is called before the id check, so the content is consumed
							// even when the id then fails.
							string template = reader.ReadString();
							// Ids must run 1, 2, 3 in document order; a missing id throws on null.
							if (!(id.Equals(System.Xml.XmlConvert.ToString(1 + this.templateList.Count)))) 
							{
								throw new System.Xml.XmlException("Invalid template id: " + id, null);
							}
							this.formatList.Add(format);
							this.templateList.Add(template);
						}
					}
				}
				return true;
			}
			return false;
		}

		// whether the lists are read-only collections
		public bool IsReadOnly
		{
			get
			{
				return this.templateList.IsReadOnly && this.formatList.IsReadOnly;
			}
		}

		// Return the read-only view of this
		// container or this container if it is already in a read-only form
		public static TemplateTable AsReadOnly(TemplateTable instance)
		{
			if (instance.IsReadOnly)
			{
				return instance;
			} 
			else 
			{
				// Views over the same lists, so later changes to the originals show through.
				ArrayList formats = ArrayList.ReadOnly(instance.formatList);
				ArrayList templates = ArrayList.ReadOnly(instance.templateList);
				return new TemplateTable(formats, templates);
			}
		}

		// Create a new container from the specified collection of the templates
		public static TemplateTable FromTemplateSources(IItemProvider templates)
		{
			ArrayList formats = new ArrayList();
			ArrayList contents = new ArrayList();
			foreach (object obj in templates.GetCombinedEnumerable()) 
			{
				RecordBuffer tpl = ((IRecordReader)obj).GetBuffer();
				if (tpl != null) 
				{
					foreach (TemplateKey h in tpl) 
					{
						string templateFormat = h.Format;
						string templateContent = h.Content;
						// Same pair search as IndexOf; a pair already present is added only once,
						// keeping first-seen order.
						int j = contents.IndexOf(templateContent);
						while (0 <= j && j < formats.Count && templateFormat != formats[j] as string)
						{
							j = contents.IndexOf(templateContent, j + 1);
						}
						if (j < 0) 
						{
							formats.Add(templateFormat);
							contents.Add(templateContent);
						}
					}
				}
			}
			formats = ArrayList.ReadOnly(formats);
			contents = ArrayList.ReadOnly(contents);
			return new TemplateTable(formats, contents);
		}

		// the empty container with read-only collections
		public readonly static TemplateTable Empty = TemplateTable.AsReadOnly(new TemplateTable());

		// the collection of formats
		private ArrayList formatList;

		// the collection of templates
		private ArrayList templateList;
	}

}
