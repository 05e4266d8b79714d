/*
 * Diagram container that keeps its node references in a RefNodeStore. It attaches them when shown
 * and detaches them when hidden, except while loading, and reads them back from a ref-nodes XML
 * element.
 */
namespace RefNodes
{
	public abstract class RefNodeContainer : global::Elements.ElementContainer
	{
		protected RefNodeContainer(string name) : base(name)
		{
			// A new container starts with its references neither attached nor modified.
			refNodes = new global::RefNodes.RefNodeContainer.RefNodeStore(this);
			isAttached = false;
			isModified = false;
		}
		
		private readonly global::RefNodes.RefNodeContainer.RefNodeStore refNodes;
		private bool isAttached;
		private bool isModified;
		
		[System.Runtime.CompilerServices.SpecialName]
		public override global::Model.IReferenceCollection ReferenceNodes() => refNodes;
		
		public override void OnShowed(System.EventArgs e)
		{
			base.OnShowed(e);
			
			if (!base.IsLoading())
			{
				AttachReferences();
			}
		}
		
		public override void OnHidden(System.EventArgs e)
		{
			base.OnHidden(e);
			
			if (!base.IsLoading())
			{
				DetachReferences();
			}
		}
		
		private static void WriteRefNodes(System.Xml.XmlWriter writer, global::Model.IReferenceCollection nodes)
		{
			foreach (global::Model.NodeReference node in (System.Collections.IEnumerable)nodes)
			{
				// Each reference is written as its own ref-node element.
				writer.WriteStartElement("ref-node");
				WriteRefNode(writer, node);
				writer.WriteEndElement();
			}
		}
		
		public override bool ReadXml(System.Xml.XmlReader reader)
		{
			if (reader.IsStartElement("ref-nodes"))
			{
				// Existing references are cleared first, so reading replaces them rather than
				// appending to them.
				refNodes.Clear();
				
				if (!reader.IsEmptyElement)
				{
					int depth = reader.Depth;
					while (reader.Read() && reader.Depth > depth)
					{
						// Only direct children named ref-node are read; deeper or differently
						// named elements are skipped, and the loop stops once the reader leaves
						// the ref-nodes element.
						if (reader.Depth == 1 + depth && reader.IsStartElement("ref-node"))
						{
							ReadRefNode(reader, refNodes);
						}
					}
				}
				
				return true;
			}
			
			return base.ReadXml(reader);
		}
		
		private class RefNodeStore : global::Elements.Element
		{
			public RefNodeStore(global::RefNodes.RefNodeContainer container) : base(container)
			{
				this.container = container;
			}
			
			private readonly global::RefNodes.RefNodeContainer container;
		}
	}
}
