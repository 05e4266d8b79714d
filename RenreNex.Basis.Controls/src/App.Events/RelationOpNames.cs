/*
 * Converts RelationOp values to and from the names AddRelation and RemoveRelation.
 */
using System;

namespace App.Events
{
    /// Helps in working with 'RelationOp'.
    [Serializable]
    public class RelationOpNames
    {
        public static string OpToName(RelationOp op)
        {
            // Only tag 1 maps to RemoveRelation. Any other tag, including Add's 0, falls through
            // to AddRelation.
            if (op.Tag == 1)
            {
                return "RemoveRelation";
            }

            return "AddRelation";
        }

        public static RelationOp OpFromName(string name)
        {
            // The match is exact and case-sensitive, so null or a spelling such as addrelation
            // ends in the exception below.
            if (string.Equals(name, "AddRelation"))
            {
                return RelationOp.Add;
            }

            if (string.Equals(name, "RemoveRelation"))
            {
                return RelationOp.Remove;
            }

            throw new Exception(string.Format("Illegal relation op {0}", name));
        }
    }
}
