/*
 * Defines the compute node for a transfer, built from three units: the node's own unit, an
 * activation unit and a value unit. Prepend links the activation and value units into the owning
 * unit's children and the value unit into its inputs, returning the same node, while Append hands
 * off to a TerminateBlock. The node emits no members or statements; its output comes from
 * Translate, which wraps a lookup of the activation id in delayed script calls, and from
 * TransferTranslator, which builds on the expression generator of the activation unit's value. The
 * nested TransferEntityUnit stands for the value unit and throws from Append and GetStatements.
 */
using System;
using System.Linq;
using System.CodeDom;
using System.Diagnostics;

namespace ComputeNodes
{
    public class TransferBlock : global::App.CodeGeneration.ComputeNodeBase
    {
        public TransferBlock(global::ModelGraph.DataUnit unit, global::ModelGraph.DataUnit activation, global::ModelGraph.DataUnit value)
        {
            this.unit = unit;
            this.activation = activation;
            this.value = value;
        }

        public override global::CodeDomAdapters.CodeGenerator Append(global::ModelGraph.DataUnit unit)
        {
            // Appending gives the same result as appending to a fresh TerminateBlock: a
            // TerminateBlock that holds the unit.
            return new TerminateBlock().Append(unit);
        }

        public override global::CodeDomAdapters.CodeGenerator Prepend(global::ModelGraph.DataUnit unit)
        {
            // Expects the same unit that was given to the constructor, compared with ==.
            Trace.Assert(unit == this.unit, "unit == value");
            // The activation and value units become children of the unit, and value is also
            // registered as an input; each call adds them again, with duplicates left to AddUnit.
            unit.GetChildren().AddUnit(activation);
            unit.GetChildren().AddUnit(value);
            unit.GetInputs().AddUnit(value);

            return this;
        }

        public override global::ModelGraph.Marker ToDescriptor()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.AlignedFull);
        }

        public override global::ModelGraph.Marker ToReference()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.AlignedFull);
        }

        public override String Translate(String inPort)
        {
            // inPort is spliced in as code text and the activation id as a literal: for inPort p
            // and an id of 3 the inner line reads var x = simulation.Delay(function() { return
            // p.get_Map().eval().get_Item(3); }); and x is then handed to TransferBlock inside the
            // outer Delay.
            return "simulation.Delay(function() {\n" +
                   "  var x = simulation.Delay(function() { return " + inPort + ".get_Map().eval().get_Item(" + activation.GetId() + "); });\n" +
                   "  return simulation.Return(TranslationOptionModule.TransferBlock (x));\n" +
                   "})";
        }

        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes translator)
        {
            return new TransferTranslator(this, translator);
        }

        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes translator, CodeExpression[] arguments)
        {
            // The indexed form passes the arguments on to the activation value's own
            // CreateIndexedExpression.
            return new TransferTranslator(this, translator, arguments);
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

        public override String ToString()
        {
            // A unit with priority 0 gets a fixed label; any other priority uses the unit's own
            // description.
            if (unit.GetPriority() == 0)
            {
                return "transfer-block..";
            }

            return unit.Describe();
        }

        public override global::CodeDomAdapters.Expression GetStatements()
        {
            // Built from the activation unit's value after CodeGenerator.Unwrap, not from the
            // value unit.
            return new global::ModelExpressions.BlockTransfer(global::CodeDomAdapters.CodeGenerator.Unwrap(activation.GetValue()));
        }

        /// <summary>
        /// Node for the transfer's value unit; it keeps its owning TransferBlock so Prepend can
        /// check the unit against the owner's value field.
        /// </summary>
        public class TransferEntityUnit : UnsupportedComputeNode
        {
            public TransferEntityUnit(TransferBlock owner)
            {
                this.owner = owner;
            }

            public override global::CodeDomAdapters.CodeGenerator Append(global::ModelGraph.DataUnit unit)
            {
                // An entity unit cannot be appended to; the call always throws.
                throw new InvalidOperationException();
            }

            public override global::CodeDomAdapters.CodeGenerator Prepend(global::ModelGraph.DataUnit unit)
            {
                Trace.Assert(unit == owner.value, "unit == transfer.entity");

                return this;
            }

            public override global::ModelGraph.Marker ToDescriptor()
            {
                // Both markers use Volatile, unlike the AlignedFull markers of the owning block.
                return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Volatile);
            }

            public override global::ModelGraph.Marker ToReference()
            {
                return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Volatile);
            }

            public override String Translate(String inPort)
            {
                return "simulation.Return(TranslationOptionModule.None())";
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

            public override String ToString()
            {
                return "(... the transfer block entity unit ...)";
            }

            public override global::CodeDomAdapters.Expression GetStatements()
            {
                // Unlike the owning block, this node has no expression to offer and throws.
                throw new NotSupportedException();
            }

            private TransferBlock owner;
        }

        protected class TransferTranslator : global::CacheMetricExpressions.ISubtractOperator, global::Core.ICodeGenerator
        {
            public TransferTranslator(TransferBlock owner, global::ModelGraph.SimulationCodeTypes translator)
            {
                // The activation value's generator is cast to ISubtractOperator, so a generator of
                // another kind fails here with InvalidCastException when the translator is
                // created, not when it renders.
                this.provider = (global::CacheMetricExpressions.ISubtractOperator)owner.activation.GetValue().CreateExpression(translator);
            }

            public TransferTranslator(TransferBlock owner, global::ModelGraph.SimulationCodeTypes translator, CodeExpression[] arguments)
            {
                this.provider = (global::CacheMetricExpressions.ISubtractOperator)owner.activation.GetValue().CreateIndexedExpression(translator, arguments);
            }

            public virtual CodeExpression Render(global::ModelGraph.SimulationCodeTypes translator)
            {
                // Rendering passes the activation's operator to BuildTransferDelegate; the
                // translator keeps no reference to the owning block.
                return global::CacheMetricExpressions.TransferDelegateBuilder.BuildTransferDelegate(translator, provider);
            }

            private global::CacheMetricExpressions.ISubtractOperator provider;
        }

        private global::ModelGraph.DataUnit unit;
        private global::ModelGraph.DataUnit activation;
        private global::ModelGraph.DataUnit value;
    }
}
