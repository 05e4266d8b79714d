using System;

using Adapters;
using App.Events;
using App.Rules;

namespace App.Controls.Base {
	/// <summary>
	/// A sorted list that, while grouped, makes each element it holds active, and inactive when an
	/// element leaves.
	/// </summary>
	public class SelectionGroup: SortedObservableList {
		
		private bool grouped;
		
		/// <summary>
		/// Added elements join only when the group is already grouped; the base notification goes
		/// first.
		/// </summary>
		protected override void RaiseItemAdded(IRecordNotifier item, int index) {
			base.RaiseItemAdded(item, index);
			if (grouped) {
				((ControlElement)item).SetActive(true);
			}
		}
		
		/// <summary>
		/// A removed element is made inactive even when not grouped.
		/// </summary>
		protected override void RaiseItemRemoved(IRecordNotifier item, int index) {
			((ControlElement)item).SetActive(false);
			base.RaiseItemRemoved(item, index);
		}

		/// <summary>
		/// Does nothing when already grouped, so elements are not activated twice.
		/// </summary>
		public void Group() {
			if (grouped == false) {
				foreach (Object item in this) {
					((ControlElement)item).SetActive(true);
				}
				grouped = true;
			}
		}
		
		public void Ungroup() {
			if (grouped == true) {
				foreach (Object item in this) {
					((ControlElement)item).SetActive(false);
				}
				grouped = false;
			}
		}
		
		public virtual void OnGrouped() {
			
		}

		public virtual void OnUngrouped() {
			
		}
	}
}
