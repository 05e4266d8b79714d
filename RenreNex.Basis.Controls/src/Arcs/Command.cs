namespace Arcs
{
    /// <summary>
    /// The view of an arc: it follows the changes of the arc's members.
    /// </summary>
    public class Command : Factories.LayerObserver
    {
        public Command(ArcSegment arc)
            : base(arc)
        {
        }

        /// <summary>
        /// Called before a member of the arc changes.
        /// </summary>
        public void Execute(Anchor member)
        {
        }

        /// <summary>
        /// Called after a member of the arc has changed.
        /// </summary>
        public void Undo(Anchor member)
        {
        }
    }
}
