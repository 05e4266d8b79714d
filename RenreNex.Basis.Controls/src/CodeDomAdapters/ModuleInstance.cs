/*
 * An Inline type mask carrying a Guarded instance, printed as "Module instance of" followed by the
 * name of the instance's owner.
 */
using ModelGraph;
using Model;

namespace CodeDomAdapters
{
    public class ModuleInstance : TypeMask
    {
        private Guarded instance;

        public ModuleInstance(Guarded instance) : base(TypeMask.MaskFlags.Inline)
        {
            this.instance = instance;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Guarded GetQualifier()
        {
            return this.instance;
        }

        public override string ToString()
        {
            return "Module instance of " + this.instance.Owner().Name;
        }
    }
}
