using System;
using App.Layout;

namespace Flows
{
    /// <summary>
    /// Represents an item that displays the assignment of a value to a name.
    /// </summary>
    public abstract class AssignmentStatement : Banner
    {

        /// <summary>
        /// Returns the name that is assigned.
        /// </summary>
        protected abstract String GetName();

        /// <summary>
        /// Returns the value that is assigned.
        /// </summary>
        protected abstract String GetValue();
        
        /// <summary>
        /// Returns the name used in the display text.
        /// </summary>
        protected virtual string GetOwnerTree()
        {
            // ComputeDisplayText uses this hook. By default it gives the plain name.
            return this.GetName();
        }

        /// <summary>
        /// Returns the value used in the display text.
        /// </summary>
        protected virtual string ValueText()
        {
            // ComputeDisplayText uses this hook. By default it gives the plain value.
            return this.GetValue();
        }

        /// <summary>
        /// Refreshes the text.
        /// </summary>
        protected virtual void RaiseExpansionChanged(EventArgs q)
        {
            // Any expansion change rebuilds the whole text.
            this.OnRefreshed();
        }

        /// <summary>
        /// Refreshes the text.
        /// </summary>
        protected virtual void RaiseVisibilityChanged(EventArgs q)
        {
            // Any visibility change rebuilds the whole text.
            this.OnRefreshed();
        }


        /// <summary>
        /// Sets the text of the assignment.
        /// </summary>
        protected override void OnRefreshed()
        {
            // The text is built from GetName and GetValue. For example, name "x" and value "5"
            // give "x = 5;".
            this.Text = this.GetName() + " = " + this.GetValue() + ";";
        }

        /// <summary>
        /// Returns the display text of the assignment.
        /// </summary>
        protected override string ComputeDisplayText()
        {
            // This is built from the overridable hooks. For example, "rate" and "0.5" give "rate =
            // 0.5;".
            return this.GetOwnerTree() + " = " + this.ValueText() + ";";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignmentStatement" /> class.
        /// </summary>
        protected AssignmentStatement()
        {
        }
    }
}
