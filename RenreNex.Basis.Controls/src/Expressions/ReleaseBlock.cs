using App.Expressions;
using App.Facility;
using CodeDomAdapters;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// It represents the Block.release method.
    /// </summary>
    public class ReleaseBlock : ComputationFunction
    {
        /// <summary>
        /// A static counter shared by all instances that makes each generated unit name unique,
        /// e.g. "(release-block-1)" and then "(release-block-2)"; it is never reset.
        /// </summary>
        private static long nextId = 1L;

        private Expression x;

        /// <summary>
        /// Initializes a new instance of the ReleaseBlock class.
        /// </summary>
        /// <param name="what">the expression we are interesting in</param>
        public ReleaseBlock(Expression what)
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
            // The pure form ignores x and evaluates an IdentityBlock instead.
            return new IdentityBlock().Derivative(context);
        }

		/// <summary>
		/// Create and return a new structured expression by the specified simulation context.
		/// </summary>
		/// <param name="context">the specified simulation context</param>
		/// <returns>a new structured expression</returns>
		public override Expression Gradient(DataUnit context)
        {
            // Creates a named unit, registers it as an input of the context before giving it a
            // value, and returns a reference to it in place of the call.
            ChangeArgs args = context.GetContext();
            long id = nextId++;
            DataUnit xex = new TransactScope(args, "(release-block-" + id.ToString() + ")").Value().CreateUnit("(value)");
            context.GetInputs().Add(xex);
            xex.SetValue(new App.Blocks.ReleaseBlock(this.x));
            return new MapReference(xex);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "Block.release(" + this.x + ")";
        }
    }
}
