/*
 * Builds CodeDom fragments for an interrupted flag held as delay state. Each Add method wraps unit
 * and expression in a new InterruptedValueProvider, which supplies a Boolean type, a false
 * starting value and an update expression, and hands it to one DelayStateCodeGen routine.
 * BuildInterruptedBase returns the base delay value unconverted. GenerateDelayValue and
 * BuildInterruptedValue wrap it in a Double or Int32 conversion.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	public class InterruptedHelper : DelayStateCodeGen
	{
	    /// <summary>
	    /// Unlike the plain forwarders beside it, this hiding method adds a Double conversion, so
	    /// callers reaching it through InterruptedHelper get a different expression than through
	    /// the base class.
	    /// </summary>
	    public static new CodeExpression GenerateDelayValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToDouble (BuildInterruptedBase (types, unit));
	    }

	    public static CodeExpression BuildInterruptedValue (SimulationCodeTypes types, DataUnit unit)
	    {
	        return ConvertHelper.ToInt32 (BuildInterruptedBase (types, unit));
	    }

	    /// <summary>
	    /// This is the one place the raw base value is fetched, and both conversions above are
	    /// built on it.
	    /// </summary>
	    public static CodeExpression BuildInterruptedBase (SimulationCodeTypes types, DataUnit unit)
	    {
	        return DelayStateCodeGen.GenerateDelayValue (types, unit);
	    }

	    /// <summary>
	    /// A new provider per call keeps every generated member independent of the others.
	    /// </summary>
	    public static void AddInterruptedMembers (CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayField (members, types, options, unit, new InterruptedValueProvider (unit, expression));
	    }

	    public static void AddInterruptedStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayStatement (statements, types, options, unit, new InterruptedValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// index goes straight to AddDelayStatementAt, and its valid range is decided there.
	    /// </summary>
	    public static void AddInterruptedStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index, DataUnit unit, Expression expression)
	    {
	        AddDelayStatementAt (statements, types, options, index, unit, new InterruptedValueProvider (unit, expression));
	    }

	    public static void AddInterruptedStatementsRef (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUnsupported (statements, types, options, unit, new InterruptedValueProvider (unit, expression));
	    }

	    public static void AddInterruptedStatementsDirect (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression)
	    {
	        AddDelayUpdate (statements, types, options, unit, new InterruptedValueProvider (unit, expression));
	    }

	    /// <summary>
	    /// The state is typed bool, and the false literal has the same CLR type, so declared type
	    /// and initializer agree.
	    /// </summary>
	    public class InterruptedValueProvider : DelayStateCodeGen.DelayValueSource
	    {
	        private DataUnit unit;
	        private Expression expression;

	        public InterruptedValueProvider (DataUnit unit, Expression expression)
	        {
	            this.unit = unit;
	            this.expression = expression;
	        }

	        public override CodeTypeReference CreateTypeReference (SimulationCodeTypes types)
	        {
	            return types.BooleanType ();
	        }

	        public override CodeExpression CreateInitialValue (SimulationCodeTypes types)
	        {
	            return new CodePrimitiveExpression (false);
	        }

	        public override CodeExpression CreateUpdateValue (SimulationCodeTypes types)
	        {
	            // The unit's layer, when present, supplies parameters that index the expression.
	            // Without a layer the unindexed expression is rendered, and GetContext() must not
	            // return null.
	            IExpressionNode node = this.unit.GetContext ().GetLayer ();
	            CodeExpression[] parameters = node != null ? node.Parameters () : null;
	            CodeTypeReferenceExpression module = types.FacilityModuleExpression ();
	            // A non-IDivideOperator result throws InvalidCastException during generation.
	            // Otherwise the Value property of the rendered operator becomes the facility
	            // argument.
	            CodeExpression facility = new CodePropertyReferenceExpression (node != null ? ((IDivideOperator) this.expression.CreateIndexedExpression (types, parameters)).Render (types) : ((IDivideOperator) this.expression.CreateExpression (types)).Render (types), "Value");
	            // point is referenced by name only, so the emitted code needs an enclosing
	            // parameter called point.
	            CodeExpression point = new CodeArgumentReferenceExpression ("point");
	            // With module M and facility F, this emits
	            // M.IsInterrupted(F.Value).Invoke.Invoke(point). Invoke is read as a property on
	            // the call's result and then called with point.
	            return new CodeMethodInvokeExpression (new CodePropertyReferenceExpression (new CodeMethodInvokeExpression (module, "IsInterrupted", new CodeExpression[]{ facility }), "Invoke"), "Invoke", new CodeExpression[]{ point });
	        }
	    }
	}
}
