/*
 * Wraps a node source with a record list and a proxy node, and carries the events for that node.
 * Start and Stop toggle a running flag and attach or detach the proxy between their events, and
 * the GetActive accessors return null unless the flag is set. Each event has Add and Remove
 * methods, a protected virtual On method that invokes it, and an internal Raise method that calls
 * the On method. Code elsewhere in the assembly fires events through Raise, while subclasses can
 * override On to intercept them.
 */
using System;

using Adapters;
using App.Contexts;
using Commands;
using Core;
using Nodes;
using NodeEventArgs = Commands.NodeEventArgs;

namespace Hosting
{
	/// <summary>
	/// Hosts a node source and relays the notifications of its node.
	/// </summary>
	public class ServiceHost
	{
		/// <summary>
		/// The source given to the constructor; DefaultHost's base constructor receives it too.
		/// </summary>
		protected readonly INodeSource Options;
		protected readonly IRecordList Records;
		/// <summary>
		/// Built in each constructor after Options and Records are set, since DefaultHost reads
		/// both.
		/// </summary>
		protected readonly Commands.TreeNode Proxy;
		private bool running;

		/// <summary>
		/// Backing delegates stay private, so handlers are attached only through the Add and Remove
		/// methods.
		/// </summary>
		private event EventHandler starting;
		private event EventHandler started;
		private event ValidationHandler updating;
		private event DragHandler notified;
		private event ErrorHandler loading;
		private event ErrorHandler loaded;
		private event ZoomHandler opening;
		private event ZoomHandler opened;
		private event ZoomHandler closing;
		private event ZoomHandler closed;
		private event DropHandler sending;
		private event DropHandler sent;
		private event DropHandler receiving;
		private event DropHandler received;

		/// <summary>
		/// Initializes a new instance of the ServiceHost class.
		/// </summary>
		public ServiceHost(INodeSource source)
		{
			Options = source;
			// The record list comes from the source's owner here; the other constructor takes it
			// from the caller.
			Records = source.GetOwner();
			Proxy = new DefaultHost(this);
			running = false;
		}

		/// <summary>
		/// Initializes a new instance of the ServiceHost class with the specified records.
		/// </summary>
		public ServiceHost(INodeSource source, IRecordList records)
		{
			Options = source;
			Records = records;
			Proxy = new DefaultHost(this);
			running = false;
		}

		/// <summary>
		/// Gets the hosted node source.
		/// </summary>
		public INodeSource GetOptions()
		{
			return Options;
		}

		/// <summary>
		/// Gets the record list.
		/// </summary>
		public IRecordList GetSource()
		{
			return Records;
		}

		/// <summary>
		/// Gets the hosted node source, or null when the host is not started.
		/// </summary>
		public INodeSource GetActiveOptions()
		{
			// Before Start or after Stop this returns null even though Options is set, which tells
			// callers whether the host runs.
			if (!running)
			{
				return null;
			}
			return Options;
		}

		/// <summary>
		/// Gets the record list, or null when the host is not started.
		/// </summary>
		public IRecordList GetActiveSource()
		{
			if (!running)
			{
				return null;
			}
			return Records;
		}

		/// <summary>
		/// Starts the host.
		/// </summary>
		public void Start()
		{
			// Repeated calls are ignored while running. starting fires while the flag is still
			// false, so its handlers see GetActiveOptions return null; the proxy is attached only
			// once the flag is true.
			if (!running)
			{
				OnStarting(EventArgs.Empty);
				running = true;
				Proxy.Attach();
				OnStarted(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Stops the host.
		/// </summary>
		public void Stop()
		{
			if (running)
			{
				OnStarting(EventArgs.Empty);
				// The proxy is detached while the flag is still true, so code run during Detach
				// still gets values from the GetActive accessors.
				Proxy.Detach();
				running = false;
				OnStarted(EventArgs.Empty);
			}
		}

		public void AddStarting(EventHandler handler)
		{
			starting += handler;
		}

		public void RemoveStarting(EventHandler handler)
		{
			starting -= handler;
		}

		public void AddStarted(EventHandler handler)
		{
			started += handler;
		}

		public void RemoveStarted(EventHandler handler)
		{
			started -= handler;
		}

		public void AddUpdating(ValidationHandler handler)
		{
			updating += handler;
		}

		public void RemoveUpdating(ValidationHandler handler)
		{
			updating -= handler;
		}

		public void AddNotified(DragHandler handler)
		{
			notified += handler;
		}

		public void RemoveNotified(DragHandler handler)
		{
			notified -= handler;
		}

		public void AddLoading(ErrorHandler handler)
		{
			loading += handler;
		}

		public void RemoveLoading(ErrorHandler handler)
		{
			loading -= handler;
		}

		public void AddLoaded(ErrorHandler handler)
		{
			loaded += handler;
		}

		public void RemoveLoaded(ErrorHandler handler)
		{
			loaded -= handler;
		}

		public void AddOpening(ZoomHandler handler)
		{
			opening += handler;
		}

		public void RemoveOpening(ZoomHandler handler)
		{
			opening -= handler;
		}

		public void AddOpened(ZoomHandler handler)
		{
			opened += handler;
		}

		public void RemoveOpened(ZoomHandler handler)
		{
			opened -= handler;
		}

		public void AddClosing(ZoomHandler handler)
		{
			closing += handler;
		}

		public void RemoveClosing(ZoomHandler handler)
		{
			closing -= handler;
		}

		public void AddClosed(ZoomHandler handler)
		{
			closed += handler;
		}

		public void RemoveClosed(ZoomHandler handler)
		{
			closed -= handler;
		}

		public void AddSending(DropHandler handler)
		{
			sending += handler;
		}

		public void RemoveSending(DropHandler handler)
		{
			sending -= handler;
		}

		public void AddSent(DropHandler handler)
		{
			sent += handler;
		}

		public void RemoveSent(DropHandler handler)
		{
			sent -= handler;
		}

		public void AddReceiving(DropHandler handler)
		{
			receiving += handler;
		}

		public void RemoveReceiving(DropHandler handler)
		{
			receiving -= handler;
		}

		public void AddReceived(DropHandler handler)
		{
			received += handler;
		}

		public void RemoveReceived(DropHandler handler)
		{
			received -= handler;
		}

		protected virtual void OnStarting(EventArgs e)
		{
			// An event with no handlers is null and invoking it would throw, hence the check; each
			// On method below does the same.
			if (starting != null)
			{
				starting(this, e);
			}
		}

		protected virtual void OnStarted(EventArgs e)
		{
			if (started != null)
			{
				started(this, e);
			}
		}

		protected virtual void OnUpdating(IndexRangeEventArgs2 e)
		{
			if (updating != null)
			{
				updating(this, e);
			}
		}

		protected virtual void OnNotified(CancelableNodeMoveEventArgs e)
		{
			if (notified != null)
			{
				notified(this, e);
			}
		}

		protected virtual void OnLoading(NodeMoveEventArgs e)
		{
			if (loading != null)
			{
				loading(this, e);
			}
		}

		protected virtual void OnLoaded(NodeMoveEventArgs e)
		{
			if (loaded != null)
			{
				loaded(this, e);
			}
		}

		protected virtual void OnOpening(NodeEventArgs e)
		{
			if (opening != null)
			{
				opening(this, e);
			}
		}

		protected virtual void OnOpened(NodeEventArgs e)
		{
			if (opened != null)
			{
				opened(this, e);
			}
		}

		protected virtual void OnClosing(NodeEventArgs e)
		{
			if (closing != null)
			{
				closing(this, e);
			}
		}

		protected virtual void OnClosed(NodeEventArgs e)
		{
			if (closed != null)
			{
				closed(this, e);
			}
		}

		protected virtual void OnSending(NodesEventArgs e)
		{
			if (sending != null)
			{
				sending(this, e);
			}
		}

		protected virtual void OnSent(NodesEventArgs e)
		{
			if (sent != null)
			{
				sent(this, e);
			}
		}

		protected virtual void OnReceiving(NodesEventArgs e)
		{
			if (receiving != null)
			{
				receiving(this, e);
			}
		}

		protected virtual void OnReceived(NodesEventArgs e)
		{
			if (received != null)
			{
				received(this, e);
			}
		}

		/// <summary>
		/// Forwards through the virtual On method, so a subclass override also applies to events
		/// fired from outside the class.
		/// </summary>
		internal void RaiseUpdating(IndexRangeEventArgs2 e)
		{
			OnUpdating(e);
		}

		internal void RaiseNotified(CancelableNodeMoveEventArgs e)
		{
			OnNotified(e);
		}

		internal void RaiseLoading(NodeMoveEventArgs e)
		{
			OnLoading(e);
		}

		internal void RaiseLoaded(NodeMoveEventArgs e)
		{
			OnLoaded(e);
		}

		internal void RaiseOpening(NodeEventArgs e)
		{
			OnOpening(e);
		}

		internal void RaiseOpened(NodeEventArgs e)
		{
			OnOpened(e);
		}

		internal void RaiseClosing(NodeEventArgs e)
		{
			OnClosing(e);
		}

		internal void RaiseClosed(NodeEventArgs e)
		{
			OnClosed(e);
		}

		internal void RaiseSending(NodesEventArgs e)
		{
			OnSending(e);
		}

		internal void RaiseSent(NodesEventArgs e)
		{
			OnSent(e);
		}

		internal void RaiseReceiving(NodesEventArgs e)
		{
			OnReceiving(e);
		}

		internal void RaiseReceived(NodesEventArgs e)
		{
			OnReceived(e);
		}

		/// <summary>
		/// The node that stands for the host.
		/// </summary>
		private class DefaultHost : Commands.TreeNode
		{
			public DefaultHost(ServiceHost host) : base(host, host.Options)
			{
			}

			/// <summary>
			/// source refers to the host here, so the node's adapter is the host's Records list,
			/// whichever constructor set it.
			/// </summary>
			protected override IRecordList GetAdapter()
			{
				return source.Records;
			}
		}
	}
}
