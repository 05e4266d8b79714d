using System;
using System.Collections.Generic;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace XmlParsing
{
    internal static partial class SequenceHelpers
    {
        internal sealed partial class SequenceGenerator<T0>
        {
            /// <summary>
            /// The collection walked.
            /// </summary>
            internal ElementSource<T0> aiu;

            /// <summary>
            /// Step 0 starts at the first token, step 1 yields the pending token and moves on to
            /// its successor, step 2 is the end. A collection changed since the walk began fails
            /// the walk.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<T0> next)
            {
                switch (this.State)
                {
                    case 0:
                        this.PendingItem = new FSharpRef<FSharpOption<T0>>(this.aiu.first);
                        this.State = 1;
                        goto case 1;
                    case 1:
                        if (this.aiu.version != this.StartIndex)
                        {
                            throw new InvalidOperationException("The collection was modified");
                        }
                        FSharpOption<T0> pending = this.PendingItem.contents;
                        if (pending == null)
                        {
                            this.State = 2;
                            this.LastItem = null;
                            return 0;
                        }
                        T0 item = pending.Value;
                        this.PendingItem.contents = this.aiu.GetFirst(item);
                        this.LastItem = item;
                        return 1;
                    default:
                        this.LastItem = null;
                        return 0;
                }
            }
        }
    }
}
