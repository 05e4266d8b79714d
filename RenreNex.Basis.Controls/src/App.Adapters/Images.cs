using System;
using System.Collections;
using App.Core;
using Hosting;

namespace App.Adapters
{
	// A key that identifies an image by its context, data and name
	public struct ImageKey
	{
		// create a new key
		public ImageKey(INotifyContext image, ImageData data, string name)
		{
			this.image = image;
			this.data = data;
			this.name = name;
		}

		// the image context
		public INotifyContext Image
		{
			get { return this.image; }
		}

		// the image data
		public ImageData Data
		{
			get { return this.data; }
		}

		// the image name
		public string Name
		{
			get { return this.name; }
		}

		public override bool Equals(object obj)
		{
			if (obj is ImageKey)
			{
				ImageKey other = (ImageKey)obj;
				return other.image == image && other.data == data && other.name == name;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// The name is left out of the hash; equal keys still hash equal because Equals also
			// compares it.
			return image.GetHashCode() ^ data.GetHashCode();
		}

		public static bool operator ==(ImageKey x, ImageKey y)
		{
			return x.image == y.image && x.data == y.data && x.name == y.name;
		}

		public static bool operator !=(ImageKey x, ImageKey y)
		{
			return x.image != y.image || x.data != y.data || x.name != y.name;
		}

		private INotifyContext image;
		private ImageData data;
		private string name;
	}

	// The items of this type are immutable copies of the corresponding objects
	public sealed class ImageTable
	{
		// Create a new container with the initial empty collections
		public ImageTable()
		{
			this.images = new ArrayList();
			this.names = new ArrayList();
			// A null encoded list means the Base64 text is computed from the image bytes on write.
			this.encoded = null;
		}

		// Create a new container with the single image
		public ImageTable(ImageData image, string name)
		{
			this.images = new ArrayList();
			this.names = new ArrayList();
			this.encoded = null;
			this.images.Add(image);
			this.names.Add(name);
		}

		// Create a new container with the specified collections
		public ImageTable(IList images, IList names)
		{
			this.images = images;
			this.names = names;
			this.encoded = null;
		}

		// Create a new container with the specified collections and the encoded images
		private ImageTable(IList images, IList names, IList encoded)
		{
			this.images = images;
			this.names = names;
			this.encoded = encoded;
		}

		// Gets the collection of images
		public IList Images
		{
			get { return this.images; }
		}

		// Gets the collection of image names
		public IList Names
		{
			get { return this.names; }
		}

		// Save the collection in the specified XML-file
		public void WriteImages(System.Xml.XmlWriter writer)
		{
			if (this.images.Count > 0)
			{
				writer.WriteComment(" This section defines images ");
				writer.WriteStartElement("images");
				for (int i = 0; i < this.images.Count; i++)
				{
					writer.WriteStartElement("image");
					ImageData image = (ImageData)this.images[i];
					string name = (string)this.names[i];
					// The cached encoded text is used only when present; it is built in
					// FromImageEntries in the same order as the images.
					string text = this.encoded == null ? (image == null ? null : GeometryCodec.BytesToBase64(image.Data)) : (string)this.encoded[i];
					// Ids are 1-based positions and ReadImages requires them in order.
					writer.WriteAttributeString("id", System.Xml.XmlConvert.ToString(1 + i));
					writer.WriteAttributeString("name", name);
					// A null image writes an empty element, which reads back as a null image.
					if (image != null)
					{
						writer.WriteString(text);
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		// Read the collection from the specified XML-file
		public bool ReadImages(System.Xml.XmlReader reader)
		{
			// The lists are cleared before checking for the element, so a failed read still
			// empties the table; on a read-only table this throws.
			this.images.Clear();
			this.names.Clear();
			this.encoded = null;
			if (reader.IsStartElement("images"))
			{
				if (!reader.IsEmptyElement)
				{
					int depth = reader.Depth;
					while (reader.Read() && reader.Depth > depth)
					{
						if (reader.Depth == 1 + depth && reader.IsStartElement("image"))
						{
							string id = reader.GetAttribute("id");
							string name = reader.GetAttribute("name");
							// Ids must run 1, 2, 3 in document order; a missing id attribute
							// throws here on null.
							if (!id.Equals((1 + this.images.Count).ToString()))
							{
								throw new System.Xml.XmlException("Invalid image id: " + id, null);
							}
							ImageData image = reader.IsEmptyElement ? null : new ImageData(GeometryCodec.Base64ToBytes(reader.ReadString()));
							if (name == null)
							{
								// A nameless image gets a generated name built from its id.
								name = "Image " + id;
							}
							this.images.Add(image);
							this.names.Add(name);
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
				return this.images.IsReadOnly && this.names.IsReadOnly;
			}
		}

		// Return the read-only view of this
		// container or this container if it is already in a read-only form
		public static ImageTable AsReadOnly(ImageTable instance)
		{
			if (instance.IsReadOnly)
			{
				return instance;
			}
			else
			{
				// These are views over the same lists, so later changes to the originals show
				// through the read-only table.
				IList imageList = ArrayList.ReadOnly(instance.images);
				IList nameList = ArrayList.ReadOnly(instance.names);
				return new ImageTable(imageList, nameList);
			}
		}

		// Create a new container from the specified entries sharing equal images
		public static ImageTable FromImageEntries(INotifyRoute entries)
		{
			IList imageList = new ArrayList();
			IList nameList = new ArrayList();
			IList encodedList = new ArrayList();
			foreach (INotifyContext entry in entries.Route())
			{
				// An entry is taken only if it has an image, is not enabled and the same image
				// object is not already listed.
				if (entry.Context() != null && !entry.IsEnabled() && !imageList.Contains(entry.Context()))
				{
					ImageData image = entry.Context();
					string name = entry.Label();
					string text = GeometryCodec.BytesToBase64(image.Data);
					// Images with identical bytes are shared: the entry is pointed at the first
					// stored copy instead of adding a duplicate.
					int index = encodedList.IndexOf(text);
					if (index >= 0)
					{
						entry.SetContext((ImageData)imageList[index]);
					}
					else
					{
						imageList.Add(image);
						nameList.Add(name);
						encodedList.Add(text);
					}
				}
			}
			imageList = ArrayList.ReadOnly(imageList);
			nameList = ArrayList.ReadOnly(nameList);
			encodedList = ArrayList.ReadOnly(encodedList);
			return new ImageTable(imageList, nameList, encodedList);
		}

		// the empty container with read-only collections
		public static readonly ImageTable Empty = ImageTable.AsReadOnly(new ImageTable());

		// the collection of images
		private IList images;

		// the collection of image names
		private IList names;

		// the images encoded in Base64 or null
		private IList encoded;
	}
}
