/*
 * Base node that turns each visual change into a queued Visual model update plus a scheduled
 * refresh.
 */
using System;

namespace Nodes
{
	public abstract class NodeBase : App.Elements.PlotElement, Hosting.IExperimentHost<Simulation.Qualeto.Experiments.ExperimentWriter>
	{
		public NodeBase (string name) : base (name)
		{
		}

		protected override void OnVisuallyChanged (EventArgs e)
		{
			base.OnVisuallyChanged (e);
			QueueModelUpdate (ConnectedNode.ModelChange.Visual);
			ScheduleRefresh ();
		}

		/// Returns an empty string instead of null.
		private static string EmptyIfNull(string txt)
		{
			if (txt == null) {
				return "";
			} else {
				return txt;
			}
		}

		/// Strips the namespace prefix from the text.
		private string TrimNamespace(string txt)
		{
			var content = this.Content as ShapeParameters.SizedItem;
			if (content != null) {
				// With namespace "A.B" the prefix is "A.B.", so "A.B.Flow" becomes "Flow"; other
				// text, or content that is not a SizedItem, comes back unchanged.
				string ns = content.Design.NameSpace + ".";
				if (txt.StartsWith (ns)) {
					return txt.Substring (ns.Length);
				} else {
					return txt;
				}
			} else {
				return txt;
			}
		}

	}
}
