using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace RenreNex.UI.Parameters
{
	public partial class FlowParameterGridView
	{
		/// <summary>
		/// The grid lets go of the old flow before the change is reported.
		/// </summary>
		protected virtual void OnFlowChanging(EventArgs e)
		{
			if (this.flowList != null)
			{
				this.flowList.ItemChanged -= this.FlowItemChanged;
				this.flowList.ItemMoved -= this.FlowItemChanged;
				this.flowList.ListChanged -= this.FlowListChanged;
				for (int i = 0; i < this.flowList.Count; i++)
				{
					this.UnsubscribeParameter(this.flowList[i]);
				}
			}
			var handler = this.flowChanging;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// The rows show the parameters of the new flow, or none, before the change is reported.
		/// </summary>
		protected virtual void OnFlowChanged(EventArgs e)
		{
			if (this.flowList != null)
			{
				this.flowList.ItemChanged += this.FlowItemChanged;
				this.flowList.ItemMoved += this.FlowItemChanged;
				this.flowList.ListChanged += this.FlowListChanged;
				for (int i = 0; i < this.flowList.Count; i++)
				{
					this.SubscribeParameter(this.flowList[i]);
				}
				this.UpdateRows();
			}
			else
			{
				this.flowViewItems = new List<ParameterRow>();
                grid.ItemsSource = this.flowViewItems;
				this.DoSelectedIndex(-1);
				this.UpdateMaxIndex();
			}
			var handler = this.flowChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
