/*
 * Projects a named property out of an expression that denotes a module instance, for both type
 * inference and CodeDOM generation. Forward and Backward return new projections over the
 * transformed inner expression. GetValue and GetValueOrThrow look up the property on the
 * instance's module; for deferred bindings they swap in a LazyExpression whose code is produced
 * later through CreateResolvedCode. CreateCode and CreateIndexed hand off to the nested
 * ModulePropertyExpression, which resolves the instance when it is constructed and emits a read of
 * a per-instance field's property, or of its Initial companion. ArrayElementExpression indexes
 * that read, offsetting each index by the dimension's lower bound.
 */
using System;
using System.CodeDom;
using A;
using CodeExpressions;
using B;
using C;
using a;
using c;
using d;
using Simulation.Values;
using CodeDomAdapters;

namespace Referencing
{
    /// <summary>
    /// Represents a projection expression to obtain a module instance property.
    /// </summary>
    public class ModuleProperty : IComputation
    {
        /// <summary>
        /// This is null when the object is built through the public constructor. Forward and
        /// Backward pass their context to the protected constructor, so the transformed copy keeps
        /// it.
        /// </summary>
        private CodeContext context;
        private Expression expression;
        private string name;

        protected ModuleProperty(CodeContext context, Expression expression, string name)
        {
            this.context = context;
            this.expression = expression;
            this.name = name;
        }

        public ModuleProperty(Expression expression, string name)
        {
            this.context = null;
            this.expression = expression;
            this.name = name;
        }

        /// <summary>
        /// Returns a new projection over the forward-transformed inner expression and leaves this
        /// one unchanged; the property name is carried over as is.
        /// </summary>
        public override Expression Forward(CodeContext context)
        {
            return new ModuleProperty(context, expression.Forward(context), name);
        }

        public override Expression Backward(CodeContext context)
        {
            return new ModuleProperty(context, expression.Backward(context), name);
        }

        /// <summary>
        /// Infer the type.
        /// </summary>
        public override CodeExpressionInfo GetValue()
        {
            // Three cases give Error: the inner type is undefined, its kind is not a
            // ModuleInstanceRef, or the instance's module has no property with this name. Only a
            // known property reaches ConvertProperty, which converts it against the instance's own
            // context.
            CodeExpressionInfo t1 = expression.GetValue();
            if (t1.IsDefined())
            {
                ModuleInstanceRef v = t1.GetKind() as ModuleInstanceRef;
                if (v != null)
                {
                    ModuleInstanceInfo i = v.GetInstance();
                    if (!i.GetModule().GetProperties().ContainsKey(name))
                    {
                        return CodeExpressionInfo.Error;
                    }
                    else
                    {
                        return ConvertProperty(i.GetContext(), i.GetModule().GetProperties()[name].GetInfo());
                    }
                }
                else
                {
                    return CodeExpressionInfo.Error;
                }
            }
            else
            {
                return CodeExpressionInfo.Error;
            }
        }

        /// <summary>
        /// Check the type.
        /// </summary>
        public override CodeExpressionInfo GetValueOrThrow()
        {
            // Makes the same checks as GetValue, but each Error result becomes an
            // ExpressionException tied to the inner expression; for a missing property the message
            // names it.
            CodeExpressionInfo t1 = expression.GetValueOrThrow();
            if (t1.IsDefined())
            {
                ModuleInstanceRef v = t1.GetKind() as ModuleInstanceRef;
                if (v != null)
                {
                    ModuleInstanceInfo i = v.GetInstance();
                    if (!i.GetModule().GetProperties().ContainsKey(name))
                    {
                        throw new ExpressionException(expression, String.Format("The module instance has no property {0}", name));
                    }
                    else
                    {
                        return ConvertProperty(i.GetContext(), i.GetModule().GetProperties()[name].GetInfo());
                    }
                }
                else
                {
                    throw new ExpressionException(expression, "Expected the module instance");
                }
            }
            else
            {
                throw new ExpressionException(expression, "Expected the module instance");
            }
        }

        /// <summary>
        /// Convert the property to the context of the module instance provided.
        /// </summary>
        private CodeExpressionInfo ConvertProperty(CodeContext m, CodeExpressionInfo v0)
        {
            // Only PropertyBinding kinds are rewritten; any other kind of property info is
            // returned unchanged.
            PropertyBinding c0 = v0.GetKind() as PropertyBinding;
            if (c0 != null)
            {
                return new CodeExpressionInfo(ConvertBinding(m, c0));
            }
            else
            {
                return v0;
            }
        }

        /// <summary>
        /// Turns a binding whose result is a DeferredValue into one whose result is a
        /// LazyExpression, keeping the binding's effect. A result that is already a LazyExpression
        /// is returned unchanged, so converting twice gives the same binding. Any other result, or
        /// a null binding, raises InvalidOperationException.
        /// </summary>
        private PropertyBinding ConvertBinding(CodeContext m, PropertyBinding q)
        {
            if (q != null)
            {
                if (q.GetResult() is LazyExpression)
                {
                    return q;
                }
                else if (q.GetResult() is DeferredValue)
                {
                    DeferredValue se = q.GetResult() as DeferredValue;
                    // The lazy expression receives CreateResolvedCode as its code source, together
                    // with the space of the instance's environment. Code for the deferred value is
                    // therefore built only when it is requested, through a new
                    // ModulePropertyExpression.
                    Func<CodeExpression> f = CreateResolvedCode;
                    return new PropertyBinding(q.GetEffect(), new LazyExpression(se.GetExpression(), f, m.GetEnvironment().GetSpace()));
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Get the module instance.
        /// </summary>
        private ModuleInstanceInfo ResolveInstance()
        {
            // Checks only the inner expression, not the property name. It throws an
            // ExpressionException when that expression is not a defined module instance reference.
            CodeExpressionInfo t1 = expression.GetValue();
            if (t1.IsDefined())
            {
                ModuleInstanceRef v = t1.GetKind() as ModuleInstanceRef;
                if (v != null)
                {
                    return v.GetInstance();
                }
                else
                {
                    throw new ExpressionException(expression, "Expected the module instance");
                }
            }
            else
            {
                throw new ExpressionException(expression, "Expected the module instance");
            }
        }

        /// <summary>
        /// Get the expression which represents the property.
        /// </summary>
        public override CodeExpressionResult CreateCode()
        {
            // Constructing ModulePropertyExpression resolves the instance immediately, so this
            // throws if the inner expression is not a module instance.
            return new ModulePropertyExpression(this);
        }

        /// <summary>
        /// Get the expression which represents the projection.
        /// </summary>
        public override CodeExpressionResult CreateIndexed(CodeExpression[] d)
        {
            // The nested expression handles indexing, and it requires the property's binding to
            // hold a LazyExpression result.
            return new ModulePropertyExpression(this).CreateIndexed(d);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            // Renders as inner->name, for example m->speed. A null inner expression leaves only
            // ->speed.
            return String.Concat(expression?.ToString(), "->", name);
        }

        /// <summary>
        /// This is the callback handed to LazyExpression in ConvertBinding. Each call builds a new
        /// ModulePropertyExpression and so resolves the instance again.
        /// </summary>
        private CodeExpression CreateResolvedCode()
        {
            return new ModulePropertyExpression(this).ResolveCode();
        }

        /// <summary>
        /// Represents a projection expression.
        /// </summary>
        protected class ModulePropertyExpression : CodeExpressionResult, CodeEmitterBase, ILengthAccess, IInitialAccess, IUnitAccess, ICollectionAccess, IScalarAccess, IIndexedAccess, ICountAccess, IStateAccess, IBoundAccess, IMemberAccess, IOffsetAccess, IFallbackAccess
        {
            private ModuleProperty outer;
            private CodeContext context;
            private Expression expression;
            private string name;
            private ModuleInstanceInfo instance;

            public ModulePropertyExpression(ModuleProperty outer)
            {
                this.outer = outer;
                this.context = outer.context;
                this.expression = outer.expression;
                this.name = outer.name;
                // Resolving the instance here means a missing module instance is reported when
                // this object is created, not when code is requested. Every code-building method
                // below reuses the stored instance.
                this.instance = outer.ResolveInstance();
            }

            public ModulePropertyExpression(ModuleProperty outer, CodeExpression[] d) : this(outer)
            {
            }

            /// <summary>
            /// Casts the converted type info to PropertyBinding and its result to LazyExpression,
            /// so a property whose info is not such a binding fails with an invalid cast. The lazy
            /// expression supplies the lower bounds used to offset each index.
            /// </summary>
            public CodeExpressionResult CreateIndexed(CodeExpression[] d)
            {
                CodeExpressionInfo info = outer.GetValue();
                PropertyBinding binding = (PropertyBinding)info.GetKind();
                return new ArrayElementExpression(this.ResolveCode(), (LazyExpression)binding.GetResult(), d);
            }

            /// <summary>
            /// Every As accessor emits the same resolved property code. Only the primary, secondary
            /// and tertiary forms pass it through CodeFactory. Each call builds a fresh CodeDOM
            /// tree.
            /// </summary>
            public CodeExpression AsPrimary()
            {
                return CodeFactory.Primary(this.ResolveCode());
            }

            public CodeExpression AsSecondary()
            {
                return CodeFactory.Secondary(this.ResolveCode());
            }

            public CodeExpression AsTertiary()
            {
                return CodeFactory.Tertiary(this.ResolveCode());
            }

            public CodeExpression AsExpression()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsCurrent()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsFinal()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsConstant()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsOutput()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsBase()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsNext()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsMerged()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsOperand()
            {
                return this.ResolveCode();
            }

            public CodeExpression AsAlias()
            {
                return this.ResolveCode();
            }

            /// <summary>
            /// Emits the literal 0 regardless of the property.
            /// </summary>
            public CodeExpression ZeroCode()
            {
                return new CodePrimitiveExpression(0);
            }

            /// <summary>
            /// Builds the CodeDOM expression code.Length - 1, reading Length from the resolved
            /// property code. For a value whose Length is 1 it evaluates to 0.
            /// </summary>
            public CodeExpression LengthEqualsOne()
            {
                CodePropertyReferenceExpression x = new CodePropertyReferenceExpression(this.ResolveCode(), nameof(String.Length));
                CodeExpression y = new CodePrimitiveExpression(1);
                return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.Subtract, y);
            }

            /// <summary>
            /// Both When variants ignore their flag and return the unconditional forms.
            /// </summary>
            public CodeExpression ZeroWhen(bool d)
            {
                return this.ZeroCode();
            }

            public CodeExpression LengthEqualsOneWhen(bool d)
            {
                return this.LengthEqualsOne();
            }

            /// <summary>
            /// Chooses among three shapes. An instance in its initial state gives InitialCode. A
            /// dynamic property gives UnitConvert.ToUnit(inst.Prop), and any other property gives
            /// the plain reference inst.Prop. The property is looked up by name with no presence
            /// check; GetValue and GetValueOrThrow are the methods that perform that check.
            /// </summary>
            public CodeExpression ResolveCode()
            {
                if (instance.IsInitial())
                {
                    return this.InitialCode();
                }

                if (instance.GetModule().GetProperties()[name].GetInfo().IsDynamic())
                {
                    // The generated member name comes from the property's GetName, not from the
                    // lookup key.
                    CodeExpression e1 = new CodePropertyReferenceExpression(GetInstanceCode(instance.GetContext()), instance.GetModule().GetProperties()[name].GetName());
                    return new CodeMethodInvokeExpression
                        (new CodeTypeReferenceExpression(typeof(RenreNex.Lang.Simulations.Utils.UnitConvert)), "ToUnit", e1);
                }
                else
                {
                    return new CodePropertyReferenceExpression(GetInstanceCode(instance.GetContext()), instance.GetModule().GetProperties()[name].GetName());
                }
            }

            /// <summary>
            /// Checks run in order and the first match wins: empty gives DefaultValueCode, unit
            /// gives UnitCode, number gives the ZeroCode factory's result, and boolean gives
            /// OneCode. Otherwise the code reads the companion member named after the property plus
            /// Initial, so Speed becomes SpeedInitial. That read is wrapped in UnitConvert.ToUnit
            /// when the type is dynamic.
            /// </summary>
            private CodeExpression InitialCode()
            {
                CodeExpressionInfo t = instance.GetModule().GetProperties()[name].GetInfo();

                if (t.IsEmpty())
                {
                    return DefaultValueCode.Create();
                }

                if (t.IsUnit())
                {
                    return UnitCode.Create();
                }

                if (t.IsNumber())
                {
                    return global::c.ZeroCode.Create();
                }

                if (t.IsBoolean())
                {
                    return OneCode.Create();
                }

                if (t.IsDynamic())
                {
                    CodeExpression e1 = new CodePropertyReferenceExpression(GetInstanceCode(instance.GetContext()), String.Concat(instance.GetModule().GetProperties()[name].GetName(), "Initial"));
                    return new CodeMethodInvokeExpression
                        (new CodeTypeReferenceExpression(typeof(RenreNex.Lang.Simulations.Utils.UnitConvert)), "ToUnit", e1);
                }

                return new CodePropertyReferenceExpression(GetInstanceCode(instance.GetContext()), String.Concat(instance.GetModule().GetProperties()[name].GetName(), "Initial"));
            }

            /// <summary>
            /// Builds a reference to a field on this named inst followed by the context id; for id
            /// 7 that is this.inst7. When the environment has a space, the space's arguments and
            /// that field reference go to GetInstanceExpression, whose result replaces the
            /// reference. Without a space, the bare field reference is returned.
            /// </summary>
            private static CodeExpression GetInstanceCode(CodeContext env)
            {
                SpaceInfo sa = env.GetEnvironment().GetSpace();

                CodeExpression[] ds = sa != null ? sa.GetArguments() : null;

                CodeExpression v = new CodeFieldReferenceExpression
                    (new CodeThisReferenceExpression(), "inst" + env.GetId().ToString());

                if (sa != null)
                {
                    v = sa.GetInstanceExpression(ds, v);
                }

                return v;
            }

            private class ArrayElementExpression : CodeExpressionResult, CodeEmitterBase, ILengthAccess, IInitialAccess, IUnitAccess, ICollectionAccess, IIndexedAccess, ICountAccess, IStateAccess, IBoundAccess, IMemberAccess, IOffsetAccess, IFallbackAccess
            {
                /// <summary>
                /// me is the resolved property code, mp is the lazy expression that holds the
                /// per-dimension lower bounds, and d holds the index expressions, one per
                /// dimension.
                /// </summary>
                private CodeExpression me;
                private LazyExpression mp;
                private CodeExpression[] d;

                public ArrayElementExpression(CodeExpression me, LazyExpression mp, CodeExpression[] d)
                {
                    this.me = me;
                    this.mp = mp;
                    this.d = d;
                }

                public CodeExpression AsPrimary()
                {
                    return CodeFactory.Primary(this.ResolveCode());
                }

                public CodeExpression AsSecondary()
                {
                    return CodeFactory.Secondary(this.ResolveCode());
                }

                public CodeExpression AsTertiary()
                {
                    return CodeFactory.Tertiary(this.ResolveCode());
                }

                public CodeExpression AsExpression()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsCurrent()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsFinal()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsConstant()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsOutput()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsBase()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsNext()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsMerged()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsOperand()
                {
                    return this.ResolveCode();
                }

                public CodeExpression AsAlias()
                {
                    return this.ResolveCode();
                }

                public CodeExpression ZeroCode()
                {
                    return new CodePrimitiveExpression(0);
                }

                /// <summary>
                /// Uses the same Length - 1 construction as the outer class, applied to the indexed
                /// element.
                /// </summary>
                public CodeExpression LengthEqualsOne()
                {
                    CodePropertyReferenceExpression x = new CodePropertyReferenceExpression(this.ResolveCode(), nameof(String.Length));
                    CodeExpression y = new CodePrimitiveExpression(1);
                    return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.Subtract, y);
                }

                public CodeExpression ZeroWhen(bool d)
                {
                    return this.ZeroCode();
                }

                public CodeExpression LengthEqualsOneWhen(bool d)
                {
                    return this.LengthEqualsOne();
                }

                /// <summary>
                /// Wraps the base once per index and subtracts that dimension's lower bound,
                /// producing nested single indexers rather than one multi-dimensional indexer. With
                /// d = {i, j} and lower bounds 1 and 0 it yields me[i - 1][j - 0]. An empty d
                /// returns me unchanged.
                /// </summary>
                private CodeExpression ResolveCode()
                {
                    CodeExpression e = me;

                    for (int i = 0; i < d.Length; i++)
                    {
                        CodeExpression e1 = mp.GetLowerBound(i);
                        CodeExpression be = new CodeBinaryOperatorExpression(d[i], CodeBinaryOperatorType.Subtract, e1);
                        e = new CodeArrayIndexerExpression(e, be);
                    }

                    return e;
                }
            }
        }
    }
}
