namespace Generation
{
    /// <summary>
    /// Represents the sequence I/O data.
    /// </summary>
    public abstract class GeneratorDelegateRule : BlockLiteral
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected GeneratorDelegateRule()
            : base()
        {
        }

        /// <summary>
        /// Translate the code of this literal within the specified context.
        /// </summary>
        public override IEvalResult BuildBlock(CodeBlock context)
        {
            // This rule creates no block of its own and uses no counter; the helper decides how
            // the items are turned into a block.
            return GeneratorHelpers.BuildBlock(context, this.GetItems());
        }

        /// <summary>
        /// Translate the code of this literal within the specified context.
        /// </summary>
        public override IEvalResult BuildMarkedBlock(CodeBlock context)
        {
            // Same delegation as BuildBlock, so the marked form also depends only on the items and
            // the context.
            return GeneratorHelpers.BuildMarkedBlock(context, this.GetItems());
        }
    }
}
