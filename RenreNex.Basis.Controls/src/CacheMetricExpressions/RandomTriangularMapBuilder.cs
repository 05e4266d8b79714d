/*
 * Builds a call to RandomTriangularMap on the stream extra module, passing the three round
 * operators rendered with Render5 in x, y, z order.
 */
using System.CodeDom;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
    public class RandomTriangularMapBuilder : CodeGenBase
    {
        public static CodeExpression BuildRandomTriangularMap(
            SimulationCodeTypes h, IRoundOperator bx, IRoundOperator by, IRoundOperator bz)
        {
            CodeTypeReferenceExpression ty = h.StreamExtraModuleExpression();
            return new CodeMethodInvokeExpression(ty, "RandomTriangularMap",
                bx.Render5(h), by.Render5(h), bz.Render5(h));
        }
    }
}
