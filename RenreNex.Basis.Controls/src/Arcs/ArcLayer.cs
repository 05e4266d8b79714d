namespace Arcs
{
    using System;
    using Model;
    using Factories;
    using Flows;
    using App.Layout;

    /// <summary>
    /// It represents a drawing pad of a diagram arc.
    /// </summary>
    public class ArcLayer : ShapeLayer2
    {

        // Constructors

        public ArcLayer(ArcSegment h)
            : base(h)
        {
        }

        // Event handlers

        /// <summary>
        /// It is raised before changing the arc.
        /// </summary>
        /// <param name="event">It specifies the event arguments.</param>
        public void ActivateLayer(Anchor @event)
        {
            if (base.HasListeners() && !this.suppressed)
            {
                if (@event == Anchor.A)
                {
                    this.DispatchChange(new ArcLayerEntry(this.HasListeners().GetClockwise(), this));
                    return;
                }
                throw new ArgumentException("Invalid arc layer member: " + @event.ToString());
            }
        }

        /// <summary>
        /// It is raised after changing the arc.
        /// </summary>
        /// <param name="event">It specifies the event arguments.</param>
        public void DeactivateLayer(Anchor @event)
        {
            if (base.HasListeners() && !this.suppressed)
            {
                if (@event == Anchor.A)
                {
                    this.DispatchChange(new ArcLayerEntry(this, this.HasListeners().GetClockwise()));
                    return;
                }
                throw new ArgumentException("Invalid arc layer member: " + @event.ToString());
            }
        }

        // Private data conversion methods

        protected new ArcSegment HasListeners()
        {
            return (ArcSegment)this.element;
        }

        // Private classes

        /// <summary>
        /// It represents a reversible action for changing properties of a diagram arc.
        /// </summary>
        protected class ArcLayerEntry : UndoableCommand
        {

            // Fields

            private ArcLayer layer;
            private bool hasBefore;
            private bool before;
            private bool hasAfter;
            private bool after;

            // Constructors

            public ArcLayerEntry(bool j, ArcLayer k)
            {

                this.layer = k;
                this.hasBefore = true;
                this.before = j;
            }

            public ArcLayerEntry(ArcLayer j, bool k)
            {

                this.layer = j;
                this.hasAfter = true;
                this.after = k;
            }


            // Methods

            public override void Begin()
            {
                base.Begin();

                // apply the value
                if (this.hasBefore)
                {
                    this.layer.suppressed = true;
                    this.layer.HasListeners().SetBordered(this.before);
                    this.layer.suppressed = false;
                }
            }

            public override void End()
            {
                base.End();

                // apply the value
                if (this.hasAfter)
                {
                    this.layer.suppressed = true;
                    this.layer.HasListeners().SetBordered(this.after);
                    this.layer.suppressed = false;
                }
            }

            public override bool IsSameAs(ChangeRecord j)
            {

                ArcLayerEntry k = j as ArcLayerEntry;
                return ((k != null) && (!this.hasAfter) && (k.layer == this.layer));

            }

            public override void CopyFrom(ChangeRecord j)
            {

                ArcLayerEntry k = (ArcLayerEntry)j;

                this.hasAfter = k.hasAfter;
                this.after = k.after;

            }


            public override bool IsComplete()
            {
                return (this.hasBefore && this.hasAfter) && (this.before == this.after);
            }
        }

    }
}
