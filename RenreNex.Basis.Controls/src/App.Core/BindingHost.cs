using System;

using App.Contexts;
using App.Controls;
using App.Events;
using Commands;
using Wrappers;

namespace App.Core
{
	/// <summary>
	/// Defines a data source.
	/// </summary>
	public abstract class BindingHost : IDisposable
	{
		private IBindingSource context;
		private TrackedCollectionBase binder;
		private ModelAdapter adapter;
		private BindableCollection binding;
		private ObservableNode node;
		private Scheduler observers;
		private bool disposed;

		/// <summary>
		/// Creates a new binding.
		/// </summary>
		/// <param name="args">The arguments that hold the binder.</param>
		/// <returns>A new binding.</returns>
		protected abstract BindableCollection CreateBinding(ModelEventArgs args);

		/// <summary>
		/// Creates a new data source.
		/// </summary>
		/// <param name="source">A source that should use the data source.</param>
		public BindingHost(IBindingSource source)
		{
			// Order matters here: the adapter comes from binder, and the binding is built from
			// arguments holding that binder, so both must exist before CreateBinding runs.
			context = source;
			binder = new RootNode(source);
			adapter = binder.Root();
			adapter.AddSelectionChanged(new EventHandler(this.OnModelChanged));
			// CreateBinding is a virtual call made from this constructor, so an override runs
			// before the derived constructor body and sees its fields still unset.
			binding = this.CreateBinding(new ModelEventArgs(binder));
			node = binding.GetEvents();
			node.AddElementChanged(new SelectionHandler(this.OnElementChanged));
			observers = new Scheduler();
		} // BindingHost

		/// <summary>
		/// Gets the source that uses the data source.
		/// </summary>
		/// <returns>The source that uses the data source.</returns>
		public IBindingSource GetContext()
		{
			return context;
		} // GetContext

		/// <summary>
		/// Gets the binder.
		/// </summary>
		/// <returns>The binder.</returns>
		public TrackedCollectionBase GetBinder()
		{
			return binder;
		} // GetBinder

		/// <summary>
		/// Gets the binding.
		/// </summary>
		/// <returns>The binding.</returns>
		public BindableCollection GetBinding()
		{
			return binding;
		} // GetBinding

		/// <summary>
		/// Gets the observers.
		/// </summary>
		/// <returns>The observers.</returns>
		public Scheduler GetObservers()
		{
			return observers;
		} // GetObservers

		/// <summary>
		/// Gets a value indicating whether the data source is active.
		/// </summary>
		/// <returns>False by default.</returns>
		public virtual bool IsActive()
		{
			return false;
		} // IsActive

		/// <summary>
		/// Releases an instance of this data source.
		/// </summary>
		public void Dispose()
		{
			// A second call does nothing once the first has finished; if OnDisposing throws, the
			// flag stays false and a later call runs it again.
			if (!disposed)
			{
				this.OnDisposing(true);
				disposed = true;
			}
		} // Dispose

		/// <summary>
		/// Releases resources used by the data source.
		/// </summary>
		/// <param name="disp">True if the data source is disposed explicitly.</param>
		protected virtual void OnDisposing(bool disp)
		{
		} // OnDisposing

		// The handler of the changes.
		private void OnModelChanged(object sender, EventArgs e)
		{
			// Mirrors the model selection into the node: the record of the selected item is looked
			// up in the binding registry, and no selection (or a selection that is not an item of
			// a tracked collection) clears the node.
			StorageItem selected = adapter.CurrentSelection() as StorageItem;
			node.SetCurrent(selected != null ? binding.GetRegistry().GetBindingItem(selected.GetRecord()) : null);
		} // OnModelChanged

		// The handler of the changes.
		private void OnElementChanged(object sender, ElementChange e)
		{
			// Reverse direction: the node's current element is mapped back through the binder
			// store, and a null element clears the model selection.
			adapter.ChangeSelection(node.GetCurrent() != null ? binder.GetStore().GetItem(node.GetCurrent().GetSource()) : null);
		} // OnElementChanged
	} // BindingHost
} // App.Core
