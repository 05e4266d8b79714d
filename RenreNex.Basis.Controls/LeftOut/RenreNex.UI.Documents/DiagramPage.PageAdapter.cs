/*
 * Declares a diagram type whose nested page adapter passes the page to PageBase and also keeps it
 * in a field.
 */
namespace RenreNex.UI.Documents
{
    public class DiagramPage : global::Contexts.DiagramBase
    {
        protected class PageAdapter : global::Contexts.PageBase
        {
            private readonly DiagramPage page;

            public PageAdapter(DiagramPage page)
                : base(page)
            {
                this.page = page;
            }
        }
    }
}
