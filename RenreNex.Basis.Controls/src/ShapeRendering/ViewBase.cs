/*
 * Base view that tracks an element data model and a pair of view states. The constructor
 * subscribes to the model's value change and invalidation notifications, captures an initial state
 * from the model and keeps a clone of it as the current state. ReadXml recaptures both after
 * loading, and ResetState returns the current state to a clone of the initial one. Invalidations
 * and notifier changes both end in the context's InvalidateData, while value changes go to the
 * OnDataChanged hook. Visibility and suspension flags raise internal events only when their value
 * actually changes.
 */
using System;
using System.Xml;

using Abstractions;
using Adapters;
using App.Diagrams.Links;
using App.Selection;
using Modifications;
using Panels;

namespace ShapeRendering;

/// <summary>
/// This is a base view for presentation and modification of the model elements.
/// </summary>
public abstract class ViewBase : ElementModifyControl
{
    #region Fields

    private ViewState initialState;
    private ViewState currentState;
    private readonly ChangeNotifier notifier;
    private bool isVisible;
    private bool isSuspended;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Create a new view.
    /// </summary>
    /// <param name="name">The view name.</param>
    protected ViewBase(string name) : base(name)
    {
        ElementDataModel model = GetDataModel();
        model.AddValueChanged(new ValueHandler(ModelValueChanged));
        model.AddValueInvalidated(new ValueHandler(ModelValueInvalidated));
        // Current and initial state are kept as separate objects, the current one obtained from
        // initialState.Clone(); ResetState repeats this step to return to the baseline.
        initialState = model.CreateState();
        currentState = initialState.Clone();
        notifier = new ChangeNotifier();
        notifier.AddChangedHandler(new EventHandler(ElementReferencePropertyChanged));
    }

    #endregion Constructors

    #region Events

    /// <summary>
    /// Raised when the visibility changes.
    /// </summary>
    internal event EventHandler VisibilityChanged;

    /// <summary>
    /// Raised when the suspended state changes.
    /// </summary>
    internal event EventHandler ActivityChanged;

    #endregion Events

    #region Public Functions

    /// <inheritdoc/>
    public override bool ReadXml(XmlReader reader)
    {
        // The base reads the XML first; the states are captured afterwards, so their baseline
        // comes from the loaded data rather than the data seen in the constructor.
        bool result = base.ReadXml(reader);
        ElementDataModel model = GetDataModel();
        initialState = model.CreateState();
        currentState = initialState.Clone();
        return result;
    }

    /// <inheritdoc/>
    public override void Refresh(EventArgs e)
    {
        base.Refresh(e);
        // Before initialization a refresh does only the base work; afterwards it also reruns
        // OnActivate, which updates expressions and the expressions held in states.
        if (IsInitialized)
        {
            OnActivate(e);
        }
    }

    #endregion Public Functions

    #region Private and Protected Functions

    #region Updating Drawing

    /// <inheritdoc/>
    protected override void OnEnter()
    {
    }

    /// <inheritdoc/>
    protected override void OnLeave()
    {
    }

    /// <inheritdoc/>
    protected override int ComputeTotal()
    {
        // Gives the same figure as ComputeHigh: both use the reference drawing height.
        return GetDataModel().UpdateElementRequiredReferenceDrawingHeight();
    }

    /// <summary>
    /// Return the height of the upper section.
    /// </summary>
    protected int ComputeLow()
    {
        return GetDataModel().UpdateElementRequiredDrawingUpperSection();
    }

    /// <summary>
    /// Return the height of the reference section.
    /// </summary>
    protected int ComputeHigh()
    {
        return GetDataModel().UpdateElementRequiredReferenceDrawingHeight();
    }

    /// <summary>
    /// Return the weighted height of both sections.
    /// </summary>
    protected int ComputeWeighted()
    {
        ElementDataModel model = GetDataModel();
        int upper = model.UpdateElementRequiredDrawingUpperSection();
        int reference = model.UpdateElementRequiredReferenceDrawingHeight();
        // An upper section of zero or less drops the weighting: upper 0 and reference 5 give 5,
        // while upper 10 and reference 5 give 10 + 2 × 5 = 20.
        if (upper <= 0)
        {
            return reference;
        }
        return upper + 2 * reference;
    }

    /// <summary>
    /// Return the average height of both sections.
    /// </summary>
    protected double ComputeAverage()
    {
        ElementDataModel model = GetDataModel();
        int upper = model.UpdateElementRequiredDrawingUpperSection();
        int reference = model.UpdateElementRequiredReferenceDrawingHeight();
        // The sum is halved with integer division before conversion, so upper 3 and reference 4
        // give 3, not 3.5; an upper section of zero or less gives 0.
        return upper > 0 ? (upper + reference) / 2 : 0;
    }

    /// <summary>
    /// Return the lower bound.
    /// </summary>
    protected virtual double GetLowerBound()
    {
        return 0d;
    }

    /// <summary>
    /// Return the upper bound.
    /// </summary>
    protected virtual double GetUpperBound()
    {
        return 0d;
    }

    #endregion Updating Drawing

    #region Event Handlers

    /// <summary>
    /// Called when the data of the model changes.
    /// </summary>
    protected virtual void OnDataChanged(ElementDataModel model, LabelKind kind)
    {
    }

    private void ModelValueChanged(ElementDataModel model, LabelKind kind)
    {
        OnDataChanged(model, kind);
    }

    private void ModelValueInvalidated(ElementDataModel model, LabelKind kind)
    {
        // An invalidation is handled exactly like a notifier change: both end in InvalidateData on
        // the context, and the model and kind are not passed on.
        ElementReferencePropertyChanged(model, EventArgs.Empty);
    }

    private void ElementReferencePropertyChanged(object sender, EventArgs e)
    {
        GetContext().InvalidateData();
    }

    private void OnVisibilityChanged(EventArgs e)
    {
        if (VisibilityChanged != null)
        {
            VisibilityChanged(this, e);
        }
    }

    private void OnActivityChanged(EventArgs e)
    {
        if (ActivityChanged != null)
        {
            ActivityChanged(this, e);
        }
    }

    #endregion Event Handlers

    #region State

    /// <inheritdoc/>
    protected override bool HasChanges()
    {
        return currentState.IsModified();
    }

    /// <inheritdoc/>
    protected override ViewState CurrentState()
    {
        return currentState;
    }

    internal bool GetIsVisible()
    {
        return isVisible;
    }

    internal void SetIsVisible(bool value)
    {
        // Assigning the current value again raises no VisibilityChanged event.
        if (isVisible != value)
        {
            isVisible = value;
            OnVisibilityChanged(EventArgs.Empty);
        }
    }

    internal bool GetIsSuspended()
    {
        return isSuspended;
    }

    internal void SetIsSuspended(bool value)
    {
        // Same guard as SetIsVisible: ActivityChanged fires only on a real transition.
        if (isSuspended != value)
        {
            isSuspended = value;
            OnActivityChanged(EventArgs.Empty);
        }
    }

    internal void ResetState()
    {
        // Discards every change in the current state by replacing it with a fresh clone of the
        // initial state.
        currentState = initialState.Clone();
    }

    #endregion State

    #region Inheritance Members

    /// <inheritdoc/>
    protected override ViewHandle CreateContext()
    {
        return new ViewPresenter(this);
    }

    /// <inheritdoc/>
    protected override void OnActivate(EventArgs e)
    {
        // Expressions are updated before those held in states.
        UpdateExpressions();
        UpdateExpressionsInStates();
    }

    /// <inheritdoc/>
    protected override void OnAttachedToParent(EventArgs e)
    {
        base.OnAttachedToParent(e);
        UpdateAttachment(true);
    }

    /// <inheritdoc/>
    protected override void OnDetachedFromParent(EventArgs e)
    {
        base.OnDetachedFromParent(e);
        UpdateAttachment(false);
    }

    private void UpdateAttachment(bool attached)
    {
        // Attach and detach run the same steps, and only after initialization.
        if (IsInitialized)
        {
            UpdateLayoutParameters();
            UpdateDrawingParameters();
            // The view is marked suspended for the length of the diagram redraw, so
            // ActivityChanged fires once before the redraw and once after it.
            SetIsSuspended(true);
            GetDiagram().Redraw();
            SetIsSuspended(false);
        }
    }

    /// <summary>
    /// Whether the view should be redrawn.
    /// </summary>
    protected virtual bool ShouldRedraw()
    {
        return false;
    }

    /// <summary>
    /// Whether the view is locked.
    /// </summary>
    protected virtual bool IsLocked()
    {
        return false;
    }

    #endregion Inheritance Members

    #endregion Private and Protected Functions

    #region Nested Types

    /// <summary>
    /// The presenter of the view.
    /// </summary>
    protected class ViewPresenter : ElementModifyControl.ControlPresenter
    {
        private readonly ViewBase view;

        public ViewPresenter(ViewBase view) : base(view)
        {
            this.view = view;
        }

        /// <inheritdoc/>
        public override void OnRefresh(EventArgs e)
        {
            base.OnRefresh(e);
            // Each refresh clears the change log of the view's current state after the base
            // presenter has refreshed.
            view.currentState.GetChangeLog().Clear();
        }
    }

    /// <summary>
    /// The canvas overlay of the view.
    /// </summary>
    protected class CanvasOverlay : ViewAdapter.Overlay
    {
        public CanvasOverlay(ViewBase view) : base(view)
        {
        }
    }

    #endregion Nested Types
}
