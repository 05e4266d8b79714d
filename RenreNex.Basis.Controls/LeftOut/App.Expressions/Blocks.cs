using System;
using BlockExpressions;
using Blocks;
using BlockComputations;
using Expressions;

namespace App.Expressions;

/// <summary>
/// Represents the "result" computation.
/// </summary>
public class ResultBlock : ExpressionTranslator
{
    /// <summary>
    /// This counter is shared by every ResultBlock, and both rewrite paths draw from it. Each call
    /// therefore makes a unit with a fresh name, for example "(result-1)" and then "(result-2)".
    /// </summary>
    private static long nextId = 1L;

    private readonly ExpressionTree.Operand argument;

    /// <summary>
    /// Initializes a new instance of the <see cref="ResultBlock"/> class.
    /// </summary>
    /// <param name="arg">the argument of the function.</param>
    public ResultBlock(ExpressionTree.Operand arg)
    {
        argument = arg;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(result-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new Model(activeSpace, name).CreateModel().AddUnit("(value)");
        // The new unit is added to the calling unit's units, so every rewrite leaves one more unit
        // behind, even if the result is discarded.
        sim.GetUnits().Add(model);
        // The simulation form lifts the argument into a computation. It also wraps the result in a
        // reference to the new unit's parent, so the value is read through that unit.
        model.CombineWith((ExpressionTree.ExpressionNode)new ReferenceComputation(model.GetParentUnit(), (ExpressionTree.ExpressionNode)new ResultComputation((ExpressionTree.Operand)new ComputationLift(argument))));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(result-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new Model(activeSpace, name).CreateModel().AddUnit("(value)");
        sim.GetUnits().Add(model);
        // The block form uses the argument as it is, with no lift and no parent reference.
        model.CombineWith((ExpressionTree.ExpressionNode)new ResultComputation(argument));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Tries to get the value as a double.
    /// </summary>
    /// <returns>nothing if failed</returns>
    public override double? GetDoubleValue()
    {
        // The numeric views pass straight through to the argument, so result(5) reads back as 5.
        return argument.GetDoubleValue();
    }

    /// <summary>
    /// Tries to get the value as an integer.
    /// </summary>
    /// <returns>nothing if failed</returns>
    public override int? GetIntValue()
    {
        return argument.GetIntValue();
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "result(" + argument + ")";
    }
}

/// <summary>
/// Represents the return operation of the block.
/// </summary>
public class ReturnBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    private readonly ExpressionTree.Operand value_e;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReturnBlock"/> class.
    /// </summary>
    /// <param name="value">the expression that returns the result.</param>
    public ReturnBlock(ExpressionTree.Operand value)
    {
        value_e = value;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // In the simulation monad a return block becomes the identity block. The returned
        // expression plays no part in that form.
        return new IdentityBlock().Translate(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(return-block-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new BlockExpression(activeSpace, name).CreateModel().AddUnit("(value)");
        sim.GetUnits().Add(model);
        // Only the block form carries the returned expression, inside its own unit in a
        // BlockExpression space.
        model.CombineWith((ExpressionTree.ExpressionNode)new ReturnBlockComputation(value_e));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Block.return(" + value_e + ")";
    }
}

/// <summary>
/// Represents the bind operation that is not supported.
/// </summary>
public class UnsupportedBlock : ExpressionTranslator
{
    private readonly ExpressionTree.Operand first;
    private readonly string name;
    private readonly ExpressionTree.Operand second;

    /// <summary>
    /// Initializes a new instance of the <see cref="UnsupportedBlock"/> class.
    /// </summary>
    /// <param name="first">the argument of the bind operation that should be evaluated first.</param>
    /// <param name="name">the name that corresponds to the result of the first evaluation.</param>
    /// <param name="second">the expression that evaluates using the name.</param>
    public UnsupportedBlock(ExpressionTree.Operand first, string name, ExpressionTree.Operand second)
    {
        this.first = first;
        this.name = name;
        this.second = second;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // Both rewrite paths throw NotSupportedException, so any expression tree that contains
        // this node cannot be translated in either monad.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// Represents the "Block.run" combinator.
/// </summary>
public class RunBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    private readonly ExpressionTree.Operand generator;
    private readonly ExpressionTree.Operand id;

    /// <summary>
    /// Initializes a new instance of the <see cref="RunBlock"/> class.
    /// </summary>
    /// <param name="generator">the generator of blocks</param>
    /// <param name="id">the block identifier</param>
    public RunBlock(ExpressionTree.Operand generator, ExpressionTree.Operand id)
    {
        this.generator = generator;
        this.id = id;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(run-block-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new DerivedSpace(activeSpace, name).CreateModel().AddUnit("(value)");
        sim.GetUnits().Add(model);
        // As in ResultBlock, the simulation form lifts both the generator and the identifier into
        // computations and reads the result through the parent unit.
        model.CombineWith((ExpressionTree.ExpressionNode)new ReferenceComputation(model.GetParentUnit(), (ExpressionTree.ExpressionNode)new RunGeneratorComputation(ExpressionTree.Operand.Lift(generator), ExpressionTree.Operand.Lift(id))));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(run-block-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new DerivedSpace(activeSpace, name).CreateModel().AddUnit("(value)");
        sim.GetUnits().Add(model);
        // The block form passes the generator and identifier through without lifting them.
        model.CombineWith((ExpressionTree.ExpressionNode)new RunGeneratorComputation(generator, id));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Block.run (" + generator + ", " + id + ")";
    }
}

/// <summary>
/// Represents the "Block.runCount" combinator.
/// </summary>
public class RunCountBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    /// <summary>
    /// Initializes a new instance of the <see cref="RunCountBlock"/> class.
    /// </summary>
    public RunCountBlock()
    {
    }

    /// <summary>
    /// Both monads share this builder, so the simulation and block forms of runCount are the same
    /// integer unit. Each call still makes a new unit.
    /// </summary>
    private ExpressionTree.Operand Build(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(run-count-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new DerivedSpace(activeSpace, name).CreateModel().AddUnit("(value)");
        ExpressionSemantics.EvalContext parentUnit = model.GetParentUnit();
        sim.GetUnits().Add(model);
        // The integer kind is set on the parent of the new unit, not on the unit that holds the
        // computation.
        parentUnit.SetKind(ExpressionSemantics.ScalarKind.Integer);
        model.CombineWith((ExpressionTree.ExpressionNode)new RunCountComputation());
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        return Build(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        return Build(sim);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "runCount";
    }
}

/// <summary>
/// Represents the "Block.runIndex" combinator.
/// </summary>
public class RunIndexBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    /// <summary>
    /// Initializes a new instance of the <see cref="RunIndexBlock"/> class.
    /// </summary>
    public RunIndexBlock()
    {
    }

    /// <summary>
    /// The shared builder makes runIndex identical in both monads. The integer kind goes on the
    /// parent unit, as in RunCountBlock.
    /// </summary>
    private ExpressionTree.Operand Build(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(run-index-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new DerivedSpace(activeSpace, name).CreateModel().AddUnit("(value)");
        ExpressionSemantics.EvalContext parentUnit = model.GetParentUnit();
        sim.GetUnits().Add(model);
        parentUnit.SetKind(ExpressionSemantics.ScalarKind.Integer);
        // The fully qualified name is needed because this class has the same name as the BlockComputations
        // computation node it wraps.
        model.CombineWith((ExpressionTree.ExpressionNode)new global::BlockComputations.RunIndexBlock());
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        return Build(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        return Build(sim);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "runIndex";
    }
}

/// <summary>
/// Represents the operation that adds a value to sampling statistics.
/// </summary>
public class SamplingStatsAdd : ComputedExpression
{
    private readonly ExpressionTree.Operand sample;
    private readonly ExpressionTree.Operand stats;

    /// <summary>
    /// Initializes a new instance of the <see cref="SamplingStatsAdd"/> class.
    /// </summary>
    /// <param name="x">the value to add.</param>
    /// <param name="st">the sampling statistics to add to.</param>
    public SamplingStatsAdd(ExpressionTree.Operand x, ExpressionTree.Operand st)
    {
        sample = x;
        stats = st;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // Both operands are rewritten in the same monad, and a new node is built, so the original
        // node is never changed.
        return new SamplingStatsAdd(sample.Translate(sim), stats.Translate(sim));
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        return new SamplingStatsAdd(sample.TranslateDirect(sim), stats.TranslateDirect(sim));
    }

    /// <summary>
    /// This is the lenient type rule. It never throws and answers ComputationNothing.Shape for any
    /// mismatch, so callers that only probe a type can continue.
    /// </summary>
    private ExpressionSemantics.ActionShape CalcValueType(ExpressionSemantics.ActionShape shape1, ExpressionSemantics.ActionShape shape2)
    {
        // The statistics operand decides the element type, and the sample must then match it. For
        // example, add(3, intStats) is IntSamplingStats, while add(2.5, intStats) gives Nothing
        // here and a compilation error below.
        if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape2))
        {
            if (ExpressionSemantics.ActionShape.IsInt(shape1))
                return ExpressionSemantics.ActionShape.IntSamplingStats;
            else
                return ExpressionTree.ComputationNothing.Shape;
        }
        else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape2))
        {
            if (ExpressionSemantics.ActionShape.IsDouble(shape1))
                return ExpressionSemantics.ActionShape.DoubleSamplingStats;
            else
                return ExpressionTree.ComputationNothing.Shape;
        }
        else
            return ExpressionTree.ComputationNothing.Shape;
    }

    /// <summary>
    /// This is the strict twin of CalcValueType. It returns the same shapes for valid input, but it
    /// blames the sample when the sample is the wrong scalar and the statistics when they are not
    /// SamplingStats.
    /// </summary>
    private ExpressionSemantics.ActionShape CalcType(ExpressionSemantics.ActionShape shape1, ExpressionSemantics.ActionShape shape2)
    {
        if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape2))
        {
            if (ExpressionSemantics.ActionShape.IsInt(shape1))
                return ExpressionSemantics.ActionShape.IntSamplingStats;
            else
                throw new ExpressionCompilation.CompilationError(sample, "Expected the first argument to be an integer expression");
        }
        else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape2))
        {
            if (ExpressionSemantics.ActionShape.IsDouble(shape1))
                return ExpressionSemantics.ActionShape.DoubleSamplingStats;
            else
                throw new ExpressionCompilation.CompilationError(sample, "Expected the first argument to be a scalar expression");
        }
        else
        {
            throw new ExpressionCompilation.CompilationError(stats, "Expected the second argument to be a SamplingStats expression");
        }
    }

    /// <summary>
    /// Infers the type of the expression without raising errors.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef ResultKind()
    {
        ExpressionSemantics.TypeRef type1 = sample.ResultKind();
        ExpressionSemantics.TypeRef type2 = stats.ResultKind();
        return new ExpressionSemantics.TypeRef(CalcValueType(type1.GetShape(), type2.GetShape()));
    }

    /// <summary>
    /// Infers the type of the expression, raising an error for invalid arguments.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef RequireKind()
    {
        ExpressionSemantics.TypeRef type1 = sample.RequireKind();
        ExpressionSemantics.TypeRef type2 = stats.RequireKind();
        return new ExpressionSemantics.TypeRef(CalcType(type1.GetShape(), type2.GetShape()));
    }

    /// <summary>
    /// Return the script representation.
    /// </summary>
    /// <param name="env">the translation environment.</param>
    /// <returns>the script</returns>
    public override string ToScript(string env)
    {
        // Doubled braces are literal braces for string.Format, with {0} the sample and {1} the
        // statistics. The sample is bound before the statistics, so its effects run first in the
        // generated script.
        return string.Format("simulation.Bind({0}, function(a) {{ \r\n  return simulation.Bind({1}, function(st) {{ \r\n    return simulation.Return(TranslationOptionModule.SamplingStatsAdd(a, st)); \r\n  }}); \r\n}})", sample.ToScript(env), stats.ToScript(env));
    }

    /// <summary>
    /// Creates the code builder.
    /// </summary>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression()
    {
        return new AddMethodCall(this);
    }

    /// <summary>
    /// Creates the code builder with the specified arguments.
    /// </summary>
    /// <param name="args">the arguments</param>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression(System.CodeDom.CodeExpression[] args)
    {
        return new AddMethodCall(this, args);
    }

    /// <summary>
    /// Output a text representation of the object to the string.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "SamplingStats.add(" + sample + ", " + stats + ")";
    }

    #region Compiling in C#

    /// <summary>
    /// Represents the code of the operation that adds a value to sampling statistics.
    /// </summary>
    protected class AddMethodCall : d.IntStatsExpression, CodeExpressions.ValueExpression, d.DoubleStatsExpression
    {
        private readonly SamplingStatsAdd owner;
        private readonly System.CodeDom.CodeExpression[] args;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddMethodCall"/> class.
        /// </summary>
        /// <param name="owner">the operation that adds a value to sampling statistics</param>
        public AddMethodCall(SamplingStatsAdd owner) : this(owner, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddMethodCall"/> class.
        /// </summary>
        /// <param name="owner">the operation that adds a value to sampling statistics</param>
        /// <param name="args">the arguments</param>
        public AddMethodCall(SamplingStatsAdd owner, System.CodeDom.CodeExpression[] args)
        {
            this.owner = owner;
            this.args = args;
        }

        /// <summary>
        /// Gets a code expression for integer sampling statistics.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression CreateStatement()
        {
            // This is the integer path. The caller must already know the statistics are integer,
            // because the builder of the statistics operand is cast to IntStatsExpression and
            // fails otherwise.
            System.CodeDom.CodeExpression ce1 = IntStatsCode().CreateStatement();
            // The integer path takes the assignable form of the sample, while the double path
            // below takes its reference form.
            System.CodeDom.CodeExpression ce2 = ValueCode().GetAssignExpression();
            return new System.CodeDom.CodeMethodInvokeExpression(ce1, "Add", new System.CodeDom.CodeExpression[] { ce2 });
        }

        /// <summary>
        /// Gets a code expression for double sampling statistics.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression CreateExpression()
        {
            // This is the double path, which mirrors CreateStatement. It uses CreateExpression on
            // a DoubleStatsExpression builder.
            System.CodeDom.CodeExpression ce1 = DoubleStatsCode().CreateExpression();
            System.CodeDom.CodeExpression ce2 = ValueCode().GetReferenceExpression();
            return new System.CodeDom.CodeMethodInvokeExpression(ce1, "Add", new System.CodeDom.CodeExpression[] { ce2 });
        }

        private ExpressionCompilation.ArgumentExpression ValueCode()
        {
            // A null args array means the operand builder is made without arguments. Otherwise the
            // same array is passed down unchanged to every operand.
            return (ExpressionCompilation.ArgumentExpression)(args != null ? owner.sample.CreateCodeExpression(args) : owner.sample.CreateCodeExpression());
        }

        private d.IntStatsExpression IntStatsCode()
        {
            return (d.IntStatsExpression)(args != null ? owner.stats.CreateCodeExpression(args) : owner.stats.CreateCodeExpression());
        }

        private d.DoubleStatsExpression DoubleStatsCode()
        {
            return (d.DoubleStatsExpression)(args != null ? owner.stats.CreateCodeExpression(args) : owner.stats.CreateCodeExpression());
        }
    }
    #endregion Compiling in C#
}

/// <summary>
/// Represents the operation that appends sampling statistics to another.
/// </summary>
public class SamplingStatsAppend : ComputedExpression
{
    private readonly ExpressionTree.Operand first;
    private readonly ExpressionTree.Operand second;

    /// <summary>
    /// Initializes a new instance of the <see cref="SamplingStatsAppend"/> class.
    /// </summary>
    /// <param name="st1">the sampling statistics to append to.</param>
    /// <param name="st2">the sampling statistics to add from.</param>
    public SamplingStatsAppend(ExpressionTree.Operand st1, ExpressionTree.Operand st2)
    {
        first = st1;
        second = st2;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        return new SamplingStatsAppend(first.Translate(sim), second.Translate(sim));
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        return new SamplingStatsAppend(first.TranslateDirect(sim), second.TranslateDirect(sim));
    }

    private ExpressionSemantics.ActionShape CalcValueType(ExpressionSemantics.ActionShape shape1, ExpressionSemantics.ActionShape shape2)
    {
        // Both operands must be SamplingStats of the same element type. Mixing integer and double
        // statistics gives Nothing here.
        if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape1))
        {
            if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape2))
                return ExpressionSemantics.ActionShape.IntSamplingStats;
            else
                return ExpressionTree.ComputationNothing.Shape;
        }
        else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape1))
        {
            if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape2))
                return ExpressionSemantics.ActionShape.DoubleSamplingStats;
            else
                return ExpressionTree.ComputationNothing.Shape;
        }
        else
            return ExpressionTree.ComputationNothing.Shape;
    }

    /// <summary>
    /// Every mismatch, including a bad second operand, is reported against the first operand.
    /// </summary>
    private ExpressionSemantics.ActionShape CalcType(ExpressionSemantics.ActionShape shape1, ExpressionSemantics.ActionShape shape2)
    {
        if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape1))
        {
            if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape2))
                return ExpressionSemantics.ActionShape.IntSamplingStats;
            else
                throw new ExpressionCompilation.CompilationError(first, "Expected the both arguments to be SamplingStats expressions of the same type");
        }
        else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape1))
        {
            if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape2))
                return ExpressionSemantics.ActionShape.DoubleSamplingStats;
            else
                throw new ExpressionCompilation.CompilationError(first, "Expected the both arguments to be SamplingStats expressions of the same type");
        }
        else
        {
            throw new ExpressionCompilation.CompilationError(first, "Expected the both arguments to be SamplingStats expressions of the same type");
        }
    }

    /// <summary>
    /// Infers the type of the expression without raising errors.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef ResultKind()
    {
        ExpressionSemantics.TypeRef type1 = first.ResultKind();
        ExpressionSemantics.TypeRef type2 = second.ResultKind();
        return new ExpressionSemantics.TypeRef(CalcValueType(type1.GetShape(), type2.GetShape()));
    }

    /// <summary>
    /// Infers the type of the expression, raising an error for invalid arguments.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef RequireKind()
    {
        ExpressionSemantics.TypeRef type1 = first.RequireKind();
        ExpressionSemantics.TypeRef type2 = second.RequireKind();
        return new ExpressionSemantics.TypeRef(CalcType(type1.GetShape(), type2.GetShape()));
    }

    /// <summary>
    /// Return the script representation.
    /// </summary>
    /// <param name="env">the translation environment.</param>
    /// <returns>the script</returns>
    public override string ToScript(string env)
    {
        // The first statistics value is bound as st1 and then the second as st2, in that order.
        // The doubled braces are literal braces for string.Format.
        return string.Format("simulation.Bind({0}, function(st1) {{ \r\n  return simulation.Bind({1}, function(st2) {{ \r\n    return simulation.Return(TranslationOptionModule.SamplingStatsAppend(st1, st2)); \r\n  }}); \r\n}})", first.ToScript(env), second.ToScript(env));
    }

    /// <summary>
    /// Creates the code builder.
    /// </summary>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression()
    {
        return new AppendMethodCall(this);
    }

    /// <summary>
    /// Creates the code builder with the specified arguments.
    /// </summary>
    /// <param name="args">the arguments</param>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression(System.CodeDom.CodeExpression[] args)
    {
        return new AppendMethodCall(this, args);
    }

    /// <summary>
    /// Output a text representation of the object to the string.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "SamplingStats.append(" + first + ", " + second + ")";
    }

    #region Compiling in C#

    /// <summary>
    /// Represents the code of the operation that appends sampling statistics.
    /// </summary>
    protected class AppendMethodCall : d.IntStatsExpression, CodeExpressions.ValueExpression, d.DoubleStatsExpression
    {
        private readonly SamplingStatsAppend owner;
        private readonly System.CodeDom.CodeExpression[] args;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppendMethodCall"/> class.
        /// </summary>
        /// <param name="owner">the operation that appends sampling statistics</param>
        public AppendMethodCall(SamplingStatsAppend owner) : this(owner, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppendMethodCall"/> class.
        /// </summary>
        /// <param name="owner">the operation that appends sampling statistics</param>
        /// <param name="args">the arguments</param>
        public AppendMethodCall(SamplingStatsAppend owner, System.CodeDom.CodeExpression[] args)
        {
            this.owner = owner;
            this.args = args;
        }

        /// <summary>
        /// Gets a code expression for integer sampling statistics.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression CreateStatement()
        {
            System.CodeDom.CodeExpression ce1 = FirstIntStats().CreateStatement();
            System.CodeDom.CodeExpression ce2 = SecondIntStats().CreateStatement();
            // The generated call is first.Append(second), so the result carries the receiver's
            // statistics object.
            return new System.CodeDom.CodeMethodInvokeExpression(ce1, "Append", new System.CodeDom.CodeExpression[] { ce2 });
        }

        /// <summary>
        /// Gets a code expression for double sampling statistics.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression CreateExpression()
        {
            System.CodeDom.CodeExpression ce1 = FirstDoubleStats().CreateExpression();
            System.CodeDom.CodeExpression ce2 = SecondDoubleStats().CreateExpression();
            return new System.CodeDom.CodeMethodInvokeExpression(ce1, "Append", new System.CodeDom.CodeExpression[] { ce2 });
        }

        private d.IntStatsExpression FirstIntStats()
        {
            return (d.IntStatsExpression)(args != null ? owner.first.CreateCodeExpression(args) : owner.first.CreateCodeExpression());
        }

        private d.DoubleStatsExpression FirstDoubleStats()
        {
            return (d.DoubleStatsExpression)(args != null ? owner.first.CreateCodeExpression(args) : owner.first.CreateCodeExpression());
        }

        private d.IntStatsExpression SecondIntStats()
        {
            return (d.IntStatsExpression)(args != null ? owner.second.CreateCodeExpression(args) : owner.second.CreateCodeExpression());
        }

        private d.DoubleStatsExpression SecondDoubleStats()
        {
            return (d.DoubleStatsExpression)(args != null ? owner.second.CreateCodeExpression(args) : owner.second.CreateCodeExpression());
        }
    }
    #endregion Compiling in C#
}

/// <summary>
/// Represents the unary operation that is defined for sampling statistics.
/// </summary>
public class SamplingStatsAccessor : ComputedExpression
{
    private readonly a.StatsOperation operation;
    private readonly ExpressionTree.Operand stats;

    /// <summary>
    /// Initializes a new instance of the <see cref="SamplingStatsAccessor"/> class.
    /// </summary>
    /// <param name="op">the operation</param>
    /// <param name="st">the sampling statistics.</param>
    public SamplingStatsAccessor(a.StatsOperation op, ExpressionTree.Operand st)
    {
        operation = op;
        stats = st;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        return new SamplingStatsAccessor(operation, stats.Translate(sim));
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        return new SamplingStatsAccessor(operation, stats.TranslateDirect(sim));
    }

    private ExpressionSemantics.ActionShape CalcValueType(ExpressionSemantics.ActionShape shape)
    {
        switch (operation)
        {
            // Count is Int for both integer and double statistics.
            case a.StatsOperation.Count:
                {
                    if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Int;
                    else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Int;
                    else
                        return ExpressionTree.ComputationNothing.Shape;
                }
            // Minimum and Maximum keep the element type, giving Int for integer statistics and
            // Double for double statistics.
            case a.StatsOperation.Minimum:
            case a.StatsOperation.Maximum:
                {
                    if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Int;
                    else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Double;
                    else
                        return ExpressionTree.ComputationNothing.Shape;
                }
            // Moment-based results are always Double, even for integer statistics. For example,
            // the mean of the integer samples 1 and 2 is 1.5.
            case a.StatsOperation.Mean:
            case a.StatsOperation.Mean2:
            case a.StatsOperation.Variance:
            case a.StatsOperation.Deviation:
                {
                    if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Double;
                    else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Double;
                    else
                        return ExpressionTree.ComputationNothing.Shape;
                }
            // An operation outside this switch passes type inference as Nothing. ScriptBody,
            // ToString and TranslateCore then throw InvalidOperationException for it.
            default:
                {
                    return ExpressionTree.ComputationNothing.Shape;
                }
        }
    }

    private ExpressionSemantics.ActionShape CalcType(ExpressionSemantics.ActionShape shape)
    {
        switch (operation)
        {
            case a.StatsOperation.Count:
                {
                    if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Int;
                    else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Int;
                    else
                        throw new ExpressionCompilation.CompilationError(stats, "Expected the SamplingStats instance");
                }
            case a.StatsOperation.Minimum:
            case a.StatsOperation.Maximum:
                {
                    if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Int;
                    else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Double;
                    else
                        throw new ExpressionCompilation.CompilationError(stats, "Expected the SamplingStats instance");
                }
            case a.StatsOperation.Mean:
            case a.StatsOperation.Mean2:
            case a.StatsOperation.Variance:
            case a.StatsOperation.Deviation:
                {
                    if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Double;
                    else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape))
                        return ExpressionSemantics.ActionShape.Double;
                    else
                        throw new ExpressionCompilation.CompilationError(stats, "Expected the SamplingStats instance");
                }
            // Unlike the other branches, the strict check does not raise a CompilationError for an
            // operation it doesn't know. It returns Nothing like the lenient one.
            default:
                {
                    return ExpressionTree.ComputationNothing.Shape;
                }
        }
    }

    /// <summary>
    /// Infers the type of the expression without raising errors.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef ResultKind()
    {
        ExpressionSemantics.TypeRef type = stats.ResultKind();
        return new ExpressionSemantics.TypeRef(CalcValueType(type.GetShape()));
    }

    /// <summary>
    /// Infers the type of the expression, raising an error for invalid arguments.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef RequireKind()
    {
        ExpressionSemantics.TypeRef type = stats.RequireKind();
        return new ExpressionSemantics.TypeRef(CalcType(type.GetShape()));
    }

    /// <summary>
    /// Return the script representation.
    /// </summary>
    /// <param name="env">the translation environment.</param>
    /// <returns>the script</returns>
    public override string ToScript(string env)
    {
        // The statistics value is bound as a, and ScriptBody must refer to it under that exact
        // name.
        return string.Format("simulation.Bind({0}, function(a) {{ return {1}; }})", stats.ToScript(env), ScriptBody());
    }

    /// <summary>
    /// Each supported operation maps to one script helper that takes the bound value a. This switch
    /// must list the same operations as TranslateCore and ToString.
    /// </summary>
    private string ScriptBody()
    {
        switch (operation)
        {
            case a.StatsOperation.Count:
                return "simulation.Return(TranslationOptionModule.SamplingStatsCount(a))";
            case a.StatsOperation.Minimum:
                return "simulation.Return(TranslationOptionModule.SamplingStatsMinimum(a))";
            case a.StatsOperation.Maximum:
                return "simulation.Return(TranslationOptionModule.SamplingStatsMaximum(a))";
            case a.StatsOperation.Mean:
                return "simulation.Return(TranslationOptionModule.SamplingStatsMean(a))";
            case a.StatsOperation.Mean2:
                return "simulation.Return(TranslationOptionModule.SamplingStatsMean2(a))";
            case a.StatsOperation.Variance:
                return "simulation.Return(TranslationOptionModule.SamplingStatsVariance(a))";
            case a.StatsOperation.Deviation:
                return "simulation.Return(TranslationOptionModule.SamplingStatsDeviation(a))";
            default:
                {
                    throw new InvalidOperationException();
                }
        }
    }

    /// <summary>
    /// Creates the code builder.
    /// </summary>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression()
    {
        return new StatPropertyReference(this);
    }

    /// <summary>
    /// Creates the code builder with the specified arguments.
    /// </summary>
    /// <param name="args">the arguments</param>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression(System.CodeDom.CodeExpression[] args)
    {
        return new StatPropertyReference(this, args);
    }

    /// <summary>
    /// Output a text representation of the object to the string.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        switch (operation)
        {
            case a.StatsOperation.Count:
                return "SamplingStats.count(" + stats + ")";
            case a.StatsOperation.Minimum:
                return "SamplingStats.min(" + stats + ")";
            case a.StatsOperation.Maximum:
                return "SamplingStats.max(" + stats + ")";
            case a.StatsOperation.Mean:
                return "SamplingStats.mean(" + stats + ")";
            case a.StatsOperation.Mean2:
                return "SamplingStats.mean2(" + stats + ")";
            case a.StatsOperation.Variance:
                return "SamplingStats.variance(" + stats + ")";
            case a.StatsOperation.Deviation:
                return "SamplingStats.deviation(" + stats + ")";
            default:
                {
                    throw new InvalidOperationException();
                }
        }
    }

    #region Compiling in C#

    /// <summary>
    /// Represents the code of the unary operation that is defined for sampling statistics.
    /// </summary>
    protected class StatPropertyReference : ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
    {
        private readonly SamplingStatsAccessor owner;
        private readonly System.CodeDom.CodeExpression[] args;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatPropertyReference"/> class.
        /// </summary>
        /// <param name="owner">the unary operation that is defined for sampling statistics</param>
        public StatPropertyReference(SamplingStatsAccessor owner) : this(owner, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatPropertyReference"/> class.
        /// </summary>
        /// <param name="owner">the unary operation that is defined for sampling statistics</param>
        /// <param name="args">the arguments</param>
        public StatPropertyReference(SamplingStatsAccessor owner, System.CodeDom.CodeExpression[] args)
        {
            this.owner = owner;
            this.args = args;
        }

        /// <summary>
        /// Gets the value code expression.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression GetValueExpression()
        {
            return B.Moments.ToValue(TranslateCore());
        }

        /// <summary>
        /// Gets the assignable code expression.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression GetAssignExpression()
        {
            return B.Moments.ToAssign(TranslateCore());
        }

        /// <summary>
        /// Gets the reference code expression.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression GetReferenceExpression()
        {
            return B.Moments.ToReference(TranslateCore());
        }

        /// <summary>
        /// The generated code reads a property of the statistics object whose name matches the
        /// operation. For example, Mean becomes &lt;stats&gt;.Mean.
        /// </summary>
        private System.CodeDom.CodeExpression TranslateCore()
        {
            string propName = null;
            switch (owner.operation)
            {
                case a.StatsOperation.Count:
                    {
                        propName = "Count";
                        break;
                    }
                case a.StatsOperation.Minimum:
                    {
                        propName = "Minimum";
                        break;
                    }
                case a.StatsOperation.Maximum:
                    {
                        propName = "Maximum";
                        break;
                    }
                case a.StatsOperation.Mean:
                    {
                        propName = "Mean";
                        break;
                    }
                case a.StatsOperation.Mean2:
                    {
                        propName = "Mean2";
                        break;
                    }
                case a.StatsOperation.Variance:
                    {
                        propName = "Variance";
                        break;
                    }
                case a.StatsOperation.Deviation:
                    {
                        propName = "Deviation";
                        break;
                    }
                default:
                    {
                        throw new InvalidOperationException();
                    }
            }
            return new System.CodeDom.CodePropertyReferenceExpression(StatsCode(), propName);
        }

        private System.CodeDom.CodeExpression StatsCode()
        {
            // The element type is found with the lenient inference, so this step relies on the
            // strict check having already succeeded. An operand that is neither integer nor double
            // statistics ends in InvalidOperationException.
            ExpressionSemantics.ActionShape shape = owner.stats.ResultKind().GetShape();
            CodeExpressions.ValueExpression ce1 = (args != null ? owner.stats.CreateCodeExpression(args) : owner.stats.CreateCodeExpression());
            // The shape picks which interface the operand builder is cast to. Integer statistics
            // go through CreateStatement, and double statistics through CreateExpression.
            if (ExpressionSemantics.ActionShape.IsIntSamplingStats(shape))
            {
                return ((d.IntStatsExpression)ce1).CreateStatement();
            }
            else if (ExpressionSemantics.ActionShape.IsDoubleSamplingStats(shape))
            {
                return ((d.DoubleStatsExpression)ce1).CreateExpression();
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }

    #endregion Compiling in C#
}

/// <summary>
/// Represents the seize operation.
/// </summary>
public class SeizeBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    private readonly ExpressionTree.Operand resource;

    /// <summary>
    /// Initializes a new instance of the <see cref="SeizeBlock"/> class.
    /// </summary>
    /// <param name="r">the expression that evaluates to a resource.</param>
    public SeizeBlock(ExpressionTree.Operand r)
    {
        resource = r;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // Seizing only has meaning inside a block. In the simulation monad it becomes the identity
        // block, and the resource is not used.
        return new IdentityBlock().Translate(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(seize-block-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new SeizeSpace(activeSpace, name).CreateModel().AddUnit("(value)");
        sim.GetUnits().Add(model);
        // The fully qualified name is needed because this class and the BlockComputations node share the
        // name SeizeBlock. The resource operand is handed over without being rewritten.
        model.CombineWith((ExpressionTree.ExpressionNode)new global::BlockComputations.SeizeBlock(resource));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Block.seize(" + resource + ")";
    }
}

/// <summary>
/// Represents the "Block.select" combinator.
/// </summary>
public class SelectBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    private readonly ExpressionTree.Operand predicate;
    private readonly ExpressionTree.Operand alternative1;
    private readonly ExpressionTree.Operand alternative2;

    /// <summary>
    /// Initializes a new instance of the <see cref="SelectBlock"/> class.
    /// </summary>
    /// <param name="p">the predicate, which evaluates to a boolean.</param>
    /// <param name="alternative1">the expression, which computes the first alternative block.</param>
    /// <param name="alternative2">the expression, which computes the second alternative block.</param>
    public SelectBlock(ExpressionTree.Operand p, ExpressionTree.Operand alternative1, ExpressionTree.Operand alternative2)
    {
        predicate = p;
        this.alternative1 = alternative1;
        this.alternative2 = alternative2;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // In the simulation monad a select becomes the empty block, not the identity block used by
        // seize, return and split. The predicate and both alternatives are dropped.
        return new EmptyBlock().Rewrite(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(select-block-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new BlockExpression(activeSpace, name).CreateModel().AddUnit("(value)");
        sim.GetUnits().Add(model);
        // The predicate and both alternatives are passed to the BlockComputations node without being
        // rewritten. The fully qualified name avoids a clash with this class.
        model.CombineWith((ExpressionTree.ExpressionNode)new global::BlockComputations.SelectBlock(predicate, alternative1, alternative2));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Block.select (if " + predicate + " then " + alternative1 + " else " + alternative2 + ")";
    }
}

/// <summary>
/// Represents the "BlockGenerator.bySignal" generator.
/// </summary>
public class GeneratorBySignal : ComputedExpression
{
    private readonly ExpressionSemantics.EvalContext context;
    private readonly ExpressionTree.Operand signal;

    /// <summary>
    /// Initializes a new instance of the <see cref="GeneratorBySignal"/> class.
    /// </summary>
    /// <param name="signal_e">the expression that evaluates to a signal.</param>
    public GeneratorBySignal(ExpressionTree.Operand signal_e) : base()
    {
        context = null;
        signal = signal_e;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GeneratorBySignal"/> class.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <param name="signal_e">the expression that evaluates to a signal.</param>
    public GeneratorBySignal(ExpressionSemantics.EvalContext sim, ExpressionTree.Operand signal_e) : base()
    {
        context = sim;
        signal = signal_e;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // The rewrite records the unit it was rewritten in. The one-argument constructor leaves
        // that context null, so only rewritten nodes carry it.
        return new GeneratorBySignal(sim, signal.Translate(sim));
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        return new GeneratorBySignal(sim, signal.TranslateDirect(sim));
    }

    /// <summary>
    /// Only arrival and preemptible-arrival signals can drive a block generator, and each kind maps
    /// to its own generator shape.
    /// </summary>
    private ExpressionSemantics.ActionShape CalcValueType(ExpressionSemantics.ProcessKind kind)
    {
        if (ExpressionSemantics.ProcessKind.IsArrival(kind))
        {
            return ExpressionSemantics.ActionShape.ArrivalBlockGenerator;
        }
        else if (ExpressionSemantics.ProcessKind.IsPreemptibleArrival(kind))
        {
            return ExpressionSemantics.ActionShape.PreemptibleBlockGenerator;
        }
        else
        {
            return ExpressionTree.ComputationNothing.Shape;
        }
    }

    private ExpressionSemantics.ActionShape CalcType(ExpressionSemantics.ProcessKind kind)
    {
        if (ExpressionSemantics.ProcessKind.IsArrival(kind))
        {
            return ExpressionSemantics.ActionShape.ArrivalBlockGenerator;
        }
        else if (ExpressionSemantics.ProcessKind.IsPreemptibleArrival(kind))
        {
            return ExpressionSemantics.ActionShape.PreemptibleBlockGenerator;
        }
        else
        {
            throw new ExpressionCompilation.CompilationError(signal, "Unknown type of arrival events");
        }
    }

    /// <summary>
    /// A non-signal operand yields Nothing before its process kind is examined.
    /// </summary>
    private ExpressionSemantics.ActionShape CalcValueType(ExpressionSemantics.ActionShape shape)
    {
        if (ExpressionSemantics.ActionShape.IsSignal(shape))
        {
            return CalcValueType(shape.GetProcessKind());
        }
        else
        {
            return ExpressionTree.ComputationNothing.Shape;
        }
    }

    private ExpressionSemantics.ActionShape CalcType(ExpressionSemantics.ActionShape shape)
    {
        if (ExpressionSemantics.ActionShape.IsSignal(shape))
        {
            return CalcType(shape.GetProcessKind());
        }
        else
        {
            throw new ExpressionCompilation.CompilationError(signal, "Expected a signal computation");
        }
    }

    /// <summary>
    /// Infers the type of the expression without raising errors.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef ResultKind()
    {
        return new ExpressionSemantics.TypeRef(CalcValueType(signal.ResultKind().GetShape()));
    }

    /// <summary>
    /// Infers the type of the expression, raising an error for invalid arguments.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef RequireKind()
    {
        return new ExpressionSemantics.TypeRef(CalcType(signal.RequireKind().GetShape()));
    }

    /// <summary>
    /// Return the script representation.
    /// </summary>
    /// <param name="env">the translation environment.</param>
    /// <returns>the script</returns>
    public override string ToScript(string env)
    {
        // The signal is bound as s and passed to the generator helper. This script uses "\n" line
        // breaks, while the sampling-statistics scripts use "\r\n".
        return "simulation.Bind(" + signal.ToScript(env) + ", function(s) {\n  return simulation.Return (TranslationOptionModule.GeneratorBlockBySignal(s));\n})";
    }

    /// <summary>
    /// Creates the code builder.
    /// </summary>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression()
    {
        return new SignalGeneratorExpression(this);
    }

    /// <summary>
    /// Creates the code builder with the specified arguments.
    /// </summary>
    /// <param name="args">the arguments</param>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression(System.CodeDom.CodeExpression[] args)
    {
        return new SignalGeneratorExpression(this, args);
    }

    /// <summary>
    /// Output a text representation of the object to the string.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "BlockGenerator.bySignal (" + signal + ")";
    }

    #region Compiling in C#

    /// <summary>
    /// Represents the code of the "BlockGenerator.bySignal" generator.
    /// </summary>
    protected class SignalGeneratorExpression : d.BlockGeneratorExpression, CodeExpressions.ValueExpression
    {
        private readonly d.IEmptySignal signal;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalGeneratorExpression"/> class.
        /// </summary>
        /// <param name="s">the "BlockGenerator.bySignal" generator</param>
        public SignalGeneratorExpression(GeneratorBySignal s) : base()
        {
            // The signal builder must implement IEmptySignal. Otherwise the cast fails as soon as
            // the generator builder is created.
            signal = (d.IEmptySignal)s.signal.CreateCodeExpression();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalGeneratorExpression"/> class.
        /// </summary>
        /// <param name="s">the "BlockGenerator.bySignal" generator</param>
        /// <param name="args">the arguments</param>
        public SignalGeneratorExpression(GeneratorBySignal s, System.CodeDom.CodeExpression[] args) : base()
        {
            signal = (d.IEmptySignal)s.signal.CreateCodeExpression(args);
        }

        /// <summary>
        /// Gets a code expression of the block generator.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression BuildGeneratorExpression()
        {
            return D.GeneratorCode.BySignal(signal);
        }
    }

    #endregion Compiling in C#
}

/// <summary>
/// Represents the "smoothN" function within blocks.
/// </summary>
public class SmoothNBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    private readonly ExpressionTree.Operand source;
    private readonly ExpressionTree.Operand value;
    private readonly int order;
    private readonly ExpressionTree.Operand initial;

    /// <summary>
    /// Initializes a new instance of the <see cref="SmoothNBlock"/> class.
    /// </summary>
    /// <param name="expr">the expression to which the method is applied.</param>
    /// <param name="v_e">the specified value to smooth.</param>
    /// <param name="n">the order of the method.</param>
    /// <param name="i_e">the initial value.</param>
    public SmoothNBlock(ExpressionTree.Operand expr, ExpressionTree.Operand v_e, int n, ExpressionTree.Operand i_e)
    {
        // The order must be positive, for example 3 for a third-order smoothing. Trace.Assert
        // reports a failure through the trace listeners and does not throw by default.
        System.Diagnostics.Trace.Assert(n > 0, "order > 0");
        source = expr;
        value = v_e;
        order = n;
        initial = i_e;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // Outside a block, the smoothing collapses to its initial value, and the source, value and
        // order are not used.
        return initial.Translate(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(smoothN-" + nextId++ + ")";
        C.SpaceBuilder block = new DerivedSpace(activeSpace, name);
        // The delay and singular spaces are built over the active space, not over the block space.
        // They are tied to the block only by name, for example "(smoothN-1).(delay)" and
        // "(smoothN-1).(singular)".
        DelaySpace delay = new DelaySpace(sim.GetSpace(), block.GetName() + ".(delay)");
        C.SpaceBuilder singular = new h.SingularSpace(sim.GetSpace(), block.GetName() + ".(singular)");
        // The input and the delayed value both live in the delay space, the synchronisation unit
        // in the singular space, and the entity and the result in the block space.
        ExpressionSemantics.EvalContext input = delay.CreateModel().AddUnit("(input)");
        ExpressionSemantics.EvalContext delayed = delay.CreateModel().AddUnit("(value)");
        ExpressionSemantics.EvalContext synch = singular.CreateModel().AddUnit("(synch)");
        ExpressionSemantics.EvalContext entity = block.CreateModel().AddUnit("(entity)");
        ExpressionSemantics.EvalContext result = block.CreateModel().AddUnit("(value)");
        result.GetParentUnit();
        // Only the result unit is registered with the calling unit. The other four units are
        // reached through the smoothing node that holds them.
        sim.GetUnits().Add(result);
        // The smoothing node is created before the units are combined, because the synchronisation
        // and entity nodes both take it as their owner.
        SmoothBlock smooth = new SmoothBlock(result, input, delayed, synch, entity, order, initial);
        SmoothBlock.SmoothSynchronizationUnit synchronization = new SmoothBlock.SmoothSynchronizationUnit(smooth, source, value);
        SmoothBlock.SmoothEntityUnit entityUnit = new SmoothBlock.SmoothEntityUnit(smooth);
        // The source feeds the input unit and the value to smooth feeds the delayed unit. These
        // are the same operands that the synchronisation node also receives.
        input.CombineWith((ExpressionTree.ExpressionNode)source);
        delayed.CombineWith((ExpressionTree.ExpressionNode)value);
        synch.CombineWith((ExpressionTree.ExpressionNode)synchronization);
        entity.CombineWith((ExpressionTree.ExpressionNode)entityUnit);
        // The smoothed result is always a double, whatever the kind of the source.
        result.SetKind(ExpressionSemantics.ScalarKind.Double);
        result.CombineWith((ExpressionTree.ExpressionNode)smooth);
        return new ExpressionWrapper(result);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "smoothN (" + source + ", " + value + ", " + order + ", " + initial + ")";
    }
}

/// <summary>
/// Represents the "Block.split" combinator.
/// </summary>
public class SplitBlock : ExpressionTranslator
{
    private static long nextId = 1L;

    private readonly ExpressionTree.Operand count;
    private readonly ExpressionTree.Operand computation;

    /// <summary>
    /// Initializes a new instance of the <see cref="SplitBlock"/> class.
    /// </summary>
    /// <param name="q">the expression that returns an integer value denoting a number of outcoming sub-blocks.</param>
    /// <param name="comp">the subordinate computation.</param>
    public SplitBlock(ExpressionTree.Operand q, ExpressionTree.Operand comp)
    {
        count = q;
        computation = comp;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // Outside a block, a split becomes the identity block, and the count and subordinate
        // computation are not used.
        return new IdentityBlock().Translate(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        string name = "(split-block-" + nextId++ + ")";
        // The block expression also serves as the parent space of the delay space. That is why it
        // is cast to ExpressionSemantics.Space.
        BlockExpression block_e = new BlockExpression(activeSpace, name);
        C.SpaceBuilder delay_e = new DelaySpace((ExpressionSemantics.Space)block_e, ".(delay)");
        ExpressionSemantics.EvalContext result_e = block_e.CreateModel().AddUnit("(value)");
        // The sub-block unit lives in the delay space, while the result and the entity live in the
        // block space.
        ExpressionSemantics.EvalContext blocks_e = delay_e.CreateModel().AddUnit("(block)");
        ExpressionSemantics.EvalContext entity_e = block_e.CreateModel().AddUnit("(entity)");
        // Only the result unit is registered with the calling unit. The sub-block and entity units
        // are reachable through the split node.
        sim.GetUnits().Add(result_e);
        // The split node is built before its entity unit, because SplitBlockEntityUnit takes the
        // split node as its owner.
        global::BlockComputations.SplitBlock split = new global::BlockComputations.SplitBlock(result_e, count, blocks_e, entity_e);
        global::BlockComputations.SplitBlock.SplitBlockEntityUnit entityUnit = new global::BlockComputations.SplitBlock.SplitBlockEntityUnit(split);
        // The subordinate computation is wrapped so that it must form a block chain. The count
        // operand goes straight to the split node without being rewritten.
        blocks_e.CombineWith((ExpressionTree.ExpressionNode)(ExpressionTree.Operand)new RequireBlockChain(computation));
        entity_e.CombineWith((ExpressionTree.ExpressionNode)entityUnit);
        result_e.CombineWith((ExpressionTree.ExpressionNode)split);
        return new ExpressionWrapper(result_e);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Block.split(" + count + ", " + computation + ")";
    }
}

/// <summary>
/// Represents the unary operation that is defined for storages within a transact space.
/// </summary>
public class TransactStorageAverageHoldingTime : ComputedExpression
{
    private readonly ExpressionTree.Operand storage;

    /// <summary>
    /// Initializes a new instance of the <see cref="TransactStorageAverageHoldingTime"/> class.
    /// </summary>
    /// <param name="s">the expression that evaluates to a storage.</param>
    public TransactStorageAverageHoldingTime(ExpressionTree.Operand s) : base()
    {
        storage = s;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // This node is only meant to appear inside a transact space. The dispatcher in
        // StorageAverageHoldingTime only reaches it from that branch.
        System.Diagnostics.Trace.Assert(sim.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
        // Outside the block monad the average holding time is the constant NaN, and the storage
        // operand is dropped.
        return new global::StreamAndUnlinkExpressions.DoubleConstant(double.NaN).Rewrite(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        System.Diagnostics.Trace.Assert(sim.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
        // The lazy rewrite keeps this node and rewrites only the storage operand. Its script and
        // code emitters then stay in use.
        return new TransactStorageAverageHoldingTime(storage.TranslateDirect(sim));
    }

    /// <summary>
    /// Infers the type of the expression without raising errors.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef ResultKind()
    {
        // The lenient inference answers Nothing for anything that is not a storage, where the
        // strict version below raises an error. Both give Double for a storage.
        if (ExpressionSemantics.ActionShape.IsStorage(storage.ResultKind().GetShape()))
        {
            return new ExpressionSemantics.TypeRef(ExpressionSemantics.ActionShape.Double);
        }
        else
        {
            return ExpressionSemantics.TypeRef.Nothing;
        }
    }

    /// <summary>
    /// Infers the type of the expression, raising an error for invalid arguments.
    /// </summary>
    /// <returns>the inferred type</returns>
    public override ExpressionSemantics.TypeRef RequireKind()
    {
        if (ExpressionSemantics.ActionShape.IsStorage(storage.RequireKind().GetShape()))
        {
            return new ExpressionSemantics.TypeRef(ExpressionSemantics.ActionShape.Double);
        }
        else
        {
            throw new ExpressionCompilation.CompilationError(storage, "Expected the storage entity");
        }
    }

    /// <summary>
    /// Return the script representation.
    /// </summary>
    /// <param name="env">the translation environment.</param>
    /// <returns>the script</returns>
    public override string ToScript(string env)
    {
        // The doubled braces become single literal braces under string.Format, and {0} is the only
        // placeholder. The storage computation is bound first and its value passed on as r.
        return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageAverageHoldingTimeBlockExpression (r));\n}})", storage.ToScript(env));
    }

    /// <summary>
    /// Creates the code builder.
    /// </summary>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression()
    {
        return new StorageHoldingTimeExpression(this);
    }

    /// <summary>
    /// Creates the code builder with the specified arguments.
    /// </summary>
    /// <param name="args">the arguments</param>
    /// <returns>the code builder</returns>
    public override CodeExpressions.ValueExpression CreateCodeExpression(System.CodeDom.CodeExpression[] args)
    {
        return new StorageHoldingTimeExpression(this, args);
    }

    /// <summary>
    /// Output a text representation of the object to the string.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Storage.averageHoldingTime(" + storage + ")";
    }

    #region Compiling in C#

    /// <summary>
    /// Represents the code of the unary operation that is defined for storages.
    /// </summary>
    protected class StorageHoldingTimeExpression : ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
    {
        private readonly d.IBlockStart storage;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageHoldingTimeExpression"/> class.
        /// </summary>
        /// <param name="s">the unary operation that is defined for storages</param>
        public StorageHoldingTimeExpression(TransactStorageAverageHoldingTime s) : base()
        {
            // The storage builder must implement IBlockStart. Otherwise the cast fails when this
            // builder is constructed, not when code is emitted.
            storage = (d.IBlockStart)s.storage.CreateCodeExpression();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageHoldingTimeExpression"/> class.
        /// </summary>
        /// <param name="s">the unary operation that is defined for storages</param>
        /// <param name="args">the arguments</param>
        public StorageHoldingTimeExpression(TransactStorageAverageHoldingTime s, System.CodeDom.CodeExpression[] args) : base()
        {
            storage = (d.IBlockStart)s.storage.CreateCodeExpression(args);
        }

        /// <summary>
        /// Gets the reference code expression.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression GetReferenceExpression()
        {
            return D.StorageCode.AverageHoldingTime(storage);
        }

        /// <summary>
        /// Gets the assignable code expression.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression GetAssignExpression()
        {
            // The assignable and value forms both derive from the one reference expression, so the
            // three views can't drift apart.
            return B.Moments.ToAssign(GetReferenceExpression());
        }

        /// <summary>
        /// Gets the value code expression.
        /// </summary>
        /// <returns>the code expression</returns>
        public virtual System.CodeDom.CodeExpression GetValueExpression()
        {
            return B.Moments.ToValue(GetReferenceExpression());
        }
    }

    #endregion Compiling in C#
}

/// <summary>
/// Represents the average holding time of a storage computed within a block.
/// </summary>
public class StorageAverageHoldingTimeBlock : ExpressionTranslator
{
    private static long nextId;

    private readonly ExpressionTree.Operand storage;

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageAverageHoldingTimeBlock"/> class.
    /// </summary>
    /// <param name="s">the expression that evaluates to a storage.</param>
    public StorageAverageHoldingTimeBlock(ExpressionTree.Operand s)
    {
        storage = s;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // The assertion accepts any space that is not a transact space, and it also accepts nested
        // transact sub-spaces. The dispatcher in StorageAverageHoldingTime never sends the nested
        // case here, because it turns that case into an error node first. Trace.Assert reports
        // through the trace listeners and does not throw by default.
        System.Diagnostics.Trace.Assert(!sim.GetSpace().IsTransactSpace() || sim.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
        // In the simulation monad the holding time is not computed at all. The node becomes the
        // double constant NaN.
        return new global::StreamAndUnlinkExpressions.DoubleConstant(double.NaN).Rewrite(sim);
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        System.Diagnostics.Trace.Assert(!sim.GetSpace().IsTransactSpace() || sim.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
        ExpressionSemantics.Space activeSpace = sim.GetSpace();
        // Unlike the other counters in this file, this one starts at 0, so the first unit is named
        // "(storage-average-holding-time-0)".
        string name = "(storage-average-holding-time-" + nextId++ + ")";
        ExpressionSemantics.EvalContext model = new DerivedSpace(activeSpace, name).CreateModel().AddUnit("(value)");
        sim.GetUnits().Add(model);
        // The Double kind is set on the new unit itself. RunCountBlock and RunIndexBlock set their
        // kind on the parent unit instead.
        model.SetKind(ExpressionSemantics.ScalarKind.Double);
        // The lazy form hands the storage operand, not yet rewritten, to the
        // StreamAndUnlinkExpressions node that does the real work.
        model.CombineWith((ExpressionTree.ExpressionNode)new global::StreamAndUnlinkExpressions.StorageAverageHoldingTime(storage));
        return new ExpressionWrapper(model);
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Storage.averageHoldingTime(" + storage + ")";
    }
}

/// <summary>
/// Represents the "Storage.averageHoldingTime" function.
/// </summary>
public class StorageAverageHoldingTime : ExpressionTranslator
{
    private readonly ExpressionTree.Operand storage;

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageAverageHoldingTime"/> class.
    /// </summary>
    /// <param name="s">the expression that evaluates to a storage.</param>
    public StorageAverageHoldingTime(ExpressionTree.Operand s) : base()
    {
        storage = s;
    }

    /// <summary>
    /// Convert the value to the computation within the simulation monad.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the simulation monad.</returns>
    public override ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext sim)
    {
        // The transact-space test runs before the nested-sub-space test, so a space that answers
        // yes to both is treated as a transact space. Any other space goes to the block form.
        if (sim.GetSpace().IsTransactSpace())
        {
            return new TransactStorageAverageHoldingTime(storage).Translate(sim);
        }
        else if (sim.GetSpace().IsNestedTransactSubSpace())
        {
            // A nested transact sub-space gets an error node as the result instead of an
            // exception. The rewrite still finishes, and the message travels with the expression
            // tree.
            return new ExpressionErrors.ComputationException("The Storage.averageHoldingTime function cannot be nested within block computation");
        }
        else
        {
            // Ordinary spaces go through the block form. In the simulation monad that form also
            // ends up as the NaN constant.
            return new StorageAverageHoldingTimeBlock(storage).Translate(sim);
        }
    }

    /// <summary>
    /// Convert the value to the computation within the block.
    /// </summary>
    /// <param name="sim">the unit to which the expression is belonged.</param>
    /// <returns>the expression having a representation in the block monad.</returns>
    public override ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext sim)
    {
        if (sim.GetSpace().IsTransactSpace())
        {
            return new TransactStorageAverageHoldingTime(storage).TranslateDirect(sim);
        }
        else if (sim.GetSpace().IsNestedTransactSubSpace())
        {
            // This is the lazy counterpart of the nested-space case above. It returns the same
            // error node, so the two rewrite paths reject the same spaces in the same way.
            return new ExpressionErrors.ComputationException("The Storage.averageHoldingTime function cannot be nested within block computation");
        }
        else
        {
            return new StorageAverageHoldingTimeBlock(storage).TranslateDirect(sim);
        }
    }

    /// <summary>
    /// Return a text representation of the object.
    /// </summary>
    /// <returns>a text representation of the object.</returns>
    public override string ToString()
    {
        return "Storage.averageHoldingTime(" + storage + ")";
    }
}
