using App.Diagrams.Links;
using Microsoft.FSharp.Control;

namespace ShapeRendering.NodeViews
{
	/// <summary>
	/// The view that puts a node on the canvas.
	/// </summary>
	public class ViewAdapterBase : ViewHandle
	{
		public ViewAdapterBase(object node) : base(node)
		{
		}
	}

	/// <summary>
	/// The core view of a node.
	/// </summary>
	public interface IViewCore
	{
	}

	/// <summary>
	/// Where a view is shown: it tells when the view is shown on the canvas and when it is taken
	/// off.
	/// </summary>
	public class ViewSource
	{
		private readonly FSharpEvent<System.EventHandler, System.EventArgs> shown = new FSharpEvent<System.EventHandler, System.EventArgs>();
		private readonly FSharpEvent<System.EventHandler, System.EventArgs> hidden = new FSharpEvent<System.EventHandler, System.EventArgs>();

		/// <summary>
		/// Raised when the view is shown.
		/// </summary>
		public IDelegateEvent<System.EventHandler> B()
		{
			return shown.Publish;
		}

		/// <summary>
		/// Raised when the view is taken off.
		/// </summary>
		public IDelegateEvent<System.EventHandler> b()
		{
			return hidden.Publish;
		}

		public void Show(object view)
		{
			shown.Trigger(view, System.EventArgs.Empty);
		}

		public void Hide(object view)
		{
			hidden.Trigger(view, System.EventArgs.Empty);
		}
	}
}
