/*
 * Emits CodeDom for a unit that carries a var/gen field pair backed by a PoissonGenerator, and
 * routes every request through VariableFieldGenerator. Reference builders come in pairs, a plain
 * form and a WithArguments form that adds caller-supplied argument expressions. The member and
 * statement builders pass a new PoissonGeneratorPairSource. That source supplies the
 * PoissonGenerator type, an initializer built from the "run0" argument, and a Next call on the
 * "gen"+id field. Only the first expression feeds that call, as its rendered argument.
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
    /// Static only and holds no state; each call produces a fresh CodeDom tree.
    /// </summary>
    public class PoissonGeneratorPairBuilder : CodeGenBase
    {
        /// <summary>
        /// Plain var reference; the WithArguments overload that follows forwards its arguments
        /// unchanged to the indexed form.
        /// </summary>
        public static CodeExpression CreatePairExpression(
            SimulationCodeTypes types,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetVarReference(types, unit);
        }

        public static CodeExpression CreatePairExpressionWithArguments(
            SimulationCodeTypes types,
            CodeExpression[] arguments,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetIndexedVarReference(types, arguments, unit);
        }

        /// <summary>
        /// The Variant, Seeded and Ordered builders below each pick a different
        /// VariableFieldGenerator accessor, namely wrapped, scaled and gen, and each has a matching
        /// WithArguments overload.
        /// </summary>
        public static CodeExpression CreatePairExpressionVariant(
            SimulationCodeTypes types,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetWrappedVarReference(types, unit);
        }

        public static CodeExpression CreatePairExpressionVariantWithArguments(
            SimulationCodeTypes types,
            CodeExpression[] arguments,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetWrappedIndexedVarReference(types, arguments, unit);
        }

        public static CodeExpression CreateSeededPairExpression(
            SimulationCodeTypes types,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetScaledVarReference(types, unit);
        }

        public static CodeExpression CreateSeededPairExpressionWithArguments(
            SimulationCodeTypes types,
            CodeExpression[] arguments,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetScaledIndexedVarReference(types, arguments, unit);
        }

        public static CodeExpression CreatePairExpressionOrdered(
            SimulationCodeTypes types,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetGenReference(types, unit);
        }

        public static CodeExpression CreatePairExpressionOrderedWithArguments(
            SimulationCodeTypes types,
            CodeExpression[] arguments,
            DataUnit unit)
        {
            return VariableFieldGenerator.GetIndexedGenReference(types, arguments, unit);
        }

        /// <summary>
        /// One source supplies both the var and gen member declarations, so they share the same
        /// type and initializer.
        /// </summary>
        public static void AddPairMembers(
            CodeTypeMemberCollection members,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression first,
            Expression second)
        {
            VariableFieldGenerator.AddVarAndGenFields(
                members, types, options, unit,
                new PoissonGeneratorPairSource(unit, first, second));
        }

        /// <summary>
        /// The assignments are built from a fresh source, so the same unit and expressions give the
        /// same generated statements on every call.
        /// </summary>
        public static void AddPairStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression first,
            Expression second)
        {
            VariableFieldGenerator.AddVarAndGenAssignments(
                statements, types, options, unit,
                new PoissonGeneratorPairSource(unit, first, second));
        }

        /// <summary>
        /// The index goes through to VariableFieldGenerator unchanged, together with the unit and a
        /// new source.
        /// </summary>
        public static void AddIndexedPairStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            int index,
            DataUnit unit,
            Expression first,
            Expression second)
        {
            VariableFieldGenerator.AddVarAndGenAssignmentsAtZero(
                statements, types, options, index, unit,
                new PoissonGeneratorPairSource(unit, first, second));
        }

        /// <summary>
        /// No source is built here; the statement depends only on the unit and options.
        /// </summary>
        public static void AddPairStatementsUnbound(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression first,
            Expression second)
        {
            VariableFieldGenerator.AddUnsupportedVarStatement(statements, types, options, unit);
        }

        /// <summary>
        /// The update statement is also built without a source, from the unit and options alone.
        /// </summary>
        public static void AddPairStatementsPlain(
            CodeStatementCollection statements,
            SimulationCodeTypes types,
            CodeGenOptions options,
            DataUnit unit,
            Expression first,
            Expression second)
        {
            VariableFieldGenerator.AddVarUpdate(statements, types, options, unit);
        }

        /// <summary>
        /// Holds the unit and two expressions from construction; VariableFieldGenerator calls its
        /// overrides while it writes the pair's fields.
        /// </summary>
        public class PoissonGeneratorPairSource : VariableFieldGenerator.VariableFieldSource
        {
            private DataUnit munit;
            private Expression mexpr;
            private Expression msecondExpr;

            public PoissonGeneratorPairSource(
                DataUnit unit,
                Expression expr,
                Expression secondExpr)
            {
                munit = unit;
                mexpr = expr;
                msecondExpr = secondExpr;
            }

            /// <summary>
            /// The var field is declared as PoissonGenerator, the same type the initializer below
            /// constructs.
            /// </summary>
            public override CodeTypeReference GetVarDeclaredType()
            {
                return new CodeTypeReference(typeof(PoissonGenerator));
            }

            /// <summary>
            /// The constructor argument is a reference to a parameter named "run0", so the method
            /// holding this initializer must define it.
            /// </summary>
            public override CodeExpression GetVarInitialValue()
            {
                CodeExpression arg_run = new CodeArgumentReferenceExpression("run0");
                return new CodeObjectCreateExpression(
                    typeof(PoissonGenerator),
                    arg_run);
            }

            /// <summary>
            /// Result shape: this.gen&lt;id&gt;.Next(rendered first expression), wrapped with the
            /// layer's parameters when the unit's context has a layer.
            /// </summary>
            public override CodeExpression BuildVarValue(
                SimulationCodeTypes types)
            {
                // A null layer selects the unindexed path for both the field and the argument.
                var type_BasicNumber = munit.GetContext().GetLayer();
                var argv_BasicNumber = type_BasicNumber != null ?
                    type_BasicNumber.Parameters() :
                    null;
                // The field name is "gen" followed by the unit id, so a unit with id 12 yields
                // this.gen12.
                CodeExpression optGen =
                    new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(),
                        "gen" + munit.GetId().ToString());
                if (type_BasicNumber != null)
                {
                    // The layer rewrites the field reference with its parameters so the draw
                    // targets the indexed generator.
                    optGen = type_BasicNumber.RenderWithArgs(types, argv_BasicNumber, optGen);
                }
                // The indexed rendering is only requested when a layer exists; the cast throws if
                // the expression is not an IRoundOperator.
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
