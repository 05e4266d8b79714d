/*
 * Builds CodeDom fragments for queue-count statistics kept as delay state. Each Add method wraps
 * unit and expression in a new QueueCountStatsValueProvider and passes it to one DelayStateCodeGen
 * routine. The provider types the state as the integer timing-stats type and starts it from a
 * module property instead of a literal. Its update calls QueueCountStats on the facility. Unlike
 * the other helpers of this kind, this one adds no converted Build variants.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	public class QueueCountStatsHelper2 : DelayStateCodeGen
	{
	    /// <summary>
	    /// The hiding method only forwards to the base, so the result matches
	    /// DelayStateCodeGen.GenerateDelayValue exactly.
	    /// </summary>
	    public static new CodeExpression GenerateDelayValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return DelayStateCodeGen.GenerateDelayValue (types, unit);
	    }

	    /// <summary>
	    /// A fresh provider per call keeps each generated member's captured unit and expression
	    /// separate.
	    /// </summary>
	    public static void AddQueueCountStatsMembers (CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayField (members, types, options, unit, new QueueCountStatsValueProvider (unit, expression));
	    }

	    public static void AddQueueCountStatsStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayStatement (statements, types, options, unit, new QueueCountStatsValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// index passes straight through, and AddDelayStatementAt decides what values are accepted.
	    /// </summary>
	    public static void AddQueueCountStatsStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index, DataUnit unit, Expression expression)
	    {
	        AddDelayStatementAt (statements, types, options, index, unit, new QueueCountStatsValueProvider (unit, expression));
	    }

	    public static void AddQueueCountStatsStatementsRef (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUnsupported (statements, types, options, unit, new QueueCountStatsValueProvider (unit, expression));
	    }

	    public static void AddQueueCountStatsStatementsDirect (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUpdate (statements, types, options, unit, new QueueCountStatsValueProvider (unit, expression));
	    }

	    public class QueueCountStatsValueProvider : DelayStateCodeGen.DelayValueSource
	    {
	        private DataUnit unit;
	        private Expression expression;

	        public QueueCountStatsValueProvider (DataUnit unit, Expression expression)
	        {
	            this.unit = unit;
	            this.expression = expression;
	        }

	        /// <summary>
	        /// The type and the initial value come from two different SimulationCodeTypes members,
	        /// IntTimingStatsType and TimingStatsModuleExpression. Changing one without the other
	        /// can make the generated field's initializer disagree with its declared type.
	        /// </summary>
	        public override CodeTypeReference CreateTypeReference (SimulationCodeTypes types)
	        {
	            return types.IntTimingStatsType ();
	        }

	        public override CodeExpression CreateInitialValue (SimulationCodeTypes types)
	        {
	            // The starting value is emitted as a property read of EmptyInt32s on the
	            // timing-stats module, not as a constant.
	            return new CodePropertyReferenceExpression (types.TimingStatsModuleExpression (), "EmptyInt32s");
	        }

	        public override CodeExpression CreateUpdateValue (SimulationCodeTypes types)
	        {
	            // With a layer, its Parameters index the expression. With none, parameters stays
	            // null and the unindexed form is rendered. GetContext() is dereferenced unchecked.
	            IExpressionNode node = this.unit.GetContext ().GetLayer ();
	            CodeExpression[] parameters = node != null ? node.Parameters () : null;
	            CodeTypeReferenceExpression module = types.FacilityModuleExpression ();
	            // A created expression that is not an IDivideOperator throws InvalidCastException
	            // during generation. Otherwise its rendered Value property is the facility
	            // argument.
	            CodeExpression facility = new CodePropertyReferenceExpression (node != null ? ((IDivideOperator) this.expression.CreateIndexedExpression (types, parameters)).Render (types) : ((IDivideOperator) this.expression.CreateExpression (types)).Render (types), "Value");
	            CodeExpression point = new CodeArgumentReferenceExpression ("point");
	            // For module M and facility F this emits
	            // M.QueueCountStats(F.Value).Invoke.Invoke(point), where point must be a parameter
	            // of the enclosing generated method.
	            return new CodeMethodInvokeExpression (new CodePropertyReferenceExpression (new CodeMethodInvokeExpression (module, "QueueCountStats", new CodeExpression[]{ facility }), "Invoke"), "Invoke", new CodeExpression[]{ point });
	        }
	    }
	}
}
