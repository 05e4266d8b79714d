/*
 * Generates code that wraps a generator-block run of the block and generator in a process and
 * schedules it with RunInStartTime on the eventive module.
 */
namespace CacheHoldingMetrics
{
    using System.CodeDom;
    using Model;
    using CacheMetricExpressions;
    using Core;
    using ModelGraph;
    
    public class RunInStartTimeGenerator : CodeGenBase
    {
        public static CodeExpression GenerateRunInStart(SimulationCodeTypes types, IModuloOperator generator, ISubtractOperator block)
        {
            // The block is passed before the generator. The nesting is GeneratorBlock.Run, then
            // Proc.Run, then Eventive.RunInStartTime.
            CodeExpression runGenerator = new CodeMethodInvokeExpression(types.GeneratorBlockModuleExpression(), "Run", block.Render(types), generator.Render(types));
            CodeExpression runProc = new CodeMethodInvokeExpression(types.ProcModuleExpression(), "Run", runGenerator);
            return new CodeMethodInvokeExpression(types.EventiveModuleExpression(), "RunInStartTime", runProc);
        }
    }
}
