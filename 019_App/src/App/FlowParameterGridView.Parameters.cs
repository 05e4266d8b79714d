using System;
using System.Collections.Generic;

using App;
using Domain;

namespace RenreNex.UI.Parameters
{
    public partial class FlowParameterGridView
    {
        /// <summary>
        /// The grid lets go of the old parameters before the change is reported.
        /// </summary>
        protected virtual void OnParametersChanging(EventArgs e)
        {
            if (parameters != null)
            {
                parameters.ParameterMoved -= this.HandleParameterEvent;
                for (int i = 0; i < parameters.Count; i++)
                {
                    this.DetachParameter(parameters.GetParameter(i));
                }
            }
            if (SelectionCommitting != null)
            {
                SelectionCommitting(this, e);
            }
        }

        /// <summary>
        /// The rows show the new parameters, or none, before the change is reported.
        /// </summary>
        protected virtual void OnParametersChanged(EventArgs e)
        {
            if (parameters != null)
            {
                parameters.ParameterMoved += this.HandleParameterEvent;
                for (int i = 0; i < parameters.Count; i++)
                {
                    this.AttachParameter(parameters.GetParameter(i));
                }
                this.RefreshRows();
            }
            else
            {
                rows = new List<ParameterRow>();
                dataGrid.ItemsSource = rows;
                this.SelectRow(-1);
                this.UpdateMaxIndex();
            }
            if (SelectionCommitted != null)
            {
                SelectionCommitted(this, e);
            }
        }
    }
}
