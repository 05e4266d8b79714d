using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using Expressions;
using App.Expressions;
using App.Evaluation;
using App.Generators;
using App.CodeGeneration;
using App.Facility;
using App.Blocks;
using CacheHoldingMetrics;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation {
  #region CreateLinkChain

  /// <summary>
  /// Represents a directive that creates a chain of links.
  /// </summary>
  public class LinkChainSpec : ComputeNodeBase {

    private DataUnit model;
    private Option queueStrategy;

    /// <summary>
    /// Creates a new instance of the directive that creates a chain of links.
    /// </summary>
    /// <param name="model">the parent model component</param>
    /// <param name="queueStrategy">the strategy to deal with the queue of passivated links</param>
    protected LinkChainSpec(DataUnit model, Option queueStrategy)
    {
      this.model = model;
      this.queueStrategy = queueStrategy;
    }

    /// <summary>
    /// Returns a new direitive that creates a chain of links.
    /// </summary>
    /// <param name="queueStrategy">the strategy to deal with the queue of passivated links</param>
    public LinkChainSpec(Option queueStrategy)
    {
      // model stays null until Append or Prepend builds a bound copy. The emission methods pass it
      // on unchecked, so an unbound instance hands null to QueueCodeBuilder.
      model = null;
      this.queueStrategy = queueStrategy;
    }

    /// <summary>
    /// Realizes the protocol for the directive by applying it to the specified first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Append(DataUnit aModel)
    {
      // This returns a new directive bound to aModel and leaves the current instance unchanged.
      // Append and Prepend are identical for this directive.
      return new LinkChainSpec(aModel, queueStrategy);
    }

    /// <summary>
    /// Realizes the protocol for the directive in the form of first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Prepend(DataUnit aModel)
    {
      return new LinkChainSpec(aModel, queueStrategy);
    }

    /// <summary>
    /// Returns the type of expression constructed by the directive.
    /// </summary>
    public override Marker ToDescriptor()
    {
      // The directive takes no arguments, so there is nothing to check and the type is fixed.
      // ToReference must return the same marker.
      return new Marker(TypeMask.CachedOptional);
    }

    /// <summary>
    /// Returns the type of expression constructed by the directive. It returns the type "composite". 
    /// Therefore, you cannot use the directive, for example, with functions 
    /// such as "Normal Distribution" or "Exponential Distribution", which 
    /// expect a "scalar" in the arguments.
    /// </summary>
    public override Marker ToReference()
    {
      // No error path exists here, because the type does not depend on any argument.
      return new Marker(TypeMask.CachedOptional);
    }

    /// <summary>
    /// Translates the directive constructing an expression in its right side.
    /// </summary>
    /// <param name="value">the result of translation, i.e. the target expression</param>
    public override string Translate(string value)
    {
      // Each of the four Option values maps to one queue discipline. These cases must match the
      // ones in ToString, so a new Option value needs an entry in both switches. Without one, both
      // methods throw for it.
      switch (queueStrategy)
      {
        case Option.Value0:
          return "TranslationOptionModule.CreateLinkChainFIFO()";
        case Option.Value1:
          return "TranslationOptionModule.CreateLinkChainLIFO()";
        case Option.Value2:
          return "TranslationOptionModule.CreateLinkChainSIRO()";
        case Option.Value3:
          return "TranslationOptionModule.CreateLinkChainByPriorities()";
      }
      // Reached only for an Option value outside the four cases above.
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Generates an expression in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    public override ICodeGenerator CreateExpression(SimulationCodeTypes context)
    {
      return new LinkChainInvoker(this, context);
    }

    /// <summary>
    /// Generates the expression using the supplied child expressions in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="exprs">the child expressions for the code generation</param>
    public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes context, CodeExpression[] exprs) 
    {
      return new LinkChainInvoker(this, context, exprs);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="ns">the statements of the namespace</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitMember(CodeTypeMemberCollection ns, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      QueueCodeBuilder.AddField(ns, context, expr, model);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="definitions">the section called "definitions" of the experiment</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitStatements(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      // Only this emission step receives queueStrategy; the other steps depend on model alone. A
      // change to the discipline therefore affects only the definitions section.
      QueueCodeBuilder.AddQueuedInitialization(definitions, context, expr, model, queueStrategy);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'do' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    /// <param name="indentSize">the indentation size</param>
    public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr, int indentSize) 
    {
      QueueCodeBuilder.AddIndexed(statements, context, expr, indentSize, model);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      QueueCodeBuilder.AddInitialization(statements, context, expr, model);
    }

    /// <summary>
    /// Append the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      QueueCodeBuilder.AddNothing(statements, context, expr, model);
    }

    /// <summary>
    /// Returns the expression term for the directive.
    /// </summary>
    public override Expression GetStatements()
    {
      return new LinkChainCreateTerm(queueStrategy);
    }

    /// <summary>
    /// Provides a string representation of the computation.
    /// </summary>
    public override string ToString()
    {
      // This uses the same mapping as Translate, written in the directive's script notation
      // instead of the runtime call.
      switch (queueStrategy)
      {
        case Option.Value0:
          return "LinkChain.createFIFO()";
        case Option.Value1:
          return "LinkChain.createLIFO()";
        case Option.Value2:
          return "LinkChain.createSIRO()";
        case Option.Value3:
          return "LinkChain.createByPriorities()";
      }
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Represents an expression that constructs a plain object.
    /// </summary>
    protected class LinkChainInvoker : ILogOperator, ICodeGenerator 
    {
      private global::ModelGraph.DataUnit A;
      private CodeExpression[] args;

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      public LinkChainInvoker(LinkChainSpec component, SimulationCodeTypes context) 
      {
        // component.model is copied as is, so it may be null when the directive was never bound.
        this.A = component.model;
        args = null;
      }

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      /// <param name="exprs">the child expressions for the code generation</param>
      public LinkChainInvoker(LinkChainSpec component, SimulationCodeTypes context, CodeExpression[] exprs) 
      {
        this.A = component.model;
        args = exprs;
      }

      /// <summary>
      /// Generates an assignment statement for the supplied code generation context.
      /// </summary>
      /// <param name="context">the context used for the code generation</param>
      public virtual CodeExpression Render(SimulationCodeTypes context) 
      {
        // A null args marks the non-indexed form built by the two-argument constructor, which
        // yields a plain reference. CreateIndexedExpression called with a null array also takes
        // this branch.
        if (args == null)
        {
          return QueueCodeBuilder.BuildReference(context, this.A);
        }
        else
        {
          return QueueCodeBuilder.BuildCall(context, this.A, args);
        }        
      }
    }
  }

  #endregion CreateLinkChain

  #region CreateStorage

  /// <summary>
  /// Represents a directive that creates a storage.
  /// </summary>
  public class StorageSpec : ComputeNodeBase {

    private DataUnit model;
    private DataUnit capacity;

    /// <summary>
    /// Creates a new instance of the directive which create a storage according to the specified source model.
    /// </summary>
    /// <param name="model">the parent model component</param>
    /// <param name="capacity">the capacity expression of the storage</param>
    protected StorageSpec(DataUnit model, DataUnit capacity)
    {
      this.model = model;
      this.capacity = capacity;
    }

    /// <summary>
    /// Creates a new instance of the directive which create a storage according to the specified source model.
    /// </summary>
    /// <param name="capacity">the capacity expression of the storage</param>
    public StorageSpec(DataUnit capacity)
    {
      // model stays null here and is set only in the bound copies built by Append and Prepend.
      model = null;
      this.capacity = capacity;
    }

    /// <summary>
    /// Realizes the protocol for the directive by applying it to the specified first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Append(DataUnit aModel)
    {
      // Both Append and Prepend make this call with capacity on the inputs of aModel before
      // building the bound copy. Keep the two in step so that both forms of the directive treat
      // the capacity alike.
      aModel.GetInputs().AddUnit(capacity);
      return new StorageSpec(aModel, capacity);
    }

    /// <summary>
    /// Realizes the protocol for the directive in the form of first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Prepend(DataUnit aModel)
    {
      aModel.GetInputs().AddUnit(capacity);
      return new StorageSpec(aModel, capacity);
    }

    /// <summary>
    /// Returns the type of the expression constructed by directive.
    /// </summary>
    private TypeMask InferType(TypeMask m)
    {
      // This tests the same condition as CheckType, but it yields CounterDefaults.Error instead of
      // throwing. The two must stay identical.
      if (!TypeMask.IsOptional(m)) return CounterDefaults.Error;
      return TypeMask.Named;
    }

    /// <summary>
    /// Returns the type of the expression constructed by directive.
    /// </summary>
    private TypeMask CheckType(TypeMask m)
    {
      // The exception carries the capacity unit, so the message can point at it. A capacity whose
      // type is not optional never gets past this check.
      if (!TypeMask.IsOptional(m)) throw new InvalidUnitException(capacity, "Expected a scalar expression");
      return TypeMask.Named;
    }

    /// <summary>
    /// Returns the type of expression constructed by the directive.
    /// </summary>
    public override Marker ToDescriptor()
    {
      // On this path a capacity of the wrong type gives an error marker. ToReference throws for
      // the same input instead.
      return new Marker(InferType(capacity.GetStyle().Options()));
    }

    /// <summary>
    /// Returns the type of expression constructed by the directive. It returns type "scalar".
    /// </summary>
    public override Marker ToReference()
    {
      return new Marker(CheckType(capacity.GetStyle().Options()));
    }

    /// <summary>
    /// Translates the directive constructing an expression in its right side.
    /// </summary>
    /// <param name="value">the result of translation, i.e. the target expression</param>
    public override string Translate(string value)
    {
      // Braces are doubled for string.Format, so the script keeps single braces. For example,
      // capacity text "10" gives "simulation.Bind(10, function(c) {\n  return
      // TranslationOptionModule.CreateStorage(c);\n})". The value argument is used only to
      // evaluate the capacity.
      return string.Format("simulation.Bind({0}, function(c) {{\n  return TranslationOptionModule.CreateStorage(c);\n}})", capacity.Evaluate(value));
    }

    /// <summary>
    /// Generates an expression in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    public override ICodeGenerator CreateExpression(SimulationCodeTypes context)
    {
      return new StorageInvoker(this, context);
    }

    /// <summary>
    /// Generates the expression using the supplied child expressions in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="exprs">the child expressions for the code generation</param>
    public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes context, CodeExpression[] exprs) 
    {
      return new StorageInvoker(this, context, exprs);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="ns">the statements of the namespace</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitMember(CodeTypeMemberCollection ns, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      // Every emission step of the storage also receives capacity, while the transaction counter's
      // steps receive only model.
      DirectEntityEmitter.AddEntityField(ns, context, expr, model, capacity);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="definitions">the section called "definitions" of the experiment</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitStatements(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      DirectEntityEmitter.AddEntityStatements(definitions, context, expr, model, capacity);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'do' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    /// <param name="indentSize">the indentation size</param>
    public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr, int indentSize) 
    {
      DirectEntityEmitter.AddNoOpStatements(statements, context, expr, indentSize, model, capacity);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      DirectEntityEmitter.AddPlaceholderStatements(statements, context, expr, model, capacity);
    }

    /// <summary>
    /// Append the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      DirectEntityEmitter.AddFieldInitialization(statements, context, expr, model, capacity);
    }

    /// <summary>
    /// Returns the expression term for the directive.
    /// </summary>
    public override Expression GetStatements()
    {
      return new StorageCreator(new MapReference(capacity));
    }

    /// <summary>
    /// Provides a string representation of the computation.
    /// </summary>
    public override string ToString()
    {
      // The capacity prints through its own ToString, so this text follows whatever the capacity
      // prints.
      return "Storage.create(" + capacity + ")";
    }

    /// <summary>
    /// Represents an expression that constructs a plain object.
    /// </summary>
    protected class StorageInvoker : ValueWrapper, ICodeGenerator 
    {
      private global::ModelGraph.DataUnit A;
      private CodeExpression[] args;
      private IRoundOperator arg;

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      public StorageInvoker(StorageSpec component, SimulationCodeTypes context) 
      {
        this.A = component.model;
        args = null;
        // The cast runs at construction, inside CreateExpression. It fails with
        // InvalidCastException if the capacity's generated expression is not an IRoundOperator.
        this.arg = (IRoundOperator)component.capacity.GetValue().CreateExpression(context);
      }

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      /// <param name="exprs">the child expressions for the code generation</param>
      public StorageInvoker(StorageSpec component, SimulationCodeTypes context, CodeExpression[] exprs) 
      {
        this.A = component.model;
        args = exprs;
        // The child expressions are passed to the capacity as well, so an indexed storage gets an
        // indexed capacity expression.
        this.arg = (IRoundOperator)component.capacity.GetValue().CreateIndexedExpression(context, exprs);
      }

      /// <summary>
      /// Generates an assignment statement for the supplied code generation context.
      /// </summary>
      /// <param name="context">the context used for the code generation</param>
      public virtual CodeExpression GetBoxedExpression(SimulationCodeTypes context) 
      {
        // A null args means the non-indexed form, including an indexed call that passed a null
        // array. Any other array, even an empty one, selects the indexed reference.
        if (args == null)
        {
          return DirectEntityEmitter.CreateFieldReference(context, this.A);
        }
        else
        {
          return DirectEntityEmitter.CreateIndexedReference(context, this.A, args);
        }
      }
            
      /// <summary>
      /// Generates an assignment statement for the supplied code generation context.
      /// </summary>
      /// <param name="context">the context used for the code generation</param>
      public virtual CodeExpression GetBoxedIndex(SimulationCodeTypes context)
      {
        return arg.RenderNegated(context);
      }
    }
  }
    
  #endregion CreateStorage

  #region CreateTransactCounter

  /// <summary>
  /// Represents a directive that creates a transaction counter.
  /// </summary>
  public class TransactCounterSpec : ComputeNodeBase {

    private DataUnit model;

    /// <summary>
    /// Creates a new instance of the directive that creates a transaction counter.
    /// </summary>
    /// <param name="model">the parent model component</param>
    protected TransactCounterSpec(DataUnit model)
    {
      this.model = model;
    }

    /// <summary>
    /// Returns a new instance of the directive that creates a transaction counter.
    /// </summary>
    public TransactCounterSpec()
    {
      // This is the unbound form with a null model. Append and Prepend create the bound ones.
      model = null;
    }

    /// <summary>
    /// Realizes the directive protocol as a part of model by applying it to the specified source first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Append(DataUnit aModel)
    {
      return new TransactCounterSpec(aModel);
    }

    /// <summary>
    /// Realizes the directive protocol as the first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Prepend(DataUnit aModel)
    {
      return new TransactCounterSpec(aModel);
    }

    /// <summary>
    /// Returns the type of expression constructed by the directive.
    /// </summary>
    public override Marker ToDescriptor()
    {
      // The counter takes no arguments, so both markers are fixed and equal.
      return new Marker(TypeMask.Generic);
    }

    /// <summary>
    /// Returns the type of expression constructed by the directive. It returns the type "composite". 
    /// Therefore, you cannot use the directive, for example, with functions 
    /// such as "Normal Distribution" or "Exponential Distribution", which 
    /// expect a "scalar" in the arguments.
    /// </summary>
    public override Marker ToReference()
    {
      return new Marker(TypeMask.Generic);
    }

    /// <summary>
    /// Translates the directive constructing an expression in its right side.
    /// </summary>
    /// <param name="value">the result of translation, i.e. the target expression</param>
    public override string Translate(string value)
    {
      // The value argument is unused, because the call has no arguments to translate.
      return "TranslationOptionModule.CreateTransactCounter()";
    }

    /// <summary>
    /// Generates an expression in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    public override ICodeGenerator CreateExpression(SimulationCodeTypes context)
    {
      return new TransactCounterInvoker(this, context);
    }

    /// <summary>
    /// Generates the expression using the supplied child expressions in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="exprs">the child expressions for the code generation</param>
    public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes context, CodeExpression[] exprs) 
    {
      return new TransactCounterInvoker(this, context, exprs);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="ns">the statements of the namespace</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitMember(CodeTypeMemberCollection ns, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      NullaryEntityEmitter.AddEntityField(ns, context, expr, model);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="definitions">the section called "definitions" of the experiment</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitStatements(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      NullaryEntityEmitter.AddEntityStatements(definitions, context, expr, model);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'do' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    /// <param name="indentSize">the indentation size</param>
    public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr, int indentSize) 
    {
      NullaryEntityEmitter.AddNoOpStatements(statements, context, expr, indentSize, model);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      NullaryEntityEmitter.AddPlaceholderStatements(statements, context, expr, model);
    }

    /// <summary>
    /// Append the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
      NullaryEntityEmitter.AddFieldInitialization(statements, context, expr, model);
    }

    /// <summary>
    /// Returns the expression term for the directive.
    /// </summary>
    public override Expression GetStatements()
    {
      return new TransactCounterCreator();
    }

    /// <summary>
    /// Provides a string representation of the computation.
    /// </summary>
    public override string ToString()
    {
      return "TransactCounter.create()";
    }

    /// <summary>
    /// Represents an expression that constructs a plain object.
    /// </summary>
    protected class TransactCounterInvoker : CodeExpressionRef, ICodeGenerator 
    {
      private global::ModelGraph.DataUnit A;
      private CodeExpression[] args;

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      public TransactCounterInvoker(TransactCounterSpec component, SimulationCodeTypes context) 
      {
        this.A = component.model;
        args = null;
      }

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      /// <param name="exprs">the child expressions for the code generation</param>
      public TransactCounterInvoker(TransactCounterSpec component, SimulationCodeTypes context, CodeExpression[] exprs) 
      {
        this.A = component.model;
        args = exprs;
      }

      /// <summary>
      /// Generates an assignment statement for the supplied code generation context.
      /// </summary>
      /// <param name="context">the context used for the code generation</param>
      public virtual CodeExpression GetUncheckedExpression(SimulationCodeTypes context) 
      {
        // A null args selects the plain field reference, and any array selects the indexed one.
        // The same split is used by the other invokers in this file.
        if (args == null)
        {
          return NullaryEntityEmitter.CreateFieldReference(context, this.A);
        }
        else
        {
          return NullaryEntityEmitter.CreateIndexedReference(context, this.A, args);
        }
      }
    }
  }
  
  #endregion CreateTransactCounter

  #region DepartBlock

  /// <summary>
  /// Represents a directive that departs an input of transaction static block by sending it to the output immediately.
  /// </summary>
  public class DepartBlockSpec : ComputeNodeBase {

    private DataUnit model;
    private Expression inputLocation;
    private Expression outputLocation;

    /// <summary>
    /// Creates a new instance of the directive that departs an input of transaction static block by sending it to the output immediately.
    /// </summary>
    /// <param name="model">the parent model component</param>
    /// <param name="inputLocation">the location of input</param>
    /// <param name="outputLocation">the location of output</param>
    protected DepartBlockSpec(DataUnit model, Expression inputLocation, Expression outputLocation)
    {
      this.model = model;
      this.inputLocation = inputLocation;
      this.outputLocation = outputLocation;
    }

    /// <summary>
    /// Returns a new instance of the directive that departs an input of transaction static block by sending it to the output immediately.
    /// </summary>
    /// <param name="inputLocation">the location of input</param>
    /// <param name="outputLocation">the location of output</param>
    public DepartBlockSpec(Expression inputLocation, Expression outputLocation)
    {
      // This is the unbound form; GetStatements always returns a DepartBlock for it, because model
      // is null.
      model = null;
      this.inputLocation = inputLocation;
      this.outputLocation = outputLocation;
    }

    /// <summary>
    /// Realizes the directive protocol as a part of model by applying it to the specified source first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Append(DataUnit aModel)
    {
      return new App.Blocks.ExpressionBuilder().Append(aModel);
    }

    /// <summary>
    /// Realizes the directive protocol as the first-class model component.
    /// </summary>
    /// <param name="aModel">the parent model component</param>
    public override CodeGenerator Prepend(DataUnit aModel)
    {
      // The bound copy receives both locations rewritten through Gradient with aModel, not the
      // original expressions.
      return new DepartBlockSpec(aModel, inputLocation.Gradient(aModel), outputLocation.Gradient(aModel));
    }
    
    /// <summary>
    /// Returns the expression type for the directive.
    /// </summary>
    private TypeMask InferType(TypeMask x, TypeMask y)
    {
      // This yields CounterDefaults.Error instead of throwing, so the descriptor path can check
      // the type without an exception. CheckType applies the same rule but throws with a message
      // that names the location.
      if (!(TypeMask.IsBoxed(x) && TypeMask.IsOptional(y))) return CounterDefaults.Error;
      return TypeMask.TaggedFull;
    }

    /// <summary>
    /// Returns the expression type for the directive.
    /// </summary>
    private TypeMask CheckType(TypeMask x, TypeMask y)
    {
      // When both arguments are wrong, the input is reported because it is tested first. The
      // second throw is reached only after the input has passed, so it always names the output
      // location. Keep this condition identical to the one in InferType, or ToDescriptor and
      // ToReference will disagree about the same arguments.
      if (!(TypeMask.IsBoxed(x) && TypeMask.IsOptional(y)))
      {
        if (!TypeMask.IsBoxed(x)) throw new InvalidTermException(inputLocation, "Expected the first argument to be a queue");
        throw new InvalidTermException(outputLocation, "Expected the second argument to be an integer decrement");
      }
      return TypeMask.TaggedFull;
    }

    /// <summary>
    /// Returns the type of the expression built by the directive. It returns the error type when
    /// the input is not boxed or the output is not optional, and it never throws.
    /// </summary>
    public override Marker ToDescriptor()
    {
      return new Marker(InferType(inputLocation.Simplify().Options(), outputLocation.Simplify().Options()));
    }

    /// <summary>
    /// Returns the type of expression constructed by the directive. It returns type "scalar".
    /// </summary>
    public override Marker ToReference()
    {
      // Throws InvalidTermException naming the failing location when an argument does not fit.
      // With valid arguments it returns the same type as ToDescriptor.
      return new Marker(CheckType(inputLocation.Normalize().Options(), outputLocation.Normalize().Options()));
    }

    /// <summary>
    /// Translates the directive constructing an expression in its right side.
    /// </summary>
    /// <param name="value">the result of translation, i.e. the target expression</param>
    public override string Translate(string value)
    {
      // Doubled braces are literal braces in string.Format; only {0} and {1} are replaced. The
      // input is bound first as q and the output second as n, so the script evaluates the input
      // before the output. For example, input text "queue1" and output text "1" give
      // "simulation.Bind(queue1, function(q) {", then a nested "simulation.Bind(1, function(n) {",
      // and finally a return of DepartBlock(q, n).
      return string.Format("simulation.Bind({0}, function(q) {{\n  return simulation.Bind({1}, function(n) {{\n    return simulation.Return (TranslationOptionModule.DepartBlock(q, n));\n  }})\n}})",
        inputLocation.Describe(value), outputLocation.Describe(value));
    }

    /// <summary>
    /// Generates an expression in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    public override ICodeGenerator CreateExpression(SimulationCodeTypes context)
    {
      return new DepartBlockInvoker(this, context);
    }

    /// <summary>
    /// Generates the expression using the supplied child expressions in the role of the right part of assignment 
    /// for the supplied code generation context.
    /// </summary>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="exprs">the child expressions for the code generation</param>
    public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes context, CodeExpression[] exprs) 
    {
      return new DepartBlockInvoker(this, context, exprs);
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="ns">the statements of the namespace</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitMember(CodeTypeMemberCollection ns, SimulationCodeTypes context, CodeGenOptions expr) 
    {
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="definitions">the section called "definitions" of the experiment</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitStatements(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions expr) 
    {
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'do' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    /// <param name="indentSize">the indentation size</param>
    public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr, int indentSize) 
    {
    }

    /// <summary>
    /// Generates the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
    }

    /// <summary>
    /// Append the corresponding code in the supplied code generation context.
    /// </summary>
    /// <param name="statements">the statements of the 'initial-computation' clause</param>
    /// <param name="context">the context used for the code generation</param>
    /// <param name="expr">the target expression to which the specification is assigned</param>
    public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions expr) 
    {
    }

    /// <summary>
    /// Returns the expression term for the directive.
    /// </summary>
    public override Expression GetStatements()
    {
      // The null test must come first. The public constructor leaves model null, and the
      // short-circuit keeps IsInitUnit from being called on it. With no model, or with a model
      // that is not an init unit, the term is a DepartBlock over both locations. Only a bound init
      // unit yields an IdentityBlock, which drops both locations.
      if (model == null || !model.IsInitUnit())
      {
        return new DepartBlock(inputLocation, outputLocation);
      }
      else 
      {
        return new IdentityBlock();
      }
    }

    /// <summary>
    /// Provides a string representation of the computation.
    /// </summary>
    public override string ToString()
    {
      // Both locations print through their own ToString, in the same order in which Translate
      // binds them.
      return "Block.depart(" + inputLocation + ", " + outputLocation + ")";
    }

    /// <summary>
    /// Represents an expression that constructs a plain object.
    /// </summary>
    protected class DepartBlockInvoker : ISubtractOperator, ICodeGenerator 
    {
      private global::CacheMetricExpressions.ICeilOperator A;
      private IRoundOperator decrement;

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      public DepartBlockInvoker(DepartBlockSpec component, SimulationCodeTypes context) 
      {
        // Both casts run at construction, inside CreateExpression. An input expression that is not
        // an ICeilOperator, or an output that is not an IRoundOperator, fails here with
        // InvalidCastException rather than later in Render.
        this.A = (ICeilOperator)component.inputLocation.CreateExpression(context);
        decrement = (IRoundOperator)component.outputLocation.CreateExpression(context);
      }

      /// <summary>
      /// Creates an expression based on the part of source model.
      /// </summary>
      /// <param name="component">the directive which children expressions are based on</param>
      /// <param name="context">the context used for the code generation</param>
      /// <param name="exprs">the child expressions for the code generation</param>
      public DepartBlockInvoker(DepartBlockSpec component, SimulationCodeTypes context, CodeExpression[] exprs) 
      {
        // The same child expressions go to both locations, so the input and the output are indexed
        // alike.
        this.A = (ICeilOperator)component.inputLocation.CreateIndexedExpression(context, exprs);
        decrement = (IRoundOperator)component.outputLocation.CreateIndexedExpression(context, exprs);
      }

      /// <summary>
      /// Generates an assignment statement for the supplied code generation context.
      /// </summary>
      /// <param name="context">the context used for the code generation</param>
      public virtual CodeExpression Render(SimulationCodeTypes context) 
      {
        // The input goes first and the decrement second, both built once in the constructor; no
        // cast or check is repeated here.
        return DequeueCodeGen.BuildDequeueExpression(context, this.A, this.decrement);
      }
    }
  }

  #endregion DepartBlock
}
