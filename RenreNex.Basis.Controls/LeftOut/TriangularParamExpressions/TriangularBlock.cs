/*
 * Builds expression nodes for a three-argument triangular computation, with and without an initial
 * operand, plus a reference node tied to a unit descriptor. Each triangular node is rebound to a
 * context through Rebind, which translates operands with Translate, or Rebuild, which uses
 * TranslateDirect. Both return new nodes, except UnitTransaction.Rebuild, which returns itself.
 * Typing first tests each argument's kind with b(), then falls back to a fixed shape or to the
 * base class. Script output nests one simulation.Bind per argument. CodeDom output is delegated to
 * TriangularCodeGen or TriangularInitCodeGen, with nested builders choosing overloads by whether
 * argument expressions were supplied.
 */
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using B;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using i;
using Translation;
using Blocks;
using ConstantBlocks;
using System.CodeDom;
using System.Diagnostics;

namespace TriangularParamExpressions
{
    /// <summary>
    /// Reference node whose base is built from descriptor.B() and whose kind comes from
    /// descriptor.C().
    /// </summary>
    public class UnitTransaction : ReferenceComputation
    {
        private UnitDescriptor descriptor;

        public UnitTransaction(UnitDescriptor descriptor) : base(descriptor.B())
        {
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Switches to the descriptor returned by descriptor.d() and asserts that the given context
        /// equals that descriptor's b(). It then passes the descriptor's B() to F on b().v() and
        /// returns a new node for it. The assertion runs before F is called.
        /// </summary>
        public override ExpressionNode Rebind(EvalContext unit)
        {
            var idescr = descriptor.d();
            Trace.Assert(unit == idescr.b(), "unit == idescr.Result");
            idescr.b().v().F(idescr.B());
            return new UnitTransaction(idescr);
        }

        /// <summary>
        /// Keeps the current descriptor instead of calling d(). It makes the same v() call, adds a
        /// second F call on w() with a().ad(), and returns this instance rather than a copy.
        /// </summary>
        public override ExpressionNode Rebuild(EvalContext unit)
        {
            Trace.Assert(unit == descriptor.b(), "unit == descr.Result");
            descriptor.b().v().F(descriptor.B());
            descriptor.b().w().F(descriptor.a().ad());
            return this;
        }

        public override Operand GetKind()
        {
            return descriptor.C();
        }
    }

    /// <summary>
    /// Node holding three operands; the inherited cjh goes into every code generator call and is
    /// read by its builder.
    /// </summary>
    public class TriangularBlock : SingleSpaceExpression
    {
        private Operand firstArg;
        private Operand secondArg;
        private Operand thirdArg;

        protected TriangularBlock(EvalContext unit, Operand first, Operand second, Operand third) : base(unit)
        {
            firstArg = first;
            secondArg = second;
            thirdArg = third;
        }

        /// <summary>
        /// Uses the base's parameterless constructor, so the node carries no context until Rebind
        /// or Rebuild creates a bound copy.
        /// </summary>
        public TriangularBlock(Operand first, Operand second, Operand third)
        {
            firstArg = first;
            secondArg = second;
            thirdArg = third;
        }

        /// <summary>
        /// Asserts unit.T().C() before translating the operands in order: first, second, third.
        /// </summary>
        public override ExpressionNode Rebind(EvalContext unit)
        {
            Trace.Assert(unit.T().C(), "unit.Space.IsTransactSpace");
            return new TriangularBlock(unit, firstArg.Translate(unit), secondArg.Translate(unit), thirdArg.Translate(unit));
        }

        public override ExpressionNode Rebuild(EvalContext unit)
        {
            Trace.Assert(unit.T().C(), "unit.Space.IsTransactSpace");
            return new TriangularBlock(unit, firstArg.TranslateDirect(unit), secondArg.TranslateDirect(unit), thirdArg.TranslateDirect(unit));
        }

        /// <summary>
        /// Tests each argument's ResultKind with b() in order. The first false result returns
        /// TypeRef.ami without checking the rest, and only when all three pass is ActionShape.apv
        /// returned.
        /// </summary>
        public override TypeRef GetRequirement()
        {
            if (!firstArg.ResultKind().b())
            {
                return TypeRef.ami;
            }
            if (!secondArg.ResultKind().b())
            {
                return TypeRef.ami;
            }
            if (!thirdArg.ResultKind().b())
            {
                return TypeRef.ami;
            }
            return new TypeRef(ActionShape.apv);
        }

        /// <summary>
        /// Same checks on RequireKind, but a failing argument throws a CompilationError naming it.
        /// When several fail, only the first is reported.
        /// </summary>
        public override TypeRef GetScalarRequirement()
        {
            if (!firstArg.RequireKind().b())
            {
                throw new CompilationError(firstArg, "The argument must be a scalar expression");
            }
            if (!secondArg.RequireKind().b())
            {
                throw new CompilationError(secondArg, "The argument must be a scalar expression");
            }
            if (!thirdArg.RequireKind().b())
            {
                throw new CompilationError(thirdArg, "The argument must be a scalar expression");
            }
            return new TypeRef(ActionShape.apv);
        }

        /// <summary>
        /// Doubled braces are literal braces for string.Format, and the lambda parameters a, b and
        /// c must match the names used in GetReturnExpression. Example: argument scripts X, Y and Z
        /// give simulation.Bind(X, function(a) { return simulation.Bind(Y, function(b) { return
        /// simulation.Bind(Z, function(c) {return
        /// simulation.Return(TranslationOptionModule.TriangularBlockExpression(a, b, c)); }); });
        /// }).
        /// </summary>
        public override string GetSimulationExpression(string scope)
        {
            var format = "simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return simulation.Bind({2}, function(c) {{return {3}; }}); }}); }})";
            object[] args =
            {
                firstArg.ToScript(scope), secondArg.ToScript(scope), thirdArg.ToScript(scope), GetReturnExpression()
            };
            return string.Format(format, args);
        }

        private string GetReturnExpression()
        {
            var result = "simulation.Return(TranslationOptionModule.TriangularBlockExpression(a, b, c))";
            return result;
        }

        /// <summary>
        /// Without expressions the builder's array stays null, which makes GetInitialValue take its
        /// overload that has no expressions.
        /// </summary>
        public override ValueExpression CreateBuilder()
        {
            return new TriangularBuilder(this);
        }

        public override ValueExpression CreateBuilder(CodeExpression[] expressions)
        {
            return new TriangularBuilder(this, expressions);
        }

        /// <summary>
        /// Each emitter forwards cjh and the three operands to the matching TriangularCodeGen
        /// method: A for members, statements and indexed statements, a for initializers and B for
        /// finalizers.
        /// </summary>
        public override void AddMembers(CodeTypeMemberCollection members, GenOptions options)
        {
            TriangularCodeGen.A(members, options, cjh, firstArg, secondArg, thirdArg);
        }

        public override void AddStatements(CodeStatementCollection statements, GenOptions options)
        {
            TriangularCodeGen.A(statements, options, cjh, firstArg, secondArg, thirdArg);
        }

        public override void AddIndexedStatements(CodeStatementCollection statements, GenOptions options, int index)
        {
            TriangularCodeGen.A(statements, options, index, cjh, firstArg, secondArg, thirdArg);
        }

        public override void AddInitializers(CodeStatementCollection statements, GenOptions options)
        {
            TriangularCodeGen.a(statements, options, cjh, firstArg, secondArg, thirdArg);
        }

        public override void AddFinalizers(CodeStatementCollection statements, GenOptions options)
        {
            TriangularCodeGen.B(statements, options, cjh, firstArg, secondArg, thirdArg);
        }

        /// <summary>
        /// Kind is a new TriangularFunction over the three operands, never lifted, unlike
        /// TriangularInitBlock.GetKind.
        /// </summary>
        public override Operand GetKind()
        {
            return new TriangularFunction(firstArg, secondArg, thirdArg);
        }

        public override string ToString()
        {
            return "triangular(" + firstArg + ", " + secondArg + ", " + thirdArg + ")";
        }

        /// <summary>
        /// Copies the owner's operand references at construction; value, mean and variance use
        /// these copies.
        /// </summary>
        protected class TriangularBuilder : CallFrameBase, ArgumentExpression, ValueExpression
        {
            private TriangularBlock owner;
            private Operand first;
            private Operand second;
            private Operand third;
            private CodeExpression[] expressions;

            public TriangularBuilder(TriangularBlock owner) : this(owner, null)
            {
            }

            public TriangularBuilder(TriangularBlock owner, CodeExpression[] expressions)
            {
                this.owner = owner;
                first = owner.firstArg;
                second = owner.secondArg;
                third = owner.thirdArg;
                this.expressions = expressions;
            }

            /// <summary>
            /// True only when expressions were supplied and owner.cjh.T().i() is non-null; if
            /// either is missing, the overload without expressions is used.
            /// </summary>
            private bool HasExpressions()
            {
                return expressions != null && owner.cjh.T().i() != null;
            }

            /// <summary>
            /// Value, mean and variance ignore any supplied expressions; only GetInitialValue looks
            /// at them.
            /// </summary>
            public virtual CodeExpression GetValue()
            {
                CodeExpression result = TriangularCodeGen.A(owner.cjh, first, second, third);
                return result;
            }

            public virtual CodeExpression GetMean()
            {
                CodeExpression result = TriangularCodeGen.a(owner.cjh, first, second, third);
                return result;
            }

            public virtual CodeExpression GetVariance()
            {
                CodeExpression result = TriangularCodeGen.B(owner.cjh, first, second, third);
                return result;
            }

            public virtual CodeExpression GetInitialValue()
            {
                if (!HasExpressions())
                {
                    return TriangularCodeGen.A(owner.cjh);
                }
                else
                {
                    return TriangularCodeGen.A(expressions, owner.cjh);
                }
            }
        }
    }

    /// <summary>
    /// Variant with the three operands plus an optional initial operand handed to the base; the
    /// inherited cji and cjj go into every TriangularInitCodeGen call.
    /// </summary>
    public class TriangularInitBlock : DoubleSpaceExpression
    {
        private Operand firstArg;
        private Operand secondArg;
        private Operand thirdArg;

        protected TriangularInitBlock(EvalContext unit, Operand first, Operand second, Operand third, Operand initial) : base(unit, initial)
        {
            firstArg = first;
            secondArg = second;
            thirdArg = third;
        }

        /// <summary>
        /// Uses the base's parameterless constructor, so no context and no initial operand are
        /// passed on.
        /// </summary>
        public TriangularInitBlock(Operand first, Operand second, Operand third)
        {
            firstArg = first;
            secondArg = second;
            thirdArg = third;
        }

        public TriangularInitBlock(Operand first, Operand second, Operand third, Operand initial) : base(initial)
        {
            firstArg = first;
            secondArg = second;
            thirdArg = third;
        }

        /// <summary>
        /// Translates the three operands, then resolves cjj through ResolveInTransaction when it is
        /// set. A null cjj is passed on as null, so the new node also has none.
        /// </summary>
        public override ExpressionNode Rebind(EvalContext unit)
        {
            Operand first = firstArg.Translate(unit);
            Operand second = secondArg.Translate(unit);
            Operand third = thirdArg.Translate(unit);
            if (cjj == null)
            {
                return new TriangularInitBlock(unit, first, second, third, null);
            }
            else
            {
                return new TriangularInitBlock(unit, first, second, third, cjj.ResolveInTransaction(unit));
            }
        }

        /// <summary>
        /// Same as Rebind except that the three operands use TranslateDirect; cjj still goes
        /// through ResolveInTransaction.
        /// </summary>
        public override ExpressionNode Rebuild(EvalContext unit)
        {
            Operand first = firstArg.TranslateDirect(unit);
            Operand second = secondArg.TranslateDirect(unit);
            Operand third = thirdArg.TranslateDirect(unit);
            if (cjj == null)
            {
                return new TriangularInitBlock(unit, first, second, third, null);
            }
            else
            {
                return new TriangularInitBlock(unit, first, second, third, cjj.ResolveInTransaction(unit));
            }
        }

        /// <summary>
        /// Same argument checks as TriangularBlock, but when all three pass, the base class decides
        /// the requirement instead of a fixed shape.
        /// </summary>
        public override TypeRef GetRequirement()
        {
            if (!firstArg.ResultKind().b())
            {
                return TypeRef.ami;
            }
            if (!secondArg.ResultKind().b())
            {
                return TypeRef.ami;
            }
            if (!thirdArg.ResultKind().b())
            {
                return TypeRef.ami;
            }
            return base.GetRequirement();
        }

        /// <summary>
        /// Throws for the first non-scalar argument in order; otherwise the base class decides.
        /// </summary>
        public override TypeRef GetScalarRequirement()
        {
            if (!firstArg.RequireKind().b())
            {
                throw new CompilationError(firstArg, "The argument must be a scalar expression");
            }
            if (!secondArg.RequireKind().b())
            {
                throw new CompilationError(secondArg, "The argument must be a scalar expression");
            }
            if (!thirdArg.RequireKind().b())
            {
                throw new CompilationError(thirdArg, "The argument must be a scalar expression");
            }
            return base.GetScalarRequirement();
        }

        /// <summary>
        /// Parameters here are m1, m2 and m3, matching GetReturnExpression, which calls Triangular
        /// instead of TriangularBlockExpression. cjj does not appear in the script.
        /// </summary>
        public override string GetSimulationExpression(string scope)
        {
            var format = "simulation.Bind({0}, function(m1) {{ return simulation.Bind({1}, function(m2) {{ return simulation.Bind({2}, function(m3) {{ return {3}; }}); }}); }})";
            object[] args =
            {
                firstArg.ToScript(scope), secondArg.ToScript(scope), thirdArg.ToScript(scope), GetReturnExpression()
            };
            return string.Format(format, args);
        }

        private string GetReturnExpression()
        {
            var result = "simulation.Return(TranslationOptionModule.Triangular(m1, m2, m3))";
            return result;
        }

        public override ValueExpression CreateBuilder()
        {
            return new TriangularInitBuilder(this);
        }

        public override ValueExpression CreateBuilder(CodeExpression[] expressions)
        {
            return new TriangularInitBuilder(this, expressions);
        }

        /// <summary>
        /// Each emitter forwards cji, the three operands and cjj, using the same A, a and B method
        /// names as TriangularBlock's emitters.
        /// </summary>
        public override void AddMembers(CodeTypeMemberCollection members, GenOptions options)
        {
            TriangularInitCodeGen.A(members, options, cji, firstArg, secondArg, thirdArg, cjj);
        }

        public override void AddStatements(CodeStatementCollection statements, GenOptions options)
        {
            TriangularInitCodeGen.A(statements, options, cji, firstArg, secondArg, thirdArg, cjj);
        }

        public override void AddIndexedStatements(CodeStatementCollection statements, GenOptions options, int index)
        {
            TriangularInitCodeGen.A(statements, options, index, cji, firstArg, secondArg, thirdArg, cjj);
        }

        public override void AddInitializers(CodeStatementCollection statements, GenOptions options)
        {
            TriangularInitCodeGen.a(statements, options, cji, firstArg, secondArg, thirdArg, cjj);
        }

        public override void AddFinalizers(CodeStatementCollection statements, GenOptions options)
        {
            TriangularInitCodeGen.B(statements, options, cji, firstArg, secondArg, thirdArg, cjj);
        }

        /// <summary>
        /// When cji.aC() holds, the function is wrapped in ComputationLift. Unlike ToString, this
        /// reads cji without a null test, so it needs a bound node.
        /// </summary>
        public override Operand GetKind()
        {
            if (cji.aC())
            {
                return new ComputationLift(new TriangularFunction(firstArg, secondArg, thirdArg, cjj));
            }
            else
            {
                return new TriangularFunction(firstArg, secondArg, thirdArg, cjj);
            }
        }

        /// <summary>
        /// Lists cjj as a fourth argument only when it is set. Branches are tried in order: null
        /// cji, then aC(), then ac(), where the name comes from cji.aD().R() instead of cji.R().
        /// Example: operands printing 1, 2 and 3, with no cjj and no cji, give "triangular (1, 2,
        /// 3)".
        /// </summary>
        public override string ToString()
        {
            var args = cjj != null ? "(" + firstArg + ", " + secondArg + ", " + thirdArg + ", " + cjj + ")" : "(" + firstArg + ", " + secondArg + ", " + thirdArg + ")";
            if (cji == null)
            {
                return "triangular " + args;
            }
            else if (cji.aC())
            {
                return "init (triangular:" + cji.R() + " " + args + ")";
            }
            else if (cji.ac())
            {
                return "triangular:" + cji.aD().R() + " " + args;
            }
            else
            {
                return "triangular:" + cji.R() + " " + args;
            }
        }

        protected class TriangularInitBuilder : CallFrameBase, ArgumentExpression, ValueExpression
        {
            private TriangularInitBlock owner;
            private CodeExpression[] expressions;

            public TriangularInitBuilder(TriangularInitBlock owner) : this(owner, null)
            {
            }

            public TriangularInitBuilder(TriangularInitBlock owner, CodeExpression[] expressions)
            {
                this.owner = owner;
                this.expressions = expressions;
            }

            /// <summary>
            /// Same test as in TriangularBuilder, but against owner.cji.
            /// </summary>
            private bool HasExpressions()
            {
                return expressions != null && owner.cji.T().i() != null;
            }

            /// <summary>
            /// Unlike TriangularBuilder, every getter here, value, mean and variance included,
            /// chooses between an overload taking only cji and one that also takes the supplied
            /// expressions. The operands are never passed.
            /// </summary>
            public virtual CodeExpression GetValue()
            {
                if (!HasExpressions())
                {
                    return TriangularInitCodeGen.A(owner.cji);
                }
                else
                {
                    return TriangularInitCodeGen.A(expressions, owner.cji);
                }
            }

            public virtual CodeExpression GetMean()
            {
                if (!HasExpressions())
                {
                    return TriangularInitCodeGen.a(owner.cji);
                }
                else
                {
                    return TriangularInitCodeGen.a(expressions, owner.cji);
                }
            }

            public virtual CodeExpression GetVariance()
            {
                if (!HasExpressions())
                {
                    return TriangularInitCodeGen.B(owner.cji);
                }
                else
                {
                    return TriangularInitCodeGen.B(expressions, owner.cji);
                }
            }

            public virtual CodeExpression GetInitialValue()
            {
                if (!HasExpressions())
                {
                    return TriangularInitCodeGen.b(owner.cji);
                }
                else
                {
                    return TriangularInitCodeGen.b(expressions, owner.cji);
                }
            }
        }
    }
}
