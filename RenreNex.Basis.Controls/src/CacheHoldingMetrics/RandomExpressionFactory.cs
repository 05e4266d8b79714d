/*
 * Builds CodeDom fragments that declare, initialise, reference and sample a random generator for a
 * DataUnit inside generated simulation code. Most public methods wrap the unit and its min and max
 * expressions in a TwoParameterGeneratorBuilder and pass it to IndexedFieldGenerator, which asks
 * the builder for the declared type, the initial value and the sampled value. The sampled value
 * calls Next on a field named "gen" plus the unit id, optionally wrapped by the unit's context
 * layer, and scales it by the bounds. The reference, unsupported and update methods pass no
 * builder and ignore the bounds.
 */
using CodeDom = System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics;
public class RandomExpressionFactory : CodeGenBase {
    /// <summary>
	/// Return a code expression for the between-binary distribution.
	/// </summary>
    public static CodeDom.CodeExpression CreateExpression(SimulationCodeTypes types,
        			                	        DataUnit unit,
                      			              Expression min,
                                    Expression max) {
        // The three value methods differ only in which IndexedFieldGenerator getter receives the
        // builder; each call constructs its own builder from the same unit, min and max.
        return IndexedFieldGenerator.GetPrimaryValueExpression(types,unit,new TwoParameterGeneratorBuilder(unit,min,max));
    }
    /// <summary>
    /// Return a code expression for the between-binary distribution.
    /// </summary>
    public static CodeDom.CodeExpression CreateExpressionAlt(SimulationCodeTypes types,
                                                DataUnit unit,
                                      Expression min,
                                        Expression max) {
        return IndexedFieldGenerator.GetSecondaryValueExpression(types,unit,new TwoParameterGeneratorBuilder(unit,min,max));
    }
    /// <summary>
    /// Return a code expression for the between-binary distribution.
    /// </summary>
    public static CodeDom.CodeExpression CreateOffsetExpression(SimulationCodeTypes types,
                                                    DataUnit unit,
                                                                  Expression min,
                                                      Expression max) {
        return IndexedFieldGenerator.GetTertiaryValueExpression(types,unit,new TwoParameterGeneratorBuilder(unit,min,max));
    }

    /// <summary>
	/// Return a reference to the field of the generator.
	/// </summary>
    public static CodeDom.CodeExpression CreateSimpleExpression(SimulationCodeTypes types,DataUnit unit) {
        // No builder is created here, so the result depends only on types and unit; min and max
        // play no part in a plain field reference.
        return IndexedFieldGenerator.GetIndexlessFieldReference(types,unit);
    }

    /// <summary>
	/// Return a reference to the field of the generator at the specified indices.
	/// </summary>
    public static CodeDom.CodeExpression CreateExpressionWithArguments(
                                SimulationCodeTypes types,
                                CodeDom.CodeExpression[] indices,
                                DataUnit unit) {
        // The caller supplies the index expressions directly, unlike BuildValue, which takes its
        // parameters from the unit's context layer.
        return IndexedFieldGenerator.GetIndexedFieldReference(types,indices,unit);
    }


    ///<summary>
    /// Create a field for the generator.
    ///</summary>
    public static void AddMemberDeclaration(CodeDom.CodeTypeMemberCollection members,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max) {
        // The builder passed here provides the RandomGenerator type and the run0-based initial
        // value that the declared field is given.
        IndexedFieldGenerator.AddGeneratedField(members,types,options,unit,new TwoParameterGeneratorBuilder(unit, min, max));
    }

    ///<summary>
    /// Create a field for the generator.
    ///</summary>
    public static void AddStatementDeclaration(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max) {
        IndexedFieldGenerator.AddFieldAssignment(statements,types,options,unit,new TwoParameterGeneratorBuilder(unit, min, max));
    }

    ///<summary>
    /// Create an element of the array of generators, which will be assigned to the specified index.
    ///</summary>
    public static void AddIndexedStatement(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    int index,
    DataUnit unit,
    Expression min,
    Expression max) {
        // The index is forwarded unchanged alongside the builder, so the element assignment uses
        // the same initial value as the single-field form.
        IndexedFieldGenerator.AddFieldAssignmentAtZero(statements,types,options,index,unit,new TwoParameterGeneratorBuilder(unit, min, max));
    }

    ///<summary>
    /// Create a field for the variable that holds the generator.
    ///</summary>
    public static void AddStatementCall(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max) {
        // min and max are accepted for a signature matching the other Add methods but are not
        // passed on; only the unit, types and options reach AddUnsupportedStatement.
        IndexedFieldGenerator.AddUnsupportedStatement(statements,types,options,unit);
    }
    ///<summary>
    /// Create a local variable to hold the generator, with the specified instance as a value.
    ///</summary>
    public static void AddStatementInvocation(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max) {
        // As with AddStatementCall, the bounds are unused; the update is driven by the unit alone.
        IndexedFieldGenerator.AddFieldUpdate(statements,types,options,unit);
    }

    /// <summary>
    /// Supplies the type, the initial value and the sampled value of the generator.
    /// </summary>
    public class TwoParameterGeneratorBuilder : IndexedFieldGenerator.IndexedFieldSource {

        /// <summary>
        /// The unit and bounds are held unchanged from construction and read only in BuildValue.
        /// </summary>
        private DataUnit unit;
        private Expression min;
        private Expression max;
        public TwoParameterGeneratorBuilder(DataUnit unit,
                        Expression min,
            Expression max) : base() {
            this.unit = unit;
            this.min = min;
            this.max = max;
        }


        public override CodeDom.CodeTypeReference GetDeclaredType() {
            // Matches the type created in GetInitialValue, so the field's declared type and its
            // initial value agree.
            return new CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.Generators.RandomGenerator));
        }


        public override CodeDom.CodeExpression GetInitialValue() {
            CodeDom.CodeExpression run;
            // CodeArgumentReferenceExpression names a method parameter, so the generated method
            // that receives this initialiser must have a parameter called run0 for the emitted
            // code to compile.
            run = new CodeDom.CodeArgumentReferenceExpression("run0");
            return new CodeDom.CodeObjectCreateExpression(typeof(RenreNex.Lang.Simulations.Generators.RandomGenerator),run);
        }

        public override CodeDom.CodeExpression BuildValue(SimulationCodeTypes types) {
            // When the layer is present it supplies the index parameters and wraps the field
            // reference; when it is null, the field is used bare and the bounds are built without
            // parameters.
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeDom.CodeExpression[] parameters = node != null ? node.Parameters() : null;
            CodeDom.CodeExpression field;
            // For a unit whose id is 7 this yields the reference this.gen7.
            field = new CodeDom.CodeFieldReferenceExpression(new CodeDom.CodeThisReferenceExpression(),"gen" + unit.GetId().ToString());
			/* check if we need a function applied */
            if (node != null)
                field = node.RenderWithArgs(types,parameters,field);

            // The raw draw field.Next(); the three return paths below differ only in how it is
            // scaled.
            CodeDom.CodeExpression next = new CodeDom.CodeMethodInvokeExpression(field,"Next");
            // When min has no index at position 0, the result is (max - min) * next + min, with
            // lower built once and used in both places; with min 2, max 10 and a Next of 0.5 this
            // gives 8 * 0.5 + 2 = 6. Each bound is cast to IRoundOperator, so a bound expression
            // of another type throws InvalidCastException.
            if (!this.min.HasIndexAt(0)) {
                CodeDom.CodeExpression lower = node != null ?
                                            ((IRoundOperator)this.min.CreateIndexedExpression(types,parameters)).Render5(types) :
                                            ((IRoundOperator)this.min.CreateExpression(types)).Render5(types);
                return
                        new CodeDom.CodeBinaryOperatorExpression(
                            new CodeDom.CodeBinaryOperatorExpression(
                                new CodeDom.CodeBinaryOperatorExpression(
                                        node != null ?
                                            ((IRoundOperator)this.max.CreateIndexedExpression(types,parameters)).Render5(types) :
                                            ((IRoundOperator)this.max.CreateExpression(types)).Render5(types),
                                      CodeDom.CodeBinaryOperatorType.Subtract,
                                      lower),
                              CodeDom.CodeBinaryOperatorType.Multiply,
                              next),
                            CodeDom.CodeBinaryOperatorType.Add,
                          lower);

            }
            else if (!this.max.HasIndexAt(1))
                return
                        new CodeDom.CodeBinaryOperatorExpression(
                            node != null ?
                                ((IRoundOperator)this.max.CreateIndexedExpression(types,parameters)).Render5(types) :
                                ((IRoundOperator)this.max.CreateExpression(types)).Render5(types),
                           CodeDom.CodeBinaryOperatorType.Multiply,
                           next);

            // Reached only when min has an index at 0 and max has one at 1; the draw is then
            // returned unscaled.
            return next;
        } /* BuildValue */
    } /* TwoParameterGeneratorBuilder */

} /* RandomExpressionFactory */
