using System;
using System.Collections;
using System.Collections.Specialized;

namespace Core {

	/// <summary>
	/// Stores values attached to storage providers under this store.
	/// </summary>
	public class AttachedValueStore {

		/// <summary>
		/// This function should create and return a new dictionary.
		/// </summary>
		protected virtual IDictionary CreateStorage() {
			// HybridDictionary keeps small sets of values compactly and switches to a hash table
			// as they grow.
			return new HybridDictionary();
		}

		/// <summary>
		/// Add the value with the given key to the provider.
		/// </summary>
		public void AddValue(IStorageProvider provider, object key, object value) {
			// Each store keeps its own dictionary in the provider's tags, keyed by the store
			// itself, so several stores can attach values to one provider without mixing them.
			IDictionary values=(IDictionary) provider.Tags()[this];
			if (values==null) {
				values=this.CreateStorage();
				provider.Tags().Add(this, values);
			}
			// Add throws if the key already has a value; use SetValue to overwrite.
			values.Add(key, value);
		}

		/// <summary>
		/// Set the value with the given key at the provider.
		/// </summary>
		public void SetValue(IStorageProvider provider, object key, object value) {
			IDictionary values=(IDictionary) provider.Tags()[this];
			if (values==null) {
				values=this.CreateStorage();
				provider.Tags().Add(this, values);
			}
			// Setting creates or overwrites the value without throwing on an existing key.
			values[key]=value;
		}

		/// <summary>
		/// Remove the value with the given key from the provider.
		/// </summary>
		public void RemoveValue(IStorageProvider provider, object key) {
			IDictionary values=(IDictionary) provider.Tags()[this];
			if (values!=null) {
				values.Remove(key);
				// An emptied dictionary is removed from the tags, so a later Get or Has finds no
				// entry for this store.
				if (values.Count==0) {
					provider.Tags().Remove(this);
				}
			}
		}

		/// <summary>
		/// Get the value with the given key at the provider.
		/// </summary>
		public object GetValue(IStorageProvider provider, object key) {
			IDictionary values=(IDictionary) provider.Tags()[this];
			if (values==null) {
				return null;
			} else {
				// A missing key gives null, the same as a provider with no values in this store,
				// so null values cannot be told apart from absent ones here.
				return values[key];
			}
		}

		/// <summary>
		/// Determine whether the provider has a value with the given key.
		/// </summary>
		public bool HasValue(IStorageProvider provider, object key) {
			IDictionary values=(IDictionary) provider.Tags()[this];
			if (values==null) {
				return false;
			} else {
				return values.Contains(key);
			}
		}

	}
}
