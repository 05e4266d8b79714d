/*
 * Builds CodeDom fragments for a holding-time state through the DelayStateCodeGen machinery. Each
 * static Add method wraps the unit and expression in a new HoldingTimeValueProvider and passes it
 * to one base-class routine. The provider supplies the state's type (double), its starting value
 * (0.0) and the expression that recomputes it, and the chosen routine decides what to emit with
 * them. The Build methods take the base delay value for the unit and wrap it in an Int32 or
 * Boolean conversion.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	public class HoldingTimeHelper : DelayStateCodeGen
	{
	    /// <summary>
	    /// Hides the base static method with new and forwards to it unchanged, so both Build
	    /// methods below start from the plain base delay value.
	    /// </summary>
	    public static new CodeExpression GenerateDelayValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return DelayStateCodeGen.GenerateDelayValue (types, unit);
	    }

	    /// <summary>
	    /// Returns an expression tree, not a number: the Int32 conversion is only emitted into
	    /// generated code, and nothing is evaluated here.
	    /// </summary>
	    public static CodeExpression BuildHoldingTimeValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToInt32 (GenerateDelayValue (types, unit));
	    }

	    public static CodeExpression BuildHoldingTimeBase (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToBoolean (GenerateDelayValue (types, unit));
	    }

	    /// <summary>
	    /// The provider is built fresh on every call, so no state is shared between generated
	    /// fields or statements.
	    /// </summary>
	    public static void AddHoldingTimeMembers (CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayField (members, types, options, unit, new HoldingTimeValueProvider (unit, expression));
	    }

	    public static void AddHoldingTimeStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayStatement (statements, types, options, unit, new HoldingTimeValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// index is passed through untouched, and any range rule on it belongs to
	    /// AddDelayStatementAt.
	    /// </summary>
	    public static void AddHoldingTimeStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index, DataUnit unit, Expression expression)
	    {
	        AddDelayStatementAt (statements, types, options, index, unit, new HoldingTimeValueProvider (unit, expression));
	    }

	    public static void AddHoldingTimeStatementsRef (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUnsupported (statements, types, options, unit, new HoldingTimeValueProvider (unit, expression));
	    }

	    public static void AddHoldingTimeStatementsDirect (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUpdate (statements, types, options, unit, new HoldingTimeValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// Only the constructor writes unit and expression, and only CreateUpdateValue reads them,
	    /// so the provider is fixed once built.
	    /// </summary>
	    public class HoldingTimeValueProvider : DelayStateCodeGen.DelayValueSource
	    {
	        private DataUnit unit;
	        private Expression expression;

	        public HoldingTimeValueProvider (DataUnit unit, Expression expression)
	        {
	            this.unit = unit;
	            this.expression = expression;
	        }

	        public override CodeTypeReference CreateTypeReference (SimulationCodeTypes types)
	        {
	            return types.DoubleType ();
	        }

	        public override CodeExpression CreateInitialValue (SimulationCodeTypes types)
	        {
	            return new CodePrimitiveExpression (0d);
	        }

	        public override CodeExpression CreateUpdateValue (SimulationCodeTypes types)
	        {
	            // GetContext() is dereferenced without a null check. A null layer selects the
	            // unindexed branch, where parameters stays null.
	            IExpressionNode node = this.unit.GetContext ().GetLayer ();
	            CodeExpression[] parameters = node != null ? node.Parameters () : null;
	            CodeTypeReferenceExpression module = types.FacilityModuleExpression ();
	            // Both branches cast to IDivideOperator, so an expression producing anything else
	            // throws InvalidCastException while the code is generated. The rendered result
	            // then has its Value property read.
	            CodeExpression facility = new CodePropertyReferenceExpression (node != null ? ((IDivideOperator) this.expression.CreateIndexedExpression (types, parameters)).Render (types) : ((IDivideOperator) this.expression.CreateExpression (types)).Render (types), "Value");
	            // The argument is emitted by name only, so the generated code compiles only inside
	            // a method with a parameter named point.
	            CodeExpression point = new CodeArgumentReferenceExpression ("point");
	            // With a rendered facility F and module M from FacilityModuleExpression, this
	            // emits M.TotalHoldingTime(F.Value).Invoke.Invoke(point).
	            return new CodeMethodInvokeExpression (new CodePropertyReferenceExpression (new CodeMethodInvokeExpression (module, "TotalHoldingTime", new CodeExpression[]{ facility }), "Invoke"), "Invoke", new CodeExpression[]{ point });
	        }
	    }
	}
}
