using System;

using App;
using Collections;
using Modifications;
using Panels;
using RenreNex.Sheets;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// This is the document page that represents a diagram.
	/// </summary>
	public partial class DiagramPage : PageSelector
	{
		protected partial class MyElementsControl : DesignPage
		{
			public MyElementsControl (DiagramPage page)
				:base(page)
			{
				owner = page;
			}

			/// <summary>
			/// Runs when an element leaves the page; the open design action is completed and
			/// cleared so later edits start a fresh record.
			/// </summary>
			protected override void OnElementDeport (DiagramList item)
			{
				base.OnElementDeport (item);

				owner.OnActivate (System.EventArgs.Empty);
				// The departed element no longer provides the property sheet, so the provider is
				// cleared.
				owner.SetPropertySheetProvider (null);

				DesignActionHistory p = owner.ElementsView.DesignHistory;
				if (p.Current != null) {
					p.Current.Complete ();
					p.Current = null;
				}
			}

			/// <summary>
			/// Runs when an element enters the page; a new attached-element action is recorded and
			/// run only for a non-null item.
			/// </summary>
			protected override void OnElementImport (DiagramList item)
			{
				base.OnElementImport (item);

				// Stored before the imported event is raised so handlers can read it.
				owner.importedItem = item;
				owner.OnElementImported (System.EventArgs.Empty);
				owner.SetPropertySheetProvider ((object)item as IPropertySheetProvider);
				if (item != null) {
					DesignActionHistory p = owner.ElementsView.DesignHistory;
					p.Current = new AttachedElementAction (item);
					p.Current.Run ();
				}
			}
		}
	}
}
