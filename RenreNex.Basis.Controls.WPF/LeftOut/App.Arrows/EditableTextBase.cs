using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Hosting;

namespace App.Arrows
{
    /// <summary>
    /// The base class for an element with editable text.
    /// </summary>
    public abstract partial class EditableTextBase : AlignedElement
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="name">The name of the control.</param>
        public EditableTextBase(string name) : base(name)
        {
        }

        /// <summary>
        /// Returns a value indicating whether the editor is visible.
        /// </summary>
        protected override bool IsEditorVisible
        {
            get
            {
                // False when no text box exists, so the commit paths below do nothing before the
                // editor has been created.
                return this.textBox != null && this.textBox.IsVisible;
            }
        }

        /// <summary>
        /// Returns a value indicating whether editing is allowed.
        /// </summary>
        protected virtual bool IsEditingAllowed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Updates the state of the visual controls.
        /// </summary>
        public void Refresh()
        {
            UpdateDisplay();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            MarkModified();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys only act while the text box itself has focus.
            if (this.textBox.IsFocused)
            {
                if (e.Key == Key.Escape)
                {
                    CancelEdit();
                }
                else if (e.Key == Key.Return)
                {
                    // Plain Return commits, while Control+Return inserts a line break instead.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                    {
                        CommitEdit();
                    }
                    else
                    {
                        var text = this.textBox.Text;
                        var i = this.textBox.CaretIndex;
                        // The bounds check keeps both Substring calls in range.
                        if (i >= 0 && i <= text.Length)
                        {
                            // For example, "ab" with the caret at 1 becomes "a\r\nb". Selecting at
                            // i + 2 puts the caret at 3, just after the two inserted characters.
                            text = text.Substring(0, i) + "\r\n" + text.Substring(i);
                            this.textBox.Text = text;
                            this.textBox.Select(i + 2, 0);
                        }
                    }
                }
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus commits the edit rather than discarding it. Only Escape cancels.
            if (this.IsEditorVisible)
            {
                CommitEdit();
            }
        }

        /// <summary>
        /// Raises when the element has been hidden.
        /// </summary>
        public override void OnHidden()
        {
            base.OnHidden();

            // Hiding the element also commits a visible edit, so typed text is kept.
            if (this.IsEditorVisible)
            {
                CommitEdit();
            }
        }

        private void HandleChange(NodeCollectionBinding binding)
        {
            // Each binding is handled once. Later notices for the same binding leave the display
            // alone until something clears the flag.
            if (!binding.IsHandled())
            {
                UpdateDisplay();
                binding.SetHandled(true);
            }
        }

        /// <summary>
        /// Handles an event of the host.
        /// </summary>
        public override void OnHostEvent(EventArgs e)
        {
            // The display refresh runs before the base handler and is skipped when editing is not
            // allowed.
            if (this.IsReady() && this.IsEditingAllowed)
            {
                UpdateDisplay();
            }

            base.OnHostEvent(e);
        }

        /// <summary>
        /// Notifies the owner element about changes.
        /// </summary>
        protected partial class OwnerNotifier : AlignedElement.InputGuard
        {
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public OwnerNotifier(EditableTextBase owner) : base(owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Notifies about the change.
            /// </summary>
            public override void NotifyChange(NodeCollectionBinding binding)
            {
                // The base guard is notified before the owner updates its display.
                base.NotifyChange(binding);

                this.owner.HandleChange(binding);
            }
        }
    }
}
