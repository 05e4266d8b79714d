/*
 * A dimension node of a fixed rank with no Next node, no data unit and an empty owner. Depth and
 * SubRank both equal that rank, so its own dimensions start at global index 0.
 */
using System.CodeDom;
using CodeDomAdapters;
using ModelGraph;

namespace App.Expressions
{
    public class FixedDimension : ArrayDimension
    {
        private int rank;

        public FixedDimension(int n)
        {
            rank = n;
        }

        public override IExpressionNode Next()
        {
            return null;
        }

        public override int Depth()
        {
            return rank;
        }

        public override int SubRank()
        {
            return rank;
        }

        public override DataUnit Current()
        {
            return null;
        }

        public override ModelCollection Owner()
        {
            return EmptyList.Instance;
        }

        public override CodeExpression Render(
            SimulationCodeTypes types, 
            int index)
        {
            // No bound expressions exist, so RenderUnsigned, RenderShifted and every loop builder
            // in ArrayDimension throw for this node. Helpers that only build names or types, such
            // as Parameters and ResolveType, still work.
            throw new System.NotSupportedException();
        }

        public override CodeExpression RenderIndexed(
            SimulationCodeTypes types, 
            int index)
        {
            throw new System.NotSupportedException();
        }
    }
}
