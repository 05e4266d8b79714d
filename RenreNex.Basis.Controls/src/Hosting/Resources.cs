using App.Adapters;

namespace Hosting
{
	// Immutable set of the image, font and template tables
	public class ResourceSet
	{
		// create a new instance with read-only views of the tables
		public ResourceSet(ImageTable images, FontTable fonts, TemplateTable templates)
		{
			// The tables are wrapped so callers cannot change the set through its properties; an
			// already read-only table is shared as is.
			this.images = ImageTable.AsReadOnly(images);
			this.fonts = FontTable.AsReadOnly(fonts);
			this.templates = TemplateTable.AsReadOnly(templates);
		}

		// the images
		public ImageTable Images
		{
			get { return this.images; }
		}

		// the fonts
		public FontTable Fonts
		{
			get { return this.fonts; }
		}

		// the templates
		public TemplateTable Templates
		{
			get { return this.templates; }
		}

		// the empty set
		public static readonly ResourceSet Empty = new ResourceSet(ImageTable.Empty, FontTable.Empty, TemplateTable.Empty);

		// whether the set has been modified
		public bool isModified;

		// whether the set is locked
		public bool isLocked;

		private ImageTable images;
		private FontTable fonts;
		private TemplateTable templates;
	}

	// Items of this type are immutable copies of the corresponding objects
	public class FontInfo
	{
		// create a new instance
		public FontInfo(string name, float size)
		{
			this.Name = name;
			this.Size = size;
		}

		// the font name
		public string Name { get; private set; }

		// the font size
		public float Size { get; private set; }
	}

	// It provides methods to write and read a font in XML
	public sealed class FontXml
	{
		// Write the font to the specified writer
		public static void WriteFont(FontInfo font, System.Xml.XmlWriter writer)
		{
			string name = font.Name;
			// XmlConvert writes culture-invariant text, so the file reads back the same under any
			// locale.
			string size = System.Xml.XmlConvert.ToString(font.Size);
			writer.WriteStartElement("font");
			writer.WriteElementString("name", name);
			writer.WriteElementString("size", size);
			writer.WriteEndElement();
		}

		// Read the font from the specified reader
		public static FontInfo ReadFont(System.Xml.XmlReader reader)
		{
			if (reader.IsStartElement("font"))
			{
				return ParseFont(reader);
			}
			throw new System.Xml.XmlException("Expected the font element");
		}

		// Read the font contents from the given reader
		private static FontInfo ParseFont(System.Xml.XmlReader reader)
		{
			// Missing name or size elements keep the default font values.
			string name = defaultFont.Name;
			float size = defaultFont.Size;
			if (!reader.IsEmptyElement)
			{
				bool hasName = false;
				bool hasSize = false;
				int depth = reader.Depth;
				// Reading stops on the end tag of the font element, leaving the reader positioned
				// there.
				while (reader.Read() && reader.Depth > depth)
				{
					if (reader.Depth == 1 + depth)
					{
						// Only the first name and size are used; repeated ones are skipped.
						if (!hasName && reader.IsStartElement("name"))
						{
							name = reader.ReadString();
							hasName = true;
						}
						if (!hasSize && reader.IsStartElement("size"))
						{
							size = (float)System.Xml.XmlConvert.ToDouble(reader.ReadString());
							hasSize = true;
						}
					}
				}
			}
			return new FontInfo(name, size);
		}

		// the default font
		private static FontInfo defaultFont = new FontInfo("Arial", 12f);
	}
}
