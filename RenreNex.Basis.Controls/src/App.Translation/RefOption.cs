/*
 * Creates a reference around a source unit's value in three forms: a script form, CodeDom code
 * through KindedEntityEmitter, and a RefNode over a MapReference to the source. The public
 * constructor binds only the source. Append and Prepend add source to the given unit's inputs and
 * return a new instance carrying both. The source's style options decide the reference type by
 * testing six flags in a fixed order. The same order picks which operator interface renders the
 * source value.
 */
using System.CodeDom;
using App.CodeGeneration;
using App.Evaluation;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Expressions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation
{
    public class RefOption : ComputeNodeBase
    {
        /// <summary>
        /// Null until Append or Prepend makes a bound copy, whereas source is set by both
        /// constructors.
        /// </summary>
        private DataUnit unit;
        private DataUnit source;

        protected RefOption(DataUnit unit, DataUnit source)
        {
            this.unit = unit;
            this.source = source;
        }

        public RefOption(DataUnit source)
        {
            unit = null;
            this.source = source;
        }

        /// <summary>
        /// Same as Prepend: the dependency on source is recorded on the given unit before the bound
        /// copy is returned.
        /// </summary>
        public override CodeGenerator Append(DataUnit unit)
        {
            unit.GetInputs().Add(source);
            return new RefOption(unit, source);
        }

        public override CodeGenerator Prepend(DataUnit unit)
        {
            unit.GetInputs().Add(source);
            return new RefOption(unit, source);
        }

        /// <summary>
        /// The first matching flag wins, in the order Sized, Optional, Weak, Global, Lazy, Static.
        /// For example, a mask with both Optional and Lazy set maps to OptionalNested. With none of
        /// the six flags set, it returns CounterDefaults.None.
        /// </summary>
        private TypeMask GetReferenceType(TypeMask mask)
        {
            if (TypeMask.IsSized(mask))
            {
                return new ClrTypeDescriptor(TypeMask.SizedNested);
            }
            if (TypeMask.IsOptional(mask))
            {
                return new ClrTypeDescriptor(TypeMask.OptionalNested);
            }
            if (TypeMask.IsWeak(mask))
            {
                return new ClrTypeDescriptor(TypeMask.WeakNested);
            }
            if (TypeMask.IsGlobal(mask))
            {
                return new ClrTypeDescriptor(TypeMask.GlobalNested);
            }
            if (TypeMask.IsLazy(mask))
            {
                return new ClrTypeDescriptor(TypeMask.LazyNested);
            }
            if (TypeMask.IsStatic(mask))
            {
                return new ClrTypeDescriptor(TypeMask.StaticNested);
            }
            return CounterDefaults.None;
        }

        /// <summary>
        /// Same mapping and order as GetReferenceType, but a mask with none of the six flags throws
        /// InvalidUnitException against source.
        /// </summary>
        private TypeMask RequireReferenceType(TypeMask mask)
        {
            if (TypeMask.IsSized(mask))
            {
                return new ClrTypeDescriptor(TypeMask.SizedNested);
            }
            if (TypeMask.IsOptional(mask))
            {
                return new ClrTypeDescriptor(TypeMask.OptionalNested);
            }
            if (TypeMask.IsWeak(mask))
            {
                return new ClrTypeDescriptor(TypeMask.WeakNested);
            }
            if (TypeMask.IsGlobal(mask))
            {
                return new ClrTypeDescriptor(TypeMask.GlobalNested);
            }
            if (TypeMask.IsLazy(mask))
            {
                return new ClrTypeDescriptor(TypeMask.LazyNested);
            }
            if (TypeMask.IsStatic(mask))
            {
                return new ClrTypeDescriptor(TypeMask.StaticNested);
            }
            throw new InvalidUnitException(source, "Expected a value of one of the following types: int, float, SamplingStats<int>, SamplingStats<float>, TimingStats<int> or TimingStats<float>");
        }

        /// <summary>
        /// ToDescriptor uses the lenient mapping and ToReference the throwing one. Both read the
        /// source's style options each time they are called.
        /// </summary>
        public override Marker ToDescriptor()
        {
            return new Marker(GetReferenceType(source.GetStyle().Options()));
        }

        public override Marker ToReference()
        {
            return new Marker(RequireReferenceType(source.GetStyle().Options()));
        }

        /// <summary>
        /// Chooses the render call by the same flag order. Sized and Optional both go through
        /// IRoundOperator, as RenderNegated and Render5, and each other flag has its own interface.
        /// The generator must implement the interface for the first matching flag, or the cast
        /// throws InvalidCastException. With no flag set, InvalidOperationException is thrown.
        /// </summary>
        private CodeExpression RenderValue(SimulationCodeTypes types, ICodeGenerator generator)
        {
            TypeMask mask = source.GetStyle().Options();
            if (TypeMask.IsSized(mask))
            {
                return ((IRoundOperator)generator).RenderNegated(types);
            }
            if (TypeMask.IsOptional(mask))
            {
                return ((IRoundOperator)generator).Render5(types);
            }
            if (TypeMask.IsWeak(mask))
            {
                return ((ISqrtOperator)generator).Render3(types);
            }
            if (TypeMask.IsGlobal(mask))
            {
                return ((IMultiplyOperator)generator).Render4(types);
            }
            if (TypeMask.IsLazy(mask))
            {
                return ((IRangeNode)generator).Render(types);
            }
            if (TypeMask.IsStatic(mask))
            {
                return ((IAbsOperator)generator).Render(types);
            }
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Translates the source value with the same simulation name, binds the result to v, and
        /// wraps v in CreateReferenceComputation. The braces are doubled for string.Format.
        /// </summary>
        public override string Translate(string simulation)
        {
            return string.Format("simulation.Bind({0}, function(v) {{\n  return TranslationOptionModule.CreateReferenceComputation(v);\n}})", source.GetValue().Translate(simulation));
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new RefBinding(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new RefBinding(this, types, indices);
        }

        /// <summary>
        /// Each emitter passes both the bound unit and source to KindedEntityEmitter, and
        /// EmitStatementsAt also passes the index.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
        {
            KindedEntityEmitter.AddEntityField(members, types, options, unit, source);
        }

        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            KindedEntityEmitter.AddEntityStatements(statements, types, options, unit, source);
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            KindedEntityEmitter.AddNoOpStatements(statements, types, options, index, unit, source);
        }

        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            KindedEntityEmitter.AddPlaceholderStatements(statements, types, options, unit, source);
        }

        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            KindedEntityEmitter.AddFieldInitialization(statements, types, options, unit, source);
        }

        public override Expression GetStatements()
        {
            return new RefNode(new MapReference(source));
        }

        public override string ToString()
        {
            return "Ref.create(" + source + ")";
        }

        /// <summary>
        /// Holds two views of the reference: Render refers to this node's own unit, and RenderAlt
        /// renders the source's value.
        /// </summary>
        protected class RefBinding : IFloorOperator, ICodeGenerator
        {
            private RefOption owner;
            private DataUnit unit;
            private CodeExpression[] indices;
            private ICodeGenerator valueGenerator;

            public RefBinding(RefOption owner, SimulationCodeTypes types)
            {
                this.owner = owner;
                unit = owner.unit;
                indices = null;
                // The source's generator is created at construction, unindexed here and with the
                // same indices in the other constructor, so both views share one indexing.
                valueGenerator = owner.source.GetValue().CreateExpression(types);
            }

            public RefBinding(RefOption owner, SimulationCodeTypes types, CodeExpression[] indices)
            {
                this.owner = owner;
                unit = owner.unit;
                this.indices = indices;
                valueGenerator = owner.source.GetValue().CreateIndexedExpression(types, indices);
            }

            /// <summary>
            /// Null indices give a field reference to the bound unit. Otherwise an indexed
            /// reference is built with the given expressions.
            /// </summary>
            public virtual CodeExpression Render(SimulationCodeTypes types)
            {
                if (indices == null)
                {
                    return KindedEntityEmitter.CreateFieldReference(types, unit);
                }
                return KindedEntityEmitter.CreateIndexedReference(types, unit, indices);
            }

            /// <summary>
            /// Delegates to the owner's RenderValue, so the source's current style flags choose
            /// which render call is made.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                return owner.RenderValue(types, valueGenerator);
            }
        }
    }
}
