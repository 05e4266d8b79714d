using System;

namespace ConnectorDragging
{
    /// <summary>
    /// The end of a connector that is dragged over the page. It has an area, takes a tag when
    /// both agree, and raises events when it is attached, moved and detached.
    /// </summary>
    public interface Cursor
    {
        App.Contracts.Matcher A();

        bool Accepts(Tag tag);

        void Link(Tag tag);

        void A(EventHandler<EventArgs> handler);

        void a(EventHandler<EventArgs> handler);

        void B(EventHandler<EventArgs> handler);

        void b(EventHandler<EventArgs> handler);

        void C(EventHandler<EventArgs> handler);

        void c(EventHandler<EventArgs> handler);
    }
}
