/*
 * Builds System.CodeDom expressions, fields and statements for a simulation code generator: delay
 * chains, a state variable whose values come from a pluggable source, Erlang random draws, queue
 * and storage actions, statistics calls and empty signals and streams. Most methods take a
 * DataUnit `expr` and derive field names from its id: "var{id}", "var{id}D", "var{id}N{i}",
 * "var{id}K{stage+1}…" and "gen{id}". Member declarations and the statements that read or write
 * those fields must use the same names and ids. When `expr.GetContext().GetLayer()` is not null,
 * each field reference is rendered with that layer's parameters. The statements are then wrapped
 * in a block the layer produces, so the same code runs per element of an array. Initialization
 * paths write with `cgenv.CreateAssignment`, while per-stage update paths write with
 * `cgenv.CreateAssignmentValue`.
 */
using System.CodeDom;
using Model;
using ModelGraph;
using Core;
using CacheMetricExpressions;
using CodeDomAdapters;

namespace App.Generators
  {
    /// <summary>
    /// Generates the code of a delay built as a chain of the given order.
    /// </summary>
    public class DelayCodeGen : CodeGenBase
    {
        /// <summary>
        /// Return the delay expression.
        /// </summary>
        public static CodeExpression DelayEqualityExpression(SimulationCodeTypes cgenv, DataUnit shape,
                                             DataUnit scale, int index)
        {
            // The result has the shape (shape * index) / scale. For shape `s`, index 3 and scale
            // `c` it is `(s * 3) / c`. The scale's generator is cast to IRoundOperator, so a
            // generator that does not implement it throws InvalidCastException here.
            var prefixExpr = RungeKuttaCodeBuilder.ToExpression(cgenv, shape);
            var indexExpr = new CodePrimitiveExpression(index);
            var scaleExpr = ((IRoundOperator)scale.GetValue().CreateExpression(cgenv)).Render5(cgenv);
            return new CodeBinaryOperatorExpression(
                new CodeBinaryOperatorExpression(
                    prefixExpr, CodeBinaryOperatorType.Multiply, indexExpr), CodeBinaryOperatorType.Divide, scaleExpr);
        }

        /// <summary>
        /// Return the delay expression for the given indices.
        /// </summary>
        public static CodeExpression DelayEqualityIndexed(SimulationCodeTypes cgenv, CodeExpression[] arguments,
                                       DataUnit shape, 
                                       DataUnit scale, int index)
        {
            // Same as DelayEqualityExpression, but both shape and scale are rendered with the
            // caller's index arguments, giving `(s[args] * index) / c[args]`.
            var prefixExpr = RungeKuttaCodeBuilder.ToExpressionWithArgs(cgenv, arguments, shape);
            var indexExpr = new CodePrimitiveExpression(index);
            var scaleExpr = ((IRoundOperator)scale.GetValue().CreateIndexedExpression(cgenv, arguments)).Render5(cgenv);
            return new CodeBinaryOperatorExpression(
                new CodeBinaryOperatorExpression(
                    prefixExpr, CodeBinaryOperatorType.Multiply, indexExpr), CodeBinaryOperatorType.Divide, scaleExpr);
        }

        /// <summary>
        /// Make the call.
        /// </summary>
        public static CodeExpression GenerateDelayEquality(SimulationCodeTypes cgenv, DataUnit shape, 
                                             DataUnit scale, int index)
        {
            // Wraps the unconverted delay expression in ConvertHelper.ToInt32, so the generated
            // arithmetic stays as built above.
            return ConvertHelper.ToInt32(DelayEqualityExpression(cgenv, shape, scale, index));
        }

        /// <summary>
        /// Make the call.
        /// </summary>
        public static CodeExpression GenerateDelayEqualityIndexed(SimulationCodeTypes cgenv, CodeExpression[] arguments,
                                          DataUnit shape, DataUnit scale, int index)
        {
            // Indexed counterpart of GenerateDelayEquality; only the inner expression differs.
            return ConvertHelper.ToInt32(DelayEqualityIndexed(cgenv, arguments, shape, scale, index));
        }

        /// <summary>
        /// Make the boolean call.
        /// </summary>
        public static CodeExpression GenerateDelayInequality(SimulationCodeTypes cgenv, DataUnit shape,
                                       DataUnit scale, int index)
        {
            // Reuses the same (shape * index) / scale expression as the equality variant and
            // differs only in the ToBoolean wrapper.
            return ConvertHelper.ToBoolean(DelayEqualityExpression(cgenv, shape, scale, index));
        }

        /// <summary>
        /// Make the boolean call.
        /// </summary>
        public static CodeExpression GenerateDelayInequalityIndexed(SimulationCodeTypes cgenv, CodeExpression[] arguments,
                                       DataUnit shape,
                                       DataUnit scale, int index)
        {
            // Indexed counterpart of GenerateDelayInequality, wrapping DelayEqualityIndexed in
            // ToBoolean.
            return ConvertHelper.ToBoolean(DelayEqualityIndexed(cgenv, arguments, shape, scale, index));
        }

        /// <summary>
        /// Declare a variable.
        /// </summary>
        public static void AddDelayMembers(CodeTypeMemberCollection members, SimulationCodeTypes cgenv, CodeGenOptions info,
                               DataUnit expr, int index)
        {
            // All field declarations for this path are left to RungeKuttaCodeBuilder; this class
            // adds none of its own here.
            RungeKuttaCodeBuilder.AddStagedFieldDeclarations(members, cgenv, info, expr, index);
        }

        /// <summary>
        /// Declare the variable initialization code.
        /// </summary>
        public static void AddDelayStatements(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
            DataUnit expr, DataUnit delay, int index)
        {
            // The rate writer is a DifferenceCheckRule built from the unit's init unit and the
            // delay, with `index` used as the divisor. With init value `u`, delay `d` and index 4,
            // the rate renders as `(u * d) / 4`.
            RungeKuttaCodeBuilder.AddStagedUpdateStatementsWithRate(statements, cgenv, info, expr, index, new DifferenceCheckRule(expr.GetInitUnit(), delay, index));
        }

        /// <summary>
        /// Declare the variable update code.
        /// </summary>
        public static void AddDelayStatementsAt(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
            int stage, DataUnit expr, int index)
        {
            // Forwards the per-stage update for `stage` to RungeKuttaCodeBuilder unchanged.
            RungeKuttaCodeBuilder.AddStepUpdateStatements(statements, cgenv, info, stage, expr, index);
        }

        /// <summary>
        /// Perform the backward reference computation.
        /// </summary>
        public static void AddDelayUpdate(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
            DataUnit expr, int index)
        {
            // Forwards to RungeKuttaCodeBuilder.AddInitStatementsUnsupported with the same
            // arguments.
            RungeKuttaCodeBuilder.AddInitStatementsUnsupported(statements, cgenv, info, expr, index);
        }

        /// <summary>
        /// Perform the backward reference computation.
        /// </summary>
        public static void AddDelayAssignment(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
            DataUnit expr, int index)
        {
            // Forwards to RungeKuttaCodeBuilder.AddFinalStagedStatements with the same arguments.
            RungeKuttaCodeBuilder.AddFinalStagedStatements(statements, cgenv, info, expr, index);
        }

        /// <summary>
        /// Suffix for the i-th level and rate field of a chain. Index 1 gets no suffix, so the
        /// first level is the plain "var{id}". Any other value gets "N" plus its decimal text: 3
        /// gives "N3", 0 gives "N0".
        /// </summary>
        private static string MakeIndexIfNeeded(int index)
        {
            if (index != 1)
            {
                return "N" + index.ToString();
            }

            return "";
        }

        /// <summary>
        /// Generates the fields and statements of the delay chain.
        /// </summary>
        public class DelayMemberGen : CodeGenBase
        {
            /// <summary>
            /// Declare the fields.
            /// </summary>
            public static void AddDelayFields(CodeTypeMemberCollection members, SimulationCodeTypes cgenv, CodeGenOptions info,
                DataUnit expr, DataUnit value, DataUnit delay, int order)
            {
                // Only the step field "var{id}D" is declared here; the value, delay and order
                // arguments are passed through.
                DeclareFields(members, cgenv, info, expr, value, delay, order);
            }

            /// <summary>
            /// Declare the variable initialization code.
            /// </summary>
            public static void AddDelayAssignments(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                DataUnit expr, DataUnit value, DataUnit delay, int order)
            {
                // A layered unit needs its field created per element. The layer's Declare gets the
                // field reference and the double type that DeclareFields also uses, so the
                // allocation matches the declaration.
                var arrayNode = expr.GetContext().GetLayer();
                if (arrayNode != null)
                {
                    var block = arrayNode.Declare(cgenv, FieldReference(expr), FieldType(cgenv));
                    // Stage 0 with `initial` true makes EmitChain use CreateAssignment for the
                    // step and for every rate field.
                    EmitChain(block.StatementCollection(), cgenv, info, 0, expr, value, delay, order, true);
                    statements.AddRange(block.Statements());
                    // The early return keeps the chain from also being emitted unwrapped below.
                    return;
                }
                // Without a layer the chain statements go straight into the caller's collection.
                EmitChain(statements, cgenv, info, 0, expr, value, delay, order, true);
            }

            /// <summary>
            /// Declare the variable update code.
            /// </summary>
            public static void AddDelayChain(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                int stage, DataUnit expr, DataUnit value, DataUnit delay, int order)
            {
                // For updates the layer supplies a block via DeclareAll rather than Declare, since
                // no field type or target is given.
                var arrayNode = expr.GetContext().GetLayer();
                if (arrayNode != null)
                {
                    var block = arrayNode.DeclareAll(cgenv);
                    // `initial` false switches every write in the chain to CreateAssignmentValue,
                    // and `stage` selects which "K{stage+1}" rate fields are written.
                    EmitChain(block.StatementCollection(), cgenv, info, stage, expr, value, delay, order, false);
                    statements.AddRange(block.Statements());
                    return;
                }
                EmitChain(statements, cgenv, info, stage, expr, value, delay, order, false);
            }

            /// <summary>
            /// Perform the backward reference computation.
            /// </summary>
            public static void AddDelayUnsupported(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                DataUnit expr, DataUnit value, DataUnit delay, int order)
            {
                // Throws NotSupportedException on every call, whatever the arguments.
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Perform the backward reference computation.
            /// </summary>
            public static void AddDelayCopy(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                DataUnit expr, DataUnit value, DataUnit delay, int order)
            {
                // EmitCopy adds statements only for layered units; for a plain unit the collection
                // is left unchanged.
                EmitCopy(statements, cgenv, info, expr, value, delay, order);
            }

            private static void DeclareFields(CodeTypeMemberCollection members, SimulationCodeTypes cgenv, CodeGenOptions info,
                DataUnit expr, DataUnit value, DataUnit delay, int order)
            {
                // The field is a double mapped through cgenv.MapTypeArgument; a layer then wraps
                // that type via ResolveType.
                var arrayNode = expr.GetContext().GetLayer();
                var type = cgenv.MapTypeArgument(new CodeTypeReference(typeof(double)));
                if (arrayNode != null)
                    type = arrayNode.ResolveType(type);

                // The name must match the "var{id}D" references built in EmitChain, EmitCopy and
                // FieldReference. For id 7 it is "var7D".
                var field = new CodeMemberField(type, "var" + expr.GetId().ToString() + "D");
                members.Add(field);
            }

            /// <summary>
            /// Writes one delay chain. The step field gets delay / order, then a rate is written
            /// for each level from `order` down to 1. With order 3, id 7, stage 0 and no layer:
            /// var7D = delay/3, var7K1N3 = value - var7N3/var7D, var7K1N2 = (var7N3 -
            /// var7N2)/var7D, var7K1 = (var7N2 - var7)/var7D.
            /// </summary>
            private static void EmitChain(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                int stage, DataUnit expr, DataUnit value, DataUnit delay, int order, bool initial)
            {
                var arrayNode = expr.GetContext().GetLayer();
                var self = new CodeThisReferenceExpression();
                CodeExpression valueExpr, delayExpr;
                CodeExpression[] parameters;
                // Value and delay are rendered with the layer's parameters when layered, so every
                // field and input in the chain is indexed the same way.
                if (arrayNode != null)
                {
                    parameters = arrayNode.Parameters();
                    valueExpr = ((IRoundOperator)value.GetValue().CreateIndexedExpression(cgenv, parameters)).Render5(cgenv);
                    delayExpr = ((IRoundOperator)delay.GetValue().CreateIndexedExpression(cgenv, parameters)).Render5(cgenv);
                }
                else
                {
                    parameters = null;
                    valueExpr = ((IRoundOperator)value.GetValue().CreateExpression(cgenv)).Render5(cgenv);
                    delayExpr = ((IRoundOperator)delay.GetValue().CreateExpression(cgenv)).Render5(cgenv);
                }

                // With order 0 or less the loop below writes no rates, and the step expression
                // divides by that literal.
                var orderExpr = new CodePrimitiveExpression(order);
                var stepExpr = new CodeBinaryOperatorExpression(delayExpr, CodeBinaryOperatorType.Divide, orderExpr);
                // The step field is built once and reused both as the first assignment target and
                // as the divisor in every rate.
                CodeExpression stepField = new CodeFieldReferenceExpression(self, "var" + expr.GetId().ToString() + "D");
                if (arrayNode != null)
                    stepField = arrayNode.RenderWithArgs(cgenv, parameters, stepField);

                // The write target is passed unmapped, while reads of fields below go through
                // cgenv.MapExpression.
                if (initial)
                    statements.Add(cgenv.CreateAssignment(stepField, stepExpr));
                else
                    statements.Add(cgenv.CreateAssignmentValue(stepField, stepExpr));

                // Counting down means the highest-numbered level, which takes the input value, is
                // written first.
                for (var i = order; i > 0; i--)
                {
                    var suffix = MakeIndexIfNeeded(i);
                    // The rate field name combines id, "K", stage + 1 and the level suffix. For id
                    // 7, stage 1 and level 2 it is "var7K2N2".
                    CodeExpression rateField = new CodeFieldReferenceExpression(self, "var" + expr.GetId().ToString() + "K" + (1 + stage).ToString() + suffix);
                    CodeExpression levelField = new CodeFieldReferenceExpression(self, "var" + expr.GetId().ToString() + suffix);
                    CodeExpression rateExpr = null;
                    if (arrayNode != null)
                    {
                        rateField = arrayNode.RenderWithArgs(cgenv, parameters, rateField);
                        levelField = arrayNode.RenderWithArgs(cgenv, parameters, levelField);
                    }

                    // The top level gets the input minus its own outflow: value - level / step.
                    if (i == order)
                    {
                        var outflow = new CodeBinaryOperatorExpression(
                            cgenv.MapExpression(levelField), CodeBinaryOperatorType.Divide, cgenv.MapExpression(stepField));
                        rateExpr = new CodeBinaryOperatorExpression(valueExpr, CodeBinaryOperatorType.Subtract, outflow);
                    }
                    else
                    {
                        // Every lower level is fed by the level one index above it, so its rate is
                        // (prev - level) / step.
                        CodeExpression prevField = new CodeFieldReferenceExpression(self, "var" + expr.GetId().ToString() + MakeIndexIfNeeded(i + 1));
                        if (arrayNode != null)
                            prevField = arrayNode.RenderWithArgs(cgenv, parameters, prevField);

                        rateExpr = new CodeBinaryOperatorExpression(
                            new CodeBinaryOperatorExpression(
                                cgenv.MapExpression(prevField), CodeBinaryOperatorType.Subtract, cgenv.MapExpression(levelField)),
                            CodeBinaryOperatorType.Divide, cgenv.MapExpression(stepField));
                    }

                    // Same initial-versus-update choice as for the step field, applied to each
                    // rate.
                    if (initial)
                        statements.Add(cgenv.CreateAssignment(rateField, rateExpr));
                    else
                        statements.Add(cgenv.CreateAssignmentValue(rateField, rateExpr));
                }
            }

            /// <summary>
            /// Only layered units get statements here: the layer's Assign output for "var{id}D" is
            /// appended.
            /// </summary>
            private static void EmitCopy(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                DataUnit expr, DataUnit value, DataUnit delay, int order)
            {
                var arrayNode = expr.GetContext().GetLayer();
                if (arrayNode != null)
                {
                    var target = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + expr.GetId().ToString() + "D");
                    statements.AddRange(arrayNode.Assign(cgenv, target));
                }
            }

            /// <summary>
            /// Must yield the same "var{id}D" name that DeclareFields declares, because
            /// AddDelayAssignments passes it to the layer's Declare.
            /// </summary>
            private static CodeExpression FieldReference(DataUnit expr)
            {
                return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + expr.GetId().ToString() + "D");
            }

            /// <summary>
            /// Must match the type DeclareFields uses before any layer wrapping, for the same
            /// reason.
            /// </summary>
            private static CodeTypeReference FieldType(SimulationCodeTypes cgenv)
            {
                return cgenv.MapTypeArgument(new CodeTypeReference(typeof(double)));
            }
        }

        /// <summary>
        /// Creates the expression of the initial delay value.
        /// </summary>
        private class DifferenceCheckRule : IExpressionWriter
        {
            /// <summary>
            /// The unit whose value is multiplied by the delay when the rate is rendered.
            /// </summary>
            private DataUnit unit;
            private DataUnit delay;
            /// <summary>
            /// The divisor of the rendered rate; AddDelayStatements passes its `index` here.
            /// </summary>
            private int order;

            public DifferenceCheckRule(DataUnit unit, DataUnit delay, int order)
            {
                this.unit = unit;
                this.delay = delay;
                this.order = order;
            }

            public ICodeGenerator CreateExpression(SimulationCodeTypes cgenv)
            {
                // Without arguments the expression renders the unit and delay unindexed.
                return new DifferenceCheckExpression(this, cgenv);
            }

            public ICodeGenerator CreateIndexedExpression(SimulationCodeTypes cgenv, CodeExpression[] arguments)
            {
                // The arguments are kept and later used to render both the unit and the delay
                // indexed.
                return new DifferenceCheckExpression(this, cgenv, arguments);
            }

            private class DifferenceCheckExpression : IRoundOperator, ICodeGenerator
            {
                private DifferenceCheckRule parent;
                private CodeExpression[] arguments;

                /// <summary>
                /// Chains to the full constructor with null arguments, which later selects the
                /// unindexed rendering.
                /// </summary>
                public DifferenceCheckExpression(DifferenceCheckRule parent, SimulationCodeTypes cgenv)
                    : this(parent, cgenv, null)
                {
                }

                public DifferenceCheckExpression(DifferenceCheckRule parent, SimulationCodeTypes cgenv, CodeExpression[] arguments)
                {
                    this.parent = parent;
                    this.arguments = arguments;
                }

                /// <summary>
                /// A null argument array selects CreateExpression. Any non-null array, even an
                /// empty one, selects CreateIndexedExpression.
                /// </summary>
                private ICodeGenerator UnitExpression(SimulationCodeTypes cgenv)
                {
                    if (arguments == null)
                        return parent.unit.GetValue().CreateExpression(cgenv);
                    return parent.unit.GetValue().CreateIndexedExpression(cgenv, arguments);
                }

                private ICodeGenerator DelayExpression(SimulationCodeTypes cgenv)
                {
                    if (arguments == null)
                        return parent.delay.GetValue().CreateExpression(cgenv);
                    return parent.delay.GetValue().CreateIndexedExpression(cgenv, arguments);
                }

                /// <summary>
                /// Renders (unit * delay) / order. For unit `u`, delay `d` and order 2 the output
                /// is `(u * d) / 2`. Both sub-generators must implement IRoundOperator for the
                /// casts to succeed.
                /// </summary>
                public CodeExpression Render5(SimulationCodeTypes cgenv)
                {
                    var value = ((IRoundOperator)UnitExpression(cgenv)).Render5(cgenv);
                    var delay = ((IRoundOperator)DelayExpression(cgenv)).Render5(cgenv);
                    var order = new CodePrimitiveExpression(parent.order);
                    return
                        new CodeBinaryOperatorExpression(
                            new CodeBinaryOperatorExpression(value, CodeBinaryOperatorType.Multiply, delay),
                                CodeBinaryOperatorType.Divide, order);
                }

                /// <summary>
                /// Only Render5 is supported; this rendering throws InvalidOperationException.
                /// </summary>
                public CodeExpression RenderNegated(SimulationCodeTypes cgenv)
                {
                    throw new System.InvalidOperationException();
                }

                /// <summary>
                /// Throws InvalidOperationException like RenderNegated.
                /// </summary>
                public CodeExpression RenderAlt(SimulationCodeTypes cgenv)
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
    }


    /// <summary>
    /// Represents the dequeue action.
    /// </summary>
    public class DequeueCodeGen : CodeGenBase
    {
        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildDequeueExpression(SimulationCodeTypes cgenv, ICeilOperator queue, IRoundOperator value)
        {
            // Builds `blockModule.ArrCDelegateTimePoint<T, T>((transact, time, point) =>
            // proc.Combine(From(QueueModule.Dequeue(transact.TransactId, value, queue.Value)),
            // proc.Return(transact)))`, where T is the rendered transact type.
            var blockModule = cgenv.BlockModuleExpression();
            var transactType = cgenv.TransactTypeExpression();
            var queueModule = cgenv.QueueModuleExpression();

            // The reference name "transact" must equal the first lambda parameter in the snippet
            // below, or the generated body would not bind to it.
            var transactVar = new CodeArgumentReferenceExpression("transact");
            var idExpr = new CodePropertyReferenceExpression(transactVar, "TransactId");
            var valueExpr = new CodePropertyReferenceExpression(queue.Render(cgenv), "Value");
            // The value is rendered with RenderNegated, not Render5.
            var transExpr = value.RenderNegated(cgenv);
            var innerExpr = new CodeMethodInvokeExpression(queueModule, "Dequeue",
                                                           idExpr, transExpr, valueExpr);
            var procExpr = new CodeFieldReferenceExpression(cgenv.ProcWorkflowExpression(), "proc");
            // The Dequeue call is wrapped by the proc type's From before it is combined.
            var fromExpr = new CodeMethodInvokeExpression(cgenv.ProcTypeExpression(), "From", innerExpr);
            var retExpr = new CodeMethodInvokeExpression(procExpr, "Return", transactVar);
            var resultExpr = new CodeMethodInvokeExpression(procExpr, "Combine", fromExpr, retExpr);
            // The transact type is turned into text because it is spliced into the generic method
            // name string.
            var type = global::Core.CodeGenerator.GenerateExpression(transactType);
            // The generic arguments are written into the method name itself, so CodeDom emits them
            // verbatim.
            var type2 = "ArrCDelegateTimePoint" + "<" + type + ", " + type + ">";

            // System.CodeDom has no lambda node, so the lambda is text: the body expression is
            // generated to a string and prefixed with the parameter list.
            CodeSnippetExpression lambdaExpr =
                 new CodeSnippetExpression("(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression(resultExpr));
            return new CodeMethodInvokeExpression(blockModule, type2, lambdaExpr);
        }
    }


    /// <summary>
    /// Adds a value to the sampling statistics.
    /// </summary>
    public class AddCodeGen : CodeGenBase
    {

        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildAddExpression(SimulationCodeTypes info, IMultiplyOperator expr8, IRoundOperator expr9)
        {
            // The reference is rendered with Render4 and the value with Render5 before the call is
            // built.
            return BuildAddInvoke(info, expr8.Render4(info), expr9.Render5(info));
        }

        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildAddInvoke(SimulationCodeTypes cgenv, CodeExpression refExpr, CodeExpression arg0)
        {
            // The value comes first and the reference second, the reverse of this method's
            // parameter order.
            return new CodeMethodInvokeExpression(cgenv.SamplingStatsModuleExpression(), "Add<double>", arg0, refExpr);
        }
    }


    /// <summary>
    /// Adds a value to the timing statistics.
    /// </summary>
    public class AddTripleCodeGen : CodeGenBase
    {

        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildAddTripleExpression(SimulationCodeTypes info, IAbsOperator expr0, IRoundOperator expr1, IRoundOperator expr2)
        {
            // The reference uses IAbsOperator.Render and the two values use Render5.
            return BuildAddTripleInvoke(info, expr0.Render(info), expr1.Render5(info), expr2.Render5(info));
        }

        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildAddTripleInvoke(SimulationCodeTypes cgenv, CodeExpression refExpr, CodeExpression arg0, CodeExpression arg1)
        {
            // Arguments are emitted in reverse of the parameter order.
            // BuildAddTripleExpression(info, a, b, c) gives `TimingStats.Add<double>(c, b, a)`
            // with each part rendered.
            return new CodeMethodInvokeExpression(cgenv.TimingStatsModuleExpression(), "Add<double>", arg1, arg0, refExpr);
        }
    }


    /// <summary>
    /// Represents the empty signal.
    /// </summary>
    public class EmptyCodeGen : CodeGenBase
    {
        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildEmptyExpression(SimulationCodeTypes cgenv)
        {
            // Emits `SignalModule.Empty<A>()` with no arguments, where A is the arrival type
            // rendered to text and placed in the method name.
            var type = cgenv.SignalModuleExpression();
            var unboxedType = global::Core.CodeGenerator.GenerateExpression(cgenv.ArrivalTypeExpression());
            var method = "Empty<" + unboxedType + ">";
            return new CodeMethodInvokeExpression(type, method);
        }
    }


    /// <summary>
    /// Represents the empty stream.
    /// </summary>
    public class EmptyReferenceCodeGen : CodeGenBase
    {
        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildEmptyReferenceExpression(SimulationCodeTypes cgenv)
        {
            // Same construction as the signal version, but on the stream module.
            var type = cgenv.StreamModuleExpression();
            var unboxedType = global::Core.CodeGenerator.GenerateExpression(cgenv.ArrivalTypeExpression());
            var method = "Empty<" + unboxedType + ">";
            return new CodeMethodInvokeExpression(type, method);
        }
    }


    /// <summary>
    /// Represents the enter action.
    /// </summary>
    public class EnterCodeGen : CodeGenBase
    {
        /// <summary>
        /// Return the expression.
        /// </summary>
        public static CodeExpression BuildEnterExpression(SimulationCodeTypes cgenv, ValueWrapper expr102, IRoundOperator expr100)
        {
            // Same lambda shape as the dequeue builder, with two differences. Storage Enter
            // receives the transact itself rather than its TransactId, and its result is combined
            // directly without a From wrapper.
            var blockModule = cgenv.BlockModuleExpression();
            var transactType = cgenv.TransactTypeExpression();
            var storageModule = cgenv.StorageModuleExpression();

            var transactVar = new CodeArgumentReferenceExpression("transact");
            // The storage expression is read through its Value property and passed last, after the
            // negated amount.
            var valueExpr = new CodePropertyReferenceExpression(expr102.Render(cgenv), "Value");
            var innerExpr = new CodeMethodInvokeExpression(storageModule, "Enter",
                                                           transactVar, expr100.RenderNegated(cgenv), valueExpr);
            var procExpr = new CodeFieldReferenceExpression(cgenv.ProcWorkflowExpression(), "proc");
            var retExpr = new CodeMethodInvokeExpression(procExpr, "Return", transactVar);
            var resultExpr = new CodeMethodInvokeExpression(procExpr, "Combine", innerExpr, retExpr);
            var type = global::Core.CodeGenerator.GenerateExpression(transactType);
            var type2 = "ArrCDelegateTimePoint" + "<" + type + ", " + type + ">";

            // The body is generated to text and prefixed with the same three-parameter list as the
            // dequeue builder.
            CodeSnippetExpression lambdaExpr =
                 new CodeSnippetExpression("(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression(resultExpr));
            return new CodeMethodInvokeExpression(blockModule, type2, lambdaExpr);
        }
    }


    /// <summary>
    /// Generates the code of a state variable.
    /// </summary>
    public class DelayStateCodeGen : CodeGenBase
    {
        /// <summary>
        /// Return the variable.
        /// </summary>
        protected static CodeExpression GenerateDelayValue(SimulationCodeTypes cgenv, DataUnit expr)
        {
            // Returns the "var{id}" field as a read: indexed with the layer's parameters when
            // layered, then passed through cgenv.MapExpression.
            var arrayNode = expr.GetContext().GetLayer();
            var parameters = arrayNode != null ? arrayNode.Parameters() : null;
            var variable = FieldReference(expr);
            if (arrayNode != null)
                variable = arrayNode.RenderWithArgs(cgenv, parameters, variable);
            return cgenv.MapExpression(variable);
        }

        /// <summary>
        /// Declare the field.
        /// </summary>
        protected static void AddDelayField(CodeTypeMemberCollection members, SimulationCodeTypes cgenv, CodeGenOptions info, DataUnit expr, DelayValueSource source)
        {
            // The field type comes from the source; a layer wraps it via ResolveType.
            var arrayNode = expr.GetContext().GetLayer();

            var type = source.CreateTypeReference(cgenv);
            if (arrayNode != null)
                type = arrayNode.ResolveType(type);

            // The name "var{id}" must match FieldReference and the Emit helpers below. For id 5 it
            // is "var5".
            var field = new CodeMemberField();
            field.Name = "var" + expr.GetId().ToString();
            field.Type = type;
            members.Add(field);
        }

        /// <summary>
        /// Declare the variable initialization code within constructor.
        /// </summary>
        protected static void AddDelayStatement(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info, DataUnit expr, DelayValueSource source)
        {
            // A layered unit gets its per-element allocation from Declare, using the source's
            // type, before the initial value is written.
            var arrayNode = expr.GetContext().GetLayer();
            if (arrayNode != null)
            {
                var block = arrayNode.Declare(cgenv, FieldReference(expr), source.CreateTypeReference(cgenv));
                EmitAssignment(block.StatementCollection(), cgenv, info, expr, source);
                statements.AddRange(block.Statements());
                return;
            }
            EmitAssignment(statements, cgenv, info, expr, source);
        }

        /// <summary>
        /// Declare the variable update code for the first stage.
        /// </summary>
        protected static void AddDelayStatementAt(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info, int index, DataUnit expr, DelayValueSource source)
        {
            // Only stage index 0 emits anything; for every other stage index the collection is
            // left unchanged.
            if (index == 0)
            {
                var arrayNode = expr.GetContext().GetLayer();
                if (arrayNode != null)
                {
                    // As in the initialization path, the layer's DeclareAll block wraps the
                    // assignment so it runs per element.
                    var block = arrayNode.DeclareAll(cgenv);
                    EmitAssignmentAt(block.StatementCollection(), cgenv, info, index, expr, source);
                    statements.AddRange(block.Statements());
                    return;
                }
                EmitAssignmentAt(statements, cgenv, info, index, expr, source);
            }
        }

        /// <summary>
        /// Perform the backward reference computation.
        /// </summary>
        protected static void AddDelayUnsupported(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info, DataUnit expr, DelayValueSource source)
        {
            // Throws NotSupportedException on every call.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Perform the backward reference computation.
        /// </summary>
        protected static void AddDelayUpdate(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info, DataUnit expr, DelayValueSource source)
        {
            // EmitUpdate adds statements only for layered units.
            EmitUpdate(statements, cgenv, info, expr, source);
        }

        /// <summary>
        /// Initialization writes the source's initial value through CreateAssignment.
        /// </summary>
        private static void EmitAssignment(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info, DataUnit expr, DelayValueSource source)
        {
            var arrayNode = expr.GetContext().GetLayer();
            var parameters = arrayNode != null ? arrayNode.Parameters() : null;
            CodeExpression variable = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + expr.GetId().ToString());
            if (arrayNode != null)
                variable = arrayNode.RenderWithArgs(cgenv, parameters, variable);
            statements.Add(cgenv.CreateAssignment(variable, source.CreateInitialValue(cgenv)));
        }

        /// <summary>
        /// Stage updates write the source's update value through CreateAssignmentValue; the `index`
        /// argument is not used for the field name.
        /// </summary>
        private static void EmitAssignmentAt(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info, int index, DataUnit expr, DelayValueSource source)
        {
            var arrayNode = expr.GetContext().GetLayer();
            var parameters = arrayNode != null ? arrayNode.Parameters() : null;
            CodeExpression variable = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + expr.GetId().ToString());
            if (arrayNode != null)
                variable = arrayNode.RenderWithArgs(cgenv, parameters, variable);
            statements.Add(cgenv.CreateAssignmentValue(variable, source.CreateUpdateValue(cgenv)));
        }

        /// <summary>
        /// Without a layer nothing is added. With one, the layer's AssignAll output for the single
        /// "var{id}" target is appended.
        /// </summary>
        private static void EmitUpdate(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info, DataUnit expr, DelayValueSource source)
        {
            var arrayNode = expr.GetContext().GetLayer();
            if (arrayNode != null)
            {
                var target = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + expr.GetId().ToString());
                statements.AddRange(arrayNode.AssignAll(cgenv, new CodeExpression[] { target }));
            }
        }

        /// <summary>
        /// Return the variable itself.
        /// </summary>
        private static CodeExpression FieldReference(DataUnit expr)
        {
            // Must produce the same "var{id}" name as AddDelayField, since it is passed to the
            // layer's Declare.
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + expr.GetId().ToString());
        }

        /// <summary>
        /// Represents the back reference value.
        /// </summary>
        public abstract class DelayValueSource
        {
            /// <summary>
            /// Used both for the field declaration and for the layer's Declare call, so both agree
            /// on the type.
            /// </summary>
            public abstract CodeTypeReference CreateTypeReference(SimulationCodeTypes cgenv);
            /// <summary>
            /// Written once in the initialization path.
            /// </summary>
            public abstract CodeExpression CreateInitialValue(SimulationCodeTypes cgenv);
            /// <summary>
            /// Written only in the stage-0 update path.
            /// </summary>
            public abstract CodeExpression CreateUpdateValue(SimulationCodeTypes cgenv);
        }
    }


    /// <summary>
    /// Represents the Erlang random function.
    /// </summary>
    public class ErlangCodeGen : CodeGenBase
    {
        /// <summary>
        /// Return a call.
        /// </summary>
        public static CodeExpression BuildErlangExpression(SimulationCodeTypes cgenv, DataUnit p,
                                             Expression c2,
                                             Expression c1)
        {
            // The three Build variants differ only in which IndexedFieldGenerator accessor they
            // call. `c2` becomes the rule's shape and `c1` its scale.
            return IndexedFieldGenerator.GetPrimaryValueExpression(cgenv, p, new ErlangNextRule(p, c2, c1));
        }

        /// <summary>
        /// Return a call.
        /// </summary>
        public static CodeExpression BuildErlangCheckedExpression(SimulationCodeTypes cgenv, DataUnit p, Expression c2, Expression c1)
        {
            // Same rule as BuildErlangExpression, read through the secondary accessor.
            return IndexedFieldGenerator.GetSecondaryValueExpression(cgenv, p, new ErlangNextRule(p, c2, c1));
        }

        /// <summary>
        /// Return a call.
        /// </summary>
        public static CodeExpression BuildErlangNegatedExpression(SimulationCodeTypes cgenv, DataUnit p, Expression c2, Expression c1)
        {
            // Same rule, read through the tertiary accessor.
            return IndexedFieldGenerator.GetTertiaryValueExpression(cgenv, p, new ErlangNextRule(p, c2, c1));
        }

        /// <summary>
        /// Return a call.
        /// </summary>
        public static CodeExpression BuildErlangSimple(SimulationCodeTypes cgenv, DataUnit p)
        {
            // Uses no ErlangNextRule; it only asks IndexedFieldGenerator for the unit's field
            // reference.
            return IndexedFieldGenerator.GetIndexlessFieldReference(cgenv, p);
        }

        /// <summary>
        /// Return a call.
        /// </summary>
        public static CodeExpression BuildErlangIndexed(SimulationCodeTypes cgenv, CodeExpression[] arguments, DataUnit p)
        {
            // Indexed counterpart of BuildErlangSimple, passing the caller's arguments through.
            return IndexedFieldGenerator.GetIndexedFieldReference(cgenv, arguments, p);
        }

        /// <summary>
        /// Declare a variable.
        /// </summary>
        public static void AddErlangMembers(CodeTypeMemberCollection members, SimulationCodeTypes cgenv, CodeGenOptions info,
                               DataUnit expr, Expression shape, Expression scale)
        {
            // A new rule is built for each call. It holds only the unit, shape and scale, so
            // separate instances for the same inputs render the same code.
            IndexedFieldGenerator.AddGeneratedField(members, cgenv, info, expr, new ErlangNextRule(expr, shape, scale));
        }

        /// <summary>
        /// Declare the variable initialization code.
        /// </summary>
        public static void AddErlangStatements(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                             DataUnit p, Expression shape, Expression scale)
        {
            // The initialization statement is built from a fresh rule with the same inputs.
            IndexedFieldGenerator.AddFieldAssignment(statements, cgenv, info, p, new ErlangNextRule(p, shape, scale));
        }

        /// <summary>
        /// Declare the variable update code.
        /// </summary>
        public static void AddErlangStatementsAt(CodeStatementCollection statements, SimulationCodeTypes cgenv,
                             CodeGenOptions info, int index, DataUnit p, 
                             Expression shape, Expression scale)
        {
            // The stage `index` is passed through, and the rule supplies the value written.
            IndexedFieldGenerator.AddFieldAssignmentAtZero(statements, cgenv, info, index, p, new ErlangNextRule(p, shape, scale));
        }

        /// <summary>
        /// Perform the backward reference computation.
        /// </summary>
        public static void AddErlangUpdate(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                             DataUnit expr, Expression shape, Expression scale)
        {
            // No rule is built; IndexedFieldGenerator.AddUnsupportedStatement receives only the
            // unit.
            IndexedFieldGenerator.AddUnsupportedStatement(statements, cgenv, info, expr);
        }

        /// <summary>
        /// Perform the backward reference computation.
        /// </summary>
        public static void AddErlangAssign(CodeStatementCollection statements, SimulationCodeTypes cgenv, CodeGenOptions info,
                             DataUnit expr, Expression shape, Expression scale)
        {
            // No rule is built; the update statement is left to
            // IndexedFieldGenerator.AddFieldUpdate.
            IndexedFieldGenerator.AddFieldUpdate(statements, cgenv, info, expr);
        }
        
        /// <summary>
        /// Draws the next value from the Erlang generator.
        /// </summary>
        public class ErlangNextRule : IndexedFieldGenerator.IndexedFieldSource
        {
            /// <summary>
            /// The unit whose id names the "gen{id}" field and whose layer decides indexing.
            /// </summary>
            private DataUnit unit;
            private Expression shape;
            private Expression scale;

            public ErlangNextRule(DataUnit unit, Expression shape, Expression scale)
            {
                this.unit = unit;
                this.shape = shape;
                this.scale = scale;
            }

            /// <summary>
            /// Return the generator type.
            /// </summary>
            public override CodeTypeReference GetDeclaredType()
            {
                // The field's type is the library's ErlangGenerator.
                return new CodeTypeReference(typeof(RenreNex.Lang.Simulations.Generators.ErlangGenerator));
            }

            /// <summary>
            /// Return the generator creation expression.
            /// </summary>
            public override CodeExpression GetInitialValue()
            {
                // "run0" must be a parameter or variable in scope wherever this creation
                // expression ends up, since it is referenced by name only.
                var run0 = new CodeArgumentReferenceExpression("run0");
                return new CodeObjectCreateExpression(typeof(RenreNex.Lang.Simulations.Generators.ErlangGenerator), run0);
            }

            /// <summary>
            /// Return the expression.
            /// </summary>
            public override CodeExpression BuildValue(SimulationCodeTypes cgenv)
            {
                // Renders `this.gen{id}.Next(shape, scale)`. For id 12 and no layer this is
                // `this.gen12.Next(s, c)`. With a layer, the field and both arguments are indexed
                // with the layer's parameters.
                var arrayNode = unit.GetContext().GetLayer();
                var next = arrayNode != null ? arrayNode.Parameters() : null;
                CodeExpression refExpr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
                if (arrayNode != null)
                    refExpr = arrayNode.RenderWithArgs(cgenv, next, refExpr);

                // The shape uses Render5 while the scale below uses RenderNegated; both
                // expressions must implement IRoundOperator.
                var shapeExpr = arrayNode != null
                            ? ((IRoundOperator)shape.CreateIndexedExpression(cgenv, next)).Render5(cgenv)
                            : ((IRoundOperator)shape.CreateExpression(cgenv)).Render5(cgenv);
                var scaleExpr = arrayNode != null
                           ? ((IRoundOperator)scale.CreateIndexedExpression(cgenv, next)).RenderNegated(cgenv)
                           : ((IRoundOperator)scale.CreateExpression(cgenv)).RenderNegated(cgenv);

                return new CodeMethodInvokeExpression(refExpr, "Next", shapeExpr, scaleExpr);
            }
        }
    }
  }
