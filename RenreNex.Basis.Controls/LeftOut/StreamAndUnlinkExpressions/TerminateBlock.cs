/*
 * Defines three computation nodes that the expression pipeline types, renders as simulation script
 * and emits as CodeDom. Each node starts unbound and receives a context through Generate or
 * GenerateChained, which return a new instance instead of changing the current one. TerminateBlock
 * and TimeBlock produce fixed scripts. TimeBlock also emits a double field named from its context,
 * assigns that field in generated statements, and has a nested builder that reads it back.
 * TransactBarrier forwards typing, scripting and expression creation to a wrapped operand, and
 * adds its own layer only when resolved to a block.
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
using Translation;
using Blocks;
using System.CodeDom;
using System.Diagnostics;

namespace StreamAndUnlinkExpressions
{
    /// <summary>
    /// Node with no operands whose emitters add nothing, so its output comes only from its builder
    /// and its fixed script.
    /// </summary>
    public class TerminateBlock : ComputationBase
    {
        private EvalContext unit;

        /// <summary>
        /// Stores the context given by Generate or GenerateChained; the public constructor passes
        /// null here.
        /// </summary>
        protected TerminateBlock(EvalContext unit)
        {
            this.unit = unit;
        }

        public TerminateBlock() : this(null)
        {
        }

        /// <summary>
        /// Both Generate and GenerateChained ignore any stored context and return a fresh node
        /// bound to the given one, leaving this instance unchanged.
        /// </summary>
        public override ExpressionNode Generate(EvalContext unit)
        {
            return new TerminateBlock(unit);
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new TerminateBlock(unit);
        }

        /// <summary>
        /// Source and target kinds are the same, both built from ActionShape.aqj.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(ActionShape.aqj);
        }

        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(ActionShape.aqj);
        }

        /// <summary>
        /// The scope argument is unused because this script has no operands to render.
        /// </summary>
        public override string BuildBindScript(string scope)
        {
            string result = "simulation.Return(TranslationOptionModule.TerminateBlock())";
            return result;
        }

        /// <summary>
        /// Both overloads ignore their arguments and return a new stateless TerminateBuilder, whose
        /// code expression comes from CodeFactory.A().
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new TerminateBuilder();
        }

        public override ValueExpression CreateExpression(CodeExpression[] expressions)
        {
            return new TerminateBuilder();
        }

        /// <summary>
        /// All five emitters are empty, so this node adds no members, statements or declarations to
        /// the generated class.
        /// </summary>
        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
        {
        }

        public override void EmitDeclarations(CodeStatementCollection statements, GenOptions options)
        {
        }

        public override void EmitPostStatements(CodeStatementCollection statements, GenOptions options)
        {
        }

        /// <summary>
        /// Resolves to the shared Operand.aoh value, not to a node that wraps this instance.
        /// </summary>
        public override Operand ResolveBlock()
        {
            return Operand.aoh;
        }

        public override string ToString()
        {
            string result = "Block.terminate";
            return result;
        }

        private class TerminateBuilder : CountExpressionBase, ValueExpression
        {
            public TerminateBuilder() : base()
            {
            }

            public virtual CodeExpression CreateExpression()
            {
                return CodeFactory.A();
            }
        }
    }

    /// <summary>
    /// Node whose generated class keeps a double field per context and assigns it from the fields
    /// mint or t; its builder reads that field back.
    /// </summary>
    public class TimeBlock : ComputationBase
    {
        private EvalContext unit;

        /// <summary>
        /// An unbound instance holds a null context, and the emitters and GetVariableReference
        /// dereference that context, so they need an instance made by GenerateChained.
        /// </summary>
        public TimeBlock() : this(null)
        {
        }

        private TimeBlock(EvalContext unit)
        {
            this.unit = unit;
        }

        /// <summary>
        /// Unlike GenerateChained, this does not return a TimeBlock. It reaches an entry through a
        /// chain of calls on the context with key Labels.A and wraps it in a MapLookupBlock. It
        /// then translates that lookup directly and returns a TimeBound. The ! only silences the
        /// nullable warning, so if the assertion does not stop execution, a null still reaches
        /// MapLookupBlock.
        /// </summary>
        public override ExpressionNode Generate(EvalContext unit)
        {
            var starttime = unit.s().b().C().D().A(Labels.A);
            Trace.Assert(starttime != null, "starttime != null");
            Operand lookup = new MapLookupBlock(starttime!);
            return new TimeBound(unit, lookup.TranslateDirect(unit));
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new TimeBlock(unit);
        }

        /// <summary>
        /// Both kinds combine ActionShape.apu with TimeRequirements.ais.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(ActionShape.apu, TimeRequirements.ais);
        }

        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(ActionShape.apu, TimeRequirements.ais);
        }

        public override string BuildBindScript(string scope)
        {
            string result = "simulation.Return(TranslationOptionModule.Time())";
            return result;
        }

        /// <summary>
        /// Both overloads ignore the expressions and pass this node so the builder reads this
        /// node's field.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new TimeBlockBuilder(this);
        }

        public override ValueExpression CreateExpression(CodeExpression[] expressions)
        {
            return new TimeBlockBuilder(this);
        }

        /// <summary>
        /// The field name is "var" followed by the text from unit.R(), so "3" gives var3.
        /// EmitStatements, EmitStatementsAt and GetVariableReference build the same name, and all
        /// four must stay in step or the generated code refers to a field that was never declared.
        /// </summary>
        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
            var field = new CodeMemberField();
            field.Name = "var" + unit.R();
            field.Type = new CodeTypeReference(typeof(double));
            members.Add(field);
        }

        /// <summary>
        /// Emits this.varN = this.mint; mint is not declared by this node, so the generated class
        /// has to provide it.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
        {
            var self = new CodeThisReferenceExpression();
            var target = new CodeFieldReferenceExpression(self, "var" + unit.R());
            var source = new CodeFieldReferenceExpression(self, "mint");
            statements.Add(new CodeAssignStatement(target, source));
        }

        /// <summary>
        /// Emits the same assignment but from field t. The index is not used, so every indexed call
        /// emits an identical statement.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
        {
            var self = new CodeThisReferenceExpression();
            var target = new CodeFieldReferenceExpression(self, "var" + unit.R());
            var source = new CodeFieldReferenceExpression(self, "t");
            statements.Add(new CodeAssignStatement(target, source));
        }

        public override void EmitDeclarations(CodeStatementCollection statements, GenOptions options)
        {
            // do nothing
        }

        public override void EmitPostStatements(CodeStatementCollection statements, GenOptions options)
        {
            // do nothing
        }

        /// <summary>
        /// Shared by the builder's getters, so value, mean and variance all read the same field.
        /// </summary>
        private CodeExpression GetVariableReference()
        {
            var self = new CodeThisReferenceExpression();
            var reference = new CodeFieldReferenceExpression(self, "var" + unit.R());
            return reference;
        }

        public override string ToString()
        {
            return Labels.B;
        }

        /// <summary>
        /// Resolves to an IterantOperator over a new unbound TimeBlock, not over this bound
        /// instance.
        /// </summary>
        public override Operand ResolveBlock()
        {
            return new IterantOperator(new TimeBlock());
        }

        /// <summary>
        /// GetValue returns the field reference directly, while GetMean and GetVariance pass that
        /// same reference through Moments.a and Moments.B.
        /// </summary>
        protected class TimeBlockBuilder : ArgumentExpression, ValueExpression
        {
            private TimeBlock owner;

            public TimeBlockBuilder(TimeBlock owner)
            {
                this.owner = owner;
            }

            public virtual CodeExpression GetValue()
            {
                var value = owner.GetVariableReference();
                return value;
            }

            public virtual CodeExpression GetMean()
            {
                var value = owner.GetVariableReference();
                return Moments.a(value);
            }

            public virtual CodeExpression GetVariance()
            {
                var value = owner.GetVariableReference();
                return Moments.B(value);
            }
        }
    }

    /// <summary>
    /// Wrapper that emits no code of its own; translation goes through the wrapped operand and
    /// everything else is forwarded to it.
    /// </summary>
    public class TransactBarrier : ComputationBase
    {
        private EvalContext unit;
        private Operand operand;

        /// <summary>
        /// The operand is stored without a null check, and every forwarding member dereferences it,
        /// so it must be non-null.
        /// </summary>
        protected TransactBarrier(EvalContext unit, Operand operand)
        {
            this.unit = unit;
            this.operand = operand;
        }

        public TransactBarrier(Operand operand) : this(null, operand)
        {
        }

        /// <summary>
        /// Generate translates the operand with Translate and GenerateChained uses TranslateDirect;
        /// otherwise the two behave the same.
        /// </summary>
        public override ExpressionNode Generate(EvalContext unit)
        {
            return new TransactBarrier(unit, operand.Translate(unit));
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new TransactBarrier(unit, operand.TranslateDirect(unit));
        }

        /// <summary>
        /// Target kind is the operand's ResultKind and source kind its RequireKind, so typing sees
        /// only the wrapped operand.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            return operand.ResultKind();
        }

        public override TypeRef ResolveSourceEntity()
        {
            return operand.RequireKind();
        }

        public override string BuildBindScript(string scope)
        {
            return operand.ToScript(scope);
        }

        public override ValueExpression CreateExpression()
        {
            return operand.CreateCodeExpression();
        }

        public override ValueExpression CreateExpression(CodeExpression[] expressions)
        {
            return operand.CreateCodeExpression(expressions);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
        {
        }

        public override void EmitDeclarations(CodeStatementCollection statements, GenOptions options)
        {
        }

        public override void EmitPostStatements(CodeStatementCollection statements, GenOptions options)
        {
        }

        /// <summary>
        /// With no context, or when unit.aC() is false, the operand goes straight into
        /// BlockExpressions.TransactBarrier. Otherwise it is first wrapped in F.ConstantPlan, and
        /// the barrier is lifted with ComputationLift. The null test comes first, so an unbound
        /// instance never calls aC().
        /// </summary>
        public override Operand ResolveBlock()
        {
            if (unit == null || !unit.aC())
            {
                return new BlockExpressions.TransactBarrier(operand);
            }
            else
            {
                return new ComputationLift(new BlockExpressions.TransactBarrier(new F.ConstantPlan(operand)));
            }
        }

        public override string ToString()
        {
            return "transactBarrier(" + operand + ")";
        }
    }
}
