/*
 * Generates CodeDom code for a model variable backed by a TriangularGenerator field, delegating
 * every step to VariableFieldGenerator. The Build methods only forward to its reference getters,
 * in plain, indexed, wrapped, scaled and generator forms. The Add methods add members or
 * statements and pass a new QuadGeneratorProvider where the generator's field must be described.
 * The provider declares the field type and creates it from the generated run0 argument. It renders
 * each value as a Next call on the unit's own gen field, indexed through the unit's layer when one
 * exists.
 */
using System.CodeDom;
using ModelGraph;
using Model;
using CodeDomAdapters;
using App.Generators;
using RenreNex.Lang.Simulations.Generators;

namespace CacheMetricExpressions
{
    public class QuadGeneratorBuilder : CodeGenBase
    {
        public static CodeExpression BuildQuad(
            SimulationCodeTypes h, DataUnit c)
        {
            return VariableFieldGenerator.GetVarReference(h, c);
        }
        
        public static CodeExpression BuildQuadWithArgs(
            SimulationCodeTypes h, CodeExpression[] ind, DataUnit c)
        {
            return VariableFieldGenerator.GetIndexedVarReference(h, ind, c);
        }
        
        public static CodeExpression BuildQuadCore(
            SimulationCodeTypes h, DataUnit c)
        {
            return VariableFieldGenerator.GetWrappedVarReference(h, c);
        }
        
        public static CodeExpression BuildQuadWithArgsCore(
            SimulationCodeTypes h, CodeExpression[] ind, DataUnit c)
        {
            return VariableFieldGenerator.GetWrappedIndexedVarReference(h, ind, c);
        }
        
        public static CodeExpression BuildQuadWrapped(
            SimulationCodeTypes h, DataUnit c)
        {
            return VariableFieldGenerator.GetScaledVarReference(h, c);
        }
        
        public static CodeExpression BuildQuadWithArgsWrapped(
            SimulationCodeTypes h, CodeExpression[] ind, DataUnit c)
        {
            return VariableFieldGenerator.GetScaledIndexedVarReference(h, ind, c);
        }
        
        public static CodeExpression BuildQuadAlternate(
            SimulationCodeTypes h, DataUnit c)
        {
            return VariableFieldGenerator.GetGenReference(h, c);
        }
        
        public static CodeExpression BuildQuadAlternateWithArgs(
            SimulationCodeTypes h, CodeExpression[] ind, DataUnit c)
        {
            return VariableFieldGenerator.GetIndexedGenReference(h, ind, c);
        }

        /// <summary>
        /// Each Add method builds its own provider, so no state is shared between calls. Only the
        /// expressions captured at call time feed the generated value.
        /// </summary>
        public static void AddQuadMember(
            CodeTypeMemberCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2, Expression arg3)
        {
            VariableFieldGenerator.AddVarAndGenFields(t, h, s, c,
                new QuadGeneratorProvider(c, arg0, arg1, arg2, arg3));
        }
        
        public static void AddQuadStatement(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2, Expression arg3)
        {
            VariableFieldGenerator.AddVarAndGenAssignments(t, h, s, c,
                new QuadGeneratorProvider(c, arg0, arg1, arg2, arg3));
        }

        public static void AddQuadIndexedStatement(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, int with_sc, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2, Expression arg3)
        {
            VariableFieldGenerator.AddVarAndGenAssignmentsAtZero(t, h, s, with_sc, c,
                new QuadGeneratorProvider(c, arg0, arg1, arg2, arg3));
        }
        
        /// <summary>
        /// Only t, h, s and c reach VariableFieldGenerator, here and in AddQuadStatementWrapped.
        /// The argument expressions are not consulted, so they cannot affect these statements.
        /// </summary>
        public static void AddQuadStatementCore(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2, Expression arg3)
        {
            VariableFieldGenerator.AddUnsupportedVarStatement(t, h, s, c);
        }
        
        public static void AddQuadStatementWrapped(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2, Expression arg3)
        {
            VariableFieldGenerator.AddVarUpdate(t, h, s, c);
        }

        /// <summary>
        /// Describes the generator field to VariableFieldGenerator: its declared type, its
        /// initializer and the per-step value expression.
        /// </summary>
        public class QuadGeneratorProvider : VariableFieldGenerator.VariableFieldSource
        {
            DataUnit unit;
            Expression b0;
            Expression b1;
            Expression arg2;
            Expression arg3;
            
            public QuadGeneratorProvider(DataUnit c, Expression _arg0, Expression _arg1, Expression _arg2, Expression _arg3)
            {
                unit = c;
                b0 = _arg0;
                b1 = _arg1;
                arg2 = _arg2;
                arg3 = _arg3;
            }
        
            public override CodeTypeReference GetVarDeclaredType()
            {
                return new CodeTypeReference(
                    typeof(TriangularGenerator));
            }
        
            /// <summary>
            /// The initializer refers to an argument named run0 by name only. It is valid only
            /// where the generated constructor or method has such a parameter, and the generator is
            /// constructed from it.
            /// </summary>
            public override CodeExpression GetVarInitialValue()
            {
                CodeArgumentReferenceExpression inr =
                    new CodeArgumentReferenceExpression("run0");
                
                return new CodeObjectCreateExpression(
                    typeof(TriangularGenerator), inr);
            }
            
            public override CodeExpression BuildVarValue(SimulationCodeTypes h)
            {
                // The layer lookup decides indexing for the whole method. With a layer, both the
                // field reference and the three operands use the layer's parameters. Without one,
                // ind is null and nothing is indexed.
                IExpressionNode n = unit.GetContext().GetLayer();

                CodeExpression[] ind = (n != null) ? n.Parameters() : null;

                // The field name ties the value to one unit: a unit whose GetId() gives 12 reads
                // this.gen12.
                CodeExpression instRef = new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(),
                    "gen" + unit.GetId().ToString());
                
                if (n != null)
                {
                    // RenderWithArgs rewraps the field reference with the layer's index
                    // expressions, and the result replaces the plain this.gen access.
                    instRef = n.RenderWithArgs(h, ind, instRef);
                }
            
                // Each operand must cast to IRoundOperator, otherwise InvalidCastException is
                // thrown, and is rendered with Render5. The operands are b0, b1 and arg2, in that
                // order.
                CodeExpression mx0 = (n != null)
                    ? ((IRoundOperator)b0.CreateIndexedExpression(h, ind)).Render5(h)
                    : ((IRoundOperator)b0.CreateExpression(h)).Render5(h);
                
                CodeExpression mx1 = (n != null)
                    ? ((IRoundOperator)b1.CreateIndexedExpression(h, ind)).Render5(h)
                    : ((IRoundOperator)b1.CreateExpression(h)).Render5(h);
            
                CodeExpression mx2 = (n != null)
                    ? ((IRoundOperator)arg2.CreateIndexedExpression(h, ind)).Render5(h)
                    : ((IRoundOperator)arg2.CreateExpression(h)).Render5(h);
                
                // Produces a Next call with mx0, mx1 and mx2, for example this.gen12.Next(a, b, c)
                // for an unindexed unit with id 12.
                CodeExpression next = new CodeMethodInvokeExpression(
                    instRef,
                    "Next",
                    mx0, mx1, mx2);
                
                return next;
            }
        }
    }
}
