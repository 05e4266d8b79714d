using System;

namespace SfmNodes
{
    /// <summary>
    /// The view state of a diagram: its context. Changes made between BeginUpdate and EndUpdate
    /// are told to the listeners once, at the outermost EndUpdate.
    /// </summary>
    public class DiagramModel
    {
        private DiagramContext context = new DiagramContext(1.0, 0.0, 0.0);
        private int updateCount;
        private bool changed;
        private EventHandler contextChanged;

        public DiagramContext GetContext()
        {
            return context;
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (--updateCount == 0 && changed)
            {
                changed = false;
                OnContextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Applies a context.
        /// </summary>
        public void ApplyValue(DiagramContext value)
        {
            if (!object.Equals(context, value))
            {
                context = value;
                changed = true;
                if (updateCount == 0)
                {
                    changed = false;
                    OnContextChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Applies the reverse of a context.
        /// </summary>
        public void ApplyReverseValue(DiagramContext value)
        {
            ApplyValue(value.Reverse());
        }

        protected virtual void OnContextChanged(EventArgs e)
        {
            if (contextChanged != null)
            {
                contextChanged(this, e);
            }
        }
    }
}
