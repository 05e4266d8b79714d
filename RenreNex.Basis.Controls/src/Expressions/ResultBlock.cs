using App.Expressions;
using App.Facility;
using CodeDomAdapters;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// It represents the result method.
    /// </summary>
    public class ResultBlock : ComputationFunction
    {
        /// <summary>
        /// A static counter shared by all ResultBlock instances that keeps unit names unique across
        /// both Specialize and Generalize.
        /// </summary>
        private static long nextId = 1L;

        private Expression x;

        /// <summary>
        /// Initializes a new instance of the ResultBlock class.
        /// </summary>
        /// <param name="what">the expression we are interesting in</param>
        public ResultBlock(Expression what)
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
            // The pure form wraps x in InitWrapper and ResultComputation inside a
            // ReferenceComputation bound to the unit's init unit, unlike the structured form
            // below.
            ChangeArgs args = context.GetContext();
            long id = nextId++;
            DataUnit xex = new ProcessBuilder(args, "(result-" + id.ToString() + ")").Value().CreateUnit("(value)");
            context.GetInputs().Add(xex);
            xex.SetValue(new App.Blocks.ReferenceComputation(xex.GetInitUnit(), new App.Blocks.ResultComputation(new InitWrapper(this.x))));
            return new MapReference(xex);
        }

		/// <summary>
		/// Create and return a new structured expression by the specified simulation context.
		/// </summary>
		/// <param name="context">the specified simulation context</param>
		/// <returns>a new structured expression</returns>
		public override Expression Gradient(DataUnit context)
        {
            // The structured form stores ResultComputation over x directly.
            ChangeArgs args = context.GetContext();
            long id = nextId++;
            DataUnit xex = new ProcessBuilder(args, "(result-" + id.ToString() + ")").Value().CreateUnit("(value)");
            context.GetInputs().Add(xex);
            xex.SetValue(new App.Blocks.ResultComputation(this.x));
            return new MapReference(xex);
        }

        /// <summary>
        /// Lift the real value of the expression to a corresponded real number if possible.
        /// </summary>
        /// <returns>a real number or None</returns>
        public override double? AsNullableDouble()
        {
            // A constant value of x passes through result unchanged, for example result(3) gives
            // 3.
            return this.x.AsNullableDouble();
        }

        /// <summary>
        /// Lift the integer value of the expression to a is corresponded integer if possible.
        /// </summary>
        /// <returns>an integer or None</returns>
        public override int? AsNullableInt32()
        {
            return this.x.AsNullableInt32();
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "result(" + this.x + ")";
        }
    }
}
