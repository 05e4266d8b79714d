//
//  Labeled.cs
//  VisualControls.WPF
//
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using App.Panels;
using App.Tree;

namespace App.Layout
{
    /// <summary>
    /// This control represents a banner that displays a text.
    /// </summary>
    public class Banner : EmptyItemBase
    {
        /// <summary>
        /// Text starts as the value of GetDefaultText, which is called from the constructor, so
        /// overrides run before a derived constructor body.
        /// </summary>
        private String labelValue;
        private String compositeLabelValue;
        private Boolean useCompositeLabelValue;
        private Grid labelLayout;
        private TextBlock labelElement;
        private Border zielControlValue;

        /// <summary>
        /// Occurs when the value of the Text property has changed.
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Occurs when the value of the UseDisplayText property has changed.
        /// </summary>
        public event EventHandler UseDisplayTextChanged;

        /// <summary>
        /// Initializes a new instance of the App.Layout.Banner class.
        /// </summary>
        public Banner()
        {
            // set the default values
            this.labelValue = this.GetDefaultText();
            this.compositeLabelValue = null;
            this.useCompositeLabelValue = this.GetDefaultUseDisplayText();
            // initialize the internal elements
            this.labelElement = new TextBlock();
            this.labelLayout = new Grid();
            this.labelLayout.Background = null;
            // The label element is placed in the first row and column of the layout grid, but it
            // is added to the grid only once a non-empty text is applied.
            Grid.SetRow(this.labelElement, 0);
            Grid.SetColumn(this.labelElement, 0);
            // initialize the ziel control
            this.zielControlValue = new Border();
            // The border is the view returned by GetView, so Padding and the selection highlight
            // apply around the whole layout grid.
            this.zielControlValue.Child = this.labelLayout;
            this.zielControlValue.Background = null;
        }

        /// <summary>
        /// Returns a value indicating whether the control should use a background color.
        /// </summary>
        /// <returns>
        /// true if the control should use a background color; 
        /// otherwise, false.
        /// </returns>
        protected virtual Boolean CanUseBackground()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets the padding.
        /// </summary>
        public Thickness Padding
        {            
            get
            {
                return this.zielControlValue.Padding;
            }
            set
            {                
                this.zielControlValue.Padding = value;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public String Text
        {
            get
            {
                return this.labelValue;
            }
            set
            {
                // The check compares string contents, so assigning an equal string raises no
                // events and leaves the cached display text as it is.
                if (this.labelValue != value)
                {
                    // notify about the state change
                    this.OnStateChanged();
                    // store the new label value                    
                    this.labelValue = value;
                    // Clearing the cache makes the next DisplayText read recompute from the new
                    // text; without it DisplayText would keep returning the text computed before
                    // this change.
                    this.compositeLabelValue = null;
                    // update the label element                    
                    this.UpdateLabelElement();
                    // raise the TextChanged event
                    this.OnTextChanged(EventArgs.Empty);                    
                    // notify about the state change
                    this.OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color for the text.
        /// </summary>
        public Brush Foreground
        {
            get
            {
                return this.labelElement.Foreground;
            }
            set
            {
                this.labelElement.Foreground = value;
            }
        }

        /// <summary>
        /// Gets the display text.
        /// </summary>
        public String DisplayText
        {
            get
            {
                // Null marks the cache as stale, so a ComputeDisplayText override that returns
                // null is called again on every read.
                if (this.compositeLabelValue == null)
                {
                    this.compositeLabelValue = this.ComputeDisplayText();
                }
                return this.compositeLabelValue;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the display text should be used.
        /// </summary>
        public Boolean UseDisplayText
        {
            get
            {
                return this.useCompositeLabelValue;
            }
            set
            {
                if (this.useCompositeLabelValue != value)
                {
                    // Unlike Text, this setter notifies about the state change only before the
                    // value changes, and it leaves the cached display text untouched.
                    this.OnStateChanged();
                    this.useCompositeLabelValue = value;                    
                    this.UpdateLabelElement();
                    this.OnUseDisplayTextChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the default text.
        /// </summary>
        protected virtual String GetDefaultText()
        {
            return String.Empty;
        }

        /// <summary>
        /// Returns the default value of the UseDisplayText property.
        /// </summary>
        protected virtual Boolean GetDefaultUseDisplayText()
        {
            return false;
        }

        /// <summary>
        /// Returns the display text.
        /// </summary>
        protected virtual String ComputeDisplayText()
        {
            return this.labelValue;
        }

        /// <summary>
        /// Raises the TextChanged event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>        
        protected virtual void OnTextChanged(EventArgs e)
        {
            if (this.TextChanged != null)
            {
                this.TextChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the UseDisplayTextChanged event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>        
        protected virtual void OnUseDisplayTextChanged(EventArgs e)
        {
            if (this.UseDisplayTextChanged != null)
            {
                this.UseDisplayTextChanged(this, e);
            }
        }
        
        /// <summary>
        /// Refreshes the text element when the owner tree is specified.
        /// </summary>
        /// <param name="e">
        /// An EventArgs object that contains the event data.
        /// </param>
        protected override void RaiseSelectionChanged(EventArgs e)
        {
            base.RaiseSelectionChanged(e);
            // if the owner tree is not null
            if (base.GetOwnerTree() != null)
            {
                // The label element is rebuilt here only when the item belongs to an owner tree;
                // OnRefreshed is not called otherwise.
                this.UpdateLabelElement();
                this.OnRefreshed();
            }
        }                                
      
        /// <summary>
        /// Called after the text element has been refreshed.
        /// </summary>
        protected virtual void OnRefreshed()
        {
        }        

        /// <summary>
        /// Updates the label element.
        /// </summary>
        private void UpdateLabelElement()
        {
            // if the label value is not specified
            if (String.IsNullOrEmpty(this.labelValue))
            {
                // Clearing the children detaches the label element, so its Parent becomes null and
                // a later non-empty text adds it back.
                this.labelLayout.Children.Clear();
            }
            else
            {
                // if the label element is not yet added to the label layout
                if (this.labelElement.Parent == null)
                {
                    this.labelLayout.Children.Add(this.labelElement);
                }
            }            
            // set the text for the label element
            this.labelElement.Text = this.useCompositeLabelValue ? this.DisplayText : this.labelValue;
            // if the label is given
            if (!String.IsNullOrEmpty(this.labelValue))
            {
                // The margin is set only for non-empty text and is never reset, so it stays at 4
                // after the text is cleared; the element is detached then anyway.
                this.labelElement.Margin = new Thickness(4);
            }
        }

        /// <summary>
        /// Updates the background according to the selection of the item.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected override void RaiseContainerChanged(App.Tree.ItemEventArgs e)
        {
            base.RaiseContainerChanged(e);
            // The background is changed only when a derived class allows it; by default
            // CanUseBackground returns false, so the border keeps no background.
            if (this.CanUseBackground())
            {
                // A selected item gets the highlight brush and an unselected one gets no
                // background, so the border is transparent except during selection.
                this.zielControlValue.Background = e.GetItem().IsSelected() ? HighlightPalette.HighlightBrush : null;
            }
        }

        #region IElement

        /// <summary>
        /// Returns the visual element of the current item.
        /// </summary>
        public override UIElement GetView()
        {
            return this.zielControlValue;
        }

        /// <summary>
        /// Sets the foreground color.
        /// </summary>
        public override void ApplyForeground(Brush newValue)
        {
            this.labelElement.Foreground = newValue;
        }
        /// <summary>
        /// Sets the background color.
        /// </summary>
        public override void ApplyBackground(Brush newValue)
        {
            // The brush goes to the text element, not to the border, so it is separate from the
            // selection highlight on the border.
            this.labelElement.Background = newValue;
        }

        #endregion
    }
}
