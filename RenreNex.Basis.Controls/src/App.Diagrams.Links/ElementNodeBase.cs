using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.FSharp.Control;
using App.Selection;
using Modifications;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A node of a diagram built from layers, in a fixed order, over a model. Its bound
	/// properties follow the model's values: they are read again on each render.
	/// </summary>
	public abstract class ElementNodeBase : ILayeredNode
	{
		private readonly string name;
		private readonly List<object> children = new List<object>();
		private readonly Hashtable properties = new Hashtable();
		private readonly NodeModel model = new NodeModel();
		private bool initialized;
		private bool attached;
		private int loadDepth;
		private int updateDepth;
		private int suspendDepth;
		private Collections.DiagramList page;

		protected ElementNodeBase() : this(string.Empty)
		{
		}

		protected ElementNodeBase(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The layers of the node, in order.
		/// </summary>
		public IList Children
		{
			get { return children; }
		}

		public IList GetLayers()
		{
			return children;
		}

		IList ILayeredNode.CF()
		{
			return children;
		}

		public object GetName()
		{
			return name;
		}

		public IDictionary GetProperties()
		{
			return properties;
		}

		/// <summary>
		/// Gets the bound values by key.
		/// </summary>
		public IDictionary A()
		{
			return properties;
		}

		public NodeModel GetModel()
		{
			return model;
		}

		/// <summary>
		/// The page the node is placed on, or null.
		/// </summary>
		public Collections.DiagramList GetPage()
		{
			return page;
		}

		/// <summary>
		/// Reads the values of the model into the node's bound properties.
		/// </summary>
		protected void UpdateExpressions()
		{
			UpdateBindings();
		}

		/// <summary>
		/// Copies the model's values into the bound properties.
		/// </summary>
		protected void UpdateBindings()
		{
			properties.Clear();
			foreach (DictionaryEntry entry in model.Values)
			{
				properties[entry.Key] = entry.Value;
			}
		}

		/// <summary>
		/// Draws the node: before, during and after.
		/// </summary>
		public void Render()
		{
			OnPreRender(EventArgs.Empty);
			OnRender(EventArgs.Empty);
			OnPostRender(EventArgs.Empty);
		}

		protected virtual void OnPreRender(EventArgs e)
		{
		}

		public virtual void OnRender(EventArgs e)
		{
		}

		protected virtual void OnPostRender(EventArgs e)
		{
		}

		/// <summary>
		/// The layers by role; each defaults to the first layer of its type.
		/// </summary>
		public virtual ShapeLayer GetOwner()
		{
			return Find<ShapeLayer>();
		}

		public virtual PortLayer GetTarget()
		{
			return Find<PortLayer>();
		}

		public virtual ShapeLayer GetInput()
		{
			return Find<ShapeLayer>();
		}

		public virtual LabelLayer GetOutput()
		{
			return Find<LabelLayer>();
		}

		public virtual ShapeLayer GetShapeLayer()
		{
			return Find<ShapeLayer>();
		}

		public virtual LabelLayer GetLabelLayer()
		{
			return Find<LabelLayer>();
		}

		public virtual DescriptionLayer GetDescriptionLayer()
		{
			return Find<DescriptionLayer>();
		}

		public virtual DescriptionLayer GetTextDescriptionLayer()
		{
			return Find<DescriptionLayer>();
		}

		public virtual DescriptionLayer GetPolarityLayer()
		{
			return Find<DescriptionLayer>();
		}

		public virtual ShapeLayer Head
		{
			get { return Find<ShapeLayer>(); }
		}

		public virtual ConnectorLayer Tail
		{
			get { return Find<ConnectorLayer>(); }
		}

		#region Life cycle

		/// <summary>
		/// Whether the node has been initialized.
		/// </summary>
		public bool IsInitialized
		{
			get { return initialized; }
		}

		/// <summary>
		/// Completes the node once its layers are in place.
		/// </summary>
		public virtual void Initialize()
		{
			initialized = true;
		}

		/// <summary>
		/// Whether the node is on a diagram.
		/// </summary>
		public bool IsAttached()
		{
			return attached;
		}

		/// <summary>
		/// Puts the node on a diagram.
		/// </summary>
		public void Attach()
		{
			if (!attached)
			{
				attached = true;
				OnAttach();
			}
		}

		/// <summary>
		/// Takes the node off its diagram.
		/// </summary>
		public void Detach()
		{
			if (attached)
			{
				attached = false;
				OnDetach();
			}
		}

		public virtual void OnAttach()
		{
		}

		public virtual void OnDetach()
		{
		}

		/// <summary>
		/// Whether the node is being read; the nodes skip their layout while loading.
		/// </summary>
		public bool IsLoading()
		{
			return loadDepth > 0;
		}

		/// <summary>
		/// Whether the node is inside an update.
		/// </summary>
		public bool IsUpdating()
		{
			return updateDepth > 0;
		}

		/// <summary>
		/// Updates nest; the node is updated once, when the outermost update ends.
		/// </summary>
		public void BeginUpdate()
		{
			updateDepth++;
		}

		public void EndUpdate()
		{
			if (--updateDepth == 0)
			{
				OnUpdate(EventArgs.Empty);
			}
		}

		public virtual void OnUpdate(EventArgs e)
		{
			Refresh(e);
		}

		/// <summary>
		/// Whether the node's notifications are suspended.
		/// </summary>
		public bool IsSuspended()
		{
			return suspendDepth > 0;
		}

		public void Suspend()
		{
			suspendDepth++;
		}

		public void Resume()
		{
			suspendDepth--;
		}

		/// <summary>
		/// Draws the node again from its layers.
		/// </summary>
		public virtual void Refresh(EventArgs e)
		{
		}

		#endregion Life cycle

		#region XML

		/// <summary>
		/// Writes the node's own elements: its children's.
		/// </summary>
		public virtual void WriteXml(XmlWriter writer)
		{
			WriteChildren(writer);
		}

		/// <summary>
		/// Reads one element of the node; false when the element is not the node's.
		/// </summary>
		public virtual bool ReadXml(XmlReader reader)
		{
			return ReadChildren(reader);
		}

		public virtual void WriteChildren(XmlWriter writer)
		{
		}

		public virtual bool ReadChildren(XmlReader reader)
		{
			return false;
		}

		/// <summary>
		/// The definition of the node's kind, or null.
		/// </summary>
		public virtual object GetDefinition()
		{
			return null;
		}

		#endregion XML

		protected T Find<T>() where T : class
		{
			foreach (object child in children)
			{
				T layer = child as T;
				if (layer != null)
				{
					return layer;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The model of a node: its values by key; each change is reported.
	/// </summary>
	public class NodeModel
	{
		private readonly Hashtable values = new Hashtable();
		private readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> changed = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

		public IEvent<EventHandler<EventArgs>, EventArgs> Changed
		{
			get { return changed.Publish; }
		}

		public IDictionary Values
		{
			get { return values; }
		}

		public void SetValue(object key, object value)
		{
			values[key] = value;
			changed.Trigger(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A node with two inputs, left and right.
	/// </summary>
	public abstract class DualNodeBase : ElementNodeBase
	{
		public virtual ShapeLayer GetLeft()
		{
			return Find<ShapeLayer>();
		}

		public virtual LabelLayer GetRight()
		{
			return Find<LabelLayer>();
		}
	}
}
