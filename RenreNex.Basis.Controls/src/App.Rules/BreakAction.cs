/*
 * Group-close entry shown as "Breaking"; UndoManager undoes and drops trailing ones together with
 * their group.
 */
using System;

namespace App.Rules
{
    public class BreakAction : EditActions.GroupCloseAction
    {
        public override String ToString() =>
            "Breaking";
    }
}
