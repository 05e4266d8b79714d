/*
 * Builds normal expression nodes from a pair of operands, xm and xsd, which each class stores and
 * passes on in that order. NormalFunction and NormalParamFunction each wrap one fixed node type.
 * NormalWithExtraArgument can also carry a name, and its binding depends on scope: at the top
 * level it hands off to a new NormalFunction, inside a block it yields an error operand, and
 * anywhere else it defers to its base class.
 */
namespace Functions
{
    public class NormalFunction : global::Blocks.GeneratorBlock
    {
        private global::ExpressionTree.Operand xsd;
        private global::ExpressionTree.Operand xm;
        public NormalFunction(global::ExpressionTree.Operand xm, global::ExpressionTree.Operand xsd) {
            this.xm = xm;
            this.xsd = xsd;
        }
        
        /// <summary>
        /// Supplies the base block's node as a NormalExpression over the stored operands, with xm
        /// first and xsd second.
        /// </summary>
        protected override global::ExpressionTree.ExpressionNode CreateNormal() {
            return new global::Translation.Expressions.NormalExpression(this.xm, this.xsd);
        }
        
        public override string ToString() {
            return ("normal(" + this.xm + ", " + this.xsd + ")");
        }
    }

    /// <summary>
    /// Same operand pair as NormalFunction, but it sits on a ForwardingBlock and produces a
    /// NormalParamTranslation node instead.
    /// </summary>
    public class NormalParamFunction : global::Blocks.ForwardingBlock
    {
        private global::ExpressionTree.Operand xsd;
        private global::ExpressionTree.Operand xm;
        public NormalParamFunction(global::ExpressionTree.Operand xm, global::ExpressionTree.Operand xsd) {
            this.xm = xm;
            this.xsd = xsd;
        }
        
        protected override global::ExpressionTree.ExpressionNode CreateNormalParam() {
            return new global::Translation.Expressions.NormalParamTranslation(this.xm, this.xsd);
        }
        
        public override string ToString() {
            return ("normalParam(" + this.xm + ", " + this.xsd + ")");
        }
    }

    public class NormalWithExtraArgument : global::Blocks.NamedGeneratorBlock
    {
        private global::ExpressionTree.Operand xsd;
        private global::ExpressionTree.Operand xm;
        public NormalWithExtraArgument(global::ExpressionTree.Operand xm, global::ExpressionTree.Operand xsd) {
            this.xm = xm;
            this.xsd = xsd;
        }
        
        /// <summary>
        /// The name goes to the base constructor, which owns xname; the two-argument constructor
        /// passes no name on.
        /// </summary>
        public NormalWithExtraArgument(global::ExpressionTree.Operand xm, global::ExpressionTree.Operand xsd, global::ExpressionTree.Operand xname) : base(xname) {
            this.xm = xm;
            this.xsd = xsd;
        }
        
        /// <summary>
        /// Top level is tested first, so a scope reporting both top level and inside-block takes
        /// the translation path. The inside-block case returns the ComputationException as an
        /// operand rather than throwing it.
        /// </summary>
        public override global::ExpressionTree.Operand Bind(global::ExpressionSemantics.EvalContext ne) {
            if (ne.GetScope().IsTopLevel()) return (new NormalFunction(this.xm, this.xsd)).Translate(ne);
            else if (ne.GetScope().IsInsideBlock()) return (new global::ExpressionErrors.ComputationException("The normal function can be used only on the top level of block computations"));
            else return base.Bind(ne);
        }
        
        /// <summary>
        /// Runs the same scope checks as Bind but calls TranslateDirect, so a change to one branch
        /// should be mirrored in the other.
        /// </summary>
        public override global::ExpressionTree.Operand BindDeferred(global::ExpressionSemantics.EvalContext ne) {
            if (ne.GetScope().IsTopLevel()) return (new NormalFunction(this.xm, this.xsd)).TranslateDirect(ne);
            else if (ne.GetScope().IsInsideBlock()) return (new global::ExpressionErrors.ComputationException("The normal function can be used only on the top level of block computations"));
            else return base.BindDeferred(ne);
        }
        
        /// <summary>
        /// Picks the NormalTranslation overload by whether a name is present, so an unnamed call
        /// never passes a null name.
        /// </summary>
        protected override global::ExpressionTree.ExpressionNode CreateNormalExtended() {
            if (this.xname == null)
                return new global::Translation.Expressions.NormalTranslation(this.xm, this.xsd);
            else
                return new global::Translation.Expressions.NormalTranslation(this.xm, this.xsd, this.xname);
        }
        
        /// <summary>
        /// Unlike NormalFunction's "normal(a, b)", this prints a space after "normal" and adds the
        /// name as a third item when one is set.
        /// </summary>
        public override string ToString() {
            if (this.xname == null)
                return ("normal (" + this.xm + ", " + this.xsd + ")");
            else
                return ("normal (" + this.xm + ", " + this.xsd + ", " + this.xname + ")");
        }
    }
}
