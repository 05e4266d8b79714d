using System;
using a;
using b;

namespace App.Labels;

/// <summary>
/// Represents an abstract reference node that keeps the reference nickname up to date.
/// </summary>
public abstract class ReferenceNode : ReferenceBase
{
    #region Initialize

    /// <summary>
    /// Instantiates the node by the specified text of label.
    /// </summary>
    public ReferenceNode(string labelText) : base(labelText)
    {
        // New nodes start with automatic nicknames turned on.
        mAutoNickname = true;
    }

    #endregion

    #region Protected event handlers

    /// <summary>
    /// Clearing is idempotent; calling it when nothing is pending has no effect.
    /// </summary>
    private void ClearPending()
    {
        if (mPending)
        {
            mPending = false;
        }
    }

    /// <summary>
    /// Called when the referenced node is attached.
    /// </summary>
    protected virtual void OnNodeAttached(ReferenceItem item, EventArgs e)
    {
        if (IsTracking())
        {
            SubscribeNode();
            RefreshNode();
        }
    }

    /// <summary>
    /// Called when the referenced node is detached.
    /// </summary>
    protected virtual void OnNodeDetached(ReferenceItem item, EventArgs e)
    {
        if (IsTracking())
        {
            UnsubscribeNode();
            ClearPending();
        }
    }

    /// <summary>
    /// Called when the reference is being assigned.
    /// </summary>
    protected virtual void OnAssigningReference(ReferenceItem item, EventArgs e)
    {
        if (IsTracking())
        {
            // This opens a change that only OnAssignedReference closes, so the two must be called
            // in pairs while tracking.
            BeginChange("Assigning the reference");
            // The old target is recorded before the assignment, and the new one after it in
            // OnAssignedReference.
            RecordChange(new ReferenceChange(item.GetTarget(), this));
        }
    }

    /// <summary>
    /// Called when the reference has been assigned.
    /// </summary>
    protected virtual void OnAssignedReference(ReferenceItem item, EventArgs e)
    {
        if (IsTracking())
        {
            RecordChange(new ReferenceChange(this, item.GetTarget()));
            EndChange();
        }
    }

    /// <summary>
    /// Called when the nickname is a subject to change.
    /// </summary>
    protected virtual void OnNicknameChanging(ReferenceItem item, EventArgs e)
    {
        if (IsTracking())
        {
            PrepareNickname();
        }
    }

    /// <summary>
    /// Called when the nickname has changed.
    /// </summary>
    protected virtual void OnNicknameChanged(ReferenceItem item, EventArgs e)
    {
        if (IsTracking())
        {
            ApplyNickname();
        }
    }

    #endregion

    #region Nickname

    private void PrepareNickname()
    {
        SaveNickname();
    }

    private void RefreshNickname()
    {
        SetNickname(GetNicknameGenerator().Generate(GetBaseName()));
    }

    private void ApplyNickname()
    {
        SetNickname(GetNicknameUpdater().Generate(GetBaseName(), GetPreviousName()));
    }

    private void SetNickname(string nickname)
    {
        // An equal nickname makes no undo group and changes no label.
        if (nickname != GetLabel().GetText())
        {
            BeginGroupedChange("Changing the reference nickname", true);
            // The counter is raised around the label write so that the state handlers below skip
            // saving and committing the nickname while the write runs.
            mSuppressCount++;
            GetLabel().SetText(nickname);
            mSuppressCount--;
            EndChange();
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the referenced node.
    /// </summary>
    public ReferenceItem? GetNode()
    {
        return mNode;
    }

    /// <summary>
    /// Gets a value indicating whether the node is read-only.
    /// </summary>
    protected override bool IsReadOnly()
    {
        return false;
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Refreshes the node and its nickname.
    /// </summary>
    public override void OnRefresh(EventArgs e)
    {
        base.OnRefresh(e);
        // The nickname is regenerated only when the node is not frozen and is both attached and
        // loaded.
        if (!mFrozen && IsAttached() && IsLoaded())
        {
            RefreshNickname();
        }
    }

    /// <summary>
    /// Called when the state is a subject to change.
    /// </summary>
    protected override void OnStateChanging(ReferenceState state)
    {
        base.OnStateChanging(state);
        // Only label changes made outside SetNickname save and commit the nickname.
        if (state == ReferenceState.Label && mSuppressCount == 0 && IsTracking())
        {
            SaveNickname();
        }
    }

    /// <summary>
    /// Called when the state has changed.
    /// </summary>
    protected override void OnStateChanged(ReferenceState state)
    {
        base.OnStateChanged(state);
        if (state == ReferenceState.Label && mSuppressCount == 0 && IsTracking())
        {
            CommitNickname();
        }
    }

    #endregion

    private bool mForwarding;
    private int mSuppressCount;
    private bool mFrozen;
    private bool mAutoNickname;
    private bool mPending;
    private ReferenceItem? mNode;

    /// <summary>
    /// Represents a reference item that forwards its notifications to the owner node.
    /// </summary>
    protected internal class ReferenceForwarder : ReferenceItem
    {
        /// <summary>
        /// Each relay calls the base first and forwards to the owner handler of the same event
        /// only while forwarding is on.
        /// </summary>
        protected override void RelayAttached(EventArgs e)
        {
            base.RelayAttached(e);
            if (mOwner.mForwarding)
            {
                mOwner.OnNodeAttached(this, e);
            }
        }

        protected override void RelayDetached(EventArgs e)
        {
            base.RelayDetached(e);
            if (mOwner.mForwarding)
            {
                mOwner.OnNodeDetached(this, e);
            }
        }

        protected override void RelayAssigning(EventArgs e)
        {
            base.RelayAssigning(e);
            if (mOwner.mForwarding)
            {
                mOwner.OnAssigningReference(this, e);
            }
        }

        protected override void RelayAssigned(EventArgs e)
        {
            base.RelayAssigned(e);
            if (mOwner.mForwarding)
            {
                mOwner.OnAssignedReference(this, e);
            }
        }

        protected override void RelayNicknameChanging(EventArgs e)
        {
            base.RelayNicknameChanging(e);
            if (mOwner.mForwarding)
            {
                mOwner.OnNicknameChanging(this, e);
            }
        }

        protected override void RelayNicknameChanged(EventArgs e)
        {
            base.RelayNicknameChanged(e);
            if (mOwner.mForwarding)
            {
                mOwner.OnNicknameChanged(this, e);
            }
        }

        private ReferenceNode mOwner;
    }
}
