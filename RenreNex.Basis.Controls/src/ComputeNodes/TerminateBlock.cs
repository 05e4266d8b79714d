/*
 * Defines a compute node that marks the end of a block and adds no generated code of its own.
 * Append and Prepend each return a fresh TerminateBlock holding the given unit rather than
 * changing this one, and every Emit method leaves its collection untouched. Output comes only from
 * Translate, which returns a fixed script call, and from the nested translator, which hands
 * rendering to TerminateExpression.Build.
 */
using System;
using System.CodeDom;

namespace ComputeNodes
{
    public class TerminateBlock : global::App.CodeGeneration.ComputeNodeBase
    {
        /// <summary>
        /// The public constructor leaves value null; a unit is attached only through the protected
        /// constructor, which Append and Prepend use.
        /// </summary>
        public TerminateBlock()
        {
            this.value = null;
        }

        protected TerminateBlock(global::ModelGraph.DataUnit value)
        {
            this.value = value;
        }

        public override global::CodeDomAdapters.CodeGenerator Append(global::ModelGraph.DataUnit value)
        {
            return new TerminateBlock(value);
        }

        public override global::CodeDomAdapters.CodeGenerator Prepend(global::ModelGraph.DataUnit value)
        {
            return new TerminateBlock(value);
        }

        /// <summary>
        /// Descriptor and reference both carry only the AlignedFull mask, so both views of this
        /// node are alike.
        /// </summary>
        public override global::ModelGraph.Marker ToDescriptor()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.AlignedFull);
        }

        public override global::ModelGraph.Marker ToReference()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.AlignedFull);
        }

        /// <summary>
        /// The input port name is ignored: the returned call is the same for every port.
        /// </summary>
        public override String Translate(String inPort)
        {
            return "simulation.Return(TranslationOptionModule.TerminateBlock())";
        }

        /// <summary>
        /// Both the plain and the indexed form return a new TerminateTranslator, which holds no
        /// state and receives the code types again when Render is called.
        /// </summary>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes translator)
        {
            return new TerminateTranslator();
        }

        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes translator, CodeExpression[] arguments)
        {
            return new TerminateTranslator();
        }

        public override void EmitMember(CodeTypeMemberCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            // do nothing, because there is no variable
        }

        public override void EmitStatements(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            // do nothing
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe, int localTime)
        {
            // do nothing
        }

        public override void EmitInitialization(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            // do nothing
        }

        public override void EmitFinalization(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            // do nothing
        }

        /// <summary>
        /// Returns the shared Empty expression, in line with the Emit methods adding nothing.
        /// </summary>
        public override global::CodeDomAdapters.Expression GetStatements()
        {
            return global::CodeDomAdapters.Expression.Empty;
        }

        public override String ToString()
        {
            return "Block.terminate";
        }

        private class TerminateTranslator : global::CacheMetricExpressions.ISubtractOperator, global::Core.ICodeGenerator
        {
            public TerminateTranslator()
            {
            }

            public virtual CodeExpression Render(global::ModelGraph.SimulationCodeTypes translator)
            {
                return global::CacheMetricExpressions.TerminateExpression.Build(translator);
            }
        }

        private global::ModelGraph.DataUnit value;
    }
}
