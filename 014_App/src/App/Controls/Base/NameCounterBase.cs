using System;
using System.Collections;


using App.Contexts;
using App.Core2;
using Nodes;


namespace App.Controls.Base
{
	/// <summary>Holds a reference for every name being added.</summary>
	public abstract class NameCounterBase : CountingObserver
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="NameCounterBase" /> class.</summary>
		protected NameCounterBase(TrackedCollectionBase collection, IStorageRecord record)
			: base(collection, record)
		{
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Each single name that is added takes one reference, and the matching removal releases
		/// one.
		/// </summary>
		protected override void OnNameAdded(TreeNode name)
		{
			base.OnNameAdded(name);
			AddRef();
		}

		protected override void OnNameRemoved(TreeNode name)
		{
			base.OnNameRemoved(name);
			Release();
		}

		/// <summary>
		/// A batch takes as many references as it has items, so an empty batch takes none.
		/// </summary>
		protected override void OnNamesAdded(ICollection names)
		{
			base.OnNamesAdded(names);
			AddRefs(names.Count);
		}

		/// <summary>
		/// The release count must equal the add count for the same batch, or the reference count
		/// stays off.
		/// </summary>
		protected override void OnNamesRemoved(ICollection names)
		{
			base.OnNamesRemoved(names);
			ReleaseRefs(names.Count);
		}

		#endregion
	}
}
