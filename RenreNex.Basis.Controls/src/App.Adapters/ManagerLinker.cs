/*
 * Records a CuttingAction at the boundary between two column infos. A null side is skipped, and
 * two non-null sides are cut only when their managers differ.
 */
using EditActions;
using System;

namespace App.Adapters
{
    public class ManagerLinker
    {
        public static void CutBetween(IColumnInfo first, IColumnInfo second)
        {
            if (first == null || second == null)
            {
                if (first != null)
                {
                    first.Record(new CuttingAction());
                }

                if (second != null)
                {
                    second.Record(new CuttingAction());
                }
            }
            else
            {
                // This is a reference comparison, and a Recorder reports its inner manager, so a
                // recorder and the manager it wraps count as one history and are not cut.
                if (!Object.ReferenceEquals(first.GetManager(), second.GetManager()))
                {
                    first.Record(new CuttingAction());
                    second.Record(new CuttingAction());
                }
            }
        }
    }
}
