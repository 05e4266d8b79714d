/*
 * Domain collection that writes a log record for clearing, begin-update, insertion, replacement
 * and removal before passing each event to the base handler. A record is built only when the
 * sink's CanLog() returns true, so nothing is formatted while logging is off. Insert, replace and
 * remove records come from LogFormatter, which receives the collection cast to ObservableList, the
 * sink and the event arguments.
 */
using System;

namespace SubDomains
{
    public class SubDomainGroup : global::Domains.DomainCollection
    {
        /// <summary>
        /// Set by the constructor and used without a null check, so a null sink makes every handler
        /// throw.
        /// </summary>
        private readonly global::D.ILogSink sink;

        public SubDomainGroup(global::Domains.SubDomainFactoryBase factory, global::D.ILogSink sink)
            : base(factory)
        {
            this.sink = sink;
        }

        protected override void OnClearing(EventArgs e)
        {
            if (sink.CanLog())
            {
                // Logged before base.OnClearing, so the record comes ahead of anything the base
                // does.
                sink.WriteRecord(new global::f.LogMessage("Clearing the subdomains"));
            }

            base.OnClearing(e);
        }

        protected override void OnBeginUpdate(EventArgs e)
        {
            if (sink.CanLog())
            {
                sink.WriteRecord(new global::f.LogMessage("Deactivating the subdomains"));
            }

            base.OnBeginUpdate(e);
        }

        protected override void OnItemInserted(global::Contexts.ItemInsertedArgs e)
        {
            if (sink.CanLog())
            {
                sink.WriteRecord(global::f.LogFormatter.A((global::Observable.ObservableList)this, sink, e));
            }

            base.OnItemInserted(e);
        }

        protected override void OnItemReplaced(global::Contexts.ItemInsertedArgs e)
        {
            if (sink.CanLog())
            {
                // Replacement uses LogFormatter.a, while insertion and removal use LogFormatter.A.
                sink.WriteRecord(global::f.LogFormatter.a((global::Observable.ObservableList)this, sink, e));
            }

            base.OnItemReplaced(e);
        }

        protected override void OnItemRemoved(global::Contexts.ItemRemovedArgs e)
        {
            if (sink.CanLog())
            {
                sink.WriteRecord(global::f.LogFormatter.A((global::Observable.ObservableList)this, sink, e));
            }

            base.OnItemRemoved(e);
        }
    }
}
