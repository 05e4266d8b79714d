/*
 * Expression node that indexes a source node by an index node, rendered as the source text, a
 * space, then the index in brackets, as in "a [i]".
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents an indexed access.
    /// </summary>
    public class IndexedAccess : Expr
    {
        public Node Source { get; }

        public Node Index { get; }

        public IndexedAccess(SourceSpan span, Node source, Node index) : base(span)
        {
            Source = source;
            Index = index;
        }

        public override string ToString()
        {
            return Source?.ToString() + " [" + Index.ToText() + "]";
        }
    }
}
