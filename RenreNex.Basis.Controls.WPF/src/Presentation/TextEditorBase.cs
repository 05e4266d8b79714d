namespace Presentation
{
    /// <summary>
    /// Defines a WPF-driven visual control based on the TextBox component.
    /// </summary>
    public abstract partial class TextEditorBase : LabeledShape
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="pa">The type name.</param>
        public TextEditorBase(string pa)
            : base(pa)
        {
        }

        /// <summary>
        /// Determines whether the text box is visible.
        /// </summary>
        /// <returns>Returns True if the text box is visible.</returns>
        protected override bool IsTargetVisible()
        {
            // Returns false while the text box is not yet created, so callers can test visibility
            // without a null check of their own.
            return this.textBox != null && this.textBox.IsVisible;
        }

        /// <summary>
        /// Handles the check whether the update is allowed by default.
        /// </summary>
        /// <returns>Returns True if the update is allowed.</returns>
        protected virtual bool AllowCommit()
        {
            // Only Deactivate consults this. RequestCommit and HandleChange commit without asking,
            // so an override vetoes only the commit made on deactivation.
            return true;
        }

        /// <summary>
        /// Requests committing the edited text.
        /// </summary>
        public void RequestCommit()
        {
            this.Commit();
        }

        /// <summary>
        /// Handles the event on changing the input text.
        /// </summary>
        /// <param name="pa">The source of the event.</param>
        /// <param name="pb">The arguments of the event.</param>
        private void OnTextChanged(object pa, System.Windows.Controls.TextChangedEventArgs pb)
        {
            // This also runs for the Ctrl+Enter line break, because that edit replaces the Text
            // property.
            this.MarkModified();
        }

        /// <summary>
        /// Handles the event on key input.
        /// </summary>
        /// <param name="pa">The source of the event.</param>
        /// <param name="pb">The arguments of the event.</param>
        private void OnKeyDown(object pa, System.Windows.Input.KeyEventArgs pb)
        {
            // Keys reaching the control while the text box is unfocused are ignored.
            if (this.textBox.IsFocused)
            {

                // Handle Escape key
                if (pb.Key == System.Windows.Input.Key.Escape)
                {
                    // Escape discards the edit and returns, so no Enter handling follows.
                    this.CancelEditing();
                    return;
                }

                // Handle Enter key
                if (pb.Key == System.Windows.Input.Key.Enter)
                {

                    // If the Control key is not pressed
                    if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != System.Windows.Input.ModifierKeys.Control)
                    {
                        // Plain Enter commits. Ctrl+Enter falls through to insert a line break
                        // instead.
                        this.FinishEditing();
                        return;
                    }

                    // Insert a new line symbol for Ctrl-Enter now...
                    string f = this.textBox.Text;
                    // The caret is checked against the text length because Substring throws
                    // outside 0..Length.
                    int j = this.textBox.CaretIndex;
                    if (j >= 0 && j <= f.Length)
                    {
                        // Example: text "ab" with the caret at 1 becomes "a\r\nb".
                        f = f.Substring(0, j) + "\r\n" + f.Substring(j);
                        this.textBox.Text = f;
                        // Replacing Text moves the caret, so it is put back after the two inserted
                        // characters. In the example above it lands at 3.
                        this.textBox.Select(j + 2, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the event on loosing the focus.
        /// </summary>
        /// <param name="pa">The source of the event.</param>
        /// <param name="pb">The arguments of the event.</param>
        private void OnLostFocus(object pa, System.Windows.RoutedEventArgs pb)
        {
            // Losing focus commits only while the box is shown, so a hidden editor does not finish
            // editing again.
            if (this.IsTargetVisible())
            {
                this.FinishEditing();
            }
        }

        /// <summary>
        /// Activates the view control.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            // Any edit still open when the control is activated is finished first.
            if (this.IsTargetVisible())
            {
                this.FinishEditing();
            }
        }

        /// <summary>
        /// Handles the update request sent from the base presenter class.
        /// </summary>
        /// <param name="pa">The request.</param>
        private void HandleChange(App.Tree.NodeSynchronizer pa)
        {
            // The handled flag makes one synchronizer request commit at most once, even when it
            // reaches several relays.
            if (!pa.IsHandled())
            {
                this.Commit();
                pa.SetHandled(true);
            }
        }

        /// <summary>
        /// Deactivates the view control.
        /// </summary>
        /// <param name="pa">The arguments of the event.</param>
        public override void Deactivate(System.EventArgs pa)
        {
            // This is checked before base.Deactivate runs, while the control still reports itself
            // active.
            if (base.IsActive() && this.AllowCommit())
            {
                this.Commit();
            }
            base.Deactivate(pa);
        }

        /// <summary>
        /// Defines a presenter for the view control.
        /// </summary>
        protected class ChangeRelay : LabeledShape.LabeledShapeView
        {
            /// <summary>
            /// The parent visual control.
            /// </summary>
            private readonly TextEditorBase owner;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="pb">The parent visual control.</param>
            public ChangeRelay(TextEditorBase pb)
                : base(pb)
            {
                this.owner = pb;
            }

            /// <summary>
            /// Pulls the data from a target.
            /// </summary>
            /// <param name="pb">The target.</param>
            public override void NotifyChange(App.Tree.NodeSynchronizer pb)
            {
                base.NotifyChange(pb);
                // The base view processes the request before the owner commits and marks it
                // handled.
                this.owner.HandleChange(pb);
            }
        }
    }
}
