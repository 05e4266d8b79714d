/*
 * Keeps a nickname property in step with an element reference. Initialize creates a
 * BoundReference. While isTracking is set, that reference passes its activation, removal and
 * change notifications back to the binding's OnAfter and OnBefore methods, and those methods act
 * only while the binding is connected. A nickname is either resolved from the reference name or
 * formatted from the reference and parent names. It is written inside a modification while
 * nicknameUpdateDepth is raised, so Reference notifications that arrive during the write are
 * ignored. The nested change classes reactivate or inactivate the reference or swap the stored
 * expression.
 */
using System;

using App.Diagrams.Bases;
using App.Selection;
using Collections;
using Modifications;

namespace App.Diagrams.Links;

/// <summary>
/// A node bound to an element reference, which keeps the reference nickname up to date.
/// </summary>
public abstract partial class ReferenceBinding : NodeBase
{
    #region Fields

    private bool isTracking;
    /// <summary>
    /// Above zero only while UpdateNickname writes the nickname property; the two notification
    /// overrides skip their work in that window so the write does not set off their handling again.
    /// </summary>
    private int nicknameUpdateDepth;
    /// <summary>
    /// Set in Initialize when the page exists but is not confirmed; while it is true,
    /// OnFunctionCalled does not evaluate the expression.
    /// </summary>
    private bool notifyReferencedElementReceivedNotificationToDelegate;
    private bool isCreated;
    private bool isDirty;
    private ElementReference reference;
    /// <summary>
    /// Replaced only through ReexpressionChange, which keeps the prior value for revert.
    /// </summary>
    private object expression;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Create a new reference binding.
    /// </summary>
    /// <param name="name">The node name.</param>
    public ReferenceBinding(string name) : base(name)
    {
        isCreated = true;
    }

    #endregion Constructors

    #region Public Functions

    /// <summary>
    /// Return the bound reference.
    /// </summary>
    public ElementReference GetReference()
    {
        return reference;
    }

    #endregion Public Functions

    #region Private and Protected Functions

    private void ClearDirty()
    {
        if (isDirty)
        {
            isDirty = false;
        }
    }

    /// <summary>
    /// Called after the reference has changed.
    /// </summary>
    protected virtual void OnAfterChange(ElementReference source, EventArgs e)
    {
        // A disconnected binding ignores the change; when connected, geometry is refreshed before
        // appearance.
        if (IsConnected)
        {
            RefreshGeometry();
            RefreshAppearance();
        }
    }

    /// <summary>
    /// Called before the reference changes.
    /// </summary>
    protected virtual void OnBeforeChange(ElementReference source, EventArgs e)
    {
        if (IsConnected)
        {
            UpdateExpressions();
            ClearDirty();
        }
    }

    /// <summary>
    /// Called after the referenced element has been removed.
    /// </summary>
    protected virtual void OnAfterRemove(ElementReference source, EventArgs e)
    {
        if (IsConnected)
        {
            HandleReferenceRemoved();
        }
    }

    /// <summary>
    /// Called before the referenced element is removed.
    /// </summary>
    protected virtual void OnBeforeRemove(ElementReference source, EventArgs e)
    {
        // Before removal the nickname is reformatted from the reference and parent names; after
        // removal HandleReferenceRemoved only recreates the expression.
        if (IsConnected)
        {
            ReevaluateExpression();
        }
    }

    private void HandleReferenceRemoved()
    {
        RecreateExpressionIfDisconnected();
    }

    private void EvaluateExpression()
    {
        // Asks the resolver to turn the reference name into a nickname; UpdateNickname then writes
        // it only if it differs from the stored value.
        UpdateNickname(GetNicknameResolver().Resolve(GetReferenceName()));
    }

    private void ReevaluateExpression()
    {
        // Unlike EvaluateExpression, here the formatter builds the nickname from both the
        // reference name and the parent name.
        UpdateNickname(GetNicknameFormatter().Format(GetReferenceName(), GetParentName()));
    }

    private void UpdateNickname(string nickname)
    {
        // An equal nickname starts no modification, so repeated evaluation with an unchanged name
        // leaves nothing behind.
        if (nickname != GetNicknameProperty().GetValue())
        {
            BeginModification("Changing the reference nickname", true);
            // Raised around the write so ReferencedElementReceivedNotification and its delegate
            // variant, which both require zero, ignore Reference notifications arriving during it.
            nicknameUpdateDepth++;
            GetNicknameProperty().SetValue(nickname);
            nicknameUpdateDepth--;
            EndModification();
        }
    }

    #endregion Private and Protected Functions

    #region Inheritance Members

    /// <inheritdoc/>
    public override void Initialize()
    {
        base.Initialize();

        // The page is read before the reference is created; a missing page leaves the delegate
        // flag false.
        var notification = GetPage();
        reference = new BoundReference(this);
        notifyReferencedElementReceivedNotificationToDelegate = notification != null && !notification.IsConfirmed;
    }

    /// <inheritdoc/>
    public override void OnFunctionCalled(EventArgs e)
    {
        base.OnFunctionCalled(e);
        // All three conditions must hold: for example, a binding on an unconfirmed page does not
        // evaluate here, whatever CanEvaluateExpression says.
        if (!notifyReferencedElementReceivedNotificationToDelegate && IsInitialized && CanEvaluateExpression)
        {
            EvaluateExpression();
        }
    }

    /// <inheritdoc/>
    protected override bool IsDetached()
    {
        return false;
    }

    /// <inheritdoc/>
    protected override void ReferencedElementReceivedNotification(EdgeKind kind)
    {
        base.ReferencedElementReceivedNotification(kind);
        // Acts only for Reference notifications that arrive outside a nickname write while the
        // binding is connected; other edge kinds reach only the base handler.
        if (kind == EdgeKind.Reference && nicknameUpdateDepth == 0 && IsConnected)
        {
            RecreateExpressionIfDisconnected();
        }
    }

    /// <inheritdoc/>
    protected override void ReferencedElementReceivedNotificationToDelegate(EdgeKind kind)
    {
        base.ReferencedElementReceivedNotificationToDelegate(kind);
        // Uses the same guard as the non-delegate override, but releases the expression instead of
        // recreating it.
        if (kind == EdgeKind.Reference && nicknameUpdateDepth == 0 && IsConnected)
        {
            ReleaseExpression();
        }
    }

    #endregion Inheritance Members

    #region Nested Types

    /// <summary>
    /// The reference that forwards its notifications to the binding.
    /// </summary>
    protected internal partial class BoundReference : ElementReference
    {
        /// <summary>
        /// The binding that receives forwarded notifications; each override below reads its
        /// isTracking flag before forwarding.
        /// </summary>
        private ReferenceBinding owner;

        /// <inheritdoc/>
        protected override void OnActivated(EventArgs e)
        {
            // The base handler always runs first; the binding is told only afterwards and only
            // while it is tracking.
            base.OnActivated(e);
            if (owner.isTracking)
            {
                owner.OnAfterActivate(this, e);
            }
        }

        /// <inheritdoc/>
        protected override void OnInactivated(EventArgs e)
        {
            base.OnInactivated(e);
            if (owner.isTracking)
            {
                owner.OnAfterInactivate(this, e);
            }
        }

        /// <inheritdoc/>
        protected override void OnRemoved(EventArgs e)
        {
            base.OnRemoved(e);
            if (owner.isTracking)
            {
                owner.OnAfterRemove(this, e);
            }
        }

        /// <inheritdoc/>
        protected override void OnRemoving(EventArgs e)
        {
            base.OnRemoving(e);
            if (owner.isTracking)
            {
                owner.OnBeforeRemove(this, e);
            }
        }

        /// <inheritdoc/>
        protected override void OnChanged(EventArgs e)
        {
            base.OnChanged(e);
            if (owner.isTracking)
            {
                owner.OnAfterChange(this, e);
            }
        }

        /// <inheritdoc/>
        protected override void OnChanging(EventArgs e)
        {
            // Changing goes to OnBeforeChange and Changed goes to OnAfterChange, so the binding
            // sees both sides of a target change.
            base.OnChanging(e);
            if (owner.isTracking)
            {
                owner.OnBeforeChange(this, e);
            }
        }

        /// <summary>
        /// Reactivates the reference.
        /// </summary>
        protected internal class ReactivationChange : SelectionBase
        {
            private readonly BoundReference reference;

            internal ReactivationChange(BoundReference reference)
            {
                this.reference = reference;
            }

            /// <inheritdoc/>
            public override void OnApply()
            {
                base.OnApply();
                // A change without a reference does nothing on apply and reports itself redundant
                // below.
                if (reference != null)
                {
                    reference.Reactivate();
                }
            }

            /// <inheritdoc/>
            public override bool IsRedundant()
            {
                return reference == null;
            }

            /// <inheritdoc/>
            public override bool RequiresRefresh()
            {
                // Always asks for a refresh after applying, unlike the inactivation change, which
                // reports itself structural instead.
                return true;
            }

            /// <inheritdoc/>
            public override string GetTitle()
            {
                return "Reactivation";
            }

            /// <summary>
            /// Return the reference.
            /// </summary>
            public ElementReference GetReference()
            {
                return reference;
            }

            /// <inheritdoc/>
            public override string ToString()
            {
                if (reference == null)
                {
                    return "Nothing";
                }
                // string.Concat treats a null target as an empty string, so a reference without a
                // target still yields the surrounding text.
                return string.Concat("Reactivating the reference to ", reference.GetTarget()?.ToString(), "...");
            }
        }

        /// <summary>
        /// Inactivates the reference.
        /// </summary>
        protected internal class InactivationChange : SelectionBase
        {
            private readonly BoundReference reference;

            internal InactivationChange(BoundReference reference)
            {
                this.reference = reference;
            }

            /// <inheritdoc/>
            public override void OnApply()
            {
                base.OnApply();
                if (reference != null)
                {
                    reference.Inactivate();
                }
            }

            /// <inheritdoc/>
            public override bool IsStructural()
            {
                return true;
            }

            /// <inheritdoc/>
            public override string GetTitle()
            {
                return "Inactivation";
            }

            /// <summary>
            /// Return the reference.
            /// </summary>
            public ElementReference GetReference()
            {
                return reference;
            }

            /// <inheritdoc/>
            public override string ToString()
            {
                if (reference == null)
                {
                    return "Nothing";
                }
                return string.Concat("Inactivating the reference to ", reference.GetTarget()?.ToString(), "...");
            }
        }
    }

    /// <summary>
    /// Recreates the reference expression.
    /// </summary>
    protected internal class ReexpressionChange : SelectionBase
    {
        /// <summary>
        /// Holds both expressions so the change can be applied and reverted repeatedly, each time
        /// writing one or the other straight into the owner's private field.
        /// </summary>
        private ReferenceBinding owner;
        private object newExpression;
        private object oldExpression;

        internal ReexpressionChange(ReferenceBinding owner, object oldExpression, object newExpression)
        {
            this.owner = owner;
            this.oldExpression = oldExpression;
            this.newExpression = newExpression;
        }

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            owner.expression = newExpression;
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            owner.expression = oldExpression;
        }

        /// <inheritdoc/>
        public override bool IsStructural()
        {
            return true;
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            // Compares with ==, which for object is reference equality: two distinct but equal
            // expression objects still count as a real change.
            return newExpression == oldExpression;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return "Recreating the reference expression...";
        }
    }

    #endregion Nested Types
}
