/*
 * Keeps one reference per tracked name. Each single add or remove is answered with AddRef or
 * Release after the base handler runs, and each batch gets one counted call sized by the
 * collection's Count.
 */
using System;
using System.Collections;


using App.Contexts;
using App.TreeNodes;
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

		protected override void OnTrackerItemAdded(TreeNode name)
		{
			base.OnTrackerItemAdded(name);
			AddRef();
		}

		protected override void OnTrackerItemRemoved(TreeNode name)
		{
			base.OnTrackerItemRemoved(name);
			Release();
		}

		/// <summary>
		/// An empty batch adds zero references. The remove handlers must see the same number of
		/// names as the add handlers did, or the reference count will not return to where it
		/// started.
		/// </summary>
		protected override void OnTrackerItemsAdded(ICollection names)
		{
			base.OnTrackerItemsAdded(names);
			AddRefs(names.Count);
		}

		protected override void OnTrackerItemsRemoved(ICollection names)
		{
			base.OnTrackerItemsRemoved(names);
			ReleaseRefs(names.Count);
		}

		#endregion
	}
}
