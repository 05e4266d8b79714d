/*
 * Wraps another code generator and passes each call on to it. Only two members add anything of
 * their own: GetStatements wraps the inner statements in an InitWrapper, and ToString puts "init
 * (...)" around the inner text. The wrapped generator is fixed at construction, so whatever this
 * node reports or emits follows from that one object.
 */
using System;
using System.CodeDom;

namespace App.Blocks
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;

    /// <summary>
    /// Node that holds a value restricted to its initial form: binding it to any unit binds the
    /// wrapped value as an initial value, and its expression is the initial value of the wrapped
    /// expression.
    /// </summary>
    public class ConstraintGenerator : App.CodeGeneration.ComputeNodeBase
    {
        /// <summary>
        /// Set once in the constructor and never reassigned, so the node's answers can change only
        /// when the wrapped generator's answers change.
        /// </summary>
        private readonly CodeDomAdapters.CodeGenerator inner;

        /// <summary>
        /// No null check is made here, so a null inner is accepted and fails only at the first
        /// delegated call, with a NullReferenceException.
        /// </summary>
        public ConstraintGenerator(CodeDomAdapters.CodeGenerator inner)
        {
            this.inner = inner;
        }

        public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit owner)
        {
            return inner.Append(owner);
        }

        public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit owner)
        {
            return inner.Append(owner);
        }

        public override ModelGraph.Marker ToDescriptor()
        {
            return inner.ToDescriptor();
        }

        public override ModelGraph.Marker ToReference()
        {
            return inner.ToReference();
        }

        public override string Translate(string simulation)
        {
            return inner.Translate(simulation);
        }

        /// <summary>
        /// The nullable result passes through unchanged: a null from the inner generator stays
        /// null, so callers must still handle the missing case.
        /// </summary>
        public override double? GetWeightOrNull()
        {
            return inner.GetWeightOrNull();
        }

        public override int? GetDepthOrNull()
        {
            return inner.GetDepthOrNull();
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return inner.CreateExpression(types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
        {
            return inner.CreateIndexedExpression(types, indices);
        }

        /// <summary>
        /// The emit methods write straight into the caller's collections. This node adds no
        /// statements before or after the inner ones, so the order of output is the inner
        /// generator's own.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            inner.EmitMember(members, types, options);
        }

        public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            inner.EmitStatements(statements, types, options);
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int index)
        {
            inner.EmitStatementsAt(statements, types, options, index);
        }

        public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            inner.EmitInitialization(statements, types, options);
        }

        public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            inner.EmitFinalization(statements, types, options);
        }

        /// <summary>
        /// The only call whose result differs from the inner one. Each call builds a new
        /// InitWrapper around whatever the inner GetStatements returns.
        /// </summary>
        public override CodeDomAdapters.Expression GetStatements()
        {
            return new App.Facility.InitWrapper(inner.GetStatements());
        }

        /// <summary>
        /// For example, an inner generator printing "x" gives "init (x)". A null inner is
        /// concatenated as an empty string, which gives "init ()" rather than an exception.
        /// </summary>
        public override String ToString()
        {
            return "init (" + inner + ")";
        }
    }
}
