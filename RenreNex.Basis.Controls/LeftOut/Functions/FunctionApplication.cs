using System.CodeDom;
using System.Linq;
using System.Text;
using A;
using CodeExpressions;
using App.Queueing;
using B;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;
using d;
using ExpressionCompilation;

namespace Functions;

/// <summary>
/// Represents the application of a function to its arguments.
/// </summary>
public class FunctionApplication : CompositeOperand
{
    /// <summary>
    /// The applied function.
    /// </summary>
    private readonly Operand function;

    /// <summary>
    /// The arguments of the function.
    /// </summary>
    private readonly Operand[] arguments;

    /// <summary>
    /// Initializes a new instance of the FunctionApplication class
    /// with the specified function and arguments.
    /// </summary>
    /// <param name="function">The function.</param>
    /// <param name="args">The arguments.</param>
    public FunctionApplication(Operand function, params Operand[] args)
    {
        this.function = function;
        arguments = args;
    }

    /// <summary>
    /// Evaluate the expression eagerly.
    /// </summary>
    /// <param name="context">The evaluation context.</param>
    /// <returns>the evaluated expression</returns>
    public override Operand EvaluateEager(EvalContext context)
    {
        // Each argument is evaluated in order into a new array, and a new application is returned.
        // This instance keeps its unevaluated parts, so it can be evaluated again in another
        // context.
        Operand[] evaluated = new Operand[arguments.Length];
        for (int i = 0; i < arguments.Length; i++) {
            evaluated[i] = arguments[i].Translate(context);
        }
        return new FunctionApplication(function.Translate(context), evaluated);
    }

    /// <summary>
    /// Evaluate the expression lazily.
    /// </summary>
    /// <param name="context">The evaluation context.</param>
    /// <returns>the evaluated expression</returns>
    public override Operand EvaluateLazy(EvalContext context)
    {
        Operand[] evaluated = new Operand[arguments.Length];
        for (int i = 0; i < arguments.Length; i++) {
            evaluated[i] = arguments[i].TranslateDirect(context);
        }
        return new FunctionApplication(function.TranslateDirect(context), evaluated);
    }

    /// <summary>
    /// Infer the shape of the result, or nothing if the types do not fit.
    /// </summary>
    /// <returns>the shape of the result</returns>
    private ActionShape InferShape()
    {
        // This is the non-throwing twin of CheckShape. A function or argument that does not fit
        // yields ComputationNothing instead of an error, so plain type queries never fail here.
        TypeRef type = function.ResultKind();
        if (!ActionShape.IsFunction(type.GetShape())) {
            return ComputationNothing.Instance;
        }
        // The result shape starts as Scalar and folds in each argument's shape from left to right.
        // With no arguments the result is Scalar.
        ActionShape shape = ActionShape.Scalar;
        for (int i = 0; i < arguments.Length; i++) {
            ActionShape previous = shape;
            type = arguments[i].ResultKind();
            // The combined shape is assigned inside the condition and carried into the next
            // iteration. The first invalid combination stops the walk.
            if (!ActionShape.IsValid(shape = previous.Combine(type.GetShape()))) {
                return ComputationNothing.Instance;
            }
        }
        return shape;
    }

    /// <summary>
    /// Check the types and return the shape of the result.
    /// </summary>
    /// <returns>the shape of the result</returns>
    /// <exception cref="CompilationError">The function or some argument has an unexpected type.</exception>
    private ActionShape CheckShape()
    {
        // This walks the same way as InferShape but uses the checked scalar types. It throws at
        // the first argument that does not combine and names that argument in the message.
        TypeRef type = function.RequireKind();
        if (!ActionShape.IsFunction(type.GetShape())) {
            throw new CompilationError(this, Messages.Get("Function_First_Argument"));
        }
        ActionShape shape = ActionShape.Scalar;
        for (int i = 0; i < arguments.Length; i++) {
            ActionShape previous = shape;
            type = arguments[i].RequireKind();
            if (!ActionShape.IsValid(shape = previous.Combine(type.GetShape()))) {
                throw new CompilationError(this, Messages.Get("Scalar_Argument", arguments[i].ToString()));
            }
        }
        return shape;
    }

    /// <summary>
    /// Return the type of expression.
    /// </summary>
    /// <returns>the type of expression</returns>
    public override TypeRef ResidenceTimeType()
    {
        return new TypeRef(InferShape());
    }

    /// <summary>
    /// Return the checked type of expression.
    /// </summary>
    /// <returns>the type of expression</returns>
    public override TypeRef ResidenceTimeScalarType()
    {
        return new TypeRef(CheckShape());
    }

    /// <summary>
    /// Return a simulation script expression that computes the expression.
    /// </summary>
    /// <param name="source">The simulation variable name.</param>
    /// <returns>a simulation script expression</returns>
    public override string ToSimulationExpression(string source)
    {
        // Arguments are turned into script expressions in their original order and packed into one
        // array literal.
        string argumentsString = TextHelpers.ToArrayLiteral(arguments.Select(x => x.ToScript(source)).ToArray());
        // Braces are doubled because of string.Format. The script binds the function to f and the
        // argument array to xs, then applies f to xs.
        return string.Format("simulation.Bind({0}, function(f) {{\n  return simulation.Bind(SimulationModule.OfArray({1}), function(xs) {{\n    return simulation.Return(TranslationOptionModule.Apply(f, xs));\n  }});\n}})", function.ToScript(source), argumentsString);
    }

    /// <summary>
    /// Create a CodeDom expression.
    /// </summary>
    /// <returns>a new CodeDom expression</returns>
    public override ValueExpression CreateExpression()
    {
        return new FunctionApplicationExpression(this);
    }

    /// <summary>
    /// Create a CodeDom expression with the specified arguments.
    /// </summary>
    /// <param name="codes">The argument expressions.</param>
    /// <returns>a new CodeDom expression with the specified arguments</returns>
    public override ValueExpression CreateExpression(CodeExpression[] codes)
    {
        return new FunctionApplicationExpression(this, codes);
    }

    /// <summary>
    /// Return a string representation of the expression.
    /// </summary>
    /// <returns>a string representation of the expression</returns>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(function.ToString()).Append(" (");
        for (int i = 0; i < arguments.Length; i++) {
            if (i > 0) {
                builder.Append(", ");
            }
            builder.Append(arguments[i].ToString());
        }
        builder.Append(')');
        return builder.ToString();
    }

    /// <summary>
    /// The CodeDom expression of the function application.
    /// </summary>
    protected class FunctionApplicationExpression : ArgumentExpression, ValueExpression
    {
        private readonly FunctionApplication owner;

        private readonly CodeExpression[] codes;

        /// <summary>
        /// Initializes a new instance of the FunctionApplicationExpression class.
        /// </summary>
        /// <param name="owner">The function application.</param>
        public FunctionApplicationExpression(FunctionApplication owner) : this(owner, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FunctionApplicationExpression class
        /// with the specified arguments.
        /// </summary>
        /// <param name="owner">The function application.</param>
        /// <param name="codes">The argument expressions.</param>
        public FunctionApplicationExpression(FunctionApplication owner, CodeExpression[] codes)
        {
            this.owner = owner;
            this.codes = codes;
        }

        /// <summary>
        /// Without codes, each argument builds its own expression. With codes, the same array is
        /// passed to every argument and to the function.
        /// </summary>
        private ValueExpression ArgumentAt(int index)
        {
            if (codes == null) {
                return owner.arguments[index].CreateCodeExpression();
            }
            return owner.arguments[index].CreateCodeExpression(codes);
        }

        private ValueExpression FunctionExpression()
        {
            if (codes == null) {
                return owner.function.CreateCodeExpression();
            }
            return owner.function.CreateCodeExpression(codes);
        }

        public virtual CodeExpression BuildCodeExpression()
        {
            ArgumentExpression[] args = new ArgumentExpression[owner.arguments.Length];
            for (int i = 0; i < owner.arguments.Length; i++) {
                // Every argument expression must also be an ArgumentExpression, or this cast
                // throws InvalidCastException.
                args[i] = (ArgumentExpression)ArgumentAt(i);
            }
            // The function's expression must implement IArrayEvaluator, and it receives the
            // arguments in declaration order.
            return ((IArrayEvaluator)FunctionExpression()).Invoke(args);
        }

        public virtual CodeExpression BuildStatement()
        {
            return Moments.AsStatement(BuildCodeExpression());
        }

        public virtual CodeExpression BuildAssignment()
        {
            return Moments.AsAssignment(BuildCodeExpression());
        }
    }
}
