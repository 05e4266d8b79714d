using CodeDom = System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics;
/// <summary>
/// This factory mirrors RandomExpressionFactory but goes through VariableFieldGenerator, which
/// keeps both a variable and a generator field for each unit.
/// </summary>
public class ExtendedRandomExpressionFactory : CodeGenBase {

    /// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
    public static CodeDom.CodeExpression CreateSimpleExpression(SimulationCodeTypes types,
        			                	        DataUnit unit) {
        return VariableFieldGenerator.GetVarReference(types,unit);
	} /* CreateSimpleExpression */
  	/// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
  public static CodeDom.CodeExpression CreateExpressionWithArguments(
                                SimulationCodeTypes types,
                                CodeDom.CodeExpression[] indices,
                                DataUnit unit) {
        return VariableFieldGenerator.GetIndexedVarReference(types,indices,unit);
  } /* CreateExpressionWithArguments */

  	/// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
    public static CodeDom.CodeExpression CreateExpressionAlt(SimulationCodeTypes types,DataUnit unit) {
        return VariableFieldGenerator.GetWrappedVarReference(types,unit);
	} /* CreateExpressionAlt */
  	/// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
  public static CodeDom.CodeExpression CreateExpressionAltWithArguments(
                                SimulationCodeTypes types,
                                CodeDom.CodeExpression[] indices,
                                DataUnit unit) {
        return VariableFieldGenerator.GetWrappedIndexedVarReference(types,indices,unit);
  } /* CreateExpressionAltWithArguments */

  	/// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
    public static CodeDom.CodeExpression CreateOffsetExpression(SimulationCodeTypes types,
                                  DataUnit unit) {
        return VariableFieldGenerator.GetScaledVarReference(types,unit);
    } /* CreateOffsetExpression */
    /// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
    public static CodeDom.CodeExpression CreateOffsetExpressionWithArguments(
                                SimulationCodeTypes types,
                                CodeDom.CodeExpression[] indices,
                                DataUnit unit) {
        return VariableFieldGenerator.GetScaledIndexedVarReference(types,indices,unit);
    } /* CreateOffsetExpressionWithArguments */

    /// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
    public static CodeDom.CodeExpression CreateScaledExpression(SimulationCodeTypes types,
                                  DataUnit unit) {
        return VariableFieldGenerator.GetGenReference(types,unit);
    } /* CreateScaledExpression */
    /// <summary>
	/// Return a code expression for the uniform binary distribution.
	/// </summary>
    public static CodeDom.CodeExpression CreateScaledExpressionWithArguments(
                                SimulationCodeTypes types,
                                CodeDom.CodeExpression[] indices,
                                DataUnit unit) {
        return VariableFieldGenerator.GetIndexedGenReference(types,indices,unit);
    } /* CreateScaledExpressionWithArguments */

    ///<summary>
    /// Create a field for the generator.
    ///</summary>
    public static void AddMemberDeclaration(CodeDom.CodeTypeMemberCollection members,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max,
    Expression extra) {
        // extra is only handed to the builder. BuildVarValue never reads it, so it has no effect
        // on the sampled value.
        VariableFieldGenerator.AddVarAndGenFields(members,types,options,unit,new ThreeParameterGeneratorBuilder(unit, min, max, extra));
    } /* AddMemberDeclaration */

    ///<summary>
    /// Create a field for the generator.
    ///</summary>
    public static void AddStatementDeclaration(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max,
    Expression extra) {
        VariableFieldGenerator.AddVarAndGenAssignments(statements,types,options,unit,new ThreeParameterGeneratorBuilder(unit, min, max, extra));
    } /* AddStatementDeclaration */

    ///<summary>
    /// Create an element of the array of generators, which will be assigned to the specified index.
    ///</summary>
    public static void AddIndexedStatement(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    int index,
    DataUnit unit,
    Expression min,
    Expression max,
    Expression extra) {
        VariableFieldGenerator.AddVarAndGenAssignmentsAtZero(statements,types,options,index,unit,new ThreeParameterGeneratorBuilder(unit, min, max, extra));
    } /* AddIndexedStatement */

    ///<summary>
    /// Create a field for the variable that holds the generator.
    ///</summary>
    public static void AddStatementCall(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max,
    Expression extra) {
        // min, max and extra are all ignored here. Only the unit reaches the unsupported-statement
        // helper.
        VariableFieldGenerator.AddUnsupportedVarStatement(statements,types,options,unit);
    } /* AddStatementCall */
    ///<summary>
    /// Create a local variable to hold the generator, with the specified instance as a value.
    ///</summary>
    public static void AddStatementInvocation(CodeDom.CodeStatementCollection statements,
    SimulationCodeTypes types,
    CodeGenOptions options,
    DataUnit unit,
    Expression min,
    Expression max,
    Expression extra) {
        // The bound expressions are not used. The update depends only on the unit.
        VariableFieldGenerator.AddVarUpdate(statements,types,options,unit);
    } /* AddStatementInvocation */


		/// <summary>
		/// Supplies the type, the initial value and the sampled value of the generator.
		/// </summary>
  public class ThreeParameterGeneratorBuilder : VariableFieldGenerator.VariableFieldSource {

            private DataUnit unit;

            private Expression min;
            private Expression max;
          /// <summary>
          /// extra is stored but never read by any member of this class.
          /// </summary>
          private Expression extra;
      public ThreeParameterGeneratorBuilder(DataUnit unit,
        Expression min,
        Expression max,
            Expression extra) : base() {
            this.unit = unit;
            this.min = min;
            this.max = max;
            this.extra = extra;

        }


  	public override CodeDom.CodeTypeReference GetVarDeclaredType() {
        return new CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.Generators.RandomGenerator));
    } /* GetVarDeclaredType */

  	public override CodeDom.CodeExpression GetVarInitialValue() {
        CodeDom.CodeExpression run;
        run = new CodeDom.CodeArgumentReferenceExpression("run0");
        // As in the two-bound builder, this expression depends on the enclosing method having a
        // parameter named run0.
        return new CodeDom.CodeObjectCreateExpression(typeof(RenreNex.Lang.Simulations.Generators.RandomGenerator),run);
    } /* GetVarInitialValue */

  	public override CodeDom.CodeExpression BuildVarValue(SimulationCodeTypes types) {
        IExpressionNode node = unit.GetContext().GetLayer();
        CodeDom.CodeExpression[] parameters = node != null ? node.Parameters() : null;
        CodeDom.CodeExpression field;
        // The name follows the same "gen" plus unit id pattern. It has to agree with the field
        // that AddVarAndGenFields declares.
        field = new CodeDom.CodeFieldReferenceExpression(new CodeDom.CodeThisReferenceExpression(),"gen" + unit.GetId().ToString());
			/* check if we need a function applied */
        if (node != null)
            field = node.RenderWithArgs(types,parameters,field);

        CodeDom.CodeExpression next = new CodeDom.CodeMethodInvokeExpression(field,"Next");
            // The formula is the same as before: (max - min) * next + min. For example, min -1,
            // max 1 and a draw of 0.75 give 2 * 0.75 - 1 = 0.5.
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

            // This is reached when both HasIndexAt checks are true. The draw is used as is, with
            // no bounds applied.
            return next;
    } /* BuildVarValue */
} /* ThreeParameterGeneratorBuilder */
} /* ExtendedRandomExpressionFactory */
