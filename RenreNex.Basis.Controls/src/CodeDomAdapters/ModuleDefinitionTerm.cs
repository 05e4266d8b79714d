/*
 * A Readonly type mask carrying a Procedure. Its text is "Initial module instance definition of"
 * plus the name when the procedure is canonical, and "Module instance definition of" plus the name
 * otherwise.
 */
using ModelGraph;
using Model;

namespace CodeDomAdapters
{
    public class ModuleDefinitionTerm : TypeMask
    {
        private Procedure procedure;

        public ModuleDefinitionTerm(Procedure procedure) : base(TypeMask.MaskFlags.Readonly)
        {
            this.procedure = procedure;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Procedure GetQualifier()
        {
            return this.procedure;
        }

        public override string ToString()
        {
            if (!this.procedure.IsCanonical)
            {
                return "Module instance definition of " + this.procedure.Name;
            }
            else
            {
                return "Initial module instance definition of " + this.procedure.Name;
            }
        }
    }
}
