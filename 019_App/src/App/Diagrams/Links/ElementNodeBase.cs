using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Control;
using Modifications;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A node of a diagram built from layers, in a fixed order, over a model. Its bound
	/// properties follow the model's values: they are read again on each render.
	/// </summary>
	public abstract class ElementNodeBase
	{
		private readonly string name;
		private readonly List<object> children = new List<object>();
		private readonly Hashtable properties = new Hashtable();
		private readonly NodeModel model = new NodeModel();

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

		public virtual ShapeLayer Head
		{
			get { return Find<ShapeLayer>(); }
		}

		public virtual ConnectorLayer Tail
		{
			get { return Find<ConnectorLayer>(); }
		}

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
