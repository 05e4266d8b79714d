using System;
using System.Collections;


using App.TreeNodes;
using Wrappers;


namespace App.Controls.Base
{
	/// <summary>Holds a reference for every tracked item.</summary>
	public abstract class AbstractTracker : CountingListener
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="AbstractTracker" /> class.</summary>
		protected AbstractTracker(IBindingSource source)
			: base(source)
		{
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Each tracked item takes one reference.
		/// </summary>
		protected override void OnTrackerItemAdded(TreeNode item)
		{
			base.OnTrackerItemAdded(item);
			AddRef();
		}

		protected override void OnTrackerItemRemoved(TreeNode item)
		{
			base.OnTrackerItemRemoved(item);
			Release();
		}

		/// <summary>
		/// The batch reference calls go through the cache base, with one reference
		/// per item.
		/// </summary>
		protected override void OnTrackerItemsAdded(ICollection items)
		{
			base.OnTrackerItemsAdded(items);
			AddRefs(items.Count);
		}

		/// <summary>
		/// The release uses the batch Count, which must match the Count used when the batch was
		/// added.
		/// </summary>
		protected override void OnTrackerItemsRemoved(ICollection items)
		{
			base.OnTrackerItemsRemoved(items);
			ReleaseRefs(items.Count);
		}

		#endregion
	}
}
