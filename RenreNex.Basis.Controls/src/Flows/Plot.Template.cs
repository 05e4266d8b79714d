using System.Xml;

using App.Adapters;
using Bindings;

namespace Flows
{
	public partial class Plot
	{
		private TemplateKey template;

		/// <summary>
		/// Gets the template (format and content) of a plot.
		/// </summary>
		public TemplateKey GetTemplate()
		{
			return template;
		}

		/// <summary>
		/// Sets the template of a plot.
		/// </summary>
		public void SetTemplate(TemplateKey value)
		{
			if (template != value)
			{
				this.OnLayerChanging(Stage.Template);
				template = value;
				this.OnLayerChanged(Stage.Template);
			}
		}

		/// <summary>
		/// Gets the default template of a plot: none.
		/// </summary>
		protected virtual TemplateKey GetDefaultTemplate()
		{
			return null;
		}

		/// <summary>
		/// Writes the template as a template element with its format, or a no-template element
		/// when there is none.
		/// </summary>
		private void WriteTemplate(XmlWriter writer)
		{
			if (template != null)
			{
				writer.WriteStartElement("template");
				writer.WriteAttributeString("format", template.Format);
				writer.WriteString(template.Content);
				writer.WriteEndElement();
			}
			else
			{
				writer.WriteStartElement("no-template");
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads a template element: its format attribute and its text.
		/// </summary>
		private static TemplateKey ReadTemplate(XmlReader reader)
		{
			string format = reader.GetAttribute("format");
			string content = reader.ReadString();
			return new TemplateKey(format, content);
		}
	}
}
