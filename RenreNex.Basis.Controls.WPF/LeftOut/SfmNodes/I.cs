/*
 * Abstract partial base classes for named nodes and overlay items, each keeping one or more text
 * values (a description, an expression) and several handler lists. Every handler list is changed
 * through a compare-and-retry loop and invoked by a matching protected raise method. The text
 * setters ignore unchanged values and wrap a real change in a before command, a changing event,
 * the assignment, a changed event and an after command. ExpressionBase holds its expression
 * locally until OnDataChanged builds a binding from L(); after that, SetExpression forwards text
 * to dsb, and the nested BindingObserver copies values and errors back and raises the owner's
 * events. OnStateChanged releases the binding, the nested command classes act on whatever binding
 * the node holds when they are applied, and XML output writes only non-empty text while reading
 * assigns fields directly without events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel.Design;
using RenreNex.Diagrams.Equations.Nodes;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace SfmNodes
{
    /// <summary>
    /// Defines the diagram node.
    /// </summary>
    public abstract partial class ObservableItem : NamedNode
    {
        /// <summary>
        /// Initializes a new instance of the component.
        /// </summary>
        public ObservableItem(string name)
            : base(name)
        {
        }
        /// <summary>
        /// Adds a handler of the state change.
        /// </summary>
        public void AddStateChanged(System.EventHandler handler)
        {
            // Lock-free add: read the current handler list, build a new list with handler
            // appended, and publish it with CompareExchange only if drr still holds the list that
            // was read. If another thread changed drr in between, the loop retries from that newer
            // list, so no concurrent add or remove is lost. Delegate lists are immutable, so a
            // raise already running on the old list is unaffected. Adding the same handler twice
            // registers it twice, and a null handler leaves the list as it was.
            System.EventHandler current = drr;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                // CompareExchange returns what drr held before the call; that equals previous
                // exactly when the swap took place, which ends the loop.
                current = System.Threading.Interlocked.CompareExchange(ref drr, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Removes a handler of the state change.
        /// </summary>
        public void RemoveStateChanged(System.EventHandler handler)
        {
            // Same retry loop, but Delegate.Remove drops the last occurrence of handler. Removing
            // a handler that was never added leaves drr unchanged, and removing the only one sets
            // drr to null.
            System.EventHandler current = drr;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref drr, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Adds a handler of the value change.
        /// </summary>
        public void AddValueChanged(System.EventHandler handler)
        {
            // Maintains list a, which RaiseValueChanged invokes, with the same compare-and-retry
            // publication as AddStateChanged.
            System.EventHandler current = this.a;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.a, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Removes a handler of the value change.
        /// </summary>
        public void RemoveValueChanged(System.EventHandler handler)
        {
            // Removes from list a; a handler added twice needs two removals before it stops
            // running.
            System.EventHandler current = this.a;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.a, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Adds a handler of the name change.
        /// </summary>
        public void AddNameChanged(System.EventHandler handler)
        {
            // Maintains list B, which RaiseNameChanged invokes.
            System.EventHandler current = this.B;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.B, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Removes a handler of the name change.
        /// </summary>
        public void RemoveNameChanged(System.EventHandler handler)
        {
            System.EventHandler current = this.B;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.B, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Adds a handler of the update.
        /// </summary>
        public void AddUpdated(System.EventHandler handler)
        {
            // Maintains list drs, which RaiseUpdated invokes.
            System.EventHandler current = drs;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref drs, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Removes a handler of the update.
        /// </summary>
        public void RemoveUpdated(System.EventHandler handler)
        {
            System.EventHandler current = drs;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref drs, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Invokes every handler in drr in the order they were added, with this node as sender;
        /// with no handlers, nothing runs. An override that skips the base call suppresses the
        /// notification.
        /// </summary>
        protected virtual void RaiseStateChanged(System.EventArgs e)
        {
            if (drr != null)
            {
                drr(this, e);
            }
        }
        /// <summary>
        /// Raises the value change.
        /// </summary>
        protected virtual void RaiseValueChanged(System.EventArgs e)
        {
            if (a != null)
            {
                a(this, e);
            }
        }
        /// <summary>
        /// Raises the name change.
        /// </summary>
        protected virtual void RaiseNameChanged(System.EventArgs e)
        {
            if (B != null)
            {
                B(this, e);
            }
        }
        /// <summary>
        ///  Raises the update.
        /// </summary>
        protected virtual void RaiseUpdated(System.EventArgs e)
        {
            if (drs != null)
            {
                drs(this, e);
            }
        }
        /// <summary>
        /// After the base evaluation, when a binding exists for this node, passes GetValue() and
        /// the binding's h() result to A. OnBound repeats the same step, so it runs both when the
        /// node is evaluated and when a binding is attached. Without a binding, only the base work
        /// runs.
        /// </summary>
        protected override void OnEvaluate()
        {
            base.OnEvaluate();
            if (GetBindingOf(this) is not null)
            {
                A(GetValue(), GetBindingOf(this).h());
            }
        }
        protected override void OnBound()
        {
            base.OnBound();
            if (GetBindingOf(this) is not null)
            {
                A(GetValue(), GetBindingOf(this).h());
            }
        }
    }
}
namespace App.Overlays
{
    public abstract partial class ActivatableItem : NamedObject
    {
        public ActivatableItem(string name) : base(name)
        {
        }
        /// <summary>
        /// Stores the result of Bg() in A and, when it is not null, calls O() on A.B() cast to
        /// Contracts.S. OnDetach makes the matching o() call on the object captured here, even if
        /// Bg() would return something else by then.
        /// </summary>
        protected override void OnAttach(global::SfmElements.h owner)
        {
            base.OnAttach(owner);
            this.A = base.Bg();
            if (this.A is not null)
            {
                ((global::Contracts.S)this.A.B()).O();
            }
        }
        /// <summary>
        /// Runs the base detach first, then the matching o() call. If Bg() returned null at attach
        /// time, neither call is made.
        /// </summary>
        protected override void OnDetach(global::SfmElements.h owner)
        {
            base.OnDetach(owner);
            if (this.A is not null)
            {
                ((global::Contracts.S)this.A.B()).o();
                // Cleared so that a second detach without a new attach makes no further o() call.
                this.A = null;
            }
        }
    }
}
namespace SfmNodes
{
    /// <summary>
    ///  Represents the diagram node.
    /// </summary>
    public abstract partial class DescribedNode : RenreNex.Diagrams.Equations.Nodes.ComputationalNode
    {
        /// <summary>
        /// Initializes a new instance of the component.
        /// </summary>
        public DescribedNode(string name) : base(name)
        {
            // Starts as the empty string rather than null; WriteXml relies on this and skips an
            // unset description.
            drt = "";
        }
        /// <summary>
        ///  Gets the value of description associated with this component.
        /// </summary>
        public string GetDescription()
        {
            return drt;
        }
        /// <summary>
        ///  Sets the value of description associated with this component.
        /// </summary>
        public void SetDescription(string description)
        {
            // Uses ordinal string comparison, so setting the same text again raises no events and
            // records no command. For a real change the steps run in a fixed order.
            // BeginDescriptionChange and OnChanging run while GetDescription still returns the old
            // text. OnChanged and EndDescriptionChange run after the assignment and see the new
            // text. Moving the assignment across either pair would hand those calls the wrong
            // value.
            if (drt != description)
            {
                BeginDescriptionChange();
                OnChanging(System.EventArgs.Empty);
                drt = description;
                OnChanged(System.EventArgs.Empty);
                EndDescriptionChange();
            }
        }
        /// <summary>
        /// Adds a handler called before the description changes.
        /// </summary>
        public void AddChanging(System.EventHandler handler)
        {
            // Maintains list dru, which OnChanging invokes before the description is replaced.
            System.EventHandler current = dru;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dru, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Removes a handler called before the description changes.
        /// </summary>
        public void RemoveChanging(System.EventHandler handler)
        {
            System.EventHandler current = dru;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dru, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Adds a handler called after the description changes.
        /// </summary>
        public void AddChanged(System.EventHandler handler)
        {
            // Maintains list drv, which OnChanged invokes once drt already holds the new
            // description.
            System.EventHandler current = drv;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref drv, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Removes a handler called after the description changes.
        /// </summary>
        public void RemoveChanged(System.EventHandler handler)
        {
            System.EventHandler current = drv;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref drv, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        ///  Raises the notification before the description changes.
        /// </summary>
        protected virtual void OnChanging(System.EventArgs e)
        {
            if (dru != null)
            {
                dru(this, e);
            }
        }
        /// <summary>
        /// Raises the notification after the description changes.
        /// </summary>
        protected virtual void OnChanged(System.EventArgs e)
        {
            if (drv != null)
            {
                drv(this, e);
            }
        }
        /// <summary>
        /// Acts only when aQ() returns true: it calls c with the label, then passes a new
        /// Abstractions.S built from the old description and this node to a. EndDescriptionChange
        /// builds the matching object with the arguments in the other order (node, new description)
        /// and then calls au(). When aQ() holds at both points, one c call is matched by one au
        /// call around the change.
        /// </summary>
        private void BeginDescriptionChange()
        {
            if (aQ())
            {
                c("Changing the description");
                a(new global::Abstractions.S(GetDescription(), this));
            }
        }
        private void EndDescriptionChange()
        {
            if (aQ())
            {
                a(new global::Abstractions.S(this, GetDescription()));
                au();
            }
        }
        /// <summary>
        /// Serializes the object to the XmlWriter.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            // Base content is written first, then the description element. An empty description
            // adds nothing; "Pump A" adds <description>Pump A</description>.
            base.WriteXml(writer);
            if (drt != "")
            {
                writer.WriteElementString("description", drt);
            }
        }
        /// <summary>
        ///  Deserializes an object from the XmlReader.
        /// </summary>
        public override bool ReadXml(System.Xml.XmlReader reader)
        {
            // Takes only a description element and returns true to report it handled; any other
            // element goes to the base reader. The text is assigned directly, so unlike
            // SetDescription no change events fire and no command is recorded.
            if (reader.IsStartElement("description"))
            {
                drt = reader.ReadString();
                return true;
            }
            return base.ReadXml(reader);
        }
    }
}
namespace App.Overlays
{
    public abstract partial class ExpressionBase : EventfulNamedObject
    {
        public ExpressionBase(string name) : base(name)
        {
            // Empty by default, so WriteXml omits the expression element until text is set.
            dsc = "";
        }
        public string GetExpression()
        {
            return dsc;
        }
        public void SetExpression(string expression)
        {
            // While a binding exists, the text goes to dsb.A and the method returns without
            // touching dsc, raising events or recording a command. dsc catches up only when
            // BindingObserver.OnValueChanged copies J() back.
            if (dsb is not null)
            {
                dsb.A(expression);
                return;
            }
            // Without a binding: an ordinal comparison makes the same text a no-op. A real change
            // follows the same bracketed order as SetDescription, so changing-event handlers read
            // the old text through GetExpression and changed-event handlers read the new text.
            if (dsc != expression)
            {
                BeginExpressionChange();
                RaiseExpressionChanging(System.EventArgs.Empty);
                dsc = expression;
                RaiseExpressionChanged(System.EventArgs.Empty);
                EndExpressionChange();
            }
        }
        /// <summary>
        /// Returns the last stored exception, or null when none is recorded. The value is set
        /// through SetError or directly by BindingObserver.OnErrorUpdated.
        /// </summary>
        public System.Exception GetError()
        {
            return dsd;
        }
        private void SetError(System.Exception error)
        {
            // Compared by reference: a new exception object with the same message still counts as
            // a change, and passing the stored instance again raises nothing. The binding-changing
            // list fires before the field is replaced and the error-changed list after it.
            if (object.ReferenceEquals(dsd, error) == false)
            {
                RaiseBindingChanging(System.EventArgs.Empty);
                dsd = error;
                RaiseErrorChanged(System.EventArgs.Empty);
            }
        }
        public virtual string GetSourceText()
        {
            return null;
        }
        public virtual bool IsTransient()
        {
            return false;
        }
        public virtual bool IsValid()
        {
            return true;
        }
        /// <summary>
        /// Both WriteXml and ReadXml use this name, so an override changes the inner element on
        /// both sides. Text written under one name is not read back by a type that returns another
        /// name.
        /// </summary>
        protected virtual string GetElementName()
        {
            return "text";
        }
        /// <summary>
        /// Maintains list dse, which RaiseExpressionChanging invokes before dsc changes, both from
        /// SetExpression and from the binding path.
        /// </summary>
        public void AddExpressionChanging(System.EventHandler handler)
        {
            System.EventHandler current = dse;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dse, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        public void RemoveExpressionChanging(System.EventHandler handler)
        {
            System.EventHandler current = dse;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dse, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Maintains list dsf, which RaiseExpressionChanged invokes once dsc holds the new text.
        /// </summary>
        public void AddExpressionChanged(System.EventHandler handler)
        {
            System.EventHandler current = dsf;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsf, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        public void RemoveExpressionChanged(System.EventHandler handler)
        {
            System.EventHandler current = dsf;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsf, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Maintains list dsg, which RaiseBindingChanging invokes; SetError and
        /// BindingObserver.OnBindingChanging both raise it.
        /// </summary>
        public void AddBindingChanging(System.EventHandler handler)
        {
            System.EventHandler current = dsg;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsg, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        public void RemoveBindingChanging(System.EventHandler handler)
        {
            System.EventHandler current = dsg;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsg, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Maintains list b, which RaiseErrorChanged invokes after dsd has taken the new exception.
        /// </summary>
        public void AddErrorChanged(System.EventHandler handler)
        {
            System.EventHandler current = this.b;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.b, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        public void RemoveErrorChanged(System.EventHandler handler)
        {
            System.EventHandler current = this.b;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.b, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Maintains list dsh, which RaiseBindingChanged invokes.
        /// </summary>
        public void AddBindingChanged(System.EventHandler handler)
        {
            System.EventHandler current = dsh;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsh, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        public void RemoveBindingChanged(System.EventHandler handler)
        {
            System.EventHandler current = dsh;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsh, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Maintains list dsi, which RaiseValueChangedEvent invokes.
        /// </summary>
        public void AddValueChangedEvent(System.EventHandler handler)
        {
            System.EventHandler current = dsi;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsi, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        public void RemoveValueChangedEvent(System.EventHandler handler)
        {
            System.EventHandler current = dsi;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dsi, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Maintains list D, which RaiseStateChangedEvent invokes; BindingObserver.OnBindingChanged
        /// raises it.
        /// </summary>
        public void AddStateChangedEvent(System.EventHandler handler)
        {
            System.EventHandler current = this.D;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.D, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        public void RemoveStateChangedEvent(System.EventHandler handler)
        {
            System.EventHandler current = this.D;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.D, updated, previous);
            }
            while (!object.ReferenceEquals(current, previous));
        }
        /// <summary>
        /// Runs before dsc is assigned, so handlers still see the old expression.
        /// </summary>
        protected virtual void RaiseExpressionChanging(System.EventArgs e)
        {
            if (dse != null)
            {
                dse(this, e);
            }
        }
        protected virtual void RaiseExpressionChanged(System.EventArgs e)
        {
            if (dsf != null)
            {
                dsf(this, e);
            }
        }
        protected virtual void RaiseBindingChanging(System.EventArgs e)
        {
            if (dsg != null)
            {
                dsg(this, e);
            }
        }
        protected virtual void RaiseErrorChanged(System.EventArgs e)
        {
            if (b != null)
            {
                b(this, e);
            }
        }
        protected virtual void RaiseBindingChanged(System.EventArgs e)
        {
            if (dsh != null)
            {
                dsh(this, e);
            }
        }
        protected virtual void RaiseValueChangedEvent(System.EventArgs e)
        {
            if (dsi != null)
            {
                dsi(this, e);
            }
        }
        protected virtual void RaiseStateChangedEvent(System.EventArgs e)
        {
            if (D != null)
            {
                D(this, e);
            }
        }
        /// <summary>
        /// Returns null whenever no binding is attached: before the first OnDataChanged with a
        /// non-null L(), and after OnStateChanged has released it.
        /// </summary>
        protected global::Contracts.N GetBinding()
        {
            return dsb;
        }
        /// <summary>
        /// A static accessor, so nested types can read another instance's binding; a null argument
        /// throws NullReferenceException.
        /// </summary>
        protected static global::Contracts.N GetBindingOf(ExpressionBase expression)
        {
            return expression.dsb;
        }
        /// <summary>
        /// Returns null for any equation that is not an ExpressionBase, including null, because the
        /// type test fails on null. Otherwise it reads the same field as the other overload.
        /// </summary>
        protected static global::Contracts.N GetBindingOf(global::SfmElements.Equation equation)
        {
            if (equation is not ExpressionBase)
            {
                return null;
            }
            return GetBindingOf(equation as ExpressionBase);
        }
        /// <summary>
        /// Empty hooks. OnDataChanged calls OnBound once a binding is set up, and
        /// BindingChildObserver calls OnUnbound before and OnBound after a child value change.
        /// </summary>
        protected virtual void OnBound()
        {
        }
        protected virtual void OnUnbound()
        {
        }
        /// <summary>
        /// Any state change releases the binding: dsb.M() is called, then the field is cleared.
        /// Later SetExpression calls store text locally again, and GetBinding returns null until
        /// OnDataChanged builds a new binding.
        /// </summary>
        protected override void OnStateChanged(System.EventArgs e)
        {
            base.OnStateChanged(e);
            if (dsb is not null)
            {
                dsb.M();
                dsb = null;
            }
        }
        /// <summary>
        /// Builds a binding only when L() returns non-null. Cf() runs first, then a new binding is
        /// made from L() through A, given the current text, and l() is called on it. OnBound
        /// follows. base.OnDataChanged runs last in every case, including when L() is null and
        /// nothing is bound.
        /// </summary>
        protected override void OnDataChanged(System.EventArgs e)
        {
            if (L() is not null)
            {
                Cf();
                // With dsl null, the stored text goes in through dsb.a and dsc is left as it is.
                // With dsl set, the text and dsl are passed to dsb.A, and dsc is replaced by the
                // binding's J() result inside changing and changed events that reuse the incoming
                // e.
                if (dsl is null)
                {
                    dsb = this.A(L());
                    dsb.a(dsc);
                    dsb.l();
                }
                else
                {
                    RaiseExpressionChanging(e);
                    dsb = this.A(L());
                    dsb.A(dsc, dsl);
                    dsb.l();
                    dsc = dsb.J();
                    // Clearing dsl applies it once, so the next data change takes the first
                    // branch.
                    dsl = null;
                    RaiseExpressionChanged(e);
                }

                OnBound();
            }

            base.OnDataChanged(e);
        }
        /// <summary>
        /// After base deactivation, CF() is called only when ab() returns false.
        /// </summary>
        public override void OnDeactivate(System.EventArgs e)
        {
            base.OnDeactivate(e);
            if (!ab())
            {
                CF();
            }
        }
        /// <summary>
        /// Writes nothing extra while dsc is empty. Otherwise it nests the text one level down: dsc
        /// "x*2" with the default name gives
        /// &lt;expression&gt;&lt;text&gt;x*2&lt;/text&gt;&lt;/expression&gt;. While bound, the text
        /// written is the last value copied back from the binding.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            base.WriteXml(writer);

            if (dsc != "")
            {
                writer.WriteStartElement("expression");
                writer.WriteElementString(GetElementName(), dsc);
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Claims any expression element and returns true even when the element is empty or has no
        /// matching child; in that case dsc keeps its earlier value.
        /// </summary>
        public override bool ReadXml(System.Xml.XmlReader reader)
        {
            if (reader.IsStartElement("expression"))
            {
                if (reader.IsEmptyElement == false)
                {
                    // The expression element's depth bounds the loop: Read continues while nodes
                    // lie inside it, so the whole subtree is consumed before the method returns.
                    int depth = reader.Depth;

                    while (reader.Read() && reader.Depth > depth)
                    {
                        // Only direct children with the element name count; deeper matches and
                        // other children are skipped. If the name appears twice, the later text
                        // wins. dsc is assigned directly, with no events or commands.
                        if ((reader.Depth == 1 + depth) && reader.IsStartElement(GetElementName()))
                        {
                            dsc = reader.ReadString();
                        }
                    }

                }

                return true;
            }

            return base.ReadXml(reader);
        }
        /// <summary>
        /// Uses the same bracketing as the description change: when aQ() holds, c gets the label
        /// and a gets a TextCommand built from the old text and this node. EndExpressionChange
        /// passes one built from this node and the new text, then calls au(). BindingObserver also
        /// reaches both methods, so edits made through the binding are bracketed the same way as
        /// local ones.
        /// </summary>
        private void BeginExpressionChange()
        {
            if (aQ())
            {
                c("Changing the expression");
                a(new global::Abstractions.TextCommand(GetExpression(), this));
            }
        }
        private void EndExpressionChange()
        {
            if (aQ())
            {
                a(new global::Abstractions.TextCommand(this, GetExpression()));
                au();
            }
        }
        protected partial class BindingObserver : global::Contracts.N
        {
            /// <summary>
            /// Each override in this observer calls the base handler first and forwards to the
            /// owning node dsm only when i() returns true. This one raises the owner's changing
            /// event before the new value is copied, so handlers still read the old dsc.
            /// </summary>
            protected override void OnValueChanging()
            {
                base.OnValueChanging();
                if (i())
                {
                    dsm.RaiseExpressionChanging(System.EventArgs.Empty);
                }
            }
            /// <summary>
            /// Copies J() into dsm.dsc before raising the changed event, so handlers and a later
            /// WriteXml see the binding's current text. This is how text forwarded by SetExpression
            /// reaches dsc.
            /// </summary>
            protected override void OnValueChanged()
            {
                base.OnValueChanged();
                if (i())
                {
                    dsm.dsc = J();
                    dsm.RaiseExpressionChanged(System.EventArgs.Empty);
                }
            }
            /// <summary>
            /// Pairs with OnExpressionChanged to wrap a binding-side edit in the owner's Begin and
            /// End expression steps.
            /// </summary>
            protected override void OnExpressionChanging()
            {
                base.OnExpressionChanging();
                if (i())
                {
                    dsm.BeginExpressionChange();
                }
            }
            protected override void OnExpressionChanged()
            {
                base.OnExpressionChanged();
                if (i())
                {
                    dsm.EndExpressionChange();
                }
            }
            /// <summary>
            /// Forwards as the owner's binding-changing notification, the same list SetError
            /// raises.
            /// </summary>
            protected override void OnBindingChanging()
            {
                base.OnBindingChanging();
                if (i())
                {
                    dsm.RaiseBindingChanging(System.EventArgs.Empty);
                }
            }
            /// <summary>
            /// Unlike OnErrorChanging, this assigns j() to dsd directly. It raises error-changed
            /// even if the instance is unchanged, and without the binding-changing notification
            /// SetError sends first.
            /// </summary>
            protected override void OnErrorUpdated()
            {
                base.OnErrorUpdated();
                if (i())
                {
                    dsm.dsd = j();
                    dsm.RaiseErrorChanged(System.EventArgs.Empty);
                }
            }
            /// <summary>
            /// Goes through SetError, so repeating the same exception instance raises nothing.
            /// </summary>
            protected override void OnErrorChanging()
            {
                base.OnErrorChanging();
                if (i())
                {
                    dsm.SetError(j());
                }
            }
            /// <summary>
            /// Surfaces on the owner as the state-changed list D, not the binding-changed list dsh.
            /// </summary>
            protected override void OnBindingChanged()
            {
                base.OnBindingChanged();
                if (i())
                {
                    dsm.RaiseStateChangedEvent(System.EventArgs.Empty);
                }
            }
            /// <summary>
            /// The three accessors share one shape: look up the node's binding and return null when
            /// there is none; otherwise pass it to N's static A, a or B.
            /// </summary>
            protected static global::App.Series.CaptionLabel GetAccessor(ExpressionBase expression)
            {
                global::Contracts.N binding = ExpressionBase.GetBindingOf(expression);
                if (binding is null)
                {
                    return null;
                }
                return global::Contracts.N.A(binding);
            }
            protected static global::Bindings.ValueAccessor GetFacade(ExpressionBase expression)
            {
                global::Contracts.N binding = ExpressionBase.GetBindingOf(expression);
                if (binding is null)
                {
                    return null;
                }
                return global::Contracts.N.a(binding);
            }
            protected static global::Bindings.ValueAccessor GetHandle(ExpressionBase expression)
            {
                global::Contracts.N binding = ExpressionBase.GetBindingOf(expression);
                if (binding is null)
                {
                    return null;
                }
                return global::Contracts.N.B(binding);
            }
            /// <summary>
            /// Each child observer keeps a reference to this observer, so its callbacks reach the
            /// same owning node.
            /// </summary>
            protected override global::Contracts.N.C CreateChildObserver()
            {
                return new BindingChildObserver(this);
            }
            protected partial class BindingChildObserver : global::Contracts.N.C
            {
                public BindingChildObserver(ExpressionBase.BindingObserver observer) : base(observer)
                {
                    // Child callbacks check A.i() and then reach the node through A.dsm.
                    A = observer;
                }
                /// <summary>
                /// Child changes run OnUnbound before and OnBound after, so a node sees a child
                /// update as unbind and rebind in that order.
                /// </summary>
                public override void OnChildValueChanging()
                {
                    base.OnChildValueChanging();
                    if (A.i())
                    {
                        A.dsm.OnUnbound();
                    }
                }
                public override void OnChildValueChanged()
                {
                    base.OnChildValueChanged();
                    if (A.i())
                    {
                        A.dsm.OnBound();
                    }
                }
            }
        }
        protected partial class RestoreVariableAction : global::App.Layout.UndoableCommand
        {
            /// <summary>
            /// Passes dso to the binding's A when a binding exists; without one, nothing happens,
            /// though IsUndoable still returns true.
            /// </summary>
            public override void Apply()
            {
                base.Apply();
                if (A.GetBinding() is not null)
                {
                    A.GetBinding().A(dso);
                }
            }
            public override bool IsUndoable()
            {
                return true;
            }
            public override string GetActionName()
            {
                return "Restoring the variable";
            }
            public override string ToString()
            {
                // The cast throws InvalidCastException when A is not an App.Axes.p, so this text
                // depends on the wrapped node's runtime type.
                return "Restoring variable " + ((global::App.Axes.p)A).b();
            }
        }
        protected partial class DeactivateVariableAction : global::App.Layout.UndoableCommand
        {
            /// <summary>
            /// Stores only the node. Apply looks up the binding when it runs, so it acts on
            /// whatever binding the node has then, not the one present when the command was built.
            /// </summary>
            public DeactivateVariableAction(ExpressionBase expression)
            {
                A = expression;
            }
            public override void Apply()
            {
                base.Apply();
                if (A.GetBinding() is not null)
                {
                    // Calls M(), the same call OnStateChanged makes, but leaves dsb set, so
                    // GetBinding keeps returning this object afterward.
                    A.GetBinding().M();
                }
            }
            public override bool CanRedo()
            {
                return true;
            }
            public override string GetActionName()
            {
                return "Deactivating the variable";
            }
            public override string ToString()
            {
                return "Deactivating variable " + ((global::App.Axes.p)A).b();
            }
        }
        protected abstract partial class RenameParameterAction : global::App.Layout.UndoableCommand
        {
            public override string GetActionName()
            {
                return "Renaming the parameter";
            }
            public class StartRenameParameterAction : RenameParameterAction
            {
                /// <summary>
                /// Start and Complete call the binding's B with the same two names in opposite
                /// order: with dsq "x" and dsr "y", Start calls B("x", "y") and Complete calls
                /// B("y", "x"). Both ToString texts still read "x to y".
                /// </summary>
                public override void Apply()
                {
                    base.Apply();
                    if (dsp.GetBinding() is not null)
                    {
                        dsp.GetBinding().B(dsq, dsr);
                    }
                }
                public override string ToString()
                {
                    return "Start renaming parameter " + dsq + " to " + dsr + " for variable " + ((global::App.Axes.p)dsp).b();
                }
            }
            public class CompleteRenameParameterAction : RenameParameterAction
            {
                public override void Apply()
                {
                    base.Apply();
                    if (dsp.GetBinding() is not null)
                    {
                        dsp.GetBinding().B(dsr, dsq);
                    }
                }
                public override string ToString()
                {
                    return "Complete renaming parameter " + dsq + " to " + dsr + " for variable " + ((global::App.Axes.p)dsp).b();
                }
            }
        }
    }
}
namespace SfmNodes
{
    public abstract partial class ExpressionNode : App.Overlays.ExpressionBase
    {
        /// <summary>
        /// After the base handling, OnEvaluate runs only when dsw is true and ad() returns true.
        /// Since the OnEvaluate declared here is empty, what happens depends on derived overrides.
        /// </summary>
        public override void OnStateChanged2(System.EventArgs e)
        {
            base.OnStateChanged2(e);
            if (dsw && ad())
            {
                OnEvaluate();
            }
        }
        /// <summary>
        /// Initializes a new instance of the component.
        /// </summary>
        public ExpressionNode(string name) : base(name)
        {
            // GetBinding is virtual and runs during construction, so an override executes before
            // the deriving class's constructor body and sees only its field initializers. The
            // result stays in dsx.
            dsx = GetBinding();
        }
        protected virtual void OnEvaluate()
        {
        }
        public global::App.Graphing.ClearingGraphControl GetValue()
        {
            // Returns the object captured in the constructor; it is not rebuilt when bindings
            // later change.
            return dsx;
        }
        /// <summary>
        /// This declaration hides the inherited GetBinding. Inside ExpressionNode and its derived
        /// types, an unqualified GetBinding() resolves here and creates a new context on every
        /// call, instead of returning dsb.
        /// </summary>
        protected virtual ExpressionNode.ExpressionNodeContext GetBinding()
        {
            return new ExpressionNode.ExpressionNodeContext(this);
        }
        protected partial class ExpressionNodeContext : global::Captions.ContextBase
        {
            public ExpressionNodeContext(ExpressionNode node)
            {
                // The context keeps the node that created it in A.
                A = node;
            }
        }
    }
}
