/*
 * Base model that holds an optional source plus active, visible, enabled and cursor values, and
 * raises a separate event when one of those values actually changes. Each setter compares the old
 * and new value and calls its Raise method only when they differ. The Add and Remove handler
 * methods subscribe to those same events. State-changed, selection-changed and refreshed events
 * are exposed through Publish and triggered by internal or overriding Raise methods. View-listener
 * calls arriving through IViewListener's explicit members are forwarded to overrides that do
 * nothing here, and children, expansion and content are all reported as absent.
 */
namespace Models
{
    using System;
    using System.Runtime.CompilerServices;
    using Avalonia.Input;
    using Bindings;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;
    using StateSource = Interaction.ParentDescriptor;

    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract partial class ObservableModelBase : global::ReactiveModels.ReactiveObject, IViewListener
    {
        [SpecialName]
        public FSharpOption<StateSource> GetCurrentSource()
        {
            // F# represents None as null, so a model with no source returns null here.
            return ew;
        }

        [SpecialName]
        public IEvent<EventHandler<EventArgs>, EventArgs> GetStateChanged()
        {
            return ex.Publish;
        }

        [SpecialName]
        public IEvent<EventHandler<EventArgs>, EventArgs> GetSelectionChanged()
        {
            return ey.Publish;
        }

        [SpecialName]
        public object GetSourceObject()
        {
            // Unwraps the option for callers that do not use FSharpOption: None, stored as null,
            // comes back as a null object, and Some returns the source itself.
            FSharpOption<StateSource> source = ew;
            if (source != null)
            {
                return source.Value;
            }
            else
                return null;
        }

        [SpecialName]
        internal void SetCurrentSource(FSharpOption<StateSource> v)
        {
            // Changing the source raises no event.
            ew = v;
        }

        internal void RaiseStateChanged(ChangedArgs e)
        {
            // Internal, so only code in this assembly can fire the state-changed event;
            // subscribers attach through GetStateChanged.
            ex.Trigger(this, e);
        }

        internal void RaiseSelectionChanged(ChangedArgs e)
        {
            ey.Trigger(this, e);
        }

        /// <summary>
        /// This and the following attach, detach, activate and deactivate overrides are empty, so
        /// IViewListener calls have no effect unless a derived class overrides them.
        /// </summary>
        public override void AttachItemView(ItemView node)
        {
        }

        public override void DetachItemView(ItemView node)
        {
        }

        public override void AttachNode(ModelViewNode detector)
        {
        }

        public override void DetachNode(ModelViewNode detector)
        {
        }

        public override void ActivateNode(ModelViewNode detector)
        {
        }

        public override void ActivateItemView(ItemView node)
        {
        }

        public override void DeactivateItemView(ItemView node)
        {
        }

        public override void AttachLayout(LayoutShape shape)
        {
        }

        public override void DetachLayout(LayoutShape shape)
        {
        }

        public override void RaiseActiveChanged(EventArgs e)
        {
            // No comparison here: SetIsActive calls this only on a real change, but a direct call
            // fires even when nothing changed.
            fa.Trigger(this, e);
        }

        public override void RaiseVisibleChanged(EventArgs e)
        {
            fb.Trigger(this, e);
        }

        public override void RaiseEnabledChanged(EventArgs e)
        {
            fc.Trigger(this, e);
        }

        public override void RaiseCursorChanged(EventArgs e)
        {
            fd.Trigger(this, e);
        }

        [SpecialName]
        public bool GetIsActive()
        {
            return fe;
        }

        [SpecialName]
        public void SetIsActive(bool v)
        {
            // Example: SetIsActive(true) while already true returns silently; a following
            // SetIsActive(false) stores false and fires ActiveChanged once with EventArgs.Empty.
            if (fe != v)
            {
                fe = v;
                RaiseActiveChanged(EventArgs.Empty);
            }
        }

        [SpecialName]
        public bool GetIsVisible()
        {
            return ff;
        }

        [SpecialName]
        public void SetIsVisible(bool v)
        {
            // Same guard as SetIsActive: VisibleChanged fires only when the stored flag actually
            // flips.
            if (ff != v)
            {
                ff = v;
                RaiseVisibleChanged(EventArgs.Empty);
            }
        }

        [SpecialName]
        public bool GetIsEnabled()
        {
            return fg;
        }

        [SpecialName]
        public void SetIsEnabled(bool v)
        {
            // EnabledChanged is likewise raised only on an actual change of the stored flag.
            if (fg != v)
            {
                fg = v;
                RaiseEnabledChanged(EventArgs.Empty);
            }
        }

        [SpecialName]
        public global::Avalonia.Input.Cursor GetCursor()
        {
            return fh;
        }

        [SpecialName]
        public void SetCursor(Cursor v)
        {
            Cursor also = fh;
            // F# generic equality is used instead of a reference check: it treats two nulls as
            // equal and otherwise defers to Equals, so a cursor equal to the current one raises no
            // CursorChanged.
            if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Cursor>(also, v))
            {
                fh = v;
                RaiseCursorChanged(EventArgs.Empty);
            }
        }

        [SpecialName]
        public void AddActiveChangedHandler(EventHandler<EventArgs> handler)
        {
            // Handlers added here receive this model as sender, and EventArgs.Empty when the
            // change comes from SetIsActive.
            fa.Publish.AddHandler(handler);
        }

        [SpecialName]
        public void RemoveActiveChangedHandler(EventHandler<EventArgs> handler)
        {
            fa.Publish.RemoveHandler(handler);
        }

        [SpecialName]
        public void AddVisibleChangedHandler(EventHandler<EventArgs> handler)
        {
            fb.Publish.AddHandler(handler);
        }

        [SpecialName]
        public void RemoveVisibleChangedHandler(EventHandler<EventArgs> handler)
        {
            fb.Publish.RemoveHandler(handler);
        }

        [SpecialName]
        public void AddEnabledChangedHandler(EventHandler<EventArgs> handler)
        {
            fc.Publish.AddHandler(handler);
        }

        [SpecialName]
        public void RemoveEnabledChangedHandler(EventHandler<EventArgs> handler)
        {
            fc.Publish.RemoveHandler(handler);
        }

        [SpecialName]
        public void AddCursorChangedHandler(EventHandler<EventArgs> handler)
        {
            fd.Publish.AddHandler(handler);
        }

        [SpecialName]
        public void RemoveCursorChangedHandler(EventHandler<EventArgs> handler)
        {
            fd.Publish.RemoveHandler(handler);
        }

        [SpecialName]
        public IEvent<EventHandler<EventArgs>, EventArgs> GetRefreshed()
        {
            // RaiseRefreshed triggers this event with no state check, so every call notifies all
            // subscribers.
            return ez.Publish;
        }

        public override void RaiseRefreshed()
        {
            ez.Trigger(this, EventArgs.Empty);
        }

        [SpecialName]
        public override bool GetAllowsChildren()
        {
            // Fixed at false, as are GetIsExpandable and GetHasContent below, so a model derived
            // from this class reports no children, expansion or content unless it overrides these.
            return false;
        }

        [SpecialName]
        public override bool GetIsExpandable()
        {
            return false;
        }

        [SpecialName]
        public override bool GetHasContent()
        {
            return false;
        }

        /// <summary>
        /// The explicit members forward by argument type: A attaches, a detaches, B activates and b
        /// deactivates, each to the matching overridable method above.
        /// </summary>
        void IViewListener.A(ItemView node)
        {
            AttachItemView(node);
        }

        void IViewListener.a(ItemView node)
        {
            DetachItemView(node);
        }

        void IViewListener.A(ModelViewNode detector)
        {
            AttachNode(detector);
        }

        void IViewListener.a(ModelViewNode detector)
        {
            DetachNode(detector);
        }

        void IViewListener.B(ModelViewNode detector)
        {
            ActivateNode(detector);
        }

        void IViewListener.B(ItemView node)
        {
            ActivateItemView(node);
        }

        void IViewListener.b(ItemView node)
        {
            DeactivateItemView(node);
        }

        void IViewListener.A(LayoutShape shape)
        {
            AttachLayout(shape);
        }

        void IViewListener.a(LayoutShape shape)
        {
            DetachLayout(shape);
        }
    }
}
