using System;
using System.Collections.Generic;

namespace Domain
{
	/// <summary>
	/// The ordered parameters of a flow; moving one reports the two indices concerned.
	/// </summary>
	public class FlowParameterList
	{
		private readonly List<IChartElement> parameters = new List<IChartElement>();
		private bool loaded;

		public event EventHandler<App.CldArrowDefinition> ParameterMoved;

		/// <summary>
		/// Raised when the list has been loaded with other parameters.
		/// </summary>
		public event EventHandler Loaded;

		public int Count
		{
			get { return parameters.Count; }
		}

		public IChartElement GetParameter(int index)
		{
			return parameters[index];
		}

		/// <summary>
		/// Whether the parameters have been read.
		/// </summary>
		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>
		/// Replaces the parameters with the given ones, in order.
		/// </summary>
		public void Load(IEnumerable<IChartElement> items)
		{
			parameters.Clear();
			parameters.AddRange(items);
			loaded = true;
			Loaded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Moves a parameter to another index, shifting those between.
		/// </summary>
		public void MoveParameter(int oldIndex, int newIndex)
		{
			IChartElement parameter = parameters[oldIndex];
			parameters.RemoveAt(oldIndex);
			parameters.Insert(newIndex, parameter);
			if (ParameterMoved != null)
			{
				ParameterMoved(this, new App.CldArrowDefinition(newIndex, oldIndex));
			}
		}
	}

	/// <summary>
	/// The arguments of an event about a parameter.
	/// </summary>
	public class ParameterEventArgs : EventArgs
	{
	}

	/// <summary>
	/// The arguments of an event about a parameter, carrying the parameter.
	/// </summary>
	public class ParameterEventArgsWrapper : ParameterEventArgs
	{
		private readonly object data;

		public ParameterEventArgsWrapper(object data)
		{
			this.data = data;
		}

		public object GetData()
		{
			return data;
		}
	}
}
