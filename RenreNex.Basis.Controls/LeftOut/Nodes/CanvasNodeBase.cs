/*
 * Base classes for diagram nodes that place an overlay control on a canvas over the node. Overlays
 * are added when the node is shown and removed when it is hidden or its visual changes. They are
 * removed and then re-added on size changes and on every diagram layout change, which the
 * constructor subscribes to. Show and hide skip overlay work while the node is loading.
 * ArrangeOverlay fits the overlay into the node's rectangle, and OverlayHost supplies disposable
 * objects that put an overlay on a canvas and take it off again on disposal.
 */
namespace Nodes
{
	public abstract class CanvasNodeBase : global::Core.ModelBase
	{
		/// <summary>
		/// Subscribes through the F# event interface, so each diagram layout change calls
		/// OnDiagramLayoutChanged.
		/// </summary>
		public CanvasNodeBase(string name) : base(name)
		{
			((Microsoft.FSharp.Control.IDelegateEvent<System.EventHandler<System.EventArgs>>)Diagram().LayoutChanged()).AddHandler(new System.EventHandler<System.EventArgs>(this.OnDiagramLayoutChanged));
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		protected global::Avalonia.Controls.Panel OverlayPanel() => overlayPanel;
		protected virtual void OnActivated(System.EventArgs e)
		{
		}
		
		protected virtual void OnDeactivated(System.EventArgs e)
		{
		}
		
		protected void ResetOverlays()
		{
			RemoveOverlays();
			AddOverlays();
		}
		
		public override void OnShowed(System.EventArgs e)
		{
			base.OnShowed(e);
			
			if (!base.IsLoading())
			{
				AddOverlays();
			}
		}
		
		public override void OnHidden(System.EventArgs e)
		{
			base.OnHidden(e);
			
			if (!base.IsLoading())
			{
				RemoveOverlays();
			}
		}
		
		public override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			// A size change removes the overlays first and then adds them again.
			ResetOverlays();
		}
		
		public override void OnVisualChanged(System.EventArgs e)
		{
			base.OnVisualChanged(e);
			RemoveOverlays();
		}
		
		private void OnDiagramLayoutChanged(object sender, System.EventArgs e)
		{
			ResetOverlays();
		}
		
		protected override void ArrangeOverlay(global::Layout.RectangleMember member)
		{
			base.ArrangeOverlay(member);
			
			// Nothing is arranged until an overlay panel exists.
			if (overlayPanel != null)
			{
				// The overlay starts 7 units below the node top but never below its bottom, so the
				// height is never negative: top 10 and bottom 50 give top 17 and height 33; top 10
				// and bottom 14 give top 14 and height 0.
				double top = System.Math.Min(NodeTop() + 7, NodeBottom());
				double height = NodeBottom() - top;
				global::Avalonia.Controls.Canvas.SetLeft(overlay, NodeLeft());
				global::Avalonia.Controls.Canvas.SetTop(overlay, top);
				overlay.Width = NodeWidth();
				overlay.Height = height;
			}
		}
		
		public override void OnCommitted(System.EventArgs e)
		{
			base.OnCommitted(e);
			// Committing redraws the whole diagram, not just this node.
			Diagram().Invalidate();
		}
		
		protected class OverlayHost : global::Elements.ElementView.OverlayHostBase
		{
			public OverlayHost(global::Nodes.CanvasNodeBase node) : base(node)
			{
				this.node = node;
			}
			
			/// <summary>
			/// Each factory returns a disposable that owns one overlay on the given canvas;
			/// disposing it removes that overlay again.
			/// </summary>
			private System.IDisposable CreateStartOverlay(global::Avalonia.Controls.Canvas canvas) => new global::Nodes.CanvasNodeBase.OverlayHost.StartOverlay(node, canvas);
			private System.IDisposable CreateEndOverlay(global::Avalonia.Controls.Canvas canvas) => new global::Nodes.CanvasNodeBase.OverlayHost.EndOverlay(node, canvas);
			private System.IDisposable CreateAlternateEndOverlay(global::Avalonia.Controls.Canvas canvas) => new global::Nodes.CanvasNodeBase.OverlayHost.EndOverlay(node, canvas);
			
			private readonly global::Nodes.CanvasNodeBase node;
			
			private class StartOverlay : System.IDisposable
			{
				public StartOverlay(global::Nodes.CanvasNodeBase node, global::Avalonia.Controls.Canvas canvas)
				{
					this.node = node;
					this.canvas = canvas;
					// The overlay goes onto the canvas only when CreateOverlay returns one;
					// Dispose checks the same field, so a null overlay makes both steps do
					// nothing.
					overlay = CreateOverlay(node);
					
					if (overlay != null)
					{
						canvas.Children.Add(overlay);
					}
				}
				
				public void Dispose()
				{
					if (overlay != null)
					{
						canvas.Children.Remove(overlay);
					}
				}
				
				private readonly global::Nodes.CanvasNodeBase node;
				private readonly global::Avalonia.Controls.Canvas canvas;
				private readonly global::Avalonia.Controls.Control overlay;
			}
			
			private class EndOverlay : System.IDisposable
			{
				public EndOverlay(global::Nodes.CanvasNodeBase node, global::Avalonia.Controls.Canvas canvas)
				{
					this.node = node;
					this.canvas = canvas;
					overlay = CreateOverlay(node);
					
					if (overlay != null)
					{
						canvas.Children.Add(overlay);
					}
				}
				
				public void Dispose()
				{
					if (overlay != null)
					{
						canvas.Children.Remove(overlay);
					}
				}
				
				private readonly global::Nodes.CanvasNodeBase node;
				private readonly global::Avalonia.Controls.Canvas canvas;
				private readonly global::Avalonia.Controls.Control overlay;
			}
		}
		
		private global::Avalonia.Controls.Panel overlayPanel;
		private global::Avalonia.Controls.Control overlay;
	}
	
	public abstract class ExperimentNodeBase : global::Nodes.CanvasNodeBase, global::Providers.IProvider<global::Simulation.Qualeto.Experiments.ExperimentWriter>
	{
		public ExperimentNodeBase(string name) : base(name)
		{
		}
		
		protected override void OnDeactivated(System.EventArgs e)
		{
			base.OnDeactivated(e);
			// Leaving the node returns interaction to the default mode, then refreshes the view so
			// the mode change is shown.
			SetInteractionMode(global::Layout.InteractionMode.Default);
			RefreshView();
		}
		
		private static string NullToEmpty(string text)
		{
			if (text == null)
			{
				return "";
			}
			
			return text;
		}
	}
}
