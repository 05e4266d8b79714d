using System;

namespace ConnectorDragging
{
    /// <summary>
    /// The end of a connector that is dragged over the page. It has an area, takes a tag when
    /// both agree, and raises events when it is attached, moved and detached.
    /// </summary>
    public interface Cursor
    {
        App.Contracts.Matcher GetArea();

        bool Accepts(Tag tag);

        void Link(Tag tag);

        void AddAttachedHandler(EventHandler<EventArgs> handler);

        void RemoveAttachedHandler(EventHandler<EventArgs> handler);

        void AddMovedHandler(EventHandler<EventArgs> handler);

        void RemoveMovedHandler(EventHandler<EventArgs> handler);

        void AddDetachedHandler(EventHandler<EventArgs> handler);

        void RemoveDetachedHandler(EventHandler<EventArgs> handler);
    }
}
