/*
 * Declares an abstract PropertySheet subclass that adds no members beyond a protected constructor.
 */
using RenreNex.Sheets;

namespace RenreNex.Diagrams.Charts.Sheets
{
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class GraphPropertySheet : PropertySheet
    {
        protected GraphPropertySheet()
            : base()
        {
        }
    }
}
