/*
 * Generates CodeDom code for a model value backed by a TriangularGenerator field, forwarding every
 * step to IndexedFieldGenerator. The three value builders and the member and assignment adders
 * each pass a new TriangularGeneratorProvider, built from the unit and three argument expressions.
 * The simple and indexed reference builders and the unsupported and update adders pass no
 * provider. The provider declares the field type and creates the generator from the generated run0
 * argument. It renders each draw as Next on the unit's gen field, indexed through the unit's layer
 * when one exists.
 */
using System.CodeDom;
using ModelGraph;
using Model;
using CodeDomAdapters;
using App.Generators;
using RenreNex.Lang.Simulations.Generators;

namespace CacheMetricExpressions
{
    public class TriangularGeneratorBuilder : CodeGenBase
    {
        /// <summary>
        /// The primary, secondary and tertiary forms differ only in which IndexedFieldGenerator
        /// getter receives the provider, and each call constructs a fresh provider.
        /// </summary>
        public static CodeExpression BuildTriangular(
            SimulationCodeTypes h, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            return IndexedFieldGenerator.GetPrimaryValueExpression(h, c,
                new TriangularGeneratorProvider(c, arg0, arg1, arg2));
        }

        public static CodeExpression BuildTriangularCore(
            SimulationCodeTypes h, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            return IndexedFieldGenerator.GetSecondaryValueExpression(h, c,
                new TriangularGeneratorProvider(c, arg0, arg1, arg2));
        }
        
        public static CodeExpression BuildTriangularWrapped(
            SimulationCodeTypes h, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            return IndexedFieldGenerator.GetTertiaryValueExpression(h, c,
                new TriangularGeneratorProvider(c, arg0, arg1, arg2));
        }
        
        public static CodeExpression BuildSimpleTriangular(
            SimulationCodeTypes h, DataUnit c)
        {
            return IndexedFieldGenerator.GetIndexlessFieldReference(h, c);
        }
        
        /// <summary>
        /// ind is handed through unchanged. Callers supply the index expressions here, unlike the
        /// provider, which takes them from the unit's layer.
        /// </summary>
        public static CodeExpression BuildTriangularWithArgs(
            SimulationCodeTypes h, CodeExpression[] ind, DataUnit c)
        {
            return IndexedFieldGenerator.GetIndexedFieldReference(h, ind, c);
        }

        public static void AddTriangularMember(
            CodeTypeMemberCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            IndexedFieldGenerator.AddGeneratedField(t, h, s, c,
                new TriangularGeneratorProvider(c, arg0, arg1, arg2));
        }

        public static void AddTriangularStatement(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            IndexedFieldGenerator.AddFieldAssignment(t, h, s, c,
                new TriangularGeneratorProvider(c, arg0, arg1, arg2));
        }

        public static void AddTriangularIndexedStatement(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s,
            int with_sc, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            IndexedFieldGenerator.AddFieldAssignmentAtZero(t, h, s, with_sc, c,
                new TriangularGeneratorProvider(c, arg0, arg1, arg2));
        }
        
        /// <summary>
        /// Receives the three expressions but forwards only t, h, s and c, as
        /// AddTriangularStatementWrapped also does.
        /// </summary>
        public static void AddTriangularStatementCore(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            IndexedFieldGenerator.AddUnsupportedStatement(t, h, s, c);
        }
        
        public static void AddTriangularStatementWrapped(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg0, Expression arg1, Expression arg2)
        {
            IndexedFieldGenerator.AddFieldUpdate(t, h, s, c);
        }

        /// <summary>
        /// Each method below is an override called by IndexedFieldGenerator. The provider keeps the
        /// unit and expressions it was built with and holds no other state.
        /// </summary>
        public class TriangularGeneratorProvider : IndexedFieldGenerator.IndexedFieldSource
        {
            DataUnit unit;
            Expression b0;
            Expression b1;
            Expression arg2;
            
            public TriangularGeneratorProvider(DataUnit c, Expression _arg0, Expression _arg1, Expression _arg2)
            {
                unit = c;
                b0 = _arg0;
                b1 = _arg1;
                arg2 = _arg2;
            }
        
            public override CodeTypeReference GetDeclaredType()
            {
                return new CodeTypeReference(
                    typeof(TriangularGenerator));
            }
        
            /// <summary>
            /// run0 must be a parameter of the generated code that holds this initializer, since
            /// the argument is referenced by name only.
            /// </summary>
            public override CodeExpression GetInitialValue()
            {
                CodeArgumentReferenceExpression inr =
                    new CodeArgumentReferenceExpression("run0");
                
                return new CodeObjectCreateExpression(
                    typeof(TriangularGenerator), inr);
            }
            
            public override CodeExpression BuildValue(SimulationCodeTypes h)
            {
                // With a layer, its Parameters index both the gen field and the three operands.
                // With none, ind stays null and the unindexed CreateExpression path is taken.
                IExpressionNode n = unit.GetContext().GetLayer();

                CodeExpression[] ind = (n != null) ? n.Parameters() : null;

                // For a unit whose GetId() is 3, this yields this.gen3.
                CodeExpression instRef = new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(),
                    "gen" + unit.GetId().ToString());
                
                if (n != null)
                {
                    instRef = n.RenderWithArgs(h, ind, instRef);
                }
            
                // Every operand is cast to IRoundOperator, so a non-matching expression throws
                // InvalidCastException; each is then rendered via Render5.
                CodeExpression mx0 = (n != null)
                    ? ((IRoundOperator)b0.CreateIndexedExpression(h, ind)).Render5(h)
                    : ((IRoundOperator)b0.CreateExpression(h)).Render5(h);
                
                CodeExpression mx1 = (n != null)
                    ? ((IRoundOperator)b1.CreateIndexedExpression(h, ind)).Render5(h)
                    : ((IRoundOperator)b1.CreateExpression(h)).Render5(h);
            
                CodeExpression mx2 = (n != null)
                    ? ((IRoundOperator)arg2.CreateIndexedExpression(h, ind)).Render5(h)
                    : ((IRoundOperator)arg2.CreateExpression(h)).Render5(h);
                
                // Emits a Next call with the three renderings in b0, b1, arg2 order. With no layer
                // and unit id 3, this is this.gen3.Next(...).
                CodeExpression next = new CodeMethodInvokeExpression(
                    instRef,
                    "Next",
                    mx0, mx1, mx2);
                
                return next;
            }
        }
    }
}
