/*
 * Represents a range over a RangeNode that accumulates its values, and generates code for it by
 * delegating to the delayed-state helpers. Append and Prepend register the node's start and last
 * units as inputs of its result unit, then return the node that wraps it. The type checks first
 * require the range to be top level, then intersect a nested-sized mask with the masks of the
 * start and last indices, so both must be sized. The result is halfAtomicUnit, or its positive
 * form when the nested bit survives. The Emit methods supply the fields, statements,
 * initialization and update code, and RangeBinding chooses between the plain builders and the
 * parameterised ones.
 */
namespace App.Blocks;
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;

using System.CodeDom;
using System.Diagnostics;


public class RangeAccumulatorExpression : App.CodeGeneration.ComputeNodeBase
{
    /// <summary>
    /// Range node shared with every RangeBinding created from this object; all generated code is
    /// keyed on it.
    /// </summary>
    private global::Model.RangeNode idescr_1;
    /// <summary>
    /// Computed once in the constructor. It is the result type when both indices pass, and is
    /// passed through ToPositive when the nested bit survives.
    /// </summary>
    private ModelGraph.TypeMask halfAtomicUnit;

    public RangeAccumulatorExpression( global::Model.RangeNode idescr )
    {
        idescr_1 = idescr;
        halfAtomicUnit = CodeDomAdapters.RangeValueType.HasMarked();
    }

    public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit descr)
    {
        // Works on the root of the range node, creating it if needed, and the returned accumulator
        // wraps that root rather than this node.
        global::Model.RangeNode result = this.idescr_1.GetOrCreateRoot();

        // The unit must be the root's result unit. This is checked with Trace.Assert, not by
        // throwing.
        Trace.Assert( descr == result.RangeResult(), "unit == idescr.Result" );

        // Start and last become inputs of the result unit, so the result depends on both bounds.
        result.RangeResult().GetInputs().AddUnit( result.Start() );
        result.RangeResult().GetInputs().AddUnit( result.Last() );

        return new RangeAccumulatorExpression( result );
    }

    public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit descr)
    {
        // Same registration as Append, but on this node itself, and the same object is returned.
        // Each call registers the two units again.
        Trace.Assert(descr == idescr_1.RangeResult(), "unit == descr.Result");

        idescr_1.RangeResult().GetInputs().AddUnit(idescr_1.Start());
        idescr_1.RangeResult().GetInputs().AddUnit(idescr_1.Last());

        return this;
    }

    private ModelGraph.TypeMask InferResultType(ModelGraph.TypeMask m1, ModelGraph.TypeMask m2)
    {
        // The mask starts at SizedNested and narrows with each index. For example, if m1 keeps the
        // nested bit but m2 lacks it, the second intersection is still sized but not nested, so
        // halfAtomicUnit is returned unchanged. A range whose context has a layer is rejected
        // before either mask is looked at.
        ModelGraph.TypeMask result = ModelGraph.TypeMask.SizedNested;

        if (idescr_1.RangeResult().GetContext().GetLayer() != null)
        {
            return CodeDomAdapters.CounterDefaults.Error;
        }
        else if (!ModelGraph.TypeMask.IsSized(result = result.Intersect(m1)))
        {
            return CodeDomAdapters.CounterDefaults.Error;
        }
        else if (!ModelGraph.TypeMask.IsSized(result = result.Intersect(m2)))
        {
            return CodeDomAdapters.CounterDefaults.Error;
        }
        else if (!ModelGraph.TypeMask.IsNested(result))
        {
            return halfAtomicUnit;
        }
        else
        {
            return halfAtomicUnit.ToPositive();
        }
    }

    private ModelGraph.TypeMask CheckResultType(ModelGraph.TypeMask m1, ModelGraph.TypeMask m2)
    {
        ModelGraph.TypeMask result = ModelGraph.TypeMask.SizedNested;

        // Same order as InferResultType, but each failure throws against the unit at fault: the
        // result unit for a nested range, then the start index, then the last index.
        if (idescr_1.RangeResult().GetContext().GetLayer() != null)
        {
            throw new CacheMetricExpressions.InvalidUnitException(idescr_1.RangeResult(), "The range must be a top-level expression");
        }
        if (!ModelGraph.TypeMask.IsSized(result = result.Intersect(m1)))
        {
            throw new CacheMetricExpressions.InvalidUnitException(idescr_1.Start(), "The start index must be an integer");
        }
        else if (!ModelGraph.TypeMask.IsSized(result = result.Intersect(m2)))
        {
            throw new CacheMetricExpressions.InvalidUnitException(idescr_1.Last(), "The last index must be an integer");
        }
        else if (!ModelGraph.TypeMask.IsNested(result))
        {
            return halfAtomicUnit;
        }
        else
        {
            return halfAtomicUnit.ToPositive();
        }
    }

    public override ModelGraph.Marker ToDescriptor()
    {
        // Both type methods read the styles of the index units directly, with no Simplify or
        // Normalize step, so they differ only in whether a failure returns Error or throws.
        ModelGraph.Marker f1 = idescr_1.Start().GetStyle();
        ModelGraph.Marker f2 = idescr_1.Last().GetStyle();

        return new ModelGraph.Marker(InferResultType(f1.Options(), f2.Options()));
    }

    public override ModelGraph.Marker ToReference()
    {
        ModelGraph.Marker f1 = idescr_1.Start().GetStyle();
        ModelGraph.Marker f2 = idescr_1.Last().GetStyle();

        return new ModelGraph.Marker(CheckResultType(f1.Options(), f2.Options()));
    }

    public override string Translate(string s)
    {
        // s fills {0} twice. The start and last values are looked up in its evaluated map by unit
        // id and bound to a and b, in that order, before FromRange is applied.
        return string.Format("simulation.Bind({0}.get_Map().eval().get_Item({1}), function(a) {{\n" +
                             "  return simulation.Bind({0}.get_Map().eval().get_Item({2}), function(b) {{\n" +
                             "    return simulation.Return(TranslationOptionModule.FromRange(a, b));\n" +
                             "  }});\n" +
                             "}})",
                             s,
                             idescr_1.Start().GetId(),
                             idescr_1.Last().GetId());
    }

    public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes tenv)
    {
        return new RangeBinding(this, tenv);
    }

    public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes tenv, CodeExpression[] pars)
    {
        return new RangeBinding(this, tenv, pars);
    }

    public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
        // Each Emit method hands the range node to the matching DelayedStateCode helper. The
        // finalization step emits the update statements.
        CacheHoldingMetrics.DelayedStateCode.AddDelayedStateFields(members, tenv, p, this.idescr_1);
    }

    public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
        CacheHoldingMetrics.DelayedStateCode.AddDelayedStateStatements(statements, tenv, p, this.idescr_1);
    }

    public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p, int level)
    {
        CacheHoldingMetrics.DelayedStateCode.AddDelayedStateIndexedStatements(statements, tenv, p, level, this.idescr_1);
    }

    public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
        CacheHoldingMetrics.DelayedStateCode.AddDelayedStateInitStatements(statements, tenv, p, this.idescr_1);
    }

    public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes tenv, ModelGraph.CodeGenOptions p)
    {
        CacheHoldingMetrics.DelayedStateCode.AddDelayedStateUpdateStatements(statements, tenv, p, this.idescr_1);
    }

        public override CodeDomAdapters.Expression GetStatements()
        {
            // The flow comes entirely from the range node.
            return idescr_1.BuildFlow();
        }

        public override string ToString ()
        {
                return "(.. the range accumulator ..)";
        }

    protected class RangeBinding: CacheMetricExpressions.IComparisonOperator, Core.ICodeGenerator
    {
        private global::Model.RangeNode idescr_1;
        /// <summary>
        /// Null when the binding is built through the two-argument constructor.
        /// </summary>
        private CodeExpression[] pars_1;

       public RangeBinding( RangeAccumulatorExpression outer, ModelGraph.SimulationCodeTypes tenv ) : this( outer, tenv, null)
       {
       }

	    public RangeBinding( RangeAccumulatorExpression outer, ModelGraph.SimulationCodeTypes tenv, CodeExpression[] pars)
	    {
	    	this.idescr_1 = outer.idescr_1;
	    	this.pars_1 = pars;
    	}

        private bool HasParameters()
        {
            // The parameterised builders are used only when parameters were given and the range's
            // context has a layer. For a top-level range, any pars are ignored.
            return this.pars_1 != null && this.idescr_1.RangeResult().GetContext().GetLayer() != null;
        }
        
        public virtual CodeExpression Render(ModelGraph.SimulationCodeTypes tenv)
        {
            if (!this.HasParameters())
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedStateExpression(tenv, this.idescr_1);
            }
            else
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedStateFromArgsExpression(tenv, this.pars_1, this.idescr_1);
            }
        }

        /// <summary>
        /// Same choice as Render, but passes the next flag through to the flagged builders.
        /// </summary>
        public virtual CodeExpression RenderFlagged(ModelGraph.SimulationCodeTypes tenv, bool next)
        {
            if (!this.HasParameters())
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedStateFlaggedExpression(tenv, this.idescr_1, next);
            }
            else
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedStateFlaggedFromArgsExpression(tenv, this.pars_1, this.idescr_1, next);
            }
        }

        /// <summary>
        /// The inverted forms use the DelayedLast builders instead of the DelayedState ones, with
        /// the same parameter choice.
        /// </summary>
        public virtual CodeExpression RenderInverted(ModelGraph.SimulationCodeTypes tenv)
        {
            if (!this.HasParameters())
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedLastExpression(tenv, this.idescr_1);
            }
            else
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedLastFromArgsExpression(tenv, this.pars_1, this.idescr_1);
            }
        }

        public virtual CodeExpression RenderFlaggedInverted(ModelGraph.SimulationCodeTypes tenv, bool next)
        {
            if (!this.HasParameters())
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedLastFlaggedExpression(tenv, this.idescr_1, next);
            }
            else
            {
                return CacheHoldingMetrics.DelayedStateCode.BuildDelayedLastFlaggedFromArgsExpression(tenv, this.pars_1, this.idescr_1, next);
            }
        }
    }
}
