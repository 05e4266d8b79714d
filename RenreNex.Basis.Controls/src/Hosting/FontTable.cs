using System;
using System.Collections;

namespace Hosting
{
	// The items of this type are immutable copies of the corresponding objects
	public sealed class FontTable
	{
		// Create a new container with the initial 2 empty collections
		public FontTable () 
		{
			this.fontList = new ArrayList();
			this.fontNames = new ArrayList();
		}
		
		// Create a new container with the specified collections
		public FontTable (IList fontList, IList fontNames)
		{
			this.fontList = fontList;
			this.fontNames = fontNames;
		}
		
		// Gets the collection of fonts
		public IList Fonts 
		{
			get { return this.fontList; }
		}
		
		// Gets the collection of font names
		public IList Names
		{
			get { return this.fontNames; }
		}
		
		// Save the collection in the specified XML-file
		public void WriteFonts(System.Xml.XmlWriter writer)
		{
			// An empty table writes nothing, so ReadFonts then returns false on the next element.
			if (this.fontList.Count > 0)
			{
				writer.WriteComment(" This section defines fonts ");
				writer.WriteStartElement("fonts");
				for (int i = 0; i < this.fontList.Count; i++)
					{
						FontInfo font = (FontInfo)this.fontList[i];
						// Ids are 1-based positions; ReadFonts requires them in order.
						string id = System.Xml.XmlConvert.ToString(1 + i);
						string name = font.Name;
						string size = System.Xml.XmlConvert.ToString(font.Size);
						writer.WriteStartElement("font");
						writer.WriteAttributeString("id", id);
						writer.WriteElementString("name", name);
						writer.WriteElementString("size", size);
						writer.WriteEndElement();
					}
				writer.WriteEndElement();
			}
		}
		
		// Read the collection from the specified XML-file
		public bool ReadFonts(System.Xml.XmlReader reader)
		{
			// Clearing happens first, so a missing element leaves the table empty; on a read-only
			// table this throws.
			this.fontList.Clear();
			this.fontNames.Clear();
			if (reader.IsStartElement("fonts"))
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
									if (reader.Depth == (1 + depth) && reader.IsStartElement("font"))
										{
											string id = reader.GetAttribute("id");
											string expected = (1 + this.fontList.Count).ToString();
											// string.Equals is null-safe, so a missing id gives
											// the exception instead of a null dereference.
											if (!(string.Equals(id, expected)))
												{
													throw new System.Xml.XmlException("Invalid font id: " + id, null);
												}
											FontInfo font = ParseFont(reader);
											string str = font.Name;
											this.fontList.Add(font);
											this.fontNames.Add(str);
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
				return this.fontList.IsReadOnly && this.fontNames.IsReadOnly;
			}
		}
		
		// Return the read-only view of this
		// container or this container if it is already in a read-only form
		public static FontTable AsReadOnly(FontTable instance)
		{
			if (instance.IsReadOnly)
			{
				return instance;
			} 
			else 
			{
				IList fonts = ArrayList.ReadOnly(instance.fontList);
				IList names = ArrayList.ReadOnly(instance.fontNames);
				return new FontTable(fonts, names);
			}
		}
		
		// Create a new container from the specified collection of the fonts
		public static FontTable FromFontEntries(INotifyOwner fonts)
		{
			IList fontItems = new ArrayList();
			IList nameItems = new ArrayList();
			
			foreach (INotifyState h in fonts.Owner())
			{
				// Dirty states are skipped, and a font already listed is not added again.
				if (!h.IsDirty() && !(fontItems.Contains(h.Snapshot())))
					{
						fontItems.Add(h.Snapshot());
						nameItems.Add(h.Snapshot().Name);
					}
			}
			
			fontItems = ArrayList.ReadOnly(fontItems);
			nameItems = ArrayList.ReadOnly(nameItems);
			
			return new FontTable(fontItems, nameItems);
		}
		
		// Read the font from the given reader
		static private FontInfo ParseFont(System.Xml.XmlReader reader)
		{
			string name = defaultFont.Name;
			float size = defaultFont.Size;
			if (!(reader.IsEmptyElement))
				{
					bool hasName = false;
					bool hasSize = false;
					int depth = reader.Depth;
					// Stops at the end tag of the font element, so the outer loop continues with
					// the next sibling.
					while (reader.Read() && reader.Depth > depth)
						{
							if (reader.Depth == 1 + depth)
								{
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
		
		// the empty container with read-only collections
		public readonly static FontTable Empty = FontTable.AsReadOnly(new FontTable());
		
		// the collection of fonts
		private IList fontList;
		
		// the collection of font names
		private IList fontNames;
		
		// the default font
		static private FontInfo defaultFont = new FontInfo("Arial", 12);
	}
	
	// Items of this type are immutable copies of the corresponding objects
	public class ImageData
	{
		// create a new instance
		public ImageData (byte[] buf)
		{
			this.Data = buf;
		}
		
		// Return the buffer with image
		public byte[] Data { get; private set; }
	}
}
