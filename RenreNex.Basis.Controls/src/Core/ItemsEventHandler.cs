/*
 * Callback that receives an untyped enumerable of items and no sender.
 */
using System.Collections;

namespace Core
{
    public delegate void ItemsEventHandler(IEnumerable p0);
}
