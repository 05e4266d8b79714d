/*
 * Models an operation over three child expressions (a link chain, a block and a predicate) that
 * produces an optional result. Prepend wires the owning unit to its children and inputs. The type
 * checks gate the result type on the link and predicate types. The node then turns into code in
 * one of three ways: a script string, a CodeDom expression built by the nested builder from the
 * children's own generators, or a model expression. The nested UnlinkBlockEntity node is attached
 * to the block-entity unit and gives it a fixed volatile type and an empty translation.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using App.Blocks;
using App.CodeGeneration;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheHoldingMetrics;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes;

public class UnlinkBlockByPredicate : ComputeNodeBase
{
    /// <summary>
    /// The unit this node belongs to; Prepend accepts only this exact instance.
    /// </summary>
    private DataUnit entity;
    private DataUnit linkExpr;
    private DataUnit blockExpr;
    private DataUnit predExpr;
    /// <summary>
    /// Registered both as a child and as an input of the owning unit; the nested UnlinkBlockEntity
    /// checks its own Prepend argument against this instance.
    /// </summary>
    private DataUnit blockEntity;

    public UnlinkBlockByPredicate(
		DataUnit entity,
		DataUnit linkExpr,
		DataUnit blockExpr,
		DataUnit predExpr,
		DataUnit blockEntity)
    {
        this.entity = entity;
        this.linkExpr = linkExpr;
        this.blockExpr = blockExpr;
        this.predExpr = predExpr;
        this.blockEntity = blockEntity;
    }

    public override CodeGenerator Append(DataUnit entity)
    {
        return new App.Blocks.ExpressionBuilder().Append(entity);
    }

    public override CodeGenerator Prepend(DataUnit entity)
    {
        // Compares by reference, so an equal but different unit fails the assertion.
        Trace.Assert(ReferenceEquals(entity, this.entity), "unit == value");

        // The block expression and block entity become children, while the link, predicate and
        // block entity are inputs, so blockEntity ends up in both collections.
        entity.GetChildren().Add(blockExpr);
        entity.GetChildren().Add(blockEntity);
        entity.GetInputs().Add(linkExpr);
        entity.GetInputs().Add(predExpr);
        entity.GetInputs().Add(blockEntity);

        return this;
    }

    /// <summary>
    /// Type check that does not throw: TaggedOptional only when the link type is cached with a full
    /// or optional qualifier and the predicate type is optional, otherwise Undefined. A cached,
    /// full-qualified link with a non-optional predicate gives Undefined.
    /// </summary>
    private TypeMask DetectType(TypeMask linkType, TypeMask predType)
    {
        if(TypeMask.IsCached(linkType))
        {
            if(Qualifier.IsFull(linkType.GetQualifier()) || Qualifier.IsOptional(linkType.GetQualifier()))
            {
                if(TypeMask.IsOptional(predType))
                {
                    return TypeMask.TaggedOptional;
                }
                return CounterDefaults.Undefined;
            }
        }
        return CounterDefaults.Undefined;
    }

    /// <summary>
    /// Applies the same checks as DetectType but throws on failure, naming the failing unit. A
    /// cached, full-qualified link with a non-optional predicate throws on predExpr, and a
    /// non-cached link throws on linkExpr.
    /// </summary>
    private TypeMask InferType(TypeMask linkType, TypeMask predType)
    {
        if(TypeMask.IsCached(linkType))
        {
            if(Qualifier.IsFull(linkType.GetQualifier()) || Qualifier.IsOptional(linkType.GetQualifier()))
            {
                if(TypeMask.IsOptional(predType))
                {
                    return TypeMask.TaggedOptional;
                }
                else
                {
                    throw new InvalidUnitException(predExpr, "Expected the predicate expression");
                }
            }
        }
        throw new InvalidUnitException(linkExpr, "Expected the LinkChain entity");
    }

    public override Marker ToDescriptor()
    {
        // Uses the lenient check, so a descriptor can be produced for ill-typed inputs.
        return new Marker(DetectType(linkExpr.GetStyle().Options(), predExpr.GetStyle().Options()));
    }

    public override Marker ToReference()
    {
        // Uses the strict check, so a reference fails fast on ill-typed inputs.
        return new Marker(InferType(linkExpr.GetStyle().Options(), predExpr.GetStyle().Options()));
    }

    public override string Translate(string separator)
    {
        // Placeholders map to {0} separator, {1} link id, {2} block id and {3} predicate id, and
        // doubled braces become literal braces after formatting. The link item and the predicate
        // item are bound in sequence, while the block item is wrapped in a delayed function.
        string code = "simulation.Bind({0}.get_Map().eval().get_Item({1}), function(c) {{\n  return simulation.Bind({0}.get_Map().eval().get_Item({3}), function(p) {{\n    var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({2}); }});\n    return simulation.Return(TranslationOptionModule.UnlinkBlockByPredicate (c, x, p));\n  }});\n}})";
		// The argument order must match the placeholder indices in the template; a missing entry
		// makes String.Format throw FormatException.
		object[] args =
			new object[]
			{
				separator,
				linkExpr.GetId(),
				blockExpr.GetId(),
                predExpr.GetId()
			};
        return String.Format(code, args);
    }

    public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
    {
        // The builder creates the three child generators right away, so a child with the wrong
        // generator type fails here rather than at render time.
        return new UnlinkBlockBuilder(this, unit);
    }

    public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] args)
    {
        return new UnlinkBlockBuilder(this, unit, args);
    }

    /// <summary>
    /// The emit methods are empty, so this node adds no members or statements; its code comes only
    /// through the expression builder.
    /// </summary>
    public override void EmitMember(CodeTypeMemberCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
    }

    public override void EmitStatements(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
    }

    public override void EmitStatementsAt(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type, int index)
    {
    }

    public override void EmitInitialization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
    }

    public override void EmitFinalization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
    {
    }

    public override string ToString()
    {
        // A nonzero priority shows the owning unit's description; priority zero falls back to the
        // fixed label.
        if (entity.GetPriority() != 0)
        {
            return entity.Describe();
        }
        else
        {
            return "unlink-block-by-predicate..";
        }
    }

    public override Expression GetStatements()
    {
        // Only the link, block and predicate values are used; entity and blockEntity play no part
        // in the model expression.
        return new ModelExpressions.UnlinkBlockByPredicate(
            CodeGenerator.Unwrap(linkExpr.GetValue()),
            CodeGenerator.Unwrap(blockExpr.GetValue()),
            CodeGenerator.Unwrap(predExpr.GetValue()));
    }

    /// <summary>
    /// Holds the children's generators cast to specific operator interfaces; a child that yields
    /// another generator kind causes an InvalidCastException.
    /// </summary>
    protected class UnlinkBlockBuilder : ISubtractOperator, ICodeGenerator
    {
        private ILogOperator linkTranslation;
        private ISubtractOperator blockTranslation;
        private IRoundOperator predTranslation;

        public UnlinkBlockBuilder(UnlinkBlockByPredicate expr, SimulationCodeTypes unit)
        {
            this.linkTranslation = (ILogOperator)expr.linkExpr.GetValue().CreateExpression(unit);
            this.blockTranslation = (ISubtractOperator)expr.blockExpr.GetValue().CreateExpression(unit);
			this.predTranslation = (IRoundOperator)expr.predExpr.GetValue().CreateExpression(unit);
        }

        public UnlinkBlockBuilder(UnlinkBlockByPredicate expr, SimulationCodeTypes unit, CodeExpression[] args)
        {
            // The same index arguments are passed to all three children.
            this.linkTranslation = (ILogOperator)expr.linkExpr.GetValue().CreateIndexedExpression(unit, args);
            this.blockTranslation = (ISubtractOperator)expr.blockExpr.GetValue().CreateIndexedExpression(unit, args);
			this.predTranslation = (IRoundOperator)expr.predExpr.GetValue().CreateIndexedExpression(unit, args);
        }

        public virtual CodeExpression Render(SimulationCodeTypes unit)
        {
            // Rendering is delegated entirely to the factory with the three stored child
            // generators.
            return CodeExpressionFactory.CreateUnlinkBlockByPredicate(unit, linkTranslation, blockTranslation, predTranslation);
        }
    }

    /// <summary>
    /// Node for the block-entity unit: Append throws, both type queries return Volatile, the script
    /// yields None, and GetStatements throws NotSupportedException.
    /// </summary>
    public class UnlinkBlockEntity : UnsupportedComputeNode
    {
        private UnlinkBlockByPredicate unlink;

        public UnlinkBlockEntity(UnlinkBlockByPredicate unlink)
        {
            this.unlink = unlink;
        }

        public override CodeGenerator Append(DataUnit entity)
        {
            throw new InvalidOperationException();
        }

        public override CodeGenerator Prepend(DataUnit entity)
        {
            // Checks by reference against the parent's blockEntity, not its entity.
            Trace.Assert(ReferenceEquals(entity, unlink.blockEntity), "unit == unlink.entity");
            return this;
        }

        public override Marker ToDescriptor()
        {
            return new Marker(TypeMask.Volatile);
        }

        public override Marker ToReference()
        {
            return new Marker(TypeMask.Volatile);
        }

        public override string Translate(string separator)
        {
            return "simulation.Return(TranslationOptionModule.None())";
        }

        public override void EmitMember(CodeTypeMemberCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
        {
        }

        public override void EmitStatements(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type, int index)
        {
        }

        public override void EmitInitialization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
        {
        }

        public override void EmitFinalization(CodeStatementCollection builder, SimulationCodeTypes unit, CodeGenOptions type)
        {
        }

        public override string ToString()
        {
            return "(... the unlink block entity unit by predicate ...)";
        }

        public override Expression GetStatements()
        {
            throw new NotSupportedException();
        }
    }
}
