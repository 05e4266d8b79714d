/*
 * Gives a plot a collection of references to other nodes and keeps it in step with loading and
 * cloning. The references are detached before a load and attached again after it, with both steps
 * skipped while IsDetaching is set. Attaching needs a non-null Graph, and the collection's Init
 * runs only on the first successful attach.
 */
using System;
using System.Xml;

using App.Arrows;
using App.Containers;
using StockFlow.Labels;

namespace App.Boundaries
{
	/// <summary>
	/// Represents an abstract plot that can refer to
	/// other nodes.
	/// </summary>
	public abstract partial class ReferenceNode : PlotBase
	{
		#region Fields

		private ReferenceNodeAdapter refCollection;
		/// <summary>
		/// True between a successful Attach and the next Detach, so repeated loads never attach
		/// twice or detach what was never attached.
		/// </summary>
		private bool attachedFlag;
		/// <summary>
		/// Once set, this is never cleared here, so Init runs at most once per node.
		/// </summary>
		private bool attachingDoneFlag;

		#endregion

		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the class by the 
		/// specified name.
		/// </summary>
		/// <param name="name">The specified name</param>
		protected ReferenceNode(String name) : base(name)
		{
			refCollection = new ReferenceNodeAdapter(this);
			attachedFlag = false;
			attachingDoneFlag = false;
		}
		
		#endregion
		
		#region Properties
		
		public override NodeList ReferenceNodesGetter() 
		{
			return refCollection;
		}
		
		#endregion

		#region Methods

		public override void OnCloned()
		{
			base.OnCloned();

			ShapeParameters.SizedItem item = Content as ShapeParameters.SizedItem;
			// Only content that is a SizedItem marked as outside gets a new reference on the
			// clone; other content adds none.
			if ((item != null) && (item.IsOutside)) 
			{
				((IReferenceAttacher)refCollection).AttachNewRef (item);
			}
		}

		public override void OnAfterLoad (EventArgs e)
		{
			base.OnAfterLoad (e);
			if (!IsDetaching)
			{
				AttachRefs();
			}
		}

		public override void OnBeforeLoad (EventArgs e)
		{
			base.OnBeforeLoad (e);
			if (!IsDetaching)
			{
				DetachRefs();
			}
		}

		private void AttachRefs()
		{
			// With no Graph nothing happens and attachedFlag stays false, so a later load can
			// retry.
			if ((this.Graph != null) && (!attachedFlag))
			{
				if (!attachingDoneFlag)
				{
					((IReferenceAttacher)refCollection).Init();
					attachingDoneFlag = true;
				}
				((IReferenceAttacher)refCollection).Attach();
				attachedFlag = true;
			}
		}

		private void DetachRefs()
		{
			if (attachedFlag) 
			{
				((IReferenceAttacher)refCollection).Detach();
				attachedFlag = false;
			}
		}

		private static void SaveRefNode(XmlWriter writer, NodeList refs)
		{
			// Writes one ref-node element per listed node, each wrapping what SaveRef writes; an
			// empty list writes nothing.
			foreach (ListedNode node in refs)
			{
				writer.WriteStartElement ("ref-node");
				SaveRef (writer, node);
				writer.WriteEndElement ();
			}
		}
		
		#endregion

		#region Ref Collection
		
		private class ReferenceNodeAdapter : StockFlow.Connectors.ReferenceCollection
		{
			private ReferenceNode owner;

			#region Constructors
			
			public ReferenceNodeAdapter (ReferenceNode owner) : base (owner)
			{
				this.owner = owner;
			}
			
			#endregion
		}
		
		#endregion
	}	
}
