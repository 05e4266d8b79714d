using System;
using System.Collections.Generic;
using System.Windows.Controls;

using App.Layout;
using Factories;
using Microsoft.FSharp.Control;

namespace Presentation
{
	/// <summary>
	/// Shows nodes on a canvas: it puts them on and takes them off, draws their overlays again
	/// when refreshed, and hands on the changes its nodes record.
	/// </summary>
	public class NodeHost
	{
		private readonly Canvas canvas;
		private readonly List<ResizableBase> nodes;
		private ValueChangedHandler changeRecorded;
		private readonly FSharpEvent<EventHandler, EventArgs> changed;
		private readonly FSharpEvent<EventHandler, EventArgs> activated;
		private readonly FSharpEvent<EventHandler, EventArgs> deactivated;

		/// <summary>
		/// Creates a host drawing on the canvas.
		/// </summary>
		public NodeHost(Canvas canvas)
		{
			this.canvas = canvas;
			nodes = new List<ResizableBase>();
			changed = new FSharpEvent<EventHandler, EventArgs>();
			activated = new FSharpEvent<EventHandler, EventArgs>();
			deactivated = new FSharpEvent<EventHandler, EventArgs>();
		}

		/// <summary>
		/// Returns the event raised when a node is put on or taken off the host, or records a
		/// change.
		/// </summary>
		public IDelegateEvent<EventHandler> GetChanged()
		{
			return changed.Publish;
		}

		/// <summary>
		/// Returns the event raised when the host becomes the active one.
		/// </summary>
		public IDelegateEvent<EventHandler> Activated()
		{
			return activated.Publish;
		}

		/// <summary>
		/// Returns the event raised when the host is no longer the active one.
		/// </summary>
		public IDelegateEvent<EventHandler> Deactivated()
		{
			return deactivated.Publish;
		}

		/// <summary>
		/// Makes the host the active one.
		/// </summary>
		public void Activate()
		{
			activated.Trigger(this, EventArgs.Empty);
		}

		/// <summary>
		/// Ends the host being the active one.
		/// </summary>
		public void Deactivate()
		{
			deactivated.Trigger(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns the canvas the nodes are drawn on.
		/// </summary>
		public Canvas GetCanvas()
		{
			return canvas;
		}

		/// <summary>
		/// Returns the nodes on the host.
		/// </summary>
		public IList<ResizableBase> GetNodes()
		{
			return nodes.AsReadOnly();
		}

		/// <summary>
		/// Puts the node on the host and draws it.
		/// </summary>
		public void Add(ResizableBase node)
		{
			if (!nodes.Contains(node))
			{
				nodes.Add(node);
				node.AttachTo(this);
				node.GetRenderCache().Render(canvas);
				changed.Trigger(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Takes the node off the host.
		/// </summary>
		public void Remove(ResizableBase node)
		{
			if (nodes.Remove(node))
			{
				node.DetachFrom(this);
				changed.Trigger(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Draws every node that is not being updated again.
		/// </summary>
		public void Refresh()
		{
			foreach (ResizableBase node in nodes)
			{
				if (!node.IsLocked())
				{
					node.GetRenderCache().Render(canvas);
				}
			}
		}

		/// <summary>
		/// Hands on a change recorded by a node.
		/// </summary>
		internal void RecordChange(UndoableCommand change)
		{
			if (changeRecorded != null)
			{
				changeRecorded(this, new ValueChangedArgs(change));
			}
			changed.Trigger(this, EventArgs.Empty);
		}
	}
}
