/*
 * Builds CodeDom fragments that let a generated simulation class draw values from a
 * PoissonGenerator kept per model data unit. Most public entry points hand IndexedFieldGenerator a
 * new PoissonGeneratorSource, which wraps the unit and its rate expression. The generator then
 * calls back into that source for the field type, the initializer and the per-step value. The
 * value expression reads a field named "gen" followed by the unit's id on the generated instance,
 * so that field must exist in the emitted class for the output to compile.
 */
using System.CodeDom;

using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;
using RenreNex.Lang.Simulations.Generators;

namespace CacheHoldingMetrics
{
    /// <summary>
    /// Stateless façade: every member is static and only forwards to IndexedFieldGenerator, so no
    /// state carries over between calls.
    /// </summary>
    public class PoissonEmitter : CodeGenBase
    {
        /// <summary>
        /// The three value accessors differ only in whether they use the primary, secondary or
        /// tertiary expression from IndexedFieldGenerator, and each call builds a fresh source from
        /// the unit and expression.
        /// </summary>
        public static CodeExpression CreateGenerator(
            SimulationCodeTypes types,
            DataUnit unit,
            Expression expr)
        {
            return IndexedFieldGenerator.GetPrimaryValueExpression(
                types, unit, new PoissonGeneratorSource(unit, expr));
        }

        public static CodeExpression CreateGeneratorVariant(
            SimulationCodeTypes types,
            DataUnit unit,
            Expression expr)
        {
            return IndexedFieldGenerator.GetSecondaryValueExpression(
                types, unit, new PoissonGeneratorSource(unit, expr));
        }

        public static CodeExpression CreateSeededGenerator(
            SimulationCodeTypes types,
            DataUnit unit,
            Expression expr)
        {
            return IndexedFieldGenerator.GetTertiaryValueExpression(
                types, unit, new PoissonGeneratorSource(unit, expr));
        }

        /// <summary>
        /// No expression is needed because this references the unit's field directly and never asks
        /// a source to build a value.
        /// </summary>
        public static CodeExpression CreateGeneratorDefault(
            SimulationCodeTypes types,
            DataUnit unit)
        {
            return IndexedFieldGenerator.GetIndexlessFieldReference(types, unit);
        }

        /// <summary>
        /// The caller's argument expressions are forwarded unchanged and in order to the indexed
        /// field reference.
        /// </summary>
        public static CodeExpression CreateGeneratorWithArguments(
            SimulationCodeTypes types,
            CodeExpression[] arguments,
            DataUnit unit)
        {
            return IndexedFieldGenerator.GetIndexedFieldReference(types, arguments, unit);
        }

        /// <summary>
        /// Declares the unit's field; the source decides its declared type and initializer.
        /// </summary>
        public static void AddGeneratorMembers(
            CodeTypeMemberCollection members,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression expr)
        {
            IndexedFieldGenerator.AddGeneratedField(
                members, types, options, unit,
                new PoissonGeneratorSource(unit, expr));
        }

        public static void AddGeneratorStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression expr)
        {
            IndexedFieldGenerator.AddFieldAssignment(
                statements, types, options, unit,
                new PoissonGeneratorSource(unit, expr));
        }

        /// <summary>
        /// The index is passed through as given; this method does not check its range.
        /// </summary>
        public static void AddIndexedGeneratorStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            int index,
            DataUnit unit,
            Expression expr)
        {
            IndexedFieldGenerator.AddFieldAssignmentAtZero(
                statements, types, options, index, unit,
                new PoissonGeneratorSource(unit, expr));
        }

        public static void AddGeneratorStatementsUnbound(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression expr)
        {
            IndexedFieldGenerator.AddUnsupportedStatement(statements, types, options, unit);
        }

        public static void AddGeneratorStatementsPlain(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression expr)
        {
            IndexedFieldGenerator.AddFieldUpdate(statements, types, options, unit);
        }

        /// <summary>
        /// Holds the unit and expression captured at construction and answers
        /// IndexedFieldGenerator's callbacks from them.
        /// </summary>
        public class PoissonGeneratorSource : IndexedFieldGenerator.IndexedFieldSource
        {
            private DataUnit munit;
            private Expression mexpr;

            public PoissonGeneratorSource(
                DataUnit unit,
                Expression expr)
            {
                munit = unit;
                mexpr = expr;
            }

            public override CodeTypeReference GetDeclaredType()
            {
                return new CodeTypeReference(typeof(PoissonGenerator));
            }

            /// <summary>
            /// The initializer refers to an argument named "run0", so whatever generated method
            /// receives it must declare a parameter with exactly that name.
            /// </summary>
            public override CodeExpression GetInitialValue()
            {
                CodeExpression arg_run = new CodeArgumentReferenceExpression("run0");
                return new CodeObjectCreateExpression(
                    typeof(PoissonGenerator),
                    arg_run);
            }

            /// <summary>
            /// Builds the draw expression "gen&lt;id&gt;.Next(rate)". The context's layer decides
            /// whether the field and the rate are rendered with that layer's parameters or as plain
            /// scalars.
            /// </summary>
            public override CodeExpression BuildValue(
                SimulationCodeTypes types)
            {
                // A null layer means the unit has no indexing, and argv_BasicNumber stays null on
                // that path.
                var type_BasicNumber = munit.GetContext().GetLayer();
                var argv_BasicNumber = type_BasicNumber != null ?
                    type_BasicNumber.Parameters() :
                    null;
                // For a unit whose id is 7, this yields the field reference this.gen7.
                CodeExpression optGen =
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(),
                        "gen" + munit.GetId().ToString());
                if (type_BasicNumber != null)
                {
                    // The layer wraps the field reference with its parameters, so the draw uses
                    // the generator picked for the current index and not the bare field.
                    optGen = type_BasicNumber.RenderWithArgs(types, argv_BasicNumber, optGen);
                }
                // The expression must implement IRoundOperator; if it does not, the cast throws
                // InvalidCastException while code is being generated.
                var parameter =
                    type_BasicNumber != null ?
                    ((IRoundOperator)mexpr.CreateIndexedExpression(types, argv_BasicNumber)).Render5(types) :
                    ((IRoundOperator)mexpr.CreateExpression(types)).Render5(types);
                return new CodeMethodInvokeExpression(
                    optGen,
                    "Next",
                    parameter);
            }
        }
    }
}
