using System;
using System.Collections.Generic;
using Domain;

namespace RenreNex.UI.Parameters
{
	/// <summary>
	/// The flows of a side of a stock as a flow grid edits them: their order, and whether each runs
	/// both ways. The edits reach the source when applied; reverted, the flows are as the source
	/// holds them again.
	/// </summary>
	public class EditableFlowList : FlowParameterList
	{
		private IList<IChartElement> source;
		private readonly Dictionary<IChartElement, bool> appliedDirty = new Dictionary<IChartElement, bool>();
		private EventHandler changed;

		public EditableFlowList()
		{
			ParameterMoved += (sender, e) => OnChanged();
		}

		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}

		public IList<IChartElement> GetSource()
		{
			return source;
		}

		/// <summary>
		/// Edits the flows of another source, or none.
		/// </summary>
		public void SetSource(IList<IChartElement> value)
		{
			foreach (IChartElement flow in appliedDirty.Keys)
			{
				flow.AxisMoved -= OnFlowChanged;
			}
			appliedDirty.Clear();
			source = value;
			if (source != null)
			{
				foreach (IChartElement flow in source)
				{
					appliedDirty[flow] = flow.Dirty;
					flow.AxisMoved += OnFlowChanged;
				}
			}
			Load(source == null ? new IChartElement[0] : (IEnumerable<IChartElement>)source);
			OnChanged();
		}

		/// <summary>
		/// Whether the order or a flag differs from the source's.
		/// </summary>
		public bool IsModified()
		{
			if (source == null)
			{
				return false;
			}
			for (int i = 0; i < Count; i++)
			{
				IChartElement flow = GetParameter(i);
				if (source[i] != flow || appliedDirty[flow] != flow.Dirty)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The source takes the order and the flags of the list.
		/// </summary>
		public void Apply()
		{
			source.Clear();
			for (int i = 0; i < Count; i++)
			{
				IChartElement flow = GetParameter(i);
				source.Add(flow);
				appliedDirty[flow] = flow.Dirty;
			}
			OnChanged();
		}

		/// <summary>
		/// The flows take back the flags they had, in the order of the source.
		/// </summary>
		public void Revert()
		{
			foreach (KeyValuePair<IChartElement, bool> entry in new List<KeyValuePair<IChartElement, bool>>(appliedDirty))
			{
				entry.Key.Dirty = entry.Value;
			}
			Load(source);
			OnChanged();
		}

		private void OnFlowChanged(object sender, AxisArgs e)
		{
			OnChanged();
		}

		private void OnChanged()
		{
			changed?.Invoke(this, EventArgs.Empty);
		}
	}
}
