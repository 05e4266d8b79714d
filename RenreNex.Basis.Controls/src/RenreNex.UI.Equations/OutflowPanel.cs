/*
 * Edits the flows attached on the right-hand side of a Stock. While a Stock is the edited object,
 * the panel loads those flows into an EditableFlowList shown in a grid view, and for any other
 * object it clears and disables the list. The title is built from a resource string with the model
 * name put in. Each change to the list sets the panel's modified state from the list. A commit
 * applies the list's changes to its source and a reset reverts them, but only when a source has
 * been loaded.
 */
using App;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Diagrams.Parameters;
using Domain;
using App.Tabs;
using Stock = Flows.Stock;
using System;
using System.Text;
using RenreNex.UI.Parameters;

namespace RenreNex.UI.Equations
{
    /// <summary>
    /// Represents the outflow panel for a flow chart.
    /// </summary>
    public class OutflowPanel : EditorPanelBase
    {
        /// <summary>
        /// Margin in pixels around the whole stacked layout.
        /// </summary>
        private const int DefaultMargin = 8;
        /// <summary>
        /// The title template is loaded once for all instances by the static constructor.
        /// </summary>
        private static string titleFormat;

        static OutflowPanel()
        {
            // The ResourceManager looks up resources named after the OutflowPanel type, and the
            // "outflowsForText" entry supplies the title template.
            var resources = new System.Resources.ResourceManager(typeof(OutflowPanel));
            titleFormat = resources.GetString("outflowsForText");
        }

        /// <summary>
        /// Initializes the panel.
        /// </summary>
        public OutflowPanel()
        {
            // initialize controls
            titleTextBox = new TextBox();
            // The title is shown in a borderless text box with no margin, so it reads as a heading
            // above the grid.
            titleTextBox.BorderThickness = new Thickness();
            titleTextBox.Margin = new Thickness();

            flows = new EditableFlowList();
            // Each change to the list updates the panel's modified flag through OnFlowsChanged.
            flows.AddChanged(OnFlowsChanged);

            flowPanel = new FlowParameterGridPanel();
            // The grid's button panel stays disabled in this code, so the list is edited only
            // through the grid view. That grid view starts disabled and is enabled only while a
            // Stock is loaded.
            flowPanel.ButtonPanel.IsEnabled = false;
            flowGridView = flowPanel.GridView;
            flowGridView.IsEnabled = false;
            // The grid view edits the EditableFlowList directly, so changes made in the grid are
            // the ones that OnCommit applies and OnReset reverts.
            flowGridView.Parameters = flows;

            // configure layout
            var panel = new StackPanel();
            panel.Children.Add(titleTextBox);
            panel.Children.Add(flowPanel);
            panel.Margin = new Thickness(OutflowPanel.DefaultMargin);
            Content = panel;
        }

        /// <summary>
        /// The panel is marked modified only if the list reports pending edits, so undoing an edit
        /// by hand can clear the flag again.
        /// </summary>
        private void OnFlowsChanged(object sender, EventArgs e) => SetModified(flows.IsModified());

        protected override void OnAttached(EventArgs e)
        {
            // The title and the flows are loaded before the modified flag is cleared, so the panel
            // starts unmodified whatever OnFlowsChanged reported while the source was being set.
            UpdateTitle();
            UpdateFlows();
            SetModified(false);
            base.OnAttached(e);
        }

        protected override void OnRefreshed(EventArgs e)
        {
            base.OnRefreshed(e);
            // A refresh rebuilds only the title. The flow list and its unsaved edits are left as
            // they are.
            UpdateTitle();
        }

        /// <summary>
        /// Applies the changes to the chart component.
        /// </summary>
        public override void OnCommit()
        {
            // No source is set when the edited object is not a Stock, so there is nothing to
            // apply.
            if (flows.GetSource() != null)
                flows.Apply();
            base.OnCommit();
        }

        /// <summary>
        /// Reverts the changes made in the panel.
        /// </summary>
        public override void OnReset()
        {
            // As in OnCommit, reverting is skipped when no Stock has been loaded.
            if (flows.GetSource() != null)
                flows.Revert();
            base.OnReset();
        }

        /// <summary>
        /// Updates the title of the panel.
        /// </summary>
        private void UpdateTitle()
        {
            // A plain Replace is used, so only the literal text "{0}" is substituted. For example,
            // "Out of {0}" with model "Tank" becomes "Out of Tank". Objects that are not a Stock
            // get an empty title.
            if (GetEditedObject() is Stock)
                titleTextBox.Text = titleFormat.Replace("{0}", GetModelName());
            else
                titleTextBox.Text = "";
        }

        /// <summary>
        /// Updates the flows.
        /// </summary>
        private void UpdateFlows()
        {
            if (GetEditedObject() is Stock stock)
            {
                // Only the flows the stock's connections report for Alignment.Right are loaded,
                // and the grid is then enabled and the panel activated.
                flows.SetSource(stock.GetConnections().GetFlows(Alignment.Right));
                flowGridView.IsEnabled = true;
                SetActive(true);
            }
            else
            {
                // The steps run in the reverse order here: the panel is deactivated and the grid
                // disabled before the source is cleared.
                SetActive(false);
                flowGridView.IsEnabled = false;
                flows.SetSource(null);
            }
        }

        // Controls
        private TextBox titleTextBox;
        private EditableFlowList flows;
        private FlowParameterGridPanel flowPanel;
        private FlowParameterGridView flowGridView;
    }
}
