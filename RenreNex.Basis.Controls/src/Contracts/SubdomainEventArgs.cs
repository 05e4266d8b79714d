/*
 * Event data holding an IStockHolder and a rightButton flag, both fixed at construction and
 * exposed only through getters.
 */
namespace Contracts {
    using System;
    
    
    public class SubdomainEventArgs : EventArgs {
        
        private IStockHolder holder;
        
        private bool rightButton;
        
        [System.Runtime.CompilerServices.SpecialName]
        public IStockHolder GetHolder() {
            return this.holder;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsRightButton() {
            return this.rightButton;
        }
        
        /// <summary>Create the data</summary>
        public SubdomainEventArgs(IStockHolder queue) : 
                this(queue, false) {
        }
        
        /// <summary>Create the data</summary>
        public SubdomainEventArgs(IStockHolder queue, bool rightButton) {
            // The one-argument constructor chains here with false, so the flag defaults to false;
            // the holder is stored as given, null included.
            this.holder = queue;
            this.rightButton = rightButton;
        }
    }
}
