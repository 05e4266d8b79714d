using System;

using Syntax;

namespace Generation
{
    /// <summary>
    /// Represents the block I/O data.
    /// </summary>
    public abstract class GeneratorBlockRule : BlockLiteral
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected GeneratorBlockRule()
            : base()
        {
        }

        /// <summary>
        /// Translate the code of this literal within the specified context.
        /// </summary>
        public override IEvalResult BuildBlock(CodeBlock context)
        {
            // The owner is read through IBlockContext, so an owner that does not implement that
            // interface counts as missing and the build fails.
            IBlockOwner owner = context.GetOwner() as IBlockContext;

            if (owner != null)
            {
                BlockFactory factory = owner.GetFactory();
                // The counter is static and shared by every rule, so ids stay unique across all
                // contexts; the first block is "(generator-block-1)", the next
                // "(generator-block-2)".
                string blockId = "(generator-block-" + blockCounter++ + ")";
                CodeBlock block = factory.NewIOBlock(blockId);
                // The block is registered in the context's namespace before any source is added.
                context.GetNamespace().Add(block);
                block.AddSource(new BlockWrapper(block.GetName(), new BlockTarget(this.GetSourceFragments())));
                return new BlockResult(block);
            }
            else
            {
                // Without a block context there is no factory to create the block, so nothing is
                // registered.
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Translate the code of this literal within the specified context.
        /// </summary>
        public override IEvalResult BuildMarkedBlock(CodeBlock context)
        {
            IBlockOwner owner = context.GetOwner() as IBlockContext;

            if (owner != null)
            {
                BlockFactory factory = owner.GetFactory();
                // Shares the same counter as BuildBlock, so plain and marked blocks never reuse a
                // number.
                string blockId = "(generator-block-" + blockCounter++ + ")";
                CodeBlock block = factory.NewIOBlock(blockId);
                context.GetNamespace().Add(block);
                // The encoding header goes in first so that it precedes the fragments.
                block.AddSource(StdMetaPrimitives.UTF8SourceEncoding);
                block.AddSource(this.GetSourceFragments());
                return new BlockResult(block);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The number for generation block naming.
        /// </summary>
        private static long blockCounter = 1;
    }
}
