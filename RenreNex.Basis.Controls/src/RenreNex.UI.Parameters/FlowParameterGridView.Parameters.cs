using System;
using System.Collections.Generic;

using App;
using Domain;

namespace RenreNex.UI.Parameters
{
    public partial class FlowParameterGridView
    {
        private CodeEventCollector collector;

        /// <summary>
        /// The edits made in the grid (a flag set, a row moved) are collected with what undoes
        /// them.
        /// </summary>
        public void SetEventCollector(CodeEventCollector value)
        {
            collector = value;
        }

        /// <summary>
        /// Ends the edit of the current cell; the edits collected are kept.
        /// </summary>
        public void FinishEditing()
        {
            dataGrid.CommitEdit();
            if (collector != null)
            {
                collector.AcceptChanges();
            }
        }

        private void CollectFlagEdit(object sender, AxisArgs e)
        {
            IChartElement parameter = (IChartElement)sender;
            if (collector != null)
            {
                collector.Record(() => parameter.Dirty = !parameter.Dirty);
            }
        }

        private void CollectMove(object sender, CldArrowDefinition e)
        {
            FlowParameterList list = (FlowParameterList)sender;
            if (collector != null)
            {
                collector.Record(() => list.MoveParameter(e.First(), e.Second()));
            }
        }

        /// <summary>
        /// The rows show the parameters a list has been loaded with.
        /// </summary>
        private void HandleParametersLoaded(object sender, EventArgs e)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                this.DetachParameter(parameters.GetParameter(i));
                this.AttachParameter(parameters.GetParameter(i));
                parameters.GetParameter(i).AxisMoved -= this.CollectFlagEdit;
                parameters.GetParameter(i).AxisMoved += this.CollectFlagEdit;
            }
            this.RefreshRows();
        }

        /// <summary>
        /// The grid lets go of the old parameters before the change is reported.
        /// </summary>
        protected virtual void OnParametersChanging(EventArgs e)
        {
            if (parameters != null)
            {
                parameters.ParameterMoved -= this.HandleParameterEvent;
                parameters.ParameterMoved -= this.CollectMove;
                parameters.Loaded -= this.HandleParametersLoaded;
                for (int i = 0; i < parameters.Count; i++)
                {
                    this.DetachParameter(parameters.GetParameter(i));
                    parameters.GetParameter(i).AxisMoved -= this.CollectFlagEdit;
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
                parameters.ParameterMoved += this.CollectMove;
                parameters.Loaded += this.HandleParametersLoaded;
                for (int i = 0; i < parameters.Count; i++)
                {
                    this.AttachParameter(parameters.GetParameter(i));
                    parameters.GetParameter(i).AxisMoved += this.CollectFlagEdit;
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
