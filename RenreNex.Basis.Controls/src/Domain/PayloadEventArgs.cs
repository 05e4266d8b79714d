using System;

namespace Domain
{
    /// <summary>
    /// It represents the arguments of the event that occurs when
    /// the mode property of the canvas controller
    /// has changed.
    /// </summary>
    public class PayloadEventArgs: EventArgs
    {
        /// <summary>
        /// Both fields are readonly and set once in the constructor, so every handler of one raised
        /// event sees the same mode and flag.
        /// </summary>
        private readonly Reservoir layoutMode;
        /// <summary>
        /// Stays false when built with the single-argument constructor, so a handler should adjust
        /// the controller only when the raiser asks for it explicitly.
        /// </summary>
        private readonly bool adjustOnNextUpdateControl;

        /// <summary>
        /// The new mode.
        /// </summary>
        public Reservoir GetPayload
        {
            get => layoutMode;
        }

        /// <summary>
        /// This flag shows whether to adjust the controller on the next control update.
        /// </summary>
        public bool IsEnabled
        {
            get => adjustOnNextUpdateControl;
        }

        /// <summary>
        /// Constructs an instance of event arguments.
        /// </summary>
        /// <param name="layoutMode">The new mode.</param>
        public PayloadEventArgs(Reservoir layoutMode): this(layoutMode, false)
        {
        }

        /// <summary>
        /// Constructs an instance of event arguments.
        /// </summary>
        /// <param name="layoutMode">The new mode.</param>
        /// <param name="adjustOnNextUpdateControl">Whether to adjust the controller on the next update of the control.</param>
        public PayloadEventArgs(Reservoir layoutMode, bool adjustOnNextUpdateControl)
        {
            this.layoutMode = layoutMode;
            this.adjustOnNextUpdateControl = adjustOnNextUpdateControl;
        }
    }
}
