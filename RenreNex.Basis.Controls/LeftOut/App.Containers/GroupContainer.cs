/*
 * Keeps a group of toggle items in step with a source item and records when the group has been
 * changed outside that sync. The group mirrors the source's left and right enabled flags and drops
 * items the source removes. Each mirrored change runs inside BeginUpdate and EndUpdate, so it does
 * not lock the group. A flag change, an item invalidation or a modified item seen while the update
 * count is zero sets the locked flag and raises the state-changed event. While locked, source
 * events throw; Detach or Attach clears the lock.
 */
using System;
using App.Charts;
using App.Events;
using App.Kinds;
using App.Toggles;

namespace App.Containers
{
    /// <summary>
    /// A group of toggle items that follows its source item.
    /// </summary>
    public partial class GroupContainer : ChildGroupBase
    {
        /// <summary>
        /// Mirrors of the source's flags. Only SetLeftEnabled and SetRightEnabled change them, and
        /// each notifies only on an actual change.
        /// </summary>
        private bool leftEnabled;
        private bool rightEnabled;
        private SourceItem source;
        /// <summary>
        /// Raised by OnSourceChanged while the old source is still stored, after it is unsubscribed
        /// and the items are cleared.
        /// </summary>
        private EventHandler changing;
        private EventHandler changed;
        private bool locked;
        /// <summary>
        /// Starts at 1 and stays above zero while the source is unsubscribed or an update is
        /// running; LockUnlessUpdating acts only at zero.
        /// </summary>
        private int updateCount;
        private EventHandler stateChanged;

        public override bool IsLeftEnabled()
        {
            return leftEnabled;
        }

        public override bool IsRightEnabled()
        {
            return rightEnabled;
        }

        /// <summary>
        /// Because the notification is raised only when the value differs, setting false on a flag
        /// that is already false cannot lock the group.
        /// </summary>
        private void SetLeftEnabled(bool value)
        {
            if (leftEnabled != value)
            {
                leftEnabled = value;
                OnLeftEnabledChanged();
            }
        }

        private void SetRightEnabled(bool value)
        {
            if (rightEnabled != value)
            {
                rightEnabled = value;
                OnRightEnabledChanged();
            }
        }

        public SourceItem GetSource()
        {
            return source;
        }

        public void SetSource(SourceItem value)
        {
            // The order matters. OnSourceChanged works on the old source, which is still stored;
            // then the new one is assigned and announced. Setting the same source again does
            // nothing.
            if (source != value)
            {
                OnSourceChanged(EventArgs.Empty);
                source = value;
                RaiseSourceChanged(EventArgs.Empty);
            }
        }

        public void AddChanging(EventHandler handler)
        {
            changing += handler;
        }

        public void RemoveChanging(EventHandler handler)
        {
            changing -= handler;
        }

        public void AddChanged(EventHandler handler)
        {
            changed += handler;
        }

        public void RemoveChanged(EventHandler handler)
        {
            changed -= handler;
        }

        protected virtual void OnSourceChanged(EventArgs e)
        {
            // With no previous source nothing is unsubscribed, but the items are still cleared and
            // changing is still raised. The flags are reset before UnsubscribeSource calls
            // BeginUpdate. So if the count is zero and a flag was true, that reset locks the
            // group.
            if (source != null)
            {
                SetLeftEnabled(false);
                SetRightEnabled(false);
                UnsubscribeSource();
            }
            ClearItems();
            if (changing != null)
            {
                changing(this, e);
            }
        }

        public void Detach()
        {
            // Does nothing unless the group is locked. The update bracket keeps the releases from
            // locking again, and the lock is cleared afterwards.
            if (locked)
            {
                BeginUpdate();
                for (int i = 0; i < Count; i++)
                {
                    ((ToggleItem)GetItem(i)).Release();
                }
                EndUpdate();
                SetLocked(false);
            }
        }

        public void Attach()
        {
            // Needs both a lock and a source. Unsubscribing raises the count and resubscribing
            // lowers it again, so the refresh runs with locking held off. Example: a count of 0
            // becomes 1 during the refresh and returns to 0.
            if (locked && source != null)
            {
                UnsubscribeSource();
                for (int i = 0; i < Count; i++)
                {
                    ((ToggleItem)GetItem(i)).Refresh();
                }
                SubscribeSource();
                SetLocked(false);
            }
        }

        private void SubscribeSource()
        {
            ((SelectableItem)source).AddItemAdded(new ItemHandler(SourceItemAdded));
            ((SelectableItem)source).AddItemRemoved(new ItemHandler(SourceItemRemoved));
            source.AddLeftEnabledChanged(new EventHandler(SourceLeftEnabledChanged));
            source.AddRightEnabledChanged(new EventHandler(SourceRightEnabledChanged));
            // Balances the BeginUpdate in UnsubscribeSource.
            EndUpdate();
        }

        /// <summary>
        /// Removal works because delegates built from the same instance method compare equal.
        /// BeginUpdate here holds LockUnlessUpdating off until the source is subscribed again.
        /// </summary>
        private void UnsubscribeSource()
        {
            ((SelectableItem)source).RemoveItemAdded(new ItemHandler(SourceItemAdded));
            ((SelectableItem)source).RemoveItemRemoved(new ItemHandler(SourceItemRemoved));
            source.RemoveLeftEnabledChanged(new EventHandler(SourceLeftEnabledChanged));
            source.RemoveRightEnabledChanged(new EventHandler(SourceRightEnabledChanged));
            BeginUpdate();
        }

        private void SourceItemRemoved(object sender, ItemEventArgs e)
        {
            // A locked group refuses source removals with InvalidOperationException until Detach
            // or Attach clears the lock.
            if (locked)
            {
                throw new InvalidOperationException();
            }
            ToggleItem item = (ToggleItem)GetItem(e.GetIndex());
            // The source's index is used directly, so the group's items must match the source's
            // items position for position.
            BeginUpdate();
            RemoveItemAt(e.GetIndex());
            EndUpdate();
        }

        private void SourceLeftEnabledChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                throw new InvalidOperationException();
            }
            // Trace at count 0: BeginUpdate makes it 1, so the LockUnlessUpdating call from the
            // flag change does nothing, and EndUpdate brings the count back to 0.
            BeginUpdate();
            SetLeftEnabled(source.IsLeftEnabled());
            EndUpdate();
        }

        private void SourceRightEnabledChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                throw new InvalidOperationException();
            }
            BeginUpdate();
            SetRightEnabled(source.IsRightEnabled());
            EndUpdate();
        }

        protected override void OnChildStateChanged(ChildItem child, ChildState oldState, ChildState newState)
        {
            base.OnChildStateChanged(child, oldState, newState);
        }

        protected override void OnLeftEnabledChanged()
        {
            base.OnLeftEnabledChanged();
            // Runs for every real flag change, and outside an update it locks the group.
            LockUnlessUpdating();
        }

        protected override void OnRightEnabledChanged()
        {
            base.OnRightEnabledChanged();
            LockUnlessUpdating();
        }

        private void AttachItem(ToggleItem item)
        {
            item.AddModified(new EventHandler(ItemModified));
            item.AddInvalidated(new EventHandler(ItemInvalidated));
        }

        private void DetachItem(ToggleItem item)
        {
            item.RemoveModified(new EventHandler(ItemModified));
            item.RemoveInvalidated(new EventHandler(ItemInvalidated));
            // Besides removing both handlers, this clears the binding's target. The cast on null
            // selects the SetTarget overload that takes ChildTarget.
            item.GetBinding().SetTarget((ChildTarget)null);
        }

        private void ItemModified(object sender, EventArgs e)
        {
            // Only a modified event whose item reports IsModified can lock the group; one that
            // reports false is ignored.
            LockUnlessUpdatingIf(((ToggleItem)sender).IsModified());
        }

        private void ItemInvalidated(object sender, EventArgs e)
        {
            LockUnlessUpdating();
        }

        protected static ToggleItem ResolveItem(ChildItem child)
        {
            ToggleItemFactory factory = new ToggleItemFactory();
            factory.SetParent(child.GetParent());
            // Casting both sides to object forces a reference comparison, so no == overload on the
            // child types affects which factory method runs. A child that is neither the primary
            // nor the secondary throws.
            if ((object)child == (object)child.GetParent().GetPrimaryChild())
            {
                return factory.CreatePrimary();
            }
            if ((object)child == (object)child.GetParent().GetSecondaryChild())
            {
                return factory.CreateSecondary();
            }
            throw new InvalidOperationException();
        }

        public bool IsLocked()
        {
            return locked;
        }

        protected bool IsUnlocked()
        {
            // True only when the update count is exactly zero; any positive or negative count
            // reads as false.
            return updateCount == 0;
        }

        public void AddStateChanged(EventHandler handler)
        {
            stateChanged += handler;
        }

        public void RemoveStateChanged(EventHandler handler)
        {
            stateChanged -= handler;
        }

        protected virtual void OnStateChanged(EventArgs e)
        {
            if (stateChanged != null)
            {
                stateChanged(this, e);
            }
        }

        protected void SetLocked(bool value)
        {
            if (locked != value)
            {
                locked = value;
                // State-changed fires only when the lock flag actually changes.
                OnStateChanged(EventArgs.Empty);
            }
        }

        protected void LockUnlessUpdating()
        {
            if (updateCount == 0)
            {
                SetLocked(true);
            }
        }

        protected void LockUnlessUpdatingIf(bool value)
        {
            if (value)
            {
                LockUnlessUpdating();
            }
        }

        /// <summary>
        /// Not guarded; calls without a matching BeginUpdate push the count below zero, where
        /// LockUnlessUpdating never acts.
        /// </summary>
        protected void EndUpdate()
        {
            updateCount--;
        }

        protected void BeginUpdate()
        {
            updateCount++;
        }

        protected override bool IsShared()
        {
            return false;
        }

        public GroupContainer()
        {
            // The group starts with a pending update, so flag changes made before the count drops
            // to zero do not lock it.
            updateCount = 1;
        }
    }
}
