/*
 * Computes net present value with discounting divided by beta = 1 + rate * dt. Forward produces a
 * one-step value. Backward builds a component like the plain NPV one, but adds beta to the scope
 * and feeds it into df. It returns a Handle to an NpvExtendedCode result.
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
    /// Represents the net present value expression with the extended discounting.
    /// </summary>
    public class NpvExtended(Expression streamExpr, Expression rateExpr, Expression initExpr, Expression factorExpr, Expression dtExpr) : Block
    {
        private static long counter = 1;

        public NpvExtended(Expression streamExpr, Expression rateExpr, Expression initExpr, Expression factorExpr)
            : this(streamExpr, rateExpr, initExpr, factorExpr, Expression.TimeStep)
        {
        }

        public override Expression Forward(CodeContext context)
        {
            // With rate 0.1 and dt 1, z is 1.1; a stream of 110 with init 0 and factor 1 then
            // gives (0 + 1 * 110 / 1.1) * 1 = 100. z is 0 when rate * dt equals -1.
            Expression z = (Expression)1 + rateExpr * dtExpr;

            return ((initExpr + dtExpr * streamExpr / z) * factorExpr).Forward(context);
        }

        /// <summary>
        /// Convert it to a normal simulation.
        /// </summary>
        public override Expression Backward(CodeContext context)
        {
            ComponentBuilder builder = new ComponentBuilder(context.GetEnvironment(), "(npve-" + (counter++) + ")");
            CodeContext dt = builder.GetDefinitions().Declare("(dt)");
            CodeContext df = builder.GetDefinitions().Declare("(df)");
            CodeContext stream = builder.GetDefinitions().Declare("(stream)");
            CodeContext rate = builder.GetDefinitions().Declare("(rate)");
            CodeContext factor = builder.GetDefinitions().Declare("(factor)");
            CodeContext accum = builder.GetDefinitions().Declare("(accum)");
            CodeContext beta = builder.GetDefinitions().Declare("(beta)");
            CodeContext value = builder.GetDefinitions().Declare("(value)");
            CodeContext result = builder.GetDefinitions().Declare("(result)");

            context.GetScope().Add(dt);
            context.GetScope().Add(df);
            context.GetScope().Add(stream);
            context.GetScope().Add(rate);
            context.GetScope().Add(factor);
            context.GetScope().Add(accum);
            context.GetScope().Add(beta);

            dt.Define(dtExpr);
            // df is built with Integ from -df * rate / beta and the start value 1 / beta. With
            // rate 0.1 and dt 1, that start value is 1 / 1.1, about 0.909.
            df.Define(Expression.Integ(-Expression.Ref(df) * Expression.Ref(rate) / Expression.Ref(beta), (Expression)1 / Expression.Ref(beta)));
            stream.Define(streamExpr);
            rate.Define(rateExpr);
            factor.Define(factorExpr);
            accum.Define(Expression.Integ(Expression.Ref(stream) * Expression.Ref(df), initExpr));
            // beta is defined after df, which refers to it through Ref.
            beta.Define((Expression)1 + Expression.Ref(rate) * Expression.Ref(dt));

            // Uses the same final combination as the plain NPV: accum plus the current step's dt *
            // stream * df, scaled by factor.
            Expression expr2 = (Expression.Ref(accum) + Expression.Ref(dt) * Expression.Ref(stream) * Expression.Ref(df)) * Expression.Ref(factor);
            value.Define(expr2);

            result.Define(new NpvExtendedCode(value, stream, rate, accum.AsVariable(), factor, dt));
            context.GetScope().Add(result);

            return new Handle(result);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            // Renders the four-argument form; dtExpr is left out of the text.
            return "npve(" + streamExpr?.ToString() + ", " + rateExpr?.ToString() + ", " + initExpr?.ToString() + ", " + factorExpr?.ToString() + ")";
        }
    }
}
