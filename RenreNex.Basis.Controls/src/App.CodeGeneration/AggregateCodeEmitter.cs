/*
 * Builds CodeDOM statements that fold a set of argument expressions into one aggregate value and
 * store it in an instance field named after the data unit. Value0 folds with Math.Min, Value1 with
 * Math.Max, Value2 and Value3 add, and Value4 multiplies; Value2 then divides the total by a
 * count. AddFieldMember declares the field, and the public emit methods all route through
 * EmitCore. When the context has a layer, that layer resolves the field type, supplies extra index
 * parameters, renders the field reference and wraps the emitted statements in its own block. An
 * ArrayValueType mask accumulates one argument inside a block from its HasMarked part; any other
 * mask folds all arguments into a single expression.
 */
namespace App.CodeGeneration;

using System.CodeDom;
using CacheHoldingMetrics;
using global::Core;
using global::ModelGraph;
using CodeDomAdapters;
using App.Expressions;

using System.Diagnostics;

/// <summary>
/// Generates the code of a value that aggregates its arguments.
/// </summary>
public class AggregateCodeEmitter : CodeDomBuilder
{
    /// <summary>
    /// Adds the instance field code to the specified class.    
    /// </summary>
    public static void AddFieldMember(CodeTypeMemberCollection members, SimulationCodeTypes generator, CodeGenOptions model, DataUnit context)
    {
        // The layer may be null; when present it can replace the mapped field type, so the
        // declared field agrees with how the layer renders it in EmitCore.
        IExpressionNode cg = context.GetContext().GetLayer();
        CodeTypeReference type1 = generator.MapTypeArgument(CodeDomBuilder.GetVariableTypeReference(context));
        if (cg != null) type1 = cg.ResolveType(type1);
        CodeMemberField x0Field = new CodeMemberField(type1, CodeDomBuilder.GetVariableName(context));
        members.Add(x0Field);
    }

    /// <summary>
    /// Generate the code that corresponds to the aggregate.
    /// </summary>
    public static void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes generator, CodeGenOptions model, DataUnit context, Stage kind, Expression[] args, TypeMask mt)
    {
        IExpressionNode cg = context.GetContext().GetLayer();
        if (cg != null)
        {
            // The aggregate is emitted into the block returned by Declare, and only that block's
            // Statements() are appended, so the generated code stays inside the layer's
            // declaration. Passing true makes EmitCore use CreateAssignment.
            StatementBlock cgr = cg.Declare(generator, CodeDomBuilder.CreateVariableFieldExpression(context), generator.MapTypeArgument(CodeDomBuilder.GetVariableTypeReference(context)));
            EmitCore(cgr.StatementCollection(), generator, model, context, kind, args, mt, true);
            statements.AddRange(cgr.Statements());
        }
        else
        {
            EmitCore(statements, generator, model, context, kind, args, mt, true);
        }
    }

    /// <summary>
    /// Generate the code that corresponds to the aggregate at the specified index.
    /// </summary>
    public static void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes generator, CodeGenOptions model, int index, DataUnit context, Stage kind, Expression[] args, TypeMask mt)
    {
        // Index 0 always emits; any other index emits only when the style does not report
        // IsOption5. For example, index 2 with IsOption5 true adds nothing, while index 0 with the
        // same style still emits.
        if (index == 0 || !context.GetStyle().IsOption5())
        {
            IExpressionNode cg = context.GetContext().GetLayer();
            if (cg != null)
            {
                // Unlike EmitStatements, the layer block comes from DeclareAll, which is given
                // only the generator and not the field or its type.
                StatementBlock cgr = cg.DeclareAll(generator);
                EmitCore(cgr.StatementCollection(), generator, model, context, kind, args, mt, false);
                statements.AddRange(cgr.Statements());
            }
            else
            {
                EmitCore(statements, generator, model, context, kind, args, mt, false);
            }
        }
    }

    /// <summary>
    /// Generate the initial code that corresponds to the aggregate.
    /// </summary>
    public static void EmitInitialStatements(CodeStatementCollection statements, SimulationCodeTypes generator, CodeGenOptions model, DataUnit context, Stage kind, Expression[] args, TypeMask mt)
    {
        // Index 0 satisfies the first test in EmitStatementsAt, so the initial code is emitted
        // whatever the style reports.
        EmitStatementsAt(statements, generator, model, 0, context, kind, args, mt);
    }

    /// <summary>
    /// Generate the code that assigns the instance field.
    /// </summary>
    public static void EmitThisFieldStatements(CodeStatementCollection statements, SimulationCodeTypes generator, CodeGenOptions model, DataUnit context, Stage kind, Expression[] args, TypeMask mt)
    {
        IExpressionNode cg = context.GetContext().GetLayer();
        // Without a layer this method adds no statements; with one, the layer's Assign builds the
        // statements that target this.field.
        if (cg != null)
        {
            CodeExpression x0Field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), CodeDomBuilder.GetVariableName(context));
            statements.AddRange(cg.Assign(generator, x0Field));
        }
    }

    /// <summary>
    /// The flag chooses CreateAssignment (true) or CreateAssignmentValue (false) for assignments
    /// made directly to the field. The accumulation step inside the array block always uses
    /// CreateAssignmentValue.
    /// </summary>
    private static void EmitCore(CodeStatementCollection statements, SimulationCodeTypes generator, CodeGenOptions model, DataUnit context, Stage kind, Expression[] args, TypeMask mt, bool statementFlag)
    {
        IExpressionNode cg = context.GetContext().GetLayer();
        // extraArgs stays null without a layer and is read only on the paths guarded by cg !=
        // null.
        CodeExpression[] extraArgs = (cg != null) ? cg.Parameters() : null;
        CodeExpression x0Field = new System.CodeDom.CodeFieldReferenceExpression(new CodeThisReferenceExpression(), CodeDomBuilder.GetVariableName(context));
        if (cg != null) x0Field = cg.RenderWithArgs(generator, extraArgs, x0Field);
        // This mask from the style drives GenerateValueByKind on every argument and, through
        // HasSized, whether the starting values are int or double constants.
        TypeMask valueType = context.GetStyle().Options();

        if (mt is ArrayValueType)
        {
            // The array path handles exactly one argument, the array itself; any other count fails
            // this assertion.
            Trace.Assert(args.Length == 1, "args.Length == 1");
            StatementBlock equationExprGenerator = ((ArrayValueType)mt).HasMarked().DefineAll(generator);
            ICodeGenerator arg = (cg != null) ?
                args[0].CreateIndexedExpression(generator, extraArgs) :
                args[0].CreateExpression(generator);
            // The argument expression must implement IIndexBinder, or this cast throws
            // InvalidCastException. It is bound to the expressions of the block built just above.
            arg = ((IIndexBinder)arg).BindArguments(generator, equationExprGenerator.Expressions());
            CodeExpression typedArg = CodeDomBuilder.GenerateValueByKind(generator, arg, valueType);
            // Each element is combined with the field's current value, so the field serves as the
            // running accumulator.
            CodeExpression x0FieldAssignedExpr = Combine(kind, generator.MapExpression(x0Field), typedArg);
            equationExprGenerator.StatementCollection().Add(generator.CreateAssignmentValue(x0Field, x0FieldAssignedExpr));
                
            // The starting value is assigned before the block's statements, so the first combine
            // sees the identity. For Value0 that is +infinity, and Math.Min returns the first
            // element.
            if (statementFlag)
            {
                statements.Add(generator.CreateAssignment(x0Field, InitialValue(kind, valueType)));
                statements.AddRange(equationExprGenerator.Statements());
            }
            else
            {
                statements.Add(generator.CreateAssignmentValue(x0Field, InitialValue(kind, valueType)));
                statements.AddRange(equationExprGenerator.Statements());
            }
                
            // For Value2 the accumulated total is divided by the term that HasMarked renders,
            // after the block has finished.
            if (kind == Stage.Value2) {
                if (statementFlag) {
                    statements.Add(generator.CreateAssignment(x0Field, Divide(generator.MapExpression(x0Field), ((ArrayValueType)mt).HasMarked().RenderTerm(generator))));
                } else {
                    statements.Add(generator.CreateAssignmentValue(x0Field, Divide(generator.MapExpression(x0Field), ((ArrayValueType)mt).HasMarked().RenderTerm(generator))));
                }
            }
        }
        else
        {
            // Both overloads of CombineArguments fold left to right. With a layer, each argument
            // is built through CreateIndexedExpression using the layer's parameters.
            CodeExpression x0FieldAssignedExpr = (cg != null) ?
                CombineArguments(generator, extraArgs, kind, args, valueType) :
                CombineArguments(generator, kind, args, valueType);
            // Value2 divides the folded total by the argument count. For args a, b, c this gives
            // ((a + b) + c) / (double)3.
            if (kind == Stage.Value2) {
                x0FieldAssignedExpr = DivideByCount(x0FieldAssignedExpr, args.Length);
            }
            if (statementFlag)
            {
                statements.Add(generator.CreateAssignment(x0Field, x0FieldAssignedExpr));
            }
            else
            {
                statements.Add(generator.CreateAssignmentValue(x0Field, x0FieldAssignedExpr));
            }
        }
    }

    /// <summary>
    /// Left fold: for args a, b, c under Value1 the result is Math.Max(Math.Max(a, b), c). With a
    /// single argument it returns just the converted value. An empty array makes args[0] throw
    /// IndexOutOfRangeException.
    /// </summary>
    private static CodeExpression CombineArguments(SimulationCodeTypes generator, Stage kind, Expression[] args, TypeMask mt)
    {
        if (args.Length == 1)
        {
            return CodeDomBuilder.GenerateValueByKind(generator, args[0].CreateExpression(generator), mt);
        }
        else
        {
            CodeExpression x = CodeDomBuilder.GenerateValueByKind(generator, args[0].CreateExpression(generator), mt);
            for (int i = 1; i < args.Length; i++)
            {
                x = Combine(kind, x, CodeDomBuilder.GenerateValueByKind(generator, args[i].CreateExpression(generator), mt));
            }
            return x;
        }
    }

    /// <summary>
    /// Matches the overload above, except each argument is built with CreateIndexedExpression and
    /// the layer's extra arguments.
    /// </summary>
    private static CodeExpression CombineArguments(SimulationCodeTypes generator, CodeExpression[] extraArgs, Stage kind, Expression[] args, TypeMask mt)
    {
        if (args.Length == 1)
        {
            return CodeDomBuilder.GenerateValueByKind(generator, args[0].CreateIndexedExpression(generator, extraArgs), mt);
        }
        else
        {
            CodeExpression x = CodeDomBuilder.GenerateValueByKind(generator, args[0].CreateIndexedExpression(generator, extraArgs), mt);
            for (int i = 1; i < args.Length; i++)
            {
                x = Combine(kind, x, CodeDomBuilder.GenerateValueByKind(generator, args[i].CreateIndexedExpression(generator, extraArgs), mt));
            }
            return x;
        }
    }

    private static CodeExpression DivideByCount(CodeExpression codeExpr1, int numOfArgs)
    {
        // One argument gives the expression unchanged, so no division is emitted. For example, 4
        // arguments give expr / (double)4.
        return (numOfArgs == 1) ? codeExpr1 : Divide(codeExpr1, new CodePrimitiveExpression(numOfArgs));
    }

    private static CodeExpression Divide(CodeExpression codeExpr1, CodeExpression codeExpr2)
    {
        // Casting the divisor to double stops the generated code from doing integer division. An
        // int total of 7 over 2 yields 3.5, not 3.
        var convCodeExpr2 = new CodeCastExpression(typeof(double), codeExpr2);
        return new CodeBinaryOperatorExpression(codeExpr1, CodeBinaryOperatorType.Divide, convCodeExpr2);
    }

    /// <summary>
    /// Value2 and Value3 emit the same addition; only the later division that EmitCore adds for
    /// Value2 sets them apart. A Stage outside Value0–Value4 throws InvalidOperationException.
    /// </summary>
    private static CodeExpression Combine(Stage kind, CodeExpression codeExpr1, CodeExpression codeExpr2)
    {
        switch (kind)
        {
            case Stage.Value0:
                return new CodeMethodInvokeExpression(
                    new CodeTypeReferenceExpression(typeof (System.Math)),
                    "Min",
                    codeExpr1,
                    codeExpr2);
            case Stage.Value1:
                return new CodeMethodInvokeExpression(
                    new CodeTypeReferenceExpression(typeof (System.Math)),
                    "Max",
                    codeExpr1,
                    codeExpr2);
            case Stage.Value2:
                return new CodeBinaryOperatorExpression(codeExpr1, CodeBinaryOperatorType.Add, codeExpr2);
            case Stage.Value3:
                return new CodeBinaryOperatorExpression(codeExpr1, CodeBinaryOperatorType.Add, codeExpr2);
            case Stage.Value4:
                return new CodeBinaryOperatorExpression(codeExpr1, CodeBinaryOperatorType.Multiply, codeExpr2);
            default:
                throw new System.InvalidOperationException();
        }
    }

    /// <summary>
    /// Returns the identity for each combine, so the first element passes through unchanged:
    /// +infinity or int.MaxValue for Min, -infinity or int.MinValue for Max, 0 for the sums and 1
    /// for the product. HasSized selects the int constants; otherwise the double forms are used.
    /// </summary>
    private static CodeExpression InitialValue(Stage kind, TypeMask mt)
    {
        switch (kind)
        {
            case Stage.Value0:
                if (!mt.HasSized()) {
                    return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(double)), "PositiveInfinity");
                } else {
                    return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(int)), "MaxValue");
                }
            case Stage.Value1:
                if (!mt.HasSized()) {
                    return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(double)), "NegativeInfinity");
                } else {
                    return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(int)), "MinValue");
                }
            case Stage.Value2:
                if (!mt.HasSized()) {
                    return new CodePrimitiveExpression(0.0d);
                } else {
                    return new CodePrimitiveExpression(0);
                }
            case Stage.Value3:
                if (!mt.HasSized()) {
                    return new CodePrimitiveExpression(0.0d);
                } else {
                    return new CodePrimitiveExpression(0);
                }
            case Stage.Value4:
                if (!mt.HasSized()) {
                    return new CodePrimitiveExpression(1.0d);
                } else {
                    return new CodePrimitiveExpression(1);
                }
            default:
                throw new System.InvalidOperationException();
        }
    }
}
