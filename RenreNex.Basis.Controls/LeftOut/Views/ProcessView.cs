/*
 * A process view whose first and second ports are read from CF() slots 0 and 1.
 */
namespace Views
{
    /// <summary>
    /// The view that represents a process.
    /// </summary>
    public class ProcessView : global::Elements.ProcessElement
    {
        public ProcessView(string name) : base(name) {
        }

        public override global::Tracking.O FirstPort
        {
            get
            {
                return (global::Tracking.O)((global::a.FlowStorage)this).CF()[0];
            }
        }

        /// <summary>
        /// The cast throws unless slot 1 holds a Tracking.ie.
        /// </summary>
        public override global::Tracking.ie SecondPort
        {
            get
            {
                return (global::Tracking.ie)((global::a.FlowStorage)this).CF()[1];
            }
        }
    }
}
