/*
 * Builds CodeDom fragments for a queue-count state via DelayStateCodeGen. The Add methods each
 * create a QueueCountValueProvider from unit and expression and pass it to one base routine. The
 * provider gives the state type Int32, starting value 0 and an update that calls QueueCount on the
 * facility module. BuildQueueCountValue fetches the raw base delay value, and GenerateDelayValue
 * and BuildQueueCountBase wrap that same value in Double and Boolean conversions.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	public class QueueCountHelper2 : DelayStateCodeGen
	{
	    /// <summary>
	    /// The new modifier hides the base method, so the Double conversion applies only to calls
	    /// made through QueueCountHelper2.
	    /// </summary>
	    public static new CodeExpression GenerateDelayValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToDouble (BuildQueueCountValue (types, unit));
	    }

	    /// <summary>
	    /// This returns the unconverted base value, and both conversion methods are layered on it.
	    /// </summary>
	    public static CodeExpression BuildQueueCountValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return DelayStateCodeGen.GenerateDelayValue (types, unit);
	    }

	    public static CodeExpression BuildQueueCountBase (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToBoolean (BuildQueueCountValue (types, unit));
	    }

	    /// <summary>
	    /// Each call builds its own provider, so fields generated for different units share
	    /// nothing.
	    /// </summary>
	    public static void AddQueueCountMembers (CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayField (members, types, options, unit, new QueueCountValueProvider (unit, expression));
	    }

	    public static void AddQueueCountStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayStatement (statements, types, options, unit, new QueueCountValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// The insertion index is forwarded as given, and AddDelayStatementAt owns any checks on
	    /// it.
	    /// </summary>
	    public static void AddQueueCountStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index, DataUnit unit, Expression expression)
	    {
	        AddDelayStatementAt (statements, types, options, index, unit, new QueueCountValueProvider (unit, expression));
	    }

	    public static void AddQueueCountStatementsRef (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUnsupported (statements, types, options, unit, new QueueCountValueProvider (unit, expression));
	    }

	    public static void AddQueueCountStatementsDirect (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUpdate (statements, types, options, unit, new QueueCountValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// The type is Int32, and the initializer is the int literal 0 rather than 0d, so the
	    /// emitted field initializer already matches the declared type.
	    /// </summary>
	    public class QueueCountValueProvider : DelayStateCodeGen.DelayValueSource
	    {
	        private DataUnit unit;
	        private Expression expression;

	        public QueueCountValueProvider (DataUnit unit, Expression expression)
	        {
	            this.unit = unit;
	            this.expression = expression;
	        }

	        public override CodeTypeReference CreateTypeReference (SimulationCodeTypes types)
	        {
	            return types.Int32Type ();
	        }

	        public override CodeExpression CreateInitialValue (SimulationCodeTypes types)
	        {
	            return new CodePrimitiveExpression (0);
	        }

	        public override CodeExpression CreateUpdateValue (SimulationCodeTypes types)
	        {
	            // A present layer switches to the indexed expression using the layer's Parameters.
	            // A null layer leaves parameters null and uses CreateExpression. GetContext()
	            // itself is assumed non-null.
	            IExpressionNode node = this.unit.GetContext ().GetLayer ();
	            CodeExpression[] parameters = node != null ? node.Parameters () : null;
	            CodeTypeReferenceExpression module = types.FacilityModuleExpression ();
	            // The cast to IDivideOperator throws InvalidCastException if the created
	            // expression is of another type, and this surfaces at generation time.
	            CodeExpression facility = new CodePropertyReferenceExpression (node != null ? ((IDivideOperator) this.expression.CreateIndexedExpression (types, parameters)).Render (types) : ((IDivideOperator) this.expression.CreateExpression (types)).Render (types), "Value");
	            // Emitted as a bare name, so the surrounding generated method must declare a
	            // parameter point.
	            CodeExpression point = new CodeArgumentReferenceExpression ("point");
	            // For module M and facility F the result is
	            // M.QueueCount(F.Value).Invoke.Invoke(point).
	            return new CodeMethodInvokeExpression (new CodePropertyReferenceExpression (new CodeMethodInvokeExpression (module, "QueueCount", new CodeExpression[]{ facility }), "Invoke"), "Invoke", new CodeExpression[]{ point });
	        }
	    }
	}
}
