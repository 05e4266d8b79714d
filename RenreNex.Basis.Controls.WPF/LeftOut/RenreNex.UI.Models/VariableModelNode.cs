/*
 * Shows one TextNodeSpec as a diagram node with five labels: value, detail, name, description and
 * error message. It recolors and retexts them from a model object taken from
 * Variable.Model.SelectedVariable. OnAttached subscribes to the variable's Highlight and Disable
 * events and then runs OnModelUnhighlight, which binds that model, hooks its four events and
 * replays all four handlers so the labels match at once. OnDetached runs OnModelHighlight, which
 * unhooks and clears the model, and then drops the variable subscriptions. UpdateErrorText treats
 * a null model as having no error.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;
using App.Charts;
using App.Containers;
using App.Kinds;
using Hosting;

namespace RenreNex.UI.Models
{
    /// <summary>
    /// Represents a simulation variable item.
    /// </summary>
    public partial class VariableModelNode : NodeBase, ModuleInstanceType, INodeSource, IVisualNode
    {
        private static string variableDisabledText;
        private static string variableUndefinedText;
        private static string variableUnresolvedText;

        /// <summary>
        /// Runs once per type. Each of the three texts is read from the resources tied to
        /// VariableModelNode, under the same name as its field.
        /// </summary>
        static VariableModelNode()
        {
            var resman = new System.Resources.ResourceManager(typeof(VariableModelNode));
            variableDisabledText = resman.GetString("variableDisabledText");
            variableUndefinedText = resman.GetString("variableUndefinedText");
            variableUnresolvedText = resman.GetString("variableUnresolvedText");
        }

        /// <summary>
        /// Default height of the node.
        /// </summary>
        public const int DefaultHeight = 24;

        /// <summary>
        /// The simulation variable.
        /// </summary>
        protected readonly TextNodeSpec Variable;

        /// <summary>
        /// errorItem holds the ValueLabel and warningItem holds the DetailLabel, which
        /// GetValueLabel and GetDetailLabel return.
        /// </summary>
        private ValueLabel errorItem;
        private DetailLabel warningItem;
        private IPaintable nameItem;
        private TextLabel descriptionItem;
        private TextLabel errorMessageItem;

        /// <summary>
        /// Gets a simulation variable.
        /// </summary>
        public TextNodeSpec GetVariable()
        {
            return Variable;
        }

        /// <summary>
        /// Returns the simulation variable.
        /// </summary>
        public TextNodeSpec ReadVariable()
        {
            return Variable;
        }

        /// <summary>
        /// Gets the value label.
        /// </summary>
        public ValueLabel GetValueLabel()
        {
            return errorItem;
        }

        /// <summary>
        /// Gets the detail label.
        /// </summary>
        public DetailLabel GetDetailLabel()
        {
            return warningItem;
        }

        /// <summary>
        /// Gets the name label.
        /// </summary>
        public IPaintable GetNameLabel()
        {
            return nameItem;
        }

        #region Default Height

        /// <summary>
        /// Return the default height.
        /// </summary>
        protected override int DefaultHeight_
        {
            get { return VariableModelNode.DefaultHeight; }
        }

        #endregion

        #region Activity

        /// <summary>
        /// Stops tracking the variable and its model.
        /// </summary>
        protected override void OnDetached(EventArgs e)
        {
            base.OnDetached(e);
            // Only a node with a Diagram subscribed in OnAttached, so the same check guards the
            // unsubscribing here.
            if (Diagram != null)
            {
                // On detach, this handler runs once directly and is then dropped from the
                // variable's events, so the node stops following the variable until it is
                // attached again.
                OnModelHighlight(this, e);
                Variable.Highlight -= OnModelHighlight;
                Variable.Disable -= OnModelUnhighlight;
            }
        }

        /// <summary>
        /// Starts tracking the variable and its model.
        /// </summary>
        protected override void OnAttached(EventArgs e)
        {
            base.OnAttached(e);
            if (Diagram != null)
            {
                // Attaching subscribes to both events first and then runs the unhighlight handler,
                // which rebinds to the model and refreshes all state.
                Variable.Highlight += OnModelHighlight;
                Variable.Disable += OnModelUnhighlight;
                OnModelUnhighlight(this, e);
            }
        }

        #endregion

        #region Diagram Simulation Node

        /// <summary>
        /// Constructor.
        /// </summary>
        public VariableModelNode(TextNodeSpec variable, IPaintable nameItem): base(3)
        {
            // reference
            this.Variable = variable;
            // This handler is hooked once, for the node's lifetime, not per attachment. The
            // constructor does not fill the description label; it changes only when this event
            // fires.
            this.Variable.DescriptionChanged += OnModelDescriptionChanged;

            // The constructor colors match the selected case in UpdateFrameStyle: a green value, a
            // blue detail and a black name.
            this.errorItem = new ValueLabel(variable);
            ((IPaintable)this.errorItem).Foreground = Brushes.Green;

            this.warningItem = new DetailLabel(variable);
            ((IPaintable)this.warningItem).Foreground = Brushes.Blue;

            this.nameItem = nameItem;
            this.nameItem.Foreground = Brushes.Black;

            // descriptionText
            this.descriptionItem = new TextLabel();
            descriptionItem.Foreground = Brushes.Orange;

            // error message
            this.errorMessageItem = new TextLabel();
            errorMessageItem.Foreground = Brushes.Red;

            // add
            this.nonLinkItems.Add(errorItem);
            // The labels go into nonLinkItems in this order: value (added just above), detail,
            // name, description, error message.
            this.nonLinkItems.Add(warningItem);
            this.nonLinkItems.Add(nameItem);
            this.nonLinkItems.Add(descriptionItem);
            this.nonLinkItems.Add(errorMessageItem);

            this.Padding = new Thickness(3.0);

            // Any mouse press on the node's element selects the node; see OnMouseDown.
            this.Element.MouseDown += OnMouseDown;
        }

        #endregion

        #region Header

        /// <summary>
        /// Whether the header is shown.
        /// </summary>
        protected override bool ShowsHeader
        {
            get { return true; }
        }

        #endregion

        #region Model highlighting

        private void OnModelHighlight(object sender, EventArgs e)
        {
            // Undoes what OnModelUnhighlight hooks and clears model. With no model bound it does
            // nothing, so OnDetached can call it without checking first.
            if (model != null)
            {
                model.SelectionChanged -= OnModelSelectionChanged;
                model.StartComputing -= OnModelComputingStarted;
                model.FinishComputing -= OnModelComputingFinished;
                model.TotalStartTimeChanged -= OnModelTotalStartTimeChanged;
                model = null;
            }
        }

        private void OnModelUnhighlight(object sender, EventArgs e)
        {
            // If the variable has no Model, nothing is bound and model keeps its previous value.
            if (Variable.Model != null)
            {
                model = Variable.Model.SelectedVariable;
                model.SelectionChanged += OnModelSelectionChanged;
                model.StartComputing += OnModelComputingStarted;
                model.FinishComputing += OnModelComputingFinished;
                model.TotalStartTimeChanged += OnModelTotalStartTimeChanged;
                // The handlers are called once directly, so the frame colors and error text
                // reflect the model's current state instead of waiting for its next event.
                OnModelSelectionChanged(this, e);
                OnModelComputingStarted(this, e);
                OnModelComputingFinished(this, e);
                OnModelTotalStartTimeChanged(this, e);
            }
        }

        private void OnModelSelectionChanged(object sender, EventArgs e)
        {
            // A selection change affects both the colors and, through UpdateErrorText, the
            // message.
            UpdateFrameStyle();
            UpdateErrorText();
        }

        private void OnModelComputingStarted(object sender, EventArgs e)
        {
            UpdateFrameStyle();
        }

        private void OnModelComputingFinished(object sender, EventArgs e)
        {
            // The error text is recomputed only when the model reports IsComputed; otherwise the
            // old message stays.
            if (model.IsComputed)
            {
                UpdateErrorText();
            }
        }

        /// <summary>
        /// Picks one of three color sets, and selection takes precedence: a model that is both
        /// selected and computed gets the selected colors. Only the value, detail and name labels
        /// change; the description stays orange and the error message stays red.
        /// </summary>
        private void UpdateFrameStyle()
        {
            if (model.IsSelected)
            {
                ((IPaintable)errorItem).Foreground = Brushes.Green;
                ((IPaintable)warningItem).Foreground = Brushes.Blue;
                nameItem.Foreground = Brushes.Black;
            }
            else if (model.IsComputed)
            {
                ((IPaintable)errorItem).Foreground = Brushes.Gray;
                ((IPaintable)warningItem).Foreground = Brushes.Gray;
                nameItem.Foreground = Brushes.Gray;
            }
            else
            {
                ((IPaintable)errorItem).Foreground = Brushes.LightGray;
                ((IPaintable)warningItem).Foreground = Brushes.LightGray;
                nameItem.Foreground = Brushes.LightGray;
            }
        }

        #endregion

        #region Handling Errors

        /// <summary>
        /// Update the error message.
        /// </summary>
        public override void UpdateErrorText()
        {
            base.UpdateErrorText();
            if (model != null)
            {
                // The checks run in order. A model that is not computed gives empty text; computed
                // but not defined gives the undefined message; defined but not resolved gives the
                // unresolved message; otherwise the text is empty. For example, IsComputed true
                // with IsDefined false shows the undefined message, whatever IsResolved is.
                if (!model.IsComputed)
                {
                    errorMessageItem.Text = "";
                }
                else if (!model.IsDefined)
                {
                    errorMessageItem.Text = "   ^^^ " + variableUndefinedText;
                }
                else if (!model.IsResolved)
                {
                    errorMessageItem.Text = "   ^^^ " + variableUnresolvedText;
                }
                else
                {
                    errorMessageItem.Text = "";
                }
            }
            else
            {
                // With no bound model there is no message.
                errorMessageItem.Text = "";
            }
        }

        private void OnModelTotalStartTimeChanged(object sender, EventArgs e)
        {
            if (model.IsComputed)
            {
                UpdateErrorText();
            }
        }

        #endregion

        #region Description

        private void OnModelDescriptionChanged(object sender, EventArgs e)
        {
            // A null or empty description clears the label; any other text is shown after a fixed
            // indent marker.
            if (String.IsNullOrEmpty(Variable.Description))
            {
                descriptionItem.Text = "";
            }
            else
            {
                descriptionItem.Text = "     ^^^ " + Variable.Description;
            }
        }

        #endregion

        #region Mouse Events

        // select the node
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every press sets the selection, with no check of the button or the click count.
            IsSelected_ = true;
        }

        #endregion
    }
}
