/*
 * Builds CodeDom fragments for a wait-time state handled by DelayStateCodeGen. Every Add method
 * constructs a WaitTimeValueProvider from unit and expression and hands it to one base routine.
 * That provider fixes the state's type at double, its start at 0.0 and its update as a
 * TotalWaitTime call on the facility module. The Build methods convert the base delay value to
 * Int32 or Boolean.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	public class WaitTimeHelper : DelayStateCodeGen
	{
	    /// <summary>
	    /// Hides the base method with new but only forwards, so the value is unconverted before the
	    /// Build methods wrap it.
	    /// </summary>
	    public static new CodeExpression GenerateDelayValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return DelayStateCodeGen.GenerateDelayValue (types, unit);
	    }

	    /// <summary>
	    /// Like its Boolean sibling, this returns a conversion expression for the generated code
	    /// and evaluates nothing now.
	    /// </summary>
	    public static CodeExpression BuildWaitTimeValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToInt32 (GenerateDelayValue (types, unit));
	    }

	    public static CodeExpression BuildWaitTimeBase (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToBoolean (GenerateDelayValue (types, unit));
	    }

	    /// <summary>
	    /// Each call allocates a new provider, so no state carries over between generated members.
	    /// </summary>
	    public static void AddWaitTimeMembers (CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayField (members, types, options, unit, new WaitTimeValueProvider (unit, expression));
	    }

	    public static void AddWaitTimeStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayStatement (statements, types, options, unit, new WaitTimeValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// The index is forwarded unchanged, and range handling lies with AddDelayStatementAt.
	    /// </summary>
	    public static void AddWaitTimeStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index, DataUnit unit, Expression expression)
	    {
	        AddDelayStatementAt (statements, types, options, index, unit, new WaitTimeValueProvider (unit, expression));
	    }

	    public static void AddWaitTimeStatementsRef (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUnsupported (statements, types, options, unit, new WaitTimeValueProvider (unit, expression));
	    }

	    public static void AddWaitTimeStatementsDirect (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUpdate (statements, types, options, unit, new WaitTimeValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// The double type pairs with the 0d initializer below, so the emitted initializer is
	    /// already a double.
	    /// </summary>
	    public class WaitTimeValueProvider : DelayStateCodeGen.DelayValueSource
	    {
	        private DataUnit unit;
	        private Expression expression;

	        public WaitTimeValueProvider (DataUnit unit, Expression expression)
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
	            // A non-null layer makes the expression indexed by the layer's Parameters, and a
	            // null layer renders it plain. GetContext() is used without a null check.
	            IExpressionNode node = this.unit.GetContext ().GetLayer ();
	            CodeExpression[] parameters = node != null ? node.Parameters () : null;
	            CodeTypeReferenceExpression module = types.FacilityModuleExpression ();
	            // Casting to IDivideOperator throws InvalidCastException if the expression
	            // produces another type. The rendered operator's Value property is then passed to
	            // the module call.
	            CodeExpression facility = new CodePropertyReferenceExpression (node != null ? ((IDivideOperator) this.expression.CreateIndexedExpression (types, parameters)).Render (types) : ((IDivideOperator) this.expression.CreateExpression (types)).Render (types), "Value");
	            CodeExpression point = new CodeArgumentReferenceExpression ("point");
	            // With module M and facility F, this emits
	            // M.TotalWaitTime(F.Value).Invoke.Invoke(point), and point must name a parameter
	            // in the generated method.
	            return new CodeMethodInvokeExpression (new CodePropertyReferenceExpression (new CodeMethodInvokeExpression (module, "TotalWaitTime", new CodeExpression[]{ facility }), "Invoke"), "Invoke", new CodeExpression[]{ point });
	        }
	    }
	}
}
