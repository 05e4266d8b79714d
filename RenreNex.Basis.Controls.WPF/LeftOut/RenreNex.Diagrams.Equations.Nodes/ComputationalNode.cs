namespace RenreNex.Diagrams.Equations.Nodes
{
    using System;
    using System.Resources;

    /// <summary>
    /// Represents a computational element on the diagram.
    /// </summary>
    public abstract partial class ComputationalNode : global::SfmNodes.ObservableItem
    {
        /// <summary>
        /// The duplicated name message, when there are two same names in the diagram
        /// touched with this node.
        /// </summary>
        private static readonly string duplicatedNamesMessage;

        /// <summary>
        /// The error message, when the computational node contains the name that
        /// cannot be determined as the zero-level variable name.
        /// </summary>
        private static readonly string mismatchedNamesMessage;

        /// <summary>
        /// The error message, when the specified name is incorrect.
        /// </summary>
        private static readonly string mismatchedTargetsMessage;

        /// <summary>
        /// The error message, when the computational node contains an undefined name.
        /// </summary>
        private static readonly string undefinedVariableMessage;

        /// <summary>
        /// The error message, when the computational node is assigned to another computational node
        /// that is different than a similar computational node in the parent diagram.
        /// </summary>
        private static readonly string mistakenVariableMessage;

        /// <summary>
        /// The error message, when the variable cannot be resolved in the sense of the language.
        /// </summary>
        private static readonly string unresolvedVariableMessage;

        /// <summary>
        /// The error message, when the variable is disconnected from other nodes.
        /// </summary>
        private static readonly string disconnectedVariableMessage;

        /// <summary>
        /// Initializes the static messages of the class.
        /// </summary>
        static ComputationalNode()
        {
            // The resources are looked up by this type's full name in its assembly. GetString
            // returns null for a missing key, so any message may be null.
            ResourceManager resources = new ResourceManager(typeof(ComputationalNode));
            duplicatedNamesMessage = resources.GetString("duplicatedNames");
            mismatchedNamesMessage = resources.GetString("mismatchedNames");
            mismatchedTargetsMessage = resources.GetString("mismatchedTargets");
            undefinedVariableMessage = resources.GetString("undefinedVariable");
            mistakenVariableMessage = resources.GetString("mistakenVariable");
            unresolvedVariableMessage = resources.GetString("unresolvedVariable");
            disconnectedVariableMessage = resources.GetString("disconnectedVariable");
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="pb">The type name.</param>
        public ComputationalNode(string pb)
            : base(pb)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the computational element contains
        /// at least one variable defined in the input.
        /// </summary>
        /// <returns>Returns True if the computational element contains at
        /// least one variable defined in the input.</returns>
        bool hasAnyPropertyDefinedInInput
        {
            get
            {
                // True once the input state holds anything. The three properties below require
                // this to be false.
                return !this.GetInputState().IsEmpty();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the computational element has all properties
        /// defined in the input and the model is not anchored to any other model in the diagram.
        /// </summary>
        /// <returns>Returns True if the computational element has all properties
        /// defined in the input and the model is not anchored to any other model in the diagram.</returns>
        bool isDisconnected
        {
            get
            {
                // A node counts as disconnected when its input is empty but assigned, and it is
                // not anchored to another model.
                return !this.hasAnyPropertyDefinedInInput && this.GetInputState().IsAssigned() && !this.GetInputState().IsAnchored();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the computational element has no any property
        /// defined in the input.
        /// </summary>
        /// <returns>Returns True if the computational element has no any property
        /// defined in the input.</returns>
        bool hasNoPropertyDefinedInInput
        {
            get
            {
                // Neither defined nor assigned. This is the opposite of the disconnected case on
                // the assigned flag.
                return !this.hasAnyPropertyDefinedInInput && !this.GetInputState().IsAssigned();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the computational element has a definitional error.
        /// </summary>
        /// <returns>Returns True if the computational element has a definitional error.</returns>
        bool isDefinitionalError
        {
            get
            {
                // Any non-zero error kind counts, but only while nothing is defined in the input.
                return !this.hasAnyPropertyDefinedInInput && this.GetErrorKind() != 0;
            }
        }

        /// <summary>
        /// Handles the event on correcting the current variable name.
        /// </summary>
        /// <param name="pb">The source of the event.</param>
        /// <param name="pc">The arguments of the event.</param>
        private void OnNameChanged(object pb, System.EventArgs pc)
        {
            // Each non-null tracker gets its own new key from CreateKey. This needs a model, which
            // holds because the handler is attached only when one exists.
            if (this.firstKeyTracker != null)
            {
                this.firstKeyTracker.UpdateKey(this.CreateKey());
            }
            if (this.secondKeyTracker != null)
            {
                this.secondKeyTracker.UpdateKey(this.CreateKey());
            }
            if (this.thirdKeyTracker != null)
            {
                this.thirdKeyTracker.UpdateKey(this.CreateKey());
            }
            if (this.fourthKeyTracker != null)
            {
                this.fourthKeyTracker.UpdateKey(this.CreateKey());
            }
        }

        /// <summary>
        /// Handles the event on checking that the property has a value.
        /// </summary>
        /// <param name="pb">The source of the event.</param>
        /// <param name="pc">The arguments of the event.</param>
        private void OnDefined(object pb, System.EventArgs pc)
        {
            // A definition change affects only the errors, so the view is not redrawn here.
            if (this.IsTracking())
            {
                this.UpdateErrors();
            }
        }

        /// <summary>
        /// Handles the event on checking that the property is not set.
        /// </summary>
        /// <param name="pb">The source of the event.</param>
        /// <param name="pc">The arguments of the event.</param>
        private void OnUndefined(object pb, System.EventArgs pc)
        {
            if (this.IsTracking())
            {
                this.UpdateErrors();
            }
        }

        /// <summary>
        /// Handles the event on updating the property.
        /// </summary>
        /// <param name="pb">The source of the event.</param>
        /// <param name="pc">The arguments of the event.</param>
        private void OnVariableUpdated(object pb, System.EventArgs pc)
        {
            // An update recomputes both the errors and the view.
            if (this.IsTracking())
            {
                this.UpdateAll();
            }
        }

        /// <summary>
        /// Handles the event on changing the property value.
        /// </summary>
        /// <param name="pb">The source of the event.</param>
        /// <param name="pc">The arguments of the event.</param>
        private void OnVariableChanged(object pb, System.EventArgs pc)
        {
            if (this.IsTracking())
            {
                this.UpdateAll();
            }
            else
            {
                // When not tracking, the errors are cleared so stale messages do not remain after
                // the value changes.
                this.ClearErrors();
            }
        }

        /// <summary>
        /// Raises the value changed notification and updates the representation.
        /// </summary>
        /// <param name="pb">The event arguments.</param>
        protected override void RaiseValueChanged(System.EventArgs pb)
        {
            // The base notifies listeners first. The view is then refreshed only while tracking.
            base.RaiseValueChanged(pb);
            if (this.IsTracking())
            {
                this.UpdateView();
            }
        }

        /// <summary>
        /// Processes the invalidation of the element.
        /// </summary>
        /// <param name="pb">The event arguments.</param>
        protected override void OnInvalidating(System.EventArgs pb)
        {
            base.OnInvalidating(pb);
            if (this.IsTracking())
            {
                this.UpdateErrors();
            }
        }

        /// <summary>
        /// Determines whether the view model is defined in the input.
        /// </summary>
        /// <returns>Returns true if the view model is defined in the input.</returns>
        bool IsTracking()
        {
            // The order short-circuits, so the input state is queried only when the node is active
            // and a model exists.
            return this.isActive && this.GetModel() != null && this.GetInputState().IsValid();
        }

        /// <summary>
        /// Suspends the tracking of the element.
        /// </summary>
        /// <param name="pb">The event arguments.</param>
        public override void Suspend(System.EventArgs pb)
        {
            base.Suspend(pb);
            // The flag is cleared before ClearErrors. From now on every handler skips updating,
            // and only OnVariableChanged still clears the errors.
            this.isActive = false;
            this.ClearErrors();
        }

        /// <summary>
        /// Resumes the tracking of the element.
        /// </summary>
        /// <param name="pb">The event arguments.</param>
        public override void Resume(System.EventArgs pb)
        {
            base.Resume(pb);
            // The flag is set after base.Resume. Tracking is still checked because the model or
            // input state may be missing.
            this.isActive = true;
            if (this.IsTracking())
            {
                this.UpdateAll();
            }
        }

        /// <summary>
        /// Updates the representation.
        /// </summary>
        protected void Refresh()
        {
            if (this.IsTracking())
            {
                this.UpdateAll();
            }
        }

        /// <summary>
        /// Performs a priority update of the representation.
        /// </summary>
        private void UpdateAll()
        {
            // Errors are computed before the view, so the view shows the current errors.
            this.UpdateErrors();
            this.UpdateView();
        }

        protected override void Subscribe(System.EventArgs pb)
        {
            base.Subscribe(pb);
            // With no model, no handlers are attached, and the name handler's use of CreateKey is
            // never reached.
            if (this.GetModel() != null)
            {
                this.GetModel().AddNameChanged(new System.EventHandler(this.OnNameChanged));
                this.GetModel().GetVariable().AddDefined(new System.EventHandler(this.OnDefined));
                this.GetModel().GetVariable().AddUndefined(new System.EventHandler(this.OnUndefined));
                this.GetModel().GetVariable().AddUpdated(new System.EventHandler(this.OnVariableUpdated));
                this.GetModel().GetVariable().AddValueChanged(new System.EventHandler(this.OnVariableChanged));
            }
        }

        protected override void SubscribeTargets(System.EventArgs pb)
        {
            if (this.GetModel() != null)
            {
                // Fresh delegates are passed for removal. This relies on removal matching by
                // target and method, as delegate equality does.
                this.GetModel().RemoveNameChanged(new System.EventHandler(this.OnNameChanged));
                this.GetModel().GetVariable().RemoveDefined(new System.EventHandler(this.OnDefined));
                this.GetModel().GetVariable().RemoveUndefined(new System.EventHandler(this.OnUndefined));
                this.GetModel().GetVariable().RemoveUpdated(new System.EventHandler(this.OnVariableUpdated));
                this.GetModel().GetVariable().RemoveValueChanged(new System.EventHandler(this.OnVariableChanged));
            }
            // After the handlers are detached, errors and view are recomputed, or the errors are
            // cleared. Base handling follows last.
            if (this.IsTracking())
            {
                this.UpdateAll();
            }
            else
            {
                this.ClearErrors();
            }
            base.SubscribeTargets(pb);
        }

        /// <summary>
        /// Gets a error message, when the variable has a defined equation.
        /// </summary>
        /// <returns>Returns a error message, when the variable is defined.</returns>
        protected virtual string GetErrorMessage()
        {
            // A missing definition reports the undefined message. Any existing definition reports
            // the mistaken one.
            if (this.GetDefinition() == null)
            {
                return ComputationalNode.undefinedVariableMessage;
            }
            return ComputationalNode.mistakenVariableMessage;
        }

        /// <summary>
        /// Creates a composite key from the computational node.
        /// </summary>
        /// <returns>Returns a composite key.</returns>
        private IComparable CreateKey()
        {
            // The key pairs the model's scope with its name. It dereferences GetModel(), so it
            // needs a model.
            return new global::SfmElements.CompositeKey(this.GetModel().GetScope(), this.GetModel().GetName());
        }
    }
}
