/*
 * Base for editors drawn on a canvas overlay; when its canvas is sized it switches to high quality
 * and then calls InitializeOnce.
 */
using System;

using Abstractions;
using App.Overlays;
using App.Tree;

using Simulation.Qualeto.Experiments;

namespace SfmNodes
{
	public abstract class EditorBase : CanvasOverlayBase, BitmapConverter<ExperimentWriter>
	{
		public EditorBase(string name)
			: base(name)
		{
		}

		protected override void OnCanvasSized(EventArgs e)
		{
			base.OnCanvasSized(e);
			SetQuality(Quality.High);
			InitializeOnce();
		}
	}
}
