using System;
using System.Windows;
using System.Windows.Controls;

namespace RenreNex.UI.Parameters
{
    /// <summary>
    /// Represents a panel supplied with an editor of the flow parameters.
    /// </summary>
    public class FlowParameterGridPanel: UserControl
    {
        const int ScreenElementCornerRadius = 4;
        static readonly string upText;
        static readonly string downText;
        FlowParameterGridView gridView;
        Button upButton;
        Button downButton;
        Panel panel;

        static FlowParameterGridPanel()
        {
            // The button captions come from resources looked up by this type's name.
            // ResourceManager.GetString returns null for a missing key, so that button shows no
            // caption.
            System.Resources.ResourceManager res = new System.Resources.ResourceManager(typeof(FlowParameterGridPanel));
            upText = res.GetString("upText");
            downText = res.GetString("downText");
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public FlowParameterGridPanel()
            : base()
        {
            this.gridView = new FlowParameterGridView();
            this.gridView.SelectedIndexChanged += new EventHandler(this.OnSelectionChanged);
            this.gridView.MaxIndexChanged += new EventHandler(this.OnMaxIndexChanged);
            this.upButton = new Button();
            this.upButton.Content = upText;
            // Both buttons start disabled and stay that way until the grid raises
            // SelectedIndexChanged or MaxIndexChanged. Only those handlers enable them.
            this.upButton.IsEnabled = false;
            this.upButton.Margin = new Thickness(4.0);
            this.upButton.Click += (object sender, RoutedEventArgs e) => this.UpButtonClicked();
            this.downButton = new Button();
            this.downButton.Content = downText;
            this.downButton.IsEnabled = false;
            this.downButton.Margin = new Thickness(4.0);
            this.downButton.Click += (object sender, RoutedEventArgs e) => this.DownButtonClicked();
            this.panel = new StackPanel();
            this.panel.VerticalAlignment = VerticalAlignment.Center;
            this.panel.Margin = new Thickness(4.0);
            this.panel.Children.Add(this.upButton);
            this.panel.Children.Add(this.downButton);
            StackPanel stack = new StackPanel();
            stack.Orientation = Orientation.Horizontal;
            stack.Children.Add(this.gridView);
            stack.Children.Add(this.panel);
            this.Content = stack;
        }

        /// <summary>
        /// Gets the grid view of the flow parameters.
        /// </summary>
        public FlowParameterGridView ParameterGrid
        {
            get
            {
                return this.gridView;
            }
        }

        /// <summary>
        /// Gets the panel with the buttons.
        /// </summary>
        public Panel ButtonPanel
        {
            get
            {
                return this.panel;
            }
        }

        /// <summary>
        /// Handles the events.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // A new selection affects both buttons. The down button also depends on the row count,
            // which is why it has a second handler below.
            this.UpdateUpButton();
            this.UpdateDownButton();
        }

        /// <summary>
        /// Handles the events.
        /// </summary>
        private void OnMaxIndexChanged(object sender, EventArgs e)
        {
            // The up button depends only on SelectedIndex, so a change in row count leaves it
            // alone.
            this.UpdateDownButton();
        }

        /// <summary>
        /// Updates the up button.
        /// </summary>
        private void UpdateUpButton()
        {
            this.upButton.IsEnabled = (this.gridView.SelectedIndex > 0);
        }

        /// <summary>
        /// Updates the down button.
        /// </summary>
        private void UpdateDownButton()
        {
            // The button is enabled only when a row exists below the selection. Example: 3 rows
            // give MaxIndex 2. Index 0 or 1 enables it, while index 2 or -1 disables it.
            this.downButton.IsEnabled = (0 <= this.gridView.SelectedIndex) && (this.gridView.SelectedIndex < this.gridView.MaxIndex);
        }

        /// <summary>
        /// Handles the events.
        /// </summary>
        private void UpButtonClicked()
        {
            this.MoveUp();
        }

        /// <summary>
        /// Moves the element up in the list of flows.
        /// </summary>
        private void MoveUp()
        {
            // This relies on the up button being enabled only when SelectedIndex > 0, so index - 1
            // is a valid row. The swap happens before the selection moves, so the selection
            // follows the moved parameter. With no flow nothing happens.
            if (this.gridView.Flow != null)
            {
                int index = this.gridView.SelectedIndex;
                this.gridView.Flow.Swap(index, index - 1);
                this.gridView.SelectedIndex = (index - 1);
            }
        }

        /// <summary>
        /// Handles the events.
        /// </summary>
        private void DownButtonClicked()
        {
            this.MoveDown();
        }

        /// <summary>
        /// Moves the element down in the list of flows.
        /// </summary>
        private void MoveDown()
        {
            // This mirrors MoveUp. The down button is enabled only when index < MaxIndex, so index
            // + 1 is a valid row.
            if (this.gridView.Flow != null)
            {
                int index = this.gridView.SelectedIndex;
                this.gridView.Flow.Swap(index, index + 1);
                this.gridView.SelectedIndex = (index + 1);
            }
        }
    }
}
