/*
 * TemplateChange has two constructors: one records an old template and sets hasOldValue, the other
 * a new one and sets hasNewValue; argument order picks which.
 */
using App.Adapters;

namespace Flows
{
	public partial class PlotLayerTracker
	{
		private partial class TemplateChange
		{
			private TemplateKey oldValue;
			private TemplateKey newValue;

			public TemplateChange(TemplateKey value, PlotLayerTracker tracker)
			{
				this.tracker = tracker;
				hasOldValue = true;
				oldValue = value;
			}

			public TemplateChange(PlotLayerTracker tracker, TemplateKey value)
			{
				this.tracker = tracker;
				hasNewValue = true;
				newValue = value;
			}
		}
	}
}
