/*
 * Event data carrying the experiment context before and after a change; both references are fixed
 * at construction and exposed read-only through Before and After.
 */
namespace Commands
{
    using System;
    

    // Event arguments
    
    public class ContextChangedEventArgs: EventArgs
    {
        
        private ExperimentContext before;
        
        private ExperimentContext after;

        
        public ExperimentContext Before
        {
            get { return before; }
        }
		
		
		public ExperimentContext After
		{
			get { return after; }
		}
		
        public ContextChangedEventArgs(ExperimentContext before,
            ExperimentContext after)
        {
			this.before = before;
            this.after = after;
        }
    }
}
