using System;
using System.CodeDom;
using App.CodeGeneration;
using Core;
using ModelGraph;

namespace ComputeNodes
{
    /// <summary>
    /// Represents some abstract node which cannot be translated to an expression.
    /// </summary>
    public abstract class UnsupportedComputeNode: ComputeNodeBase
    {
        /// <summary>
        /// Override the base class.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes lang)
        {
            // Any attempt to generate code for such a node fails at once instead of emitting code.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Override the base class.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes lang, CodeExpression[] args)
        {
            throw new NotSupportedException();
        }
    }
}
