using System;
using Collections;

namespace Diagrams.Parameters
{
	/// <summary>
	/// An edited style with a plot template. Its changes of parameters are recorded while
	/// recording is on; updates and suspensions nest.
	/// </summary>
	public abstract class EditableStyle
	{
		private PlotTemplate template;
		private bool recordingEnabled = true;
		private int updating;
		private int suspended;

		public PlotTemplate GetTemplate()
		{
			return template;
		}

		public void SetTemplate(PlotTemplate value)
		{
			template = value;
		}

		public bool IsRecordingEnabled()
		{
			return recordingEnabled && suspended == 0;
		}

		public bool IsUpdating()
		{
			return updating > 0;
		}

		public void BeginUpdate()
		{
			updating++;
		}

		public void EndUpdate()
		{
			updating--;
		}

		public void Suspend()
		{
			suspended++;
		}

		public void Resume()
		{
			suspended--;
		}

		protected internal virtual void OnParameterAdded(IBindingSource source, int index)
		{
		}

		protected internal virtual void OnParameterRemoved(IBindingSource source, int index)
		{
		}

		protected internal virtual void OnParameterMoved(IBindingSource source, int oldIndex, int newIndex)
		{
		}

		protected internal virtual void OnParametersChanged(EventArgs e)
		{
		}
	}
}
