using System;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using F;
using Blocks;
using Translation;

namespace App.Translation
{
    /// <summary>
    /// This is the formal statement that performs the specified external action.
    /// </summary>
    public class DoActionComputation: ComputationBase
    {
        /// <summary>
        /// Null when built by the public constructor and set only by the copy methods. The emit
        /// methods dereference it without a null check, so only copies made by CopyIntoSpace or
        /// CopyWithSpace can be emitted.
        /// </summary>
        private EvalContext SubexpressionEnvironmentValue;
        private Operand NValue;

        /// <summary>
        /// Initializes a new instance of the DoActionComputation class.
        /// </summary>
        protected DoActionComputation(EvalContext env, Operand n): base()
        {
            SubexpressionEnvironmentValue = env;
            NValue = n;
        }
        
        /// <summary>
        /// Initializes a new instance of the DoActionComputation class.
        /// </summary>
        public DoActionComputation(Operand n): base()
        {
            SubexpressionEnvironmentValue = null;
            NValue = n;
        }

        /// <summary>
        /// Initialize a clone of the current expression.
        /// </summary>
        public override ExpressionNode Generate(EvalContext env)
        {
            // CopyIntoSpace translates the operand with Translate, while CopyWithSpace uses
            // TranslateDirect. The two copy paths differ only in this call.
            return new DoActionComputation(env, NValue.Translate(env));
        }

        /// <summary>
        /// Initialize the statement.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext env)
        {
            return new DoActionComputation(env, NValue.TranslateDirect(env));
        }
        
        /// <summary>
        /// Lenient form: a non-action operand yields ComputationNothing.Shape instead of an error,
        /// so the pure type can still be computed for code that does not type-check yet.
        /// </summary>
        private ActionShape InferType(ActionShape n)
        {
            if (ActionShape.IsAction(n))
            {
                return ActionShape.ActionType;
            }
            else
            {
                return ComputationNothing.Shape;
            }
        }

        /// <summary>
        /// Strict form: a non-action operand is reported as a CompilationError located at the
        /// operand itself.
        /// </summary>
        private ActionShape InferTypeStrong(ActionShape n)
        {
            if (ActionShape.IsAction(n))
            {
                return ActionShape.ActionType;
            }
            else
            {
                throw new CompilationError(NValue, "Expected the action computation");
            }
        }
        
        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type or NotSupported.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(this.InferType(NValue.TypeInfer().Simplify()));
        }

        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(this.InferTypeStrong(NValue.TypeInferStrong().Simplify()));
        }
                
        /// <summary>
        /// Translate to F#.
        /// </summary>
        public override string BuildBindScript(string anno)
        {
            // Doubled braces are literal braces for String.Format, and {0} is the operand's F#
            // text. For an operand rendering as "act", the result starts "simulation.Bind(act,
            // function(m) {" and returns the memoized action bound to m.
            return String.Format(
                "simulation.Bind({0}, function(m) {{\n  return simulation.Return (TranslationOptionModule.DoAction (TranslationOptionModule.MemoAction (m)));\n}})",
                NValue.TranslateToFSharp(anno));
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new DoActionTarget(this);
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateExpression(System.CodeDom.CodeExpression[] dependencies)
        {
            return new DoActionTarget(this, dependencies);
        }

        /// <summary>
        /// Add the CodeDOM declaration to the specified collection.
        /// </summary>
        public override void EmitTypeMembers(System.CodeDom.CodeTypeMemberCollection collection, GenOptions state)
        {
            // The field holds a unit value. Inside a nested space the parent may rewrite the field
            // type through ModifyParallelSplit.
            System.CodeDom.CodeTypeReference r = this.GetCodeDomUnitType();
            if (SubexpressionEnvironmentValue.Space().Parent() != null)
            {
                r = SubexpressionEnvironmentValue.Space().Parent().ModifyParallelSplit(r);
            }

            var v = new System.CodeDom.CodeMemberField();
            // The field is named "var" plus the context id, so id 7 gives "var7". Both
            // GetCodeDomExpressionStorage overloads build the same name and must stay in step with
            // this.
            v.Name = "var" + SubexpressionEnvironmentValue.Id().ToString();
            v.Type = r;
            collection.Add(v);
        }

        /// <summary>
        /// Add the CodeDOM initialization statements to the specified collection.
        /// </summary>
        public override void EmitStatements(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            // Top level: the action is registered with run.AddAction first, then the field is
            // assigned. Statements go straight into the given collection.
            if (SubexpressionEnvironmentValue.Space().Parent() == null)
            {
                var v = this.GetCodeDomExpressionStorage();
                var c1 = this.GetCodeDomListenEventExpression((IExpressionSource)CreateExpression());
                var v1 = new System.CodeDom.CodeMethodInvokeExpression(
                    new System.CodeDom.CodeArgumentReferenceExpression("run"),
                    "AddAction",
                    c1);
                // A CodePrimitiveExpression with no value has a null Value, so the field is
                // assigned null as its unit value.
                var n = new System.CodeDom.CodePrimitiveExpression();
                collection.Add(new System.CodeDom.CodeExpressionStatement(v1));
                collection.Add(new System.CodeDom.CodeAssignStatement(v, n));
            }
            else
            {
                // Nested: the statements are collected in the parent's PendingStatements, keyed by
                // the storage expression and the unit type. The storage and the runner are both
                // rewritten with the dependencies that block supplies.
                PendingStatements m = SubexpressionEnvironmentValue.Space().Parent().AccessMExpressions(this.GetCodeDomExpressionStorage(), GetCodeDomUnitType());
                var dependencies = m.GetDependencies();
                var v = this.GetCodeDomExpressionStorage(dependencies);
                var c1 = this.GetCodeDomListenEventExpression((IExpressionSource)CreateExpression(dependencies));
                var v1 = new System.CodeDom.CodeMethodInvokeExpression(
                    new System.CodeDom.CodeArgumentReferenceExpression("run"),
                    "AddAction",
                    c1);
                var n = new System.CodeDom.CodePrimitiveExpression();
                m.GetStatements().Add(new System.CodeDom.CodeExpressionStatement(v1));
                m.GetStatements().Add(new System.CodeDom.CodeAssignStatement(v, n));                
                // The pending block is copied out only after both statements are added; adding
                // them afterwards would leave them out of this collection.
                collection.AddRange(m.ToCollection());
            }
        }
        
        /// <summary>
        /// Add the CodeDOM update statements to the specified collection.
        /// </summary>
        public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection collection, GenOptions state, int case0)
        {
        }

        /// <summary>
        /// Add the CodeDOM source initialization statements to the specified collection.
        /// </summary>
        public override void EmitDeclarations(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
        }

        /// <summary>
        /// Add the CodeDOM finalization statements to the specified collection.
        /// </summary>
        public override void EmitPostStatements(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            // Only a nested space needs finalization, where the parent supplies update statements
            // for the storage field. At top level nothing is added.
            if (SubexpressionEnvironmentValue.Space().Parent() != null)
            {
                collection.AddRange(SubexpressionEnvironmentValue.Space().Parent().ModifyUpdateStatements(this.GetCodeDomExpressionStorage()));
            }
        }

        private System.CodeDom.CodeExpression GetCodeDomExpressionStorage()
        {
            return new System.CodeDom.CodeFieldReferenceExpression(
                new System.CodeDom.CodeThisReferenceExpression(), "var" + SubexpressionEnvironmentValue.Id().ToString());
        }

        private System.CodeDom.CodeExpression GetCodeDomExpressionStorage(System.CodeDom.CodeExpression[] dependencies)
        {
            System.CodeDom.CodeExpression expr = new System.CodeDom.CodeFieldReferenceExpression(
                new System.CodeDom.CodeThisReferenceExpression(), "var" + SubexpressionEnvironmentValue.Id().ToString());
            // Assumes a parent space; EmitStatements calls this overload only in its nested
            // branch.
            return SubexpressionEnvironmentValue.Space().Parent().AccessMExpressions(dependencies, expr);
        }

        private System.CodeDom.CodeExpression GetCodeDomListenEventExpression(IExpressionSource m)
        {
            // Throws InvalidOperationException when the cancel source is not supported, so
            // EmitStatements fails for such contexts.
            if (SubexpressionEnvironmentValue.CancelSource().IsSupported())
            {
                return m.ExpressionOfTarget();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }

        private System.CodeDom.CodeExpression GetCodeDomListenEventExpression(IBindableSource m)
        {
            if (SubexpressionEnvironmentValue.CancelSource().IsSupported())
            {
                return m.NullExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }

        private System.CodeDom.CodeTypeReference GetCodeDomUnitType()
        {
            return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.Unit));
        }

        /// <summary>
        /// Get the action evaluated after execution of the expression.
        /// </summary>
        public override Operand ResolveBlock()
        {
            if ((SubexpressionEnvironmentValue != null) && SubexpressionEnvironmentValue.IsComplete())
            {
                return new ComputationLift(new ErrorComputation(new ConstantPlan(NValue)));
            }
            else
            {
                return new ErrorComputation(NValue);
            }
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override string ToString()
        {
            // The null-conditional keeps ToString working with a null operand, which then prints
            // "do! ".
            return "do! " + NValue?.ToString();
        }

        /// <summary>
        /// This is an Expression type specialized with a generator.
        /// </summary>
        protected class DoActionTarget: IBindableSource, ValueExpression, IExpressionSource
        {
            private IExpressionSource NExpr;

            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public DoActionTarget(DoActionComputation expr)
            {
                // Casting fails with InvalidCastException if the operand's M-expression is not an
                // IExpressionSource.
                this.NExpr = (IExpressionSource)expr.NValue.TranslateToMExpression();
            }

            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public DoActionTarget(DoActionComputation expr, System.CodeDom.CodeExpression[] dependencies)
            {
                // Same cast as above, with the enclosing dependencies passed through to the
                // operand.
                this.NExpr = (IExpressionSource)expr.NValue.TranslateToMExpression(dependencies);
            }
            
            /// <summary>
            /// Return a C# expression that represents the current value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression ExpressionOfTarget()
            {
                return NExpr.ExpressionOfTarget();
            }
                        
            /// <summary>
            /// Return a C# expression that represents the unit value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression NullExpression()
            {
                // Unit is represented as a null primitive, matching the assignment in
                // EmitStatements.
                return new System.CodeDom.CodePrimitiveExpression();
            }
        }
    }
}
