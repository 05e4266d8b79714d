/*
 * Builds translated forms of function invocations with one, three or four arguments, and of an
 * iterated expression node. For the invoke classes, Translate and TranslateDirect both run a
 * private Evaluate. It creates a numbered derived space holding variables for each argument, the
 * result and a proxy. It sets the result to the function applied to wrappers over the argument
 * variables and the proxy to a step object. It then adds the proxy, memoized when eager, to the
 * caller's scope, hides the argument variables and returns a wrapper over the added variable.
 * Reapply and the Apply overloads work differently: they bind or translate the argument operands
 * and forward the operation to whatever the function returns for them. IterantOperator either
 * hands a wrapped node to FiniteBlock.CreateNew or creates a process-kind variable in a new
 * iterant space.
 */
using System;
using App.Expressions;
using BlockExpressions;
using BlockComputations;
using C;
using ExpressionTree;
using Expressions;
using Invocation;
using a;
using ExpressionSemantics;

namespace Blocks;

/// <summary>
/// Represents the invocation of a function of three arguments.
/// </summary>
public class Invoke3Expression : ExpressionTranslator
{
    /// <summary>
    /// Static, so it is shared by every Invoke3Expression and advanced once per Evaluate call.
    /// Successive derived spaces are therefore named "(invoke3-1)", "(invoke3-2)" and so on.
    /// </summary>
    private static long invocationCounter = 1L;

    /// <summary>
    /// The invoked function. Evaluate calls it with ExpressionWrapper values over the argument
    /// variables, while Reapply and Apply call it with the values produced by Bind.
    /// </summary>
    private readonly Func<Operand, Operand, Operand, Operand> combiner;

    private readonly Operand first;

    private readonly Operand second;

    private readonly Operand third;

    /// <summary>
    /// Initializes a new instance of the Invoke3Expression class.
    /// </summary>
    /// <param name="combiner">The invoked function.</param>
    /// <param name="first">The first argument.</param>
    /// <param name="second">The second argument.</param>
    /// <param name="third">The third argument.</param>
    public Invoke3Expression(Func<Operand, Operand, Operand, Operand> combiner, Operand first, Operand second, Operand third)
    {
        this.combiner = combiner;
        this.first = first;
        this.second = second;
        this.third = third;
    }

    /// <summary>
    /// Eager path: Evaluate memoizes the proxy variable before it is added to the scope.
    /// </summary>
    public override Operand Translate(EvalContext context)
    {
        return Evaluate(context, true);
    }

    /// <summary>
    /// Lazy path: the proxy variable itself is added to the scope and wrapped.
    /// </summary>
    public override Operand TranslateDirect(EvalContext context)
    {
        return Evaluate(context, false);
    }

    /// <summary>
    /// The eager flag only selects between the proxy and proxy.Memoized(). Every other step is
    /// identical for Translate and TranslateDirect.
    /// </summary>
    private Operand Evaluate(EvalContext context, bool eager)
    {
        Space space = context.GetSpace();
        long id = invocationCounter++;
        // The derived space is built on the caller's space, and its name carries the counter value
        // taken on the previous line.
        DerivedSpace derived = new DerivedSpace(space, "(invoke3-" + id.ToString() + ")");
        EvalContext arg1 = derived.GetUnit().NewVariable("(arg1)");
        EvalContext arg2 = derived.GetUnit().NewVariable("(arg2)");
        EvalContext arg3 = derived.GetUnit().NewVariable("(arg3)");
        // All five variables come from the unit of the same derived space. This keeps the
        // arguments, the result and the proxy together under one name.
        EvalContext result = derived.GetUnit().NewVariable("(result)");
        EvalContext proxy = derived.GetUnit().NewVariable("(proxy)");
        // The argument variables hold the original operands. The combiner on the next lines sees
        // only wrappers over these variables, not the operands themselves.
        arg1.SetExpression(first);
        arg2.SetExpression(second);
        arg3.SetExpression(third);
        // The combiner runs here once per Evaluate call. Its returned operand becomes the
        // expression of the result variable.
        result.SetExpression(combiner(new ExpressionWrapper(arg1), new ExpressionWrapper(arg2), new ExpressionWrapper(arg3)));
        // The proxy's step receives the result variable together with the combiner and the
        // original operands.
        proxy.SetExpression(new Invoke3Step(result, combiner, first, second, third));
        // Whichever variable is chosen here is the one added to the caller's scope and wrapped for
        // return. The unmemoized proxy is then not referenced again.
        EvalContext value = eager ? proxy.Memoized() : proxy;
        context.GetScope().Add(value);
        // Only the argument variables are hidden, and only after the value is in the scope. The
        // result and proxy variables are left as they are.
        arg1.Hide();
        arg2.Hide();
        arg3.Hide();
        return new ExpressionWrapper(value);
    }

    public override Operand Reapply()
    {
        // Binds on the first operand with the second and third as extra operands. ReapplyCombined
        // then receives the three bound values, applies the combiner and calls Reapply on its
        // result.
        return first.Bind(ReapplyCombined, second, third);
    }

    public override Operand Apply(Operand argument)
    {
        // Each Apply overload follows this pattern. It binds the three operands, applies the
        // combiner to the bound values and forwards the same Apply call, with its own arguments,
        // to the combiner's result.
        return first.Bind((x, y, z) => combiner(x, y, z).Apply(argument), second, third);
    }

    public override Operand Apply(Func<Operand, Operand> function)
    {
        return first.Bind((x, y, z) => combiner(x, y, z).Apply(function), second, third);
    }

    public override Operand Apply(Func<Operand, Operand, Operand> function, Operand argument)
    {
        return first.Bind((x, y, z) => combiner(x, y, z).Apply(function, argument), second, third);
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2)
    {
        return first.Bind((x, y, z) => combiner(x, y, z).Apply(function, argument1, argument2), second, third);
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2, Operand argument3)
    {
        return first.Bind((x, y, z) => combiner(x, y, z).Apply(function, argument1, argument2, argument3), second, third);
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2, Operand argument3, Operand argument4)
    {
        return first.Bind((x, y, z) => combiner(x, y, z).Apply(function, argument1, argument2, argument3, argument4), second, third);
    }

    /// <summary>
    /// A fixed text that does not include the function or the argument operands.
    /// </summary>
    public override string ToString()
    {
        return "invoke3..";
    }

    /// <summary>
    /// Named method passed to Bind by Reapply in place of a lambda.
    /// </summary>
    private Operand ReapplyCombined(Operand x, Operand y, Operand z)
    {
        return combiner(x, y, z).Reapply();
    }
}

/// <summary>
/// Represents the invocation of a function of four arguments.
/// </summary>
public class Invoke4Expression : ExpressionTranslator
{
    /// <summary>
    /// A separate static counter from Invoke3Expression's. Both classes can issue the number 1, but
    /// the names stay apart through their prefixes "(invoke3-" and "(invoke4-".
    /// </summary>
    private static long invocationCounter = 1L;

    private readonly Func<Operand, Operand, Operand, Operand, Operand> combiner;

    private readonly Operand first;

    private readonly Operand second;

    private readonly Operand third;

    private readonly Operand fourth;

    /// <summary>
    /// Initializes a new instance of the Invoke4Expression class.
    /// </summary>
    /// <param name="combiner">The invoked function.</param>
    /// <param name="first">The first argument.</param>
    /// <param name="second">The second argument.</param>
    /// <param name="third">The third argument.</param>
    /// <param name="fourth">The fourth argument.</param>
    public Invoke4Expression(Func<Operand, Operand, Operand, Operand, Operand> combiner, Operand first, Operand second, Operand third, Operand fourth)
    {
        this.combiner = combiner;
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
    }

    public override Operand Translate(EvalContext context)
    {
        return Evaluate(context, true);
    }

    public override Operand TranslateDirect(EvalContext context)
    {
        return Evaluate(context, false);
    }

    private Operand Evaluate(EvalContext context, bool eager)
    {
        Space space = context.GetSpace();
        long id = invocationCounter++;
        // Same construction as the three-argument Evaluate, with a fourth argument variable added
        // before the result and proxy variables.
        DerivedSpace derived = new DerivedSpace(space, "(invoke4-" + id.ToString() + ")");
        EvalContext arg1 = derived.GetUnit().NewVariable("(arg1)");
        EvalContext arg2 = derived.GetUnit().NewVariable("(arg2)");
        EvalContext arg3 = derived.GetUnit().NewVariable("(arg3)");
        EvalContext arg4 = derived.GetUnit().NewVariable("(arg4)");
        EvalContext result = derived.GetUnit().NewVariable("(result)");
        EvalContext proxy = derived.GetUnit().NewVariable("(proxy)");
        arg1.SetExpression(first);
        arg2.SetExpression(second);
        arg3.SetExpression(third);
        arg4.SetExpression(fourth);
        // The combiner is applied once to four wrappers over the argument variables, in the order
        // first to fourth.
        result.SetExpression(combiner(new ExpressionWrapper(arg1), new ExpressionWrapper(arg2), new ExpressionWrapper(arg3), new ExpressionWrapper(arg4)));
        proxy.SetExpression(new Invoke4Step(result, combiner, first, second, third, fourth));
        // As in the three-argument form, this chooses between the proxy and its memoized form; the
        // chosen variable is both scoped and returned.
        EvalContext value = eager ? proxy.Memoized() : proxy;
        context.GetScope().Add(value);
        arg1.Hide();
        arg2.Hide();
        arg3.Hide();
        arg4.Hide();
        return new ExpressionWrapper(value);
    }

    public override Operand Reapply()
    {
        // Binds on the first operand with the remaining three as extra operands. ReapplyCombined
        // gets four bound values.
        return first.Bind(ReapplyCombined, second, third, fourth);
    }

    public override Operand Apply(Operand argument)
    {
        // Forwards Apply to the combiner's result over the four bound values, as the
        // three-argument class does.
        return first.Bind((w, x, y, z) => combiner(w, x, y, z).Apply(argument), second, third, fourth);
    }

    public override Operand Apply(Func<Operand, Operand> function)
    {
        return first.Bind((w, x, y, z) => combiner(w, x, y, z).Apply(function), second, third, fourth);
    }

    public override Operand Apply(Func<Operand, Operand, Operand> function, Operand argument)
    {
        return first.Bind((w, x, y, z) => combiner(w, x, y, z).Apply(function, argument), second, third, fourth);
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2)
    {
        return first.Bind((w, x, y, z) => combiner(w, x, y, z).Apply(function, argument1, argument2), second, third, fourth);
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2, Operand argument3)
    {
        return first.Bind((w, x, y, z) => combiner(w, x, y, z).Apply(function, argument1, argument2, argument3), second, third, fourth);
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2, Operand argument3, Operand argument4)
    {
        return first.Bind((w, x, y, z) => combiner(w, x, y, z).Apply(function, argument1, argument2, argument3, argument4), second, third, fourth);
    }

    public override string ToString()
    {
        return "invoke4..";
    }

    private Operand ReapplyCombined(Operand w, Operand x, Operand y, Operand z)
    {
        return combiner(w, x, y, z).Reapply();
    }
}

/// <summary>
/// Represents the invocation of a function of one argument.
/// </summary>
public class Invoke1Expression : ExpressionTranslator
{
    /// <summary>
    /// Counter for the one-argument form. Its names use the prefix "(invoke-" without a digit, e.g.
    /// "(invoke-1)".
    /// </summary>
    private static long invocationCounter = 1L;

    private readonly Func<Operand, Operand> transform;

    private readonly Operand argument;

    /// <summary>
    /// Initializes a new instance of the Invoke1Expression class.
    /// </summary>
    /// <param name="transform">The invoked function.</param>
    /// <param name="argument">The argument.</param>
    public Invoke1Expression(Func<Operand, Operand> transform, Operand argument)
    {
        this.transform = transform;
        this.argument = argument;
    }

    public override Operand Translate(EvalContext context)
    {
        return Evaluate(context, true);
    }

    public override Operand TranslateDirect(EvalContext context)
    {
        return Evaluate(context, false);
    }

    private Operand Evaluate(EvalContext context, bool eager)
    {
        Space space = context.GetSpace();
        long id = invocationCounter++;
        // One derived space per Evaluate call, holding the variables arg, result and proxy.
        DerivedSpace derived = new DerivedSpace(space, "(invoke-" + id.ToString() + ")");
        EvalContext arg = derived.GetUnit().NewVariable("(arg)");
        EvalContext result = derived.GetUnit().NewVariable("(result)");
        EvalContext proxy = derived.GetUnit().NewVariable("(proxy)");
        arg.SetExpression(argument);
        // The transform is called once with a wrapper over the argument variable.
        result.SetExpression(transform(new ExpressionWrapper(arg)));
        // The step object receives the result variable plus the transform and the original
        // argument operand.
        proxy.SetExpression(new Invoke1Step(result, transform, argument));
        EvalContext value = eager ? proxy.Memoized() : proxy;
        context.GetScope().Add(value);
        // As in the multi-argument forms, only the argument variable is hidden, after the value
        // has been added to the scope.
        arg.Hide();
        return new ExpressionWrapper(value);
    }

    public override Operand Reapply()
    {
        // With a single operand this uses Translate with a function instead of Bind.
        // ReapplyTransformed applies the transform to the translated value and calls Reapply on
        // its result.
        return argument.Translate(ReapplyTransformed);
    }

    public override Operand Apply(Operand other)
    {
        // Each one-argument Apply overload translates the argument, applies the transform and
        // forwards the same Apply call to the transform's result.
        return argument.Translate(x => transform(x).Apply(other));
    }

    public override Operand Apply(Func<Operand, Operand> function)
    {
        return argument.Translate(x => transform(x).Apply(function));
    }

    public override Operand Apply(Func<Operand, Operand, Operand> function, Operand argument1)
    {
        return argument.Translate(x => transform(x).Apply(function, argument1));
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2)
    {
        return argument.Translate(x => transform(x).Apply(function, argument1, argument2));
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2, Operand argument3)
    {
        return argument.Translate(x => transform(x).Apply(function, argument1, argument2, argument3));
    }

    public override Operand Apply(Func<Operand, Operand, Operand, Operand, Operand, Operand> function, Operand argument1, Operand argument2, Operand argument3, Operand argument4)
    {
        return argument.Translate(x => transform(x).Apply(function, argument1, argument2, argument3, argument4));
    }

    public override string ToString()
    {
        return "invoke..";
    }

    private Operand ReapplyTransformed(Operand x)
    {
        return transform(x).Reapply();
    }
}

/// <summary>
/// Represents an iterant process.
/// </summary>
public class IterantOperator : ExpressionTranslator
{
    /// <summary>
    /// Static counter naming iterant spaces "(iterant-1)", "(iterant-2)" and so on. It advances
    /// only on the lazy path through CreateIterant.
    /// </summary>
    private static long iterantCounter = 1L;

    private readonly ExpressionNode node;

    /// <summary>
    /// Initializes a new instance of the IterantOperator class.
    /// </summary>
    /// <param name="node">The iterated expression.</param>
    public IterantOperator(ExpressionNode node)
    {
        this.node = node;
    }

    public override Operand Translate(EvalContext context)
    {
        // Eager path: wraps the node in an IterantNode and passes it to FiniteBlock.CreateNew. No
        // variable or space is created here.
        return FiniteBlock.CreateNew(context, new IterantNode(node));
    }

    /// <summary>
    /// Static form of Translate for callers holding a node but no IterantOperator; it builds the
    /// same result for the same node.
    /// </summary>
    public static Operand Wrap(EvalContext context, ExpressionNode node)
    {
        return FiniteBlock.CreateNew(context, new IterantNode(node));
    }

    public override Operand TranslateDirect(EvalContext context)
    {
        // Lazy path: creates a process variable directly in a new iterant space.
        return CreateIterant(context, node);
    }

    /// <summary>
    /// Static form of TranslateDirect; it delegates to the same CreateIterant helper.
    /// </summary>
    public static Operand WrapLazy(EvalContext context, ExpressionNode node)
    {
        return CreateIterant(context, node);
    }

    private static Operand CreateIterant(EvalContext context, ExpressionNode node)
    {
        Space space = context.GetSpace();
        long id = iterantCounter++;
        // Each call creates a fresh IterantSpace on the caller's space and takes a single
        // "(value)" variable from its unit.
        EvalContext value = new IterantSpace(space, "(iterant-" + id.ToString() + ")").GetUnit().NewVariable("(value)");
        context.GetScope().Add(value);
        // The variable is marked as a process kind before the node is assigned as its expression.
        // It is added to the scope first, as the line above shows.
        value.SetKind(ScalarKind.Process);
        value.SetExpression(node);
        return new ExpressionWrapper(value);
    }

    public override string ToString()
    {
        // A null node yields "iterant ()" because the null-conditional call produces null and
        // concatenation treats it as empty.
        return "iterant (" + node?.ToString() + ")";
    }
}
