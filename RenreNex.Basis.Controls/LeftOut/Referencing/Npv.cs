/*
 * Models the net present value of a stream under a discount rate. Forward collapses the
 * calculation to a one-step value. Backward builds a component whose discount factor and
 * accumulator are Integ expressions and registers the working slots in the caller's scope. It
 * returns a Handle to an NpvCode result that ties these slots together.
 */
using C;
using a;
using Distributions;
using Simulation.Values;
using Translation.Expressions;
using CodeDomAdapters;
using Simulation.Qualeto.Blocks;

namespace Referencing
{
    /// <summary>
    /// Represents the net present value expression.
    /// </summary>
    public class Npv(Expression streamExpr, Expression rateExpr, Expression initExpr, Expression factorExpr, Expression dtExpr) : Block
    {
        private static long counter = 1;

        /// <summary>
        /// When no explicit step is given, dt defaults to Expression.TimeStep.
        /// </summary>
        public Npv(Expression streamExpr, Expression rateExpr, Expression initExpr, Expression factorExpr)
            : this(streamExpr, rateExpr, initExpr, factorExpr, Expression.TimeStep)
        {
        }

        public override Expression Forward(CodeContext context)
        {
            // Computes the one-step value (init + dt * stream) * factor; with init 0, dt 1, stream
            // 100 and factor 1 it gives 100.
            return ((initExpr + dtExpr * streamExpr) * factorExpr).Forward(context);
        }

        /// <summary>
        /// Convert it to a normal simulation.
        /// </summary>
        public override Expression Backward(CodeContext context)
        {
            ComponentBuilder builder = new ComponentBuilder(context.GetEnvironment(), "(npv-" + (counter++) + ")");
            CodeContext dt = builder.GetDefinitions().Declare("(dt)");
            CodeContext df = builder.GetDefinitions().Declare("(df)");
            CodeContext stream = builder.GetDefinitions().Declare("(stream)");
            CodeContext rate = builder.GetDefinitions().Declare("(rate)");
            CodeContext factor = builder.GetDefinitions().Declare("(factor)");
            CodeContext accum = builder.GetDefinitions().Declare("(accum)");
            CodeContext value = builder.GetDefinitions().Declare("(value)");
            CodeContext result = builder.GetDefinitions().Declare("(result)");

            context.GetScope().Add(dt);
            context.GetScope().Add(df);
            context.GetScope().Add(stream);
            context.GetScope().Add(rate);
            context.GetScope().Add(factor);
            context.GetScope().Add(accum);

            dt.Define(dtExpr);
            // df is built with Integ from the term -df * rate and the start value 1. A rate of 0
            // makes that term 0.
            df.Define(Expression.Integ(-Expression.Ref(df) * Expression.Ref(rate), (Expression)1));
            stream.Define(streamExpr);
            rate.Define(rateExpr);
            factor.Define(factorExpr);
            // accum is built with Integ from stream * df, starting at initExpr.
            accum.Define(Expression.Integ(Expression.Ref(stream) * Expression.Ref(df), initExpr));

            // Adds the current step's discounted flow, dt * stream * df, to accum and then scales
            // by factor. The value slot is not registered in the scope; it reaches the result only
            // through NpvCode.
            Expression expr2 = (Expression.Ref(accum) + Expression.Ref(dt) * Expression.Ref(stream) * Expression.Ref(df)) * Expression.Ref(factor);
            value.Define(expr2);

            result.Define(new NpvCode(value, stream, rate, accum.AsVariable(), factor, dt));
            context.GetScope().Add(result);

            return new Handle(result);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            // Omits dtExpr, so a custom step does not appear in the text.
            return "npv(" + streamExpr?.ToString() + ", " + rateExpr?.ToString() + ", " + initExpr?.ToString() + ", " + factorExpr?.ToString() + ")";
        }
    }
}
