/*
 * Represents an aggregate over one or more argument expressions, where the stage picks the
 * operation: the script translation maps Value0 to Min, Value1 to Max, Value2 to Mean, Value3 to
 * Sum and Value4 to Prod. Append and Prepend build new instances bound to a target unit by
 * transforming every argument. GetValueMask and GetScalarMask derive a type mask by intersecting a
 * stage-specific starting mask with each argument's options. Code emission is handed to
 * AggregateCodeEmitter, and each Emit call passes the shared mask field, which is only assigned by
 * those mask methods, so ToDescriptor or ToReference must run before emitting.
 */
using System.CodeDom;
using System.Linq;
using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.Streams;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
    public class AggregateExpression : ComputeNodeBase
    {
        /// <summary>
        /// Null when built through the public constructor; Append and Prepend set it to their
        /// target.
        /// </summary>
        private readonly DataUnit unit;
        private readonly Stage stage;
        private readonly Expression[] args;
        /// <summary>
        /// Reassigned for every argument inside the mask loops, so afterwards it holds the options
        /// of the last argument checked, not the intersected result.
        /// </summary>
        private TypeMask mask;

        protected AggregateExpression(DataUnit unit, Stage stage, Expression[] args)
        {
            // Requires at least one argument, as Append, Prepend and the mask loops assume a
            // non-empty list.
            System.Diagnostics.Trace.Assert(args.Length > 0, "args.Length > 0");

            this.unit = unit;
            this.stage = stage;
            this.args = args;
        }

        public AggregateExpression(Stage stage, Expression[] args)
        {
            System.Diagnostics.Trace.Assert(args.Length > 0, "args.Length > 0");

            unit = null;
            this.stage = stage;
            this.args = args;
        }

        public override CodeGenerator Append(DataUnit target)
        {
            // Keeps the stage and derives every argument against the target, giving a new
            // aggregate bound to that target.
            Expression[] terms = new Expression[args.Length];
            for (int i = 0; i < terms.Length; i++)
            {
                terms[i] = args[i].Derivative(target);
            }

            return new AggregateExpression(target, stage, terms);
        }

        /// <summary>
        /// Mirrors Append but transforms each argument with Gradient instead of Derivative.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit target)
        {
            Expression[] terms = new Expression[args.Length];
            for (int i = 0; i < terms.Length; i++)
            {
                terms[i] = args[i].Gradient(target);
            }

            return new AggregateExpression(target, stage, terms);
        }

        /// <summary>
        /// Value2 (Mean) starts from OptionalNested and the other four stages from SizedNested; any
        /// other stage throws.
        /// </summary>
        private TypeMask GetInitialMask()
        {
            switch (stage)
            {
                case Stage.Value0:
                case Stage.Value1:
                case Stage.Value3:
                case Stage.Value4:
                    return TypeMask.SizedNested;
                case Stage.Value2:
                    return TypeMask.OptionalNested;
                default:
                    throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// Narrows the starting mask by each simplified argument's options and returns
        /// CounterDefaults.Error at the first intersection that TypeMask.IsOptional rejects,
        /// skipping the remaining arguments.
        /// </summary>
        private TypeMask GetValueMask()
        {
            TypeMask result = GetInitialMask();
            for (int i = 0; i < args.Length; i++)
            {
                mask = args[i].Simplify().Options();
                // Only a lone argument with an array type is checked through its element
                // qualifier; with two or more arguments, every mask is intersected as is.
                if (args.Length == 1 && mask is ArrayValueType)
                {
                    if (!TypeMask.IsOptional(result = result.Intersect(((ArrayValueType)mask).GetQualifier())))
                    {
                        return CounterDefaults.Error;
                    }
                }
                else if (!TypeMask.IsOptional(result = result.Intersect(mask)))
                {
                    return CounterDefaults.Error;
                }
            }
            return result;
        }

        /// <summary>
        /// Same narrowing as GetValueMask, but it uses Normalize and throws InvalidTermException
        /// naming the offending argument instead of returning an error mask.
        /// </summary>
        private TypeMask GetScalarMask()
        {
            TypeMask result = GetInitialMask();
            for (int i = 0; i < args.Length; i++)
            {
                mask = args[i].Normalize().Options();
                if (args.Length == 1 && mask is ArrayValueType)
                {
                    if (!TypeMask.IsOptional(result = result.Intersect(((ArrayValueType)mask).GetQualifier())))
                    {
                        throw new InvalidTermException(args[i], "Expected a scalar array: " + args[i]);
                    }
                }
                else if (!TypeMask.IsOptional(result = result.Intersect(mask)))
                {
                    throw new InvalidTermException(args[i], "Expected a scalar: " + args[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Lenient path: a type conflict yields a marker holding the error mask rather than an
        /// exception.
        /// </summary>
        public override Marker ToDescriptor()
        {
            return new Marker(GetValueMask());
        }

        /// <summary>
        /// Strict path: a type conflict surfaces as InvalidTermException from GetScalarMask.
        /// </summary>
        public override Marker ToReference()
        {
            return new Marker(GetScalarMask());
        }

        public override string Translate(string indent)
        {
            // Each argument is described at the same indent and joined into one list literal.
            string items = ResultFormatter.FormatList(System.Linq.Enumerable.Select(args, arg => arg.Describe(indent)).ToArray());
            // Doubled braces come out as literal braces, so with Value3 and arguments a and b the
            // result binds an array of a and b and the function returns the Sum of xs.
            return string.Format("simulation.Bind(SimulationModule.OfArray({0}), function(xs) {{ return {1}; }})", items, GetReturnExpression());
        }

        private string GetReturnExpression()
        {
            switch (stage)
            {
                case Stage.Value0:
                    return "simulation.Return(TranslationOptionModule.Min(xs))";
                case Stage.Value1:
                    return "simulation.Return(TranslationOptionModule.Max(xs))";
                case Stage.Value3:
                    return "simulation.Return(TranslationOptionModule.Sum(xs))";
                case Stage.Value4:
                    return "simulation.Return(TranslationOptionModule.Prod(xs))";
                case Stage.Value2:
                    return "simulation.Return(TranslationOptionModule.Mean(xs))";
                default:
                    throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// Non-indexed generator: indices stay null, so references render without subscripts.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new AggregateCodeGenerator(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new AggregateCodeGenerator(this, types, indices);
        }

        /// <summary>
        /// Declares the field for the bound unit only; the stage and arguments are not needed for
        /// the declaration.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
        {
            AggregateCodeEmitter.AddFieldMember(members, types, options, unit);
        }

        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            AggregateCodeEmitter.EmitStatements(statements, types, options, unit, stage, args, mask);
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            AggregateCodeEmitter.EmitStatementsAt(statements, types, options, index, unit, stage, args, mask);
        }

        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            AggregateCodeEmitter.EmitInitialStatements(statements, types, options, unit, stage, args, mask);
        }

        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            AggregateCodeEmitter.EmitThisFieldStatements(statements, types, options, unit, stage, args, mask);
        }

        public override Expression GetStatements()
        {
            // For an init unit, every argument is wrapped in ConstantTerm and the whole
            // computation in InitWrapper; otherwise the arguments are passed through unchanged.
            if (unit != null && unit.IsInitUnit())
            {
                Expression[] terms = new Expression[args.Length];
                for (int i = 0; i < terms.Length; i++)
                {
                    terms[i] = new ConstantTerm(args[i]);
                }
                return new InitWrapper(new App.Evaluation.AggregateComputation(stage, terms));
            }

            return new App.Evaluation.AggregateComputation(stage, args);
        }

        public override string ToString()
        {
            return App.Evaluation.AggregateComputation.Format(stage, args);
        }

        /// <summary>
        /// Renders references to the owner's unit in three forms, with subscripts only when
        /// indexing applies.
        /// </summary>
        protected class AggregateCodeGenerator : IRoundOperator, ICodeGenerator
        {
            private readonly AggregateExpression owner;
            private readonly CodeExpression[] indices;

            public AggregateCodeGenerator(AggregateExpression owner, SimulationCodeTypes types) : this(owner, types, null)
            {
            }

            public AggregateCodeGenerator(AggregateExpression owner, SimulationCodeTypes types, CodeExpression[] indices)
            {
                this.owner = owner;
                this.indices = indices;
            }

            /// <summary>
            /// Indices count only if they were supplied and the unit's context has a layer;
            /// otherwise the plain reference is rendered.
            /// </summary>
            private bool IsIndexed()
            {
                return indices != null && owner.unit.GetContext().GetLayer() != null;
            }

            /// <summary>
            /// Standard reference via GenerateReference, with indices when IsIndexed holds.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                if (!IsIndexed())
                {
                    return CodeDomBuilder.GenerateReference(types, owner.unit);
                }
                else
                {
                    return CodeDomBuilder.GenerateReference(types, indices, owner.unit);
                }
            }

            /// <summary>
            /// Same choice as Render5 but through GenerateDirectReference.
            /// </summary>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                if (!IsIndexed())
                {
                    return CodeDomBuilder.GenerateDirectReference(types, owner.unit);
                }
                else
                {
                    return CodeDomBuilder.GenerateDirectReference(types, indices, owner.unit);
                }
            }

            /// <summary>
            /// Same choice as Render5 but through GenerateTypedReference.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                if (!IsIndexed())
                {
                    return CodeDomBuilder.GenerateTypedReference(types, owner.unit);
                }
                else
                {
                    return CodeDomBuilder.GenerateTypedReference(types, indices, owner.unit);
                }
            }
        }
    }
}
