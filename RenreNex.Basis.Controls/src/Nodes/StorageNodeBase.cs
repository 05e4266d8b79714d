using System;
using System.Collections;
using System.Collections.Specialized;
using Core;
using Wrappers;

namespace Nodes
{
	/// <summary>
	/// This is the base class for most components.
	/// </summary>
	public abstract class StorageNodeBase : IStorageProvider
	{	
		/// <summary>
		/// Returns a set of common properties associated with this component.
		/// </summary>
		public IDictionary Tags()
		{
			// The dictionary is created on first access, so the tags of an untouched component
			// cost nothing.
			if (tags == null) tags = new HybridDictionary();
			return tags;
		}

		/// <summary>
		/// Return the symbol for specifying the component. Any symbol should be unique within 
		/// its parent entity. Moreover, it is unique within all instances of the root simulation 
		/// models, if we take into account the parent component identifier-path.
		/// </summary>
		public VersionedName Name()
		{
			return name;
		}

		/// <summary>
		/// Sets the symbol for the identifier specification. Any symbol should be unique within 
		/// its parent entity. Moreover, it is unique within all instances of the root
		/// simulation models, if we take into account the parent component identifier-path.
		/// </summary>
		public void ChangeName(VersionedName newName)
		{
			// The comparison is by key, so renaming to a different spelling with the same key does
			// nothing and raises no events.
			if (name != newName)
			{
				SwitchOption args = new SwitchOption(this, name, newName);
				this.OnChanging(args);
				// Any changing handler may veto; when vetoed, no renamed or committed events fire
				// and the name is kept.
				if (args.Enabled)
				{
					// Renamed handlers run before the assignment and still see the old name
					// through Name(); committed handlers run after it and see the new one.
					this.OnRenamed(args);
					name = newName;
					this.OnCommitted(args);
				}
			}
		}

		/// <summary>
		/// Sets a handler that doesn't allow changing the component with identifier
		/// into a new component with another identifier. The handler can return
		/// <code>false</code> to specify that the new component cannot be represented
		/// with its identifier simultaneously. In this case the component must update
		/// its identifier by itself. 
		/// </summary>
		public void AddChanging(ValueChangedHandler handler)
		{
			changingHandlers = (ValueChangedHandler) Delegate.Combine(changingHandlers, handler);
		}

		/// <summary>
		/// Removes early installed handler.
		/// </summary>
		public void RemoveChanging(ValueChangedHandler handler)
		{
			changingHandlers = (ValueChangedHandler) Delegate.Remove(changingHandlers, handler);
		}

		/// <summary>
		/// Adds the handler raised before the identifier of the component is changed. 
		/// </summary>
		public void AddRenamed(ValueHandler handler)
		{
			// The chain operator puts IRecordList targets first, so a containing NodeList hears of
			// the rename before the other listeners.
			renamedHandlers += handler;
		}

		/// <summary>
		/// Removes early installed handler.
		/// </summary>
		public void RemoveRenamed(ValueHandler handler)
		{
			renamedHandlers -= handler;
		}

		/// <summary>
		/// Adds the handler raised after the identifier of the component is changed. 
		/// </summary>
		public void AddCommitted(ValueHandler handler)
		{
			committedHandlers += handler;
		}

		/// <summary>
		/// Removes early installed handler.
		/// </summary>
		public void RemoveCommitted(ValueHandler handler)
		{
			committedHandlers -= handler;
		}

		/// <summary>
		/// Returns the associated parent component or null if the component has no 
		/// associated parent component.
		/// </summary>
		public abstract INodeSource Owner();

		/// <summary>
		/// Adds the handler raised when the component is modified.
		/// </summary>
		public abstract void AddModified(EventHandler handler);

		/// <summary>
		/// Removes early installed handler.
		/// </summary>
		public abstract void RemoveModified(EventHandler handler);

		/// <summary>
		/// Adds the handler raised when the component is detached.
		/// </summary>
		public abstract void AddDetached(EventHandler handler);

		/// <summary>
		/// Removes early installed handler.
		/// </summary>
		public abstract void RemoveDetached(EventHandler handler);

		/// <summary>
		/// Raises the IdChanging event.
		/// </summary>
		protected virtual void OnChanging(SwitchOption args)
		{
			if (changingHandlers != null) changingHandlers(this, args);
		}

		/// <summary>
		/// Raises the event that precedes the identifier change.
		/// </summary>
		protected virtual void OnRenamed(NameChangedArgs args)
		{
			if (renamedHandlers != null) renamedHandlers.Raise(this, args);
		}

		/// <summary>
		/// Raises the event that follows the identifier change.
		/// </summary>
		protected virtual void OnCommitted(NameChangedArgs args)
		{
			if (committedHandlers != null) committedHandlers.Raise(this, args);
		}

		private IDictionary tags;
		private ValueChangedHandler changingHandlers;
		private HandlerChain renamedHandlers;
		private HandlerChain committedHandlers;
		/// <summary>
		/// A new component starts with the Empty key ("", -1), so two unnamed components compete
		/// for the same key in one list.
		/// </summary>
		private VersionedName name = VersionedName.Empty;

		protected StorageNodeBase()
		{
		}
	}
}
