/*
 * Event arguments carrying one Density value, which is set once in the constructor and read back
 * through FlowType.
 */
using System;
using Contracts;

namespace Abstractions
{
    public class FlowTypeChangedArgs : EventArgs
    {
        private Density flowType;

        public FlowTypeChangedArgs(Density flowType)
        {
            this.flowType = flowType;
        }

        public Density FlowType()
        {
            return flowType;
        }
    }
}
