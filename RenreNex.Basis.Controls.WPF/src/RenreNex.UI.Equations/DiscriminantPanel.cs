/*
 * Edits kind settings of the current model through three drop-down lists laid out in one
 * horizontal row. When the model changes it is cast to IStock and to IStockHolder. Each non-null
 * result becomes a tracked context with subscribed change events, and the holder's settings object
 * becomes a third, flow context. The update methods copy model values into the combo boxes and add
 * or remove each label and editor pair from the row. Deactivate writes the selections back through
 * the Apply methods. The panel mode picks what is visible: the stock pair, the direction and
 * speciality pairs, or only the general label when the model is neither.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using App.Tree;
using Contracts;
using Abstractions;
using Visibility = System.Windows.Visibility;

namespace RenreNex.UI.Equations
{
    public class DiscriminantPanel : ItemEditor
    {
        /// <summary>
        /// Used only as the bottom margin under the general label.
        /// </summary>
        const int indent = 8;
        /// <summary>
        /// Label texts are read once per type in the static constructor and shared by every
        /// instance.
        /// </summary>
        static readonly string directionText;
        static readonly string specialityText;
        static readonly string stockText;
        static readonly string generalText;
        TextBox directionLabel;
        TextBox specialityLabel;
        TextBox stockLabel;
        TextBox generalLabel;
        ComboBox directionEditor;
        ComboBox stockEditor;
        ComboBox specialityEditor;
        StackPanel panel;
        /// <summary>
        /// Starts at None, which matches the layout the constructor builds, so setEditState has
        /// nothing to refresh until the mode first moves away from None.
        /// </summary>
        PanelMode editState;
        /// <summary>
        /// Set when the model is an IStock; while set, this panel is subscribed to its stock-kind
        /// change event.
        /// </summary>
        IStock stockContext;
        /// <summary>
        /// Set when the model is an IStockHolder; its GetSettings result feeds flowContext.
        /// </summary>
        IStockHolder holderContext;
        /// <summary>
        /// Derived from holderContext, never from the model directly; drives the direction and
        /// speciality editors.
        /// </summary>
        IStyleSettings flowContext;

        /// <summary>
        /// Stock wins over Holder when a model is both; see possibleEditState.
        /// </summary>
        private enum PanelMode { None = 0, Holder = 1, Stock = 2 };

        static DiscriminantPanel()
        {
            // The resources are looked up by this type; a key with no entry yields a null label
            // text.
            var resourceManager = new System.Resources.ResourceManager(typeof(DiscriminantPanel));

            directionText = resourceManager.GetString("directionText");
            specialityText = resourceManager.GetString("specialityText");
            stockText = resourceManager.GetString("stockText");
            generalText = resourceManager.GetString("generalText");
        }        

        // constructors
        public DiscriminantPanel()
            : base()
        {
            // Every label is a read-only, borderless TextBox; all but the general label start
            // collapsed because the initial mode is None.
            directionLabel = new TextBox();
            directionLabel.IsReadOnly = true;
            directionLabel.HorizontalAlignment = HorizontalAlignment.Left;
            directionLabel.Text = directionText;
            directionLabel.BorderThickness = new Thickness(0);
            directionLabel.Visibility = Visibility.Collapsed;
            specialityLabel = new TextBox();
            specialityLabel.IsReadOnly = true;
            specialityLabel.HorizontalAlignment = HorizontalAlignment.Left;
            specialityLabel.Text = specialityText;
            specialityLabel.BorderThickness = new Thickness(0);
            specialityLabel.Visibility = Visibility.Collapsed;
            stockLabel = new TextBox();
            stockLabel.IsReadOnly = true;
            stockLabel.HorizontalAlignment = HorizontalAlignment.Left;
            stockLabel.Text = stockText;
            stockLabel.BorderThickness = new Thickness(0);
            stockLabel.Visibility = Visibility.Collapsed;
            generalLabel = new TextBox();
            generalLabel.IsReadOnly = true;
            generalLabel.HorizontalAlignment = HorizontalAlignment.Left;
            generalLabel.Text = generalText;
            generalLabel.IsEnabled = true;
            generalLabel.BorderThickness = new Thickness(0);
            generalLabel.Visibility = Visibility.Visible;
            // The general label is the only child at first, so an empty model shows just this
            // text.
            generalLabel.Margin = new Thickness(0, 0, 0, indent);            
            directionEditor = new ComboBox();
            directionEditor.HorizontalAlignment = HorizontalAlignment.Left;
            directionEditor.Visibility = Visibility.Collapsed;
            // The combo items are plain strings; the *ToObj and Apply methods map model values to
            // and from these exact strings.
            foreach (var elem in DirectionItems())
            {
                directionEditor.Items.Add(elem);
            }
            // These handlers also fire for selections set in code, which is why the model-driven
            // paths call SetIsActive(false) after updating.
            directionEditor.SelectionChanged +=
                new SelectionChangedEventHandler(directionEditorSelectionChanged);
            specialityEditor = new ComboBox();
            specialityEditor.HorizontalAlignment = HorizontalAlignment.Left;
            specialityEditor.Visibility = Visibility.Collapsed;
            foreach (var elem in FlowKindItems())
            {
                specialityEditor.Items.Add(elem);
            }
            specialityEditor.SelectionChanged +=
                new SelectionChangedEventHandler(specialityEditorSelectionChanged);
            stockEditor = new ComboBox();
            stockEditor.HorizontalAlignment = HorizontalAlignment.Left;
            stockEditor.Visibility = Visibility.Collapsed;
            foreach (var elem in StockKindItems())
            {
                stockEditor.Items.Add(elem);
            }
            stockEditor.SelectionChanged +=
                new SelectionChangedEventHandler(stockEditorSelectionChanged);
            panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            // Other labels and editors are appended later by the update methods, so their order in
            // the row follows the order those methods run.
            foreach (var element in new UIElement[] 
            { 
                generalLabel 
            })
            {
                panel.Children.Add(element);
            }                        
            // The row is the control's only content.
            this.Content = panel;
        }

        // private methods

        private void setEditState(PanelMode newState)
        {
            // Repeating the same mode does nothing, so calling this from every model change is
            // cheap.
            if (editState != newState)
            {
                editState = newState;
                // Visibility is set before membership, but both depend only on editState, so the
                // order does not change the result.
                refreshVisibility();
                updateGeneralLabelInStack();
            }
        }

        /// <summary>
        /// Holder shows the direction and speciality pairs, Stock shows the stock pair, and None
        /// shows only the general label; a control can be in the row yet collapsed.
        /// </summary>
        private void refreshVisibility()
        {
            directionLabel.Visibility =
                (editState == PanelMode.Holder) ? Visibility.Visible : Visibility.Collapsed;
            directionEditor.Visibility =
                (editState == PanelMode.Holder) ? Visibility.Visible : Visibility.Collapsed;
            specialityLabel.Visibility =
                (editState == PanelMode.Holder) ? Visibility.Visible : Visibility.Collapsed;
            specialityEditor.Visibility =
                (editState == PanelMode.Holder) ? Visibility.Visible : Visibility.Collapsed;
            stockLabel.Visibility =
                (editState == PanelMode.Stock) ? Visibility.Visible : Visibility.Collapsed;
            stockEditor.Visibility =
                (editState == PanelMode.Stock) ? Visibility.Visible : Visibility.Collapsed;
            generalLabel.Visibility =
                (editState == PanelMode.None) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Unlike the other controls, the general label is tied to the mode rather than to a
        /// context.
        /// </summary>
        void updateGeneralLabelInStack()
        {
            if (editState == PanelMode.None)
            {
                generalLabel.IsEnabled = true;
                // A child can have only one parent, so it is re-added only when detached;
                // re-adding appends it after any editors already in the row.
                if (generalLabel.Parent == null)
                {
                    panel.Children.Add(generalLabel);
                }
            }
            else
            {
                generalLabel.IsEnabled = false;
                // The Parent check keeps Remove from running on a label that is already detached.
                if (generalLabel.Parent == panel)
                {
                    panel.Children.Remove(generalLabel);
                }
            }
        }

        /// <summary>
        /// Syncs the stock pair with stockContext: clears, disables and detaches it when there is
        /// no context, otherwise selects the model's kind and attaches it.
        /// </summary>
        void updateStockKind()
        {
            if (stockContext == null)
            {
                // Clearing the selection first means a later write-back could not reuse a stale
                // choice, and the guard in raiseStockKindEditorIfNeeded also blocks it.
                stockEditor.SelectedIndex = -1;
                stockEditor.IsEnabled = false;
                stockLabel.IsEnabled = false;
                if (stockLabel.Parent == panel)
                {
                    panel.Children.Remove(stockLabel);
                }
                if (stockEditor.Parent == panel)
                {
                    panel.Children.Remove(stockEditor);
                }                
            }
            else
            {
                // The selection is set before the editor is enabled; the resulting
                // SelectionChanged sets IsActive, which callers reset afterwards.
                stockEditor.SelectedItem = StockKindToObj(stockContext);
                stockEditor.IsEnabled = true;
                stockLabel.IsEnabled = true;
                if (stockLabel.Parent == null)
                {
                    panel.Children.Add(stockLabel);
                }
                if (stockEditor.Parent == null)
                {
                    panel.Children.Add(stockEditor);
                }
            }
        }

        /// <summary>
        /// A null holder gives a null flow context, which unsubscribes and hides the direction and
        /// speciality pairs.
        /// </summary>
        void updateFlowContext()
        {
            setFlowContext(
                holderContext != null ? holderContext.GetSettings() : null);
        }

        /// <summary>
        /// Same pattern as updateStockKind, driven by flowContext.
        /// </summary>
        private void updateDirection()
        {
            if (flowContext == null)
            {
                directionEditor.SelectedIndex = -1;
                directionEditor.IsEnabled = directionLabel.IsEnabled = false;
                if (directionLabel.Parent == panel)
                {
                    panel.Children.Remove(directionLabel);
                }
                if (directionEditor.Parent == panel)
                {
                    panel.Children.Remove(directionEditor);
                }
            }
            else
            {                
                // GetIsStacked true selects "biflow", false selects "uniflow".
                directionEditor.SelectedItem = DirectionToObj(flowContext);
                directionEditor.IsEnabled = directionLabel.IsEnabled = true;
                if (directionLabel.Parent == null)
                {
                    panel.Children.Add(directionLabel);
                }
                if (directionEditor.Parent == null)
                {
                    panel.Children.Add(directionEditor);
                }
            }
        }

        /// <summary>
        /// The speciality pair is shown only when the flow context exists and GetShowTitle is true;
        /// either failing hides it.
        /// </summary>
        void updateFlowKind()
        {
            if (flowContext == null || (!flowContext.GetShowTitle()))
            {
                // SelectedIndex is cleared while the editor is still enabled, so the event-driven
                // tag update sees it enabled and sets the unknown-kind description. The explicit
                // call below, made after disabling, replaces that with null.
                specialityEditor.SelectedIndex = -1;
                specialityEditor.IsEnabled = specialityLabel.IsEnabled = false;
                if (specialityLabel.Parent == panel)
                {
                    panel.Children.Remove(specialityLabel);
                }
                if (specialityEditor.Parent == panel)
                {
                    panel.Children.Remove(specialityEditor);
                }
                // Called directly because SelectionChanged does not fire when the selection is
                // unchanged, and the tag must still follow the enabled state.
                specialityEditor_SelectionChanged(specialityEditor, EventArgs.Empty);
            }
            else
            {
                // Here the selection is set before enabling, so any event-driven tag update sees a
                // disabled editor and sets null.
                specialityEditor.SelectedItem = FlowKindToObj(flowContext);
                specialityEditor.IsEnabled = specialityLabel.IsEnabled = true;
                if (specialityLabel.Parent == null)
                {
                    panel.Children.Add(specialityLabel);
                }
                if (specialityEditor.Parent == null)
                {
                    panel.Children.Add(specialityEditor);
                }
                // Runs after enabling, so the tag ends up describing the selected kind.
                specialityEditor_SelectionChanged(specialityEditor, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes back only when the editor is enabled and a context exists, so a hidden or cleared
        /// editor never overwrites the model.
        /// </summary>
        void raiseStockKindEditorIfNeeded()
        {
            if (stockEditor.IsEnabled &&
                stockContext != null)
            {
                ApplyStockKind(stockContext, stockEditor.SelectedItem);
            }
        }

        /// <summary>
        /// A null selection still writes back here: ApplyDirection treats it as not "biflow", that
        /// is, unstacked.
        /// </summary>
        void raiseDirectionEditorIfNeeded()
        {
            if (directionEditor.IsEnabled &&
                flowContext != null)
            {
                ApplyDirection(flowContext, directionEditor.SelectedItem);
            }
        }

        /// <summary>
        /// ApplyFlowKind maps a null or unlisted selection to UnknownFlowKind, so this always sets
        /// some palette when it runs.
        /// </summary>
        void raiseFlowKindEditorIfNeeded()
        {
            if (specialityEditor.IsEnabled &&
                flowContext != null)
            {
                ApplyFlowKind(flowContext, specialityEditor.SelectedItem);
            }
        }

        // event handlers

        void directionEditorSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Any selection change marks the editor active, including ones made in code; the
            // model-driven paths clear the flag again afterwards.
            this.SetIsActive(true);
        }

        void stockEditorSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            this.SetIsActive(true);
        }

        /// <summary>
        /// Besides marking active, the tag is kept in step with the chosen speciality.
        /// </summary>
        void specialityEditorSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            this.SetIsActive(true);
            this.updateSpecialityTag();
        }

        /// <summary>
        /// Non-event entry point used by updateFlowKind; unlike the handler above it leaves
        /// IsActive alone.
        /// </summary>
        void specialityEditor_SelectionChanged(object sender, EventArgs args)
        {
            this.updateSpecialityTag();
        }

        /// <summary>
        /// The tag is the description of the selected flow kind, or null while the editor is
        /// disabled.
        /// </summary>
        void updateSpecialityTag()
        {
            if (this.specialityEditor.IsEnabled)
            {
                // A null selection parses to UnknownFlowKind, so an enabled editor always yields
                // some description.
                this.SetTag(ParameterNames.GetDescription(ParseFlowKind(this.specialityEditor.SelectedItem)));
            }
            else
            {
                this.SetTag(null);
            }
        }

        // public methods

        protected override void OnModelChanged(EventArgs args)
        {
            // The stock context is set before the holder context, so in the row the stock pair is
            // placed ahead of the direction and speciality pairs.
            base.OnModelChanged(args);
            this.setStockContext(this.Model as IStock);
            this.setHolderContext(this.Model as IStockHolder);
            // The mode is computed only after both contexts are replaced, because
            // possibleEditState reads them.
            this.setEditState(possibleEditState());
            // Clears any tag left by the update calls above.
            this.SetTag(null);
            // Must come last: the programmatic selections made above fire SelectionChanged, which
            // sets IsActive to true.
            this.SetIsActive(false);
        }

        public override void Disable()
        {
            // Resyncs all three editors from the model, discarding unsaved selections.
            this.updateStockKind();
            this.updateDirection();
            this.updateFlowKind();
            // updateFlowKind can leave a speciality tag set, so the tag is cleared after it.
            this.SetTag(null);
            base.Disable();
        }

        public override void Deactivate()
        {
            // Pushes the current selections into the model before the base deactivation; each call
            // is a no-op when its editor is disabled.
            this.raiseStockKindEditorIfNeeded();
            this.raiseDirectionEditorIfNeeded();
            this.raiseFlowKindEditorIfNeeded();
            this.SetTag(null);
            base.Deactivate();
        }

        /// <summary>
        /// Stock is checked first, so a model that is both IStock and IStockHolder keeps both
        /// contexts subscribed but shows only the stock pair; the holder controls stay in the row,
        /// collapsed.
        /// </summary>
        private PanelMode possibleEditState()
        {
            if (this.stockContext != null)
            {
                return PanelMode.Stock;
            }
            else if (this.holderContext != null)
            {
                return PanelMode.Holder;
            }
            else
            {
                return PanelMode.None;
            }
        }

        private void setStockContext(IStock newContext)
        {
            // Identity comparison: the same instance keeps its subscription and skips the editor
            // refresh.
            if (!Object.ReferenceEquals(this.stockContext, newContext))
            {
                if (this.stockContext != null)
                {
                    // A new delegate for the same method and instance equals the one added
                    // earlier, which lets a delegate-comparing removal find it.
                    this.stockContext.RemoveStockKindChanged(
                        new EventHandler(this.stockContext_StockKindChanged));
                    this.stockContext = null;
                }
                if (newContext != null)
                {
                    this.stockContext = newContext;
                    this.stockContext.AddStockKindChanged(
                        new EventHandler(this.stockContext_StockKindChanged));
                }
                // Runs for any change, including to null, so the stock pair is detached when the
                // stock goes away.
                updateStockKind();
            }
        }

        private void setHolderContext(IStockHolder newContext)
        {
            if (!Object.ReferenceEquals(this.holderContext, newContext))
            {
                if (this.holderContext != null)
                {
                    this.holderContext.RemoveSettingsChanged(
                        new EventHandler(this.holderContext_SettingsChanged));
                    this.holderContext = null;
                }
                if (newContext != null)
                {
                    this.holderContext = newContext;
                    this.holderContext.AddSettingsChanged(
                        new EventHandler(this.holderContext_SettingsChanged));
                }
                // Changing the holder swaps the flow context too, so the direction and speciality
                // editors follow.
                updateFlowContext();
            }
        }

        /// <summary>
        /// Holds one subscription to each of three settings events for the current flow context;
        /// the old context is released before the new one is attached.
        /// </summary>
        private void setFlowContext(IStyleSettings newContext)
        {
            if (!Object.ReferenceEquals(this.flowContext, newContext))
            {
                if (this.flowContext != null)
                {
                    // All three handlers are removed so a released settings object no longer
                    // updates this panel.
                    this.flowContext.RemoveStateChanged(
                        new EventHandler(this.flowContext_StateChanged));
                    this.flowContext.RemoveTickChanged(
                        new EventHandler(this.flowContext_TickChanged));
                    this.flowContext.RemoveAlignChanged(
                        new EventHandler(this.flowContext_AlignChanged));
                    this.flowContext = null;
                }
                if (newContext != null)
                {
                    this.flowContext = newContext;
                    this.flowContext.AddStateChanged(
                        new EventHandler(this.flowContext_StateChanged));
                    this.flowContext.AddTickChanged(
                        new EventHandler(this.flowContext_TickChanged));
                    this.flowContext.AddAlignChanged(
                        new EventHandler(this.flowContext_AlignChanged));
                }
                // Direction is refreshed before flow kind, so the direction pair comes first in
                // the row.
                this.updateDirection();
                this.updateFlowKind();
            }
        }

        /// <summary>
        /// Each model-driven handler resyncs its editor and then clears IsActive, undoing the flag
        /// set by the programmatic selection.
        /// </summary>
        private void stockContext_StockKindChanged(object sender, EventArgs args)
        {
            this.updateStockKind();
            this.SetIsActive(false);
        }

        private void holderContext_SettingsChanged(object sender, EventArgs args)
        {
            this.updateFlowContext();
            this.SetIsActive(false);
        }

        /// <summary>
        /// A state change can only affect the stacked flag, so only the direction editor is
        /// refreshed.
        /// </summary>
        private void flowContext_StateChanged(object sender, EventArgs args)
        {
            this.updateDirection();
            this.SetIsActive(false);
        }

        /// <summary>
        /// Tick and align changes both refresh the speciality editor, whose visibility depends on
        /// GetShowTitle.
        /// </summary>
        private void flowContext_TickChanged(object sender, EventArgs args)
        {
            this.updateFlowKind();
            this.SetIsActive(false);
        }

        private void flowContext_AlignChanged(object sender, EventArgs args)
        {
            this.updateFlowKind();
            this.SetIsActive(false);
        }

        // private static methods

        private static object[] DirectionItems()
        {
            // Item order sets the drop-down order; DirectionToObj and ApplyDirection use the same
            // two strings.
            return new object[]
            {
                "uniflow",
                "biflow"
            };
        }

        static object[] FlowKindItems()
        {
            return new object[]
            { 
                "outflow",
                "overflow",
                "leakflow",
                "unknownflow"
            };
        }

        static object[] StockKindItems()
        {
            return new object[]
            {
                "integral",
                "conveyor"
            };
        }

        static object DirectionToObj(IStyleSettings settings)
        {
            // Only two values are possible, so every settings object maps to a listed item.
            return settings.GetIsStacked() ? "biflow" : "uniflow";
        }

        static object FlowKindToObj(IStyleSettings settings)
        {
            // Any palette other than the three listed, including UnknownFlowKind, maps to the
            // "unknownflow" item.
            switch (settings.GetFallbackPalette())
            {
                case Density.OutflowKind: return "outflow";
                case Density.OverflowKind: return "overflow";
                case Density.LeakflowKind: return "leakflow";
                default: return "unknownflow";
            }
        }

        static object StockKindToObj(IStock stock)
        {
            // Returns one string for each listed Scale kind and "unknown_stock" for any other
            // kind.
            switch (stock.GetStockKind())
            {
                case Scale.IntegralKind: return "integral";
                case Scale.ConveyorKind: return "conveyor";
                case Scale.OvenKind: return "oven";
                case Scale.QueueKind: return "queue";
                default: return "unknown_stock";
            }
        }

        static void ApplyDirection(IStyleSettings settings, object value)
        {
            // String equality is by value, so any selection other than "biflow", null included,
            // sets stacked to false.
            settings.SetIsStacked(Object.Equals("biflow", value));
        }

        static void ApplyStockKind(IStock stock, object value)
        {
            // A null or unmatched value falls through every case and leaves the stock kind
            // unchanged.
            switch (value as string)
            {
                case "integral":
                    stock.SetStockKind(Scale.IntegralKind);
                    break;
                case "conveyor":
                    stock.SetStockKind(Scale.ConveyorKind);
                    break;
                case "oven":
                    stock.SetStockKind(Scale.OvenKind);
                    break;
                case "queue":
                    stock.SetStockKind(Scale.QueueKind);
                    break;
            }            
        }

        static void ApplyFlowKind(IStyleSettings settings, object value)
        {
            // Unlike ApplyStockKind, the default branch still writes a value, UnknownFlowKind.
            switch (value as string)
            {
                case "outflow":
                    settings.SetFallbackPalette(Density.OutflowKind);
                    break;
                case "overflow":
                    settings.SetFallbackPalette(Density.OverflowKind);
                    break;
                case "leakflow":
                    settings.SetFallbackPalette(Density.LeakflowKind);
                    break;
                default:
                    settings.SetFallbackPalette(Density.UnknownFlowKind);
                    break;
            }
        }

        /// <summary>
        /// Same mapping as ApplyFlowKind but it returns the kind; used only to build the speciality
        /// tag.
        /// </summary>
        static Density ParseFlowKind(object value)
        {
            switch (value as string)
            {
                case "outflow":
                    return Density.OutflowKind;
                case "overflow":
                    return Density.OverflowKind;
                case "leakflow":
                    return Density.LeakflowKind;
                default:
                    return Density.UnknownFlowKind;
            }
        }
    }
}
