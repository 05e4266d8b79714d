using App.Expressions;
using App.Facility;
using CodeDomAdapters;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// It represents the Block.return method.
    /// </summary>
    public class ReturnBlock : ComputationFunction
    {
        /// <summary>
        /// A static counter shared by all instances so that names such as "(return-block-1)" stay
        /// distinct.
        /// </summary>
        private static long nextId = 1L;

        private Expression x;

        /// <summary>
        /// Initializes a new instance of the ReturnBlock class.
        /// </summary>
        /// <param name="what">the expression we are interesting in</param>
        public ReturnBlock(Expression what)
        {
            this.x = what;
        }

        /// <summary>
        /// Create and return a new pure expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new pure expression</returns>
        public override Expression Derivative(DataUnit context)
        {
            // As with ReleaseBlock, the pure form ignores x and evaluates an IdentityBlock.
            return new IdentityBlock().Derivative(context);
        }

        /// <summary>
        /// Create and return a new structured expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new structured expression</returns>
        public override Expression Gradient(DataUnit context)
        {
            // Registers the new unit in the context inputs and returns a reference to it, not the
            // ReturnBlock itself.
            ChangeArgs args = context.GetContext();
            long id = nextId++;
            DataUnit xex = new TransactScope(args, "(return-block-" + id.ToString() + ")").Value().CreateUnit("(value)");
            context.GetInputs().Add(xex);
            xex.SetValue(new App.Blocks.ReturnBlock(this.x));
            return new MapReference(xex);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "Block.return(" + this.x + ")";
        }
    }
}
