using System;
using Avalonia.Controls;

using Collections;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// The control of a diagram page's elements: an element enters the page by ImportElement and
	/// leaves it by DeportElement, and the design actions on them are kept in its history.
	/// </summary>
	public class DesignPage : UserControl
	{
		private readonly DiagramPage page;
		private readonly DesignActionHistory designHistory = new DesignActionHistory();

		public DesignPage(DiagramPage page)
		{
			this.page = page;
		}

		/// <summary>
		/// The page of the elements.
		/// </summary>
		public DiagramPage Page
		{
			get
			{
				return page;
			}
		}

		/// <summary>
		/// The design actions on the elements.
		/// </summary>
		public DesignActionHistory DesignHistory
		{
			get
			{
				return designHistory;
			}
		}

		/// <summary>
		/// Brings the element into the page.
		/// </summary>
		public void ImportElement(DiagramList item)
		{
			OnElementImport(item);
		}

		/// <summary>
		/// Takes the element out of the page.
		/// </summary>
		public void DeportElement(DiagramList item)
		{
			OnElementDeport(item);
		}

		/// <summary>
		/// Reimplement this to follow an element that enters the page.
		/// </summary>
		protected virtual void OnElementImport(DiagramList item)
		{
		}

		/// <summary>
		/// Reimplement this to follow an element that leaves the page.
		/// </summary>
		protected virtual void OnElementDeport(DiagramList item)
		{
		}
	}

	/// <summary>
	/// The design action in progress on a page, if any.
	/// </summary>
	public class DesignActionHistory
	{
		public DesignAction Current { get; set; }
	}

	/// <summary>
	/// An action of the design of a page: run when it starts, completed when it ends.
	/// </summary>
	public abstract class DesignAction
	{
		public abstract void Run();

		public virtual void Complete()
		{
		}
	}

	/// <summary>
	/// An element attached to the page: running the action confirms the element as the page's.
	/// </summary>
	public class AttachedElementAction : DesignAction
	{
		private readonly DiagramList item;

		public AttachedElementAction(DiagramList item)
		{
			this.item = item;
		}

		public override void Run()
		{
			item.IsConfirmed = true;
		}
	}
}
