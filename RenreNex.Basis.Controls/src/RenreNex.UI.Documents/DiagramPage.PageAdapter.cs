/*
 * A page component nested in DiagramPage keeps a typed reference to its owning page.
 */
namespace RenreNex.UI.Documents {

public partial class DiagramPage: PageSelector {

		protected partial class PageAdapter: global::Graphs.PageComponent {

			private readonly DiagramPage page;

			public PageAdapter(DiagramPage owner):
				base(owner) {

				page = owner;
			}

		}

}

}
