/*
 * Event data naming the experiment context that ExperimentRunner attaches or detaches; the
 * reference is fixed when constructed.
 */
namespace Commands
{
    using System;
    

    // Event arguments
    
    public class SortArgs : EventArgs
    {
        
        private ExperimentContext context;

        
        public ExperimentContext Context
        {
            get { return context; }
        }
		
        public SortArgs(ExperimentContext context)
        {
			this.context = context;
        }
    }
}
