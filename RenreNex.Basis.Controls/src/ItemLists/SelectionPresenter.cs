using System;
using Avalonia.Controls;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace ItemLists
{
	/// <summary>
	/// Presents a list of items as the tabs of a tab control: the selected item, its status text,
	/// and the events of the selected item passed on under the presenter's own senders.
	/// </summary>
	public class SelectionPresenter
	{
		internal TabControl it;
		internal FSharpRef<string> iu = new FSharpRef<string>(string.Empty);
		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> iv = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
		internal object iw;
		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> jc = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> jd = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> je = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> jf = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> jg = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
		internal object jh;
		internal FSharpRef<FSharpOption<ListItem>> jm = new FSharpRef<FSharpOption<ListItem>>(null);
		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> selectionEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

		public SelectionPresenter(TabControl tabs)
		{
			this.it = tabs;
			this.iw = this;
			this.jh = this;
		}

		/// <summary>
		/// Gets the event raised when another item is selected.
		/// </summary>
		public IEvent<EventHandler<EventArgs>, EventArgs> SelectionChanged
		{
			get { return selectionEvent.Publish; }
		}

		/// <summary>
		/// Sets the selected item, or None.
		/// </summary>
		public void SetSelected(FSharpOption<ListItem> selected)
		{
			if (!Equals(this.jm.contents, selected))
			{
				this.jm.contents = selected;
				this.selectionEvent.Trigger(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Attaches an item that joins the list.
		/// </summary>
		public void Attach(ListItem item)
		{
		}

		/// <summary>
		/// Detaches an item that leaves the list; a detached selected item is no longer selected.
		/// </summary>
		public void Detach(ListItem item)
		{
			if (this.jm.contents != null && Equals(this.jm.contents.Value, item))
			{
				this.SetSelected((FSharpOption<ListItem>)null);
			}
		}
	}
}
