/*
 * Builds one Save button and one Open button when the class is first used, exposing each through
 * two read-only fields that hold the same instance.
 */
using System.Windows.Controls;

using Microsoft.FSharp.Core;

namespace App.Commands
{
    internal static class ToolbarButtons
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::Microsoft.FSharp.Core.CompiledName("SaveButton")]
        internal static readonly global::System.Windows.Controls.Button SaveButton;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Windows.Controls.Button SaveButtonControl;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::Microsoft.FSharp.Core.CompiledName("OpenButton")]
        internal static readonly global::System.Windows.Controls.Button OpenButton;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Windows.Controls.Button OpenButtonControl;

        /// <summary>
        /// Runs once, on whichever thread first touches the class; WPF controls need an STA thread,
        /// so that first access should come from the UI thread.
        /// </summary>
        static ToolbarButtons()
        {
            SaveButtonControl = new global::System.Windows.Controls.Button();
            SaveButtonControl.Content = "Save";
            // Both fields share one instance, so a change made through either shows in the other.
            SaveButton = SaveButtonControl;
            OpenButtonControl = new global::System.Windows.Controls.Button();
            OpenButtonControl.Content = "Open";
            OpenButton = OpenButtonControl;
        }
    }
}
