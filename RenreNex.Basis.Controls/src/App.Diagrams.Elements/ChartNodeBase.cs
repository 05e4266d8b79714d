/*
 * Abstract chart node that adds nothing beyond passing its name to AxesNodeBase.
 */
using App.Diagrams.Links;

namespace App.Diagrams.Elements
{
    public abstract class ChartNodeBase : AxesNodeBase
    {
        public ChartNodeBase(string name) : base(name)
        {
        }
    }
}
