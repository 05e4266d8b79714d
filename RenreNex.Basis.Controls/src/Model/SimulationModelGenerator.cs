namespace Model;

using System;
using System.CodeDom;
using App.Expressions;
using CacheMetricExpressions;
using ComputeNodes;
using ModelGraph;
using RenreNex.Lang.Simulations.Parameters;

/// <summary>
/// Represents a factory of C# simulation models.
/// </summary>
public partial class SimulationModelGenerator
{
    // Represents a suffix counter.
    private static long suffixCounter;

    /// <summary>
    /// Creates and returns a new C# code type definition like for a simulation model.
    /// </summary>
    /// <param name="slot">The model domain.</param>
    /// <param name="config">The code types.</param>
    public static CodeTypeDeclaration GenerateModel(App.Expressions.Domain slot, SimulationCodeTypes config)
    {
        // The static counter gives each unnamed model a distinct class name, for example "Model1"
        // then "Model2". The pre-increment means the first name ends in 1, not 0. The increment is
        // not atomic, so concurrent callers could receive the same name.
        return GenerateModel(slot, config, "Model" + ++suffixCounter);
    }

    /// <summary>
    /// Creates and returns a new C# code type definition like for a simulation model.
    /// </summary>
    /// <param name="slot">The model domain.</param>
    /// <param name="config">The code types.</param>
    /// <param name="name">The class name.</param>
    public static CodeTypeDeclaration GenerateModel(App.Expressions.Domain slot, SimulationCodeTypes config, string name)
    {
        // The parameter list is gathered before the type is built, because the field initializer
        // generated below embeds every collected parameter.
        var parameters = BuildParameterList(slot);
        var ret = new CodeTypeDeclaration();
        ret.Name = name;
        // The generated Parameters, Simulate and Dispose members are emitted as overrides of
        // SimulationModel's abstract members.
        ret.BaseTypes.Add(new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationModel)));
        ret.Members.Add(CreateParametersProperty());
        ret.Members.Add(CreateParameters(config, parameters));
        ret.Members.Add(CreateSimulateProperty());
        // The Euler and Runge-Kutta iterator classes are referenced by this class name plus a
        // process-name suffix. Those classes must be generated elsewhere under exactly the same
        // name.
        ret.Members.Add(CreateSimulateMethod(name));
        ret.Members.Add(CreateDisposeMethod());
        return ret;
    }

    /// <summary>
    /// Creates a code type member that represents the Dispose method.
    /// </summary>
    private static CodeTypeMember CreateDisposeMethod()
    {
        var method = new CodeMemberMethod();
        method.Name = "Dispose";
        // The override has an empty body, so disposing a generated model does nothing beyond
        // whatever the base class does.
        method.Attributes = MemberAttributes.Public | MemberAttributes.Override;
        return method;
    }

    /// <summary>
    /// Creates a code type member that represents the Simulate method.
    /// </summary>
    private static CodeTypeMember CreateSimulateProperty()
    {
        var param0 = new CodeParameterDeclarationExpression();
        param0.Name = "run0";
        param0.Type = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationRun));
        var method = new CodeMemberMethod();
        method.Name = "Simulate";
        method.ReturnType = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationIterator));
        method.Attributes = MemberAttributes.Public | MemberAttributes.Override;
        method.Parameters.Add(param0);
        // This overload forwards to the two-argument Simulate, passing the model's own
        // "parameters" field. The argument name "run0" must match the parameter declared above.
        var setterInvoke = new CodeMethodInvokeExpression(
            new CodeThisReferenceExpression(),
            "Simulate",
            new CodeArgumentReferenceExpression("run0"),
            new CodeFieldReferenceExpression(
                new CodeThisReferenceExpression(),
                "parameters"));
        method.Statements.Add(new CodeMethodReturnStatement(setterInvoke));
        return method;
    }

    /// <summary>
    /// Creates a code type member that represents the Simulate method.
    /// </summary>
    /// <param name="name">The class name.</param>
    private static CodeTypeMember CreateSimulateMethod(string name)
    {
        var param0 = new CodeParameterDeclarationExpression();
        var param1 = new CodeParameterDeclarationExpression();
        param0.Name = "run0";
        param1.Name = "pars";
        param0.Type = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationRun));
        param1.Type = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationParameterCollection));
        var method = new CodeMemberMethod();
        method.Name = "Simulate";
        method.ReturnType = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationIterator));
        method.Attributes = MemberAttributes.Public | MemberAttributes.Override;
        method.Parameters.Add(param0);
        method.Parameters.Add(param1);
        // An empty snippet statement is added before the method-selection chain.
        method.Statements.Add(new CodeSnippetStatement());
        method.Statements.Add(
            CreateSimulateMethodIfsSwitch(name));
        return method;
    }

    /// <summary>
    /// Creates an if statement that switches over the simulation methods.
    /// </summary>
    /// <param name="name">The class name.</param>
    private static CodeStatement CreateSimulateMethodIfsSwitch(string name)
    {
        var ifs = new CodeConditionStatement();
        var ifs2 = new CodeConditionStatement();
        var ifs3 = new CodeConditionStatement();
        // The chain compares run0.Context.Method against Euler, then RungeKutta2, then
        // RungeKutta4. The first match returns a new iterator of the matching generated class.
        var exp = new CodePropertyReferenceExpression(
            new CodePropertyReferenceExpression(
                new CodeArgumentReferenceExpression("run0"),
                "Context"),
            "Method");
        var exp0 = new CodeTypeReferenceExpression(typeof(RenreNex.Lang.Simulations.SimulationMethod));
        var exp1 = new CodeFieldReferenceExpression(exp0, "Euler");
        var exp2 = new CodeFieldReferenceExpression(exp0, "RungeKutta2");
        var exp3 = new CodeFieldReferenceExpression(exp0, "RungeKutta4");
        ifs.Condition = new CodeBinaryOperatorExpression(exp, CodeBinaryOperatorType.IdentityEquality, exp1);
        ifs2.Condition = new CodeBinaryOperatorExpression(exp, CodeBinaryOperatorType.IdentityEquality, exp2);
        ifs3.Condition = new CodeBinaryOperatorExpression(exp, CodeBinaryOperatorType.IdentityEquality, exp3);
        ifs.TrueStatements.Add(CreateReturnSimulateMethod(name));
        ifs.FalseStatements.Add(ifs2);
        ifs2.TrueStatements.Add(CreateReturnSimulateMethodWithRungeKutta2(name));
        ifs2.FalseStatements.Add(ifs3);
        ifs3.TrueStatements.Add(CreateReturnSimulateMethodWithRungeKutta4(name));
        // Any other method value reaches the final else, which throws ArgumentException, so adding
        // a new method to the enum needs a new branch here.
        ifs3.FalseStatements.Add(CreateThrowException());
        return ifs;
    }

    /// <summary>
    /// Add parameters.
    /// </summary>
    /// <param name="config">The code types.</param>
    /// <param name="pars">The parameters to add.</param>
    /// <param name="exps">The expressions to populate with a definition of the parameters.</param>
    private static void AddParameters(SimulationCodeTypes config, ParameterSet pars, CodeExpressionCollection exps)
    {
        foreach (ValuePair par in pars)
        {
            var slot = par.First();
            var p = par.Second();
            Type typ;
            System.CodeDom.CodeExpression exp;
            // The parameter's style decides both the wrapper class and the rendering call:
            // booleans, integers and doubles each use a different Render variant. The order of
            // these checks matters only if a style could report more than one kind.
            if (p.GetStyle().IsOption4())
            {
                typ = typeof(BooleanParameter);
                exp = GetUnboxedValue(config, slot).RenderAlt(config);
            }
            else if (p.GetStyle().IsOption3())
            {
                typ = typeof(IntegerParameter);
                exp = GetUnboxedValue(config, slot).RenderNegated(config);
            }
            else if (p.GetStyle().IsOption2())
            {
                typ = typeof(DoubleParameter);
                exp = GetUnboxedValue(config, slot).Render5(config);
            }
            else
            {
                // never expected
                throw new System.InvalidOperationException();
            }
            // Each parameter becomes new XxxParameter(id, label, value). The id and label are
            // emitted as literals taken from p, while the value is rendered from the first element
            // of the pair.
            exps.Add(new CodeObjectCreateExpression(typ,
                                                    new CodePrimitiveExpression(p.GetId()),
                                                    new CodePrimitiveExpression(p.Label()),
                                                    exp));
        }
    }

    /// <summary>
    /// Gets an unboxed value.
    /// </summary>
    /// <param name="config">The code types.</param>
    /// <param name="slot">The data unit.</param>
    private static IRoundOperator GetUnboxedValue(SimulationCodeTypes config, DataUnit slot)
    {
        // The parameter's default is rendered in the model class, where the iterator's backing
        // fields do not exist, so an emitter gives its defining expression (CreateTarget) rather
        // than the field read its CreateExpression gives an active unit. An init unit's value (a
        // binding wrapper) renders its expression already. The emitted result must implement
        // IRoundOperator, otherwise an InvalidCastException is thrown.
        var value = slot.GetValue();
        if (value is IExpressionEmitter emitter)
        {
            return (IRoundOperator) emitter.CreateTarget(config);
        }
        return (IRoundOperator) value.CreateExpression(config);
    }

    /// <summary>
    /// Creates a return statement for the Simulate method.
    /// </summary>
    /// <param name="name">The class name.</param>
    private static CodeStatement CreateReturnSimulateMethod(string name)
    {
        var exp1 = new CodeArgumentReferenceExpression("run0");
        var exp2 = new CodeArgumentReferenceExpression("pars");
        // For example, a class named "Model3" combined with the Euler suffix gives the name of the
        // iterator class that is instantiated with (run0, pars).
        var exp = name + SimulationIteratorGenerator.GetProcessName(CodeGenOptions.Euler);
        var stat = new CodeMethodReturnStatement(
            new CodeObjectCreateExpression(
                exp,
                exp1, exp2));
        return stat;
    }

    /// <summary>
    /// Creates a return statement for the Simulate method.
    /// </summary>
    /// <param name="name">The class name.</param>
    private static CodeStatement CreateReturnSimulateMethodWithRungeKutta2(string name)
    {
        var exp1 = new CodeArgumentReferenceExpression("run0");
        var exp2 = new CodeArgumentReferenceExpression("pars");
        var exp = name + SimulationIteratorGenerator.GetProcessName(CodeGenOptions.RungeKutta2);
        var stat = new CodeMethodReturnStatement(
            new CodeObjectCreateExpression(
                exp,
                exp1, exp2));
        return stat;
    }

    /// <summary>
    /// Creates a return statement for the Simulate method.
    /// </summary>
    /// <param name="name">The class name.</param>
    private static CodeStatement CreateReturnSimulateMethodWithRungeKutta4(string name)
    {
        var exp1 = new CodeArgumentReferenceExpression("run0");
        var exp2 = new CodeArgumentReferenceExpression("pars");
        var exp = name + SimulationIteratorGenerator.GetProcessName(CodeGenOptions.RungeKutta4);
        var stat = new CodeMethodReturnStatement(
            new CodeObjectCreateExpression(
                exp,
                exp1, exp2));
        return stat;
    }

    /// <summary>
    /// Creates a statement that throws a new CLR exception.
    /// </summary>
    private static CodeStatement CreateThrowException()
    {
        var exp = new CodeObjectCreateExpression(
            typeof(System.ArgumentException));
        var stat = new CodeThrowExceptionStatement(exp);
        return stat;
    }
}
