/*
 * View for PolarityElement whose change callbacks are empty, so polarity changes need no work on
 * the view side.
 */
namespace Flows
{
	public class PolarityNoOpLayer : global::Factories.LayerObserver
	{
		public PolarityNoOpLayer(global::Flows.PolarityElement element) : base(element)
		{
		}

		public void ApplyChange(global::Model.Hint value)
		{
		}

		public void RevertChange(global::Model.Hint value)
		{
		}
	}
}
