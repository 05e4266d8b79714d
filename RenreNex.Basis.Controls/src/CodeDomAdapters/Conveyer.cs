/*
 * A Nested, Optional type mask carrying a ConveyorBuilder. LeakFlow and MaxInflow read that
 * builder through GetQualifier when a marker's options hold a Conveyer.
 */
using ModelGraph;
using Model;

namespace CodeDomAdapters
{
    public class Conveyer : TypeMask
    {
        private ConveyorBuilder builder;

        public Conveyer(ConveyorBuilder builder) : base(TypeMask.MaskFlags.Optional | TypeMask.MaskFlags.Nested)
        {
            this.builder = builder;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public ConveyorBuilder GetQualifier()
        {
            return this.builder;
        }

        public override string ToString()
        {
            return "Conveyer";
        }
    }
}
