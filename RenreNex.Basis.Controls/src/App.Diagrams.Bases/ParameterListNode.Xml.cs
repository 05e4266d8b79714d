using System;
using System.Collections;
using System.Xml;

using Collections;
using Diagrams.Parameters;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// The parameters are written by their names. A node read from a page holds each of them by
	/// its name until the page is read, and then takes the page's parameter of that name.
	/// </summary>
	public abstract partial class ParameterListNode
	{

		public override void WriteXml(XmlWriter writer)
		{
			base.WriteXml(writer);
			if (parameters.Count > 0)
			{
				writer.WriteStartElement("ref-nodes");
				WriteParameters(writer, parameters);
				writer.WriteEndElement();
			}
		}

		private static void WriteParameter(XmlWriter writer, IBindingSource parameter)
		{
			writer.WriteAttributeString("name", Convert.ToString(parameter.GetName()));
		}

		private static void ReadParameter(XmlReader reader, ChangingSourceBase parameters)
		{
			string name = reader.GetAttribute("name");
			if (name != null)
			{
				parameters.Add(new NamedParameter(name));
			}
		}

		/// <summary>
		/// Each parameter takes the one the given lookup finds by its name; one held by its name
		/// alone is dropped when there is none.
		/// </summary>
		public void ResolveParameters(Func<string, IBindingSource> find)
		{
			for (int i = parameters.Count - 1; i >= 0; i--)
			{
				IBindingSource parameter = find(Convert.ToString(((IBindingSource)parameters[i]).GetName()));
				if (parameter != null)
				{
					parameters.Update(i, parameter);
				}
				else if (parameters[i] is NamedParameter)
				{
					parameters.Remove(i);
				}
			}
		}

		/// <summary>
		/// A changed shape lays the node out again; a refreshed label has its data read again.
		/// </summary>
		private void UpdateShape()
		{
			InvalidateLayout();
		}

		private void UpdateLabel()
		{
			GetHost().InvalidateData();
		}

		/// <summary>
		/// A parameter read by its name, not yet found.
		/// </summary>
		private sealed class NamedParameter : IBindingSource
		{
			private readonly string name;
			private readonly Hashtable properties = new Hashtable();

			public NamedParameter(string name)
			{
				this.name = name;
			}

			public string Name
			{
				get { return name; }
			}

			public IDictionary A()
			{
				return properties;
			}

			public IDictionary Properties
			{
				get { return properties; }
			}

			public object GetName()
			{
				return name;
			}

			public override string ToString()
			{
				return name;
			}
		}
	}
}
