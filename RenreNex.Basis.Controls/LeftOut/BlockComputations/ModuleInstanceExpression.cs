/*
 * Models a call that applies an instance expression to a list of argument contexts, working out
 * its result type and producing code and simulation forms for it. When the instance's type is a
 * module definition, type resolution checks the arguments against the definition's inputs by
 * position and rebinds each output. It then wraps everything in a new ModuleInstance. When the
 * instance's type is a function, it folds the argument shapes together instead. Resolution comes
 * in pairs: one variant returns TypeRef.Undefined and the other throws FlowException, and each
 * emit or code-generation call resolves again rather than caching a result. The nested generators
 * build CodeDom references to a field named "inst" plus the instance context's id, using a
 * property named after an output, with "Initial" appended while the instance is initial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.CodeDom;

using RenreNex.Lang.Simulations.Utils;
using Core;
using Values;
using Runtime;
using Nodes;
using Emitters;
using Building;
using CodeGen;
using Expressions;
using App.Queueing;
using Blocks;
using Translation;
using App.Core;

namespace BlockComputations
{
	/// <summary>
	/// Represents a reference to the module instance.
	/// </summary>
	public class ModuleInstanceExpression : ComputationBase
	{
		/// <summary>
		/// Null only when built through the root constructor; otherwise it is the context the node
		/// was specialized into. It is passed to every ModuleInstance created here and decides the
		/// lift in ToSimulationExpression.
		/// </summary>
		private EvalContext parent;
		/// <summary>
		/// The context whose type decides between the module-definition path and the function path
		/// during resolution.
		/// </summary>
		private EvalContext instance;
		/// <summary>
		/// Matched to the definition's inputs by position, so argument i is checked against input
		/// i.
		/// </summary>
		private EvalContext[] arguments;

		/// <summary>
		/// Models a reference to the module instance.
		/// </summary>
		/// <param name="parent">The parent context.</param>
		/// <param name="instance">The module instance expression.</param>
		/// <param name="arguments">The module arguments.</param>
		protected ModuleInstanceExpression(
			EvalContext parent,
			EvalContext instance,
			EvalContext[] arguments)
		{
			this.parent = parent;
			this.instance = instance;
			this.arguments = arguments;
		}

		/// <summary>
		/// Models a reference to the root module instance.
		/// </summary>
		/// <param name="instance">The module instance expression.</param>
		/// <param name="arguments">The module arguments.</param>
		public ModuleInstanceExpression(
			EvalContext instance,
			EvalContext[] arguments)
		{
			// A root node has no parent, so BindOutputShape falls back to the instance context's
			// model for array indexing, and ToSimulationExpression never adds a ComputationLift.
			this.parent = null;
			this.instance = instance;
			this.arguments = arguments;
		}

		/// <summary>
		/// Indicates whether the instance expression refers to a module definition.
		/// </summary>
		public override bool IsModuleInstance()
		{
			// Checks only the kind of the instance's type; argument count, levels and shapes are
			// not validated here.
			return this.instance.GetTypeRef().IsModuleDefinition();
		}

		/// <summary>
		/// Specializes a copy of the expression within the specified context.
		/// </summary>
		/// <param name="parent">Specifies the parent context.</param>
		/// <returns>The specialized expression.</returns>
		public override ExpressionNode SpecializeCopy(EvalContext parent)
		{
			// Every argument and the instance are cloned so the new node shares no contexts with
			// this one; the clones go into the parent's local scope before the node is built.
			EvalContext[] theArgs0 = new EvalContext[this.arguments.Length];

			for (int i = 0; i < this.arguments.Length; i++)
			{
				theArgs0[i] = this.arguments[i].CloneExpression();
			}

			foreach (EvalContext item in theArgs0)
			{
				parent.GetLocalScope().AddLocalModelExpression(item);
			}

			EvalContext theInstance0 = this.instance.CloneExpression();
			parent.GetLocalScope().AddLocalModelExpression(theInstance0);
			return new ModuleInstanceExpression(parent, theInstance0, theArgs0);
		}

		/// <summary>
		/// Specializes the expression within the specified context.
		/// </summary>
		/// <param name="parent">Specifies the parent context.</param>
		/// <returns>The specialized expression.</returns>
		public override ExpressionNode Specialize(EvalContext parent)
		{
			// Unlike SpecializeCopy, nothing is cloned: the same array and contexts are registered
			// in the parent's scope and shared by both nodes.
			EvalContext[] theArgs0 = this.arguments;

			foreach (EvalContext item in theArgs0)
			{
				parent.GetLocalScope().AddLocalModelExpression(item);
			}

			parent.GetLocalScope().AddLocalModelExpression(this.instance);
			return new ModuleInstanceExpression(parent, this.instance, theArgs0);
		}

		/// <summary>
		/// Follows the same steps as ResolveInstanceType but returns TypeRef.Undefined wherever
		/// that method throws, so a change to one check must be made in both.
		/// </summary>
		private TypeRef TryResolveInstanceType()
		{
			if (this.instance.GetTypeRef().IsModuleDefinition())
			{
				ModuleDefinitionShape shape = this.instance.GetTypeRef().GetShape() as ModuleDefinitionShape;

				if (shape != null)
				{
					ModuleDefinition definition = shape.GetDefinition();

					// A count mismatch fails at once, before any argument is looked at.
					if (definition.GetInputs().Count != this.arguments.Length)
					{
						return TypeRef.Undefined;
					}

					IList<ModuleOutput> outputs;

					for (int i = 0; i < this.arguments.Length; i++)
					{
						ModuleInput input = definition.GetInputs()[i];

						// Levels are compared as integers: an argument whose level is equal to or
						// below its input's level is accepted, and a higher one is rejected.
						if ((int)this.arguments[i].GetLevel() > (int)input.GetLevel())
						{
							return TypeRef.Undefined;
						}

						ActionShape inputShape = input.GetTypeRef().GetShape();

						// An argument fits when combining its shape into the input's shape leaves
						// the input shape unchanged.
						if (inputShape != inputShape.Combine(this.arguments[i].GetTypeRef().GetShape()))
						{
							return TypeRef.Undefined;
						}
					}

					// Outputs are rebuilt in definition order, each with its type passed through
					// BindOutputType.
					outputs = new List<ModuleOutput>();

					for (int i = 0; i < definition.GetOutputs().Count; i++)
					{
						ModuleOutput output = definition.GetOutputs()[i];
						ModuleOutput boundOutput = output.WithTypeRef(this.BindOutputType(output.GetName(), output.GetTypeRef()));
						outputs.Add(boundOutput);
					}

					// A new ModuleInstance is built on every call, so repeated resolutions give
					// distinct instance objects.
					return new TypeRef(new ModuleInstanceShape(new ModuleInstance(definition.WithOutputs(outputs), this.parent, this.arguments)));
				}
				else
				{
					return TypeRef.Undefined;
				}
			}
			else if (this.instance.GetTypeRef().IsFunction())
			{
				// Starts from the unit shape and folds in each argument's shape, stopping at the
				// first invalid combination; with no arguments the result is the unit shape.
				ActionShape shape = ActionShape.Unit;

				for (int i = 0; i < this.arguments.Length; i++)
				{
					shape = shape.Combine(this.arguments[i].GetTypeRef().GetShape());

					if (!ActionShape.IsValid(shape))
					{
						return TypeRef.Undefined;
					}
				}

				return new TypeRef(shape);
			}
			else
			{
				return TypeRef.Undefined;
			}
		}

		/// <summary>
		/// Throwing twin of TryResolveInstanceType; a count mismatch is reported against the
		/// parent, and per-argument errors are reported against the offending argument.
		/// </summary>
		private TypeRef ResolveInstanceType()
		{
			if (this.instance.GetTypeRef().IsModuleDefinition())
			{
				ModuleDefinitionShape shape = this.instance.GetTypeRef().GetShape() as ModuleDefinitionShape;

				if (shape != null)
				{
					ModuleDefinition definition = shape.GetDefinition();

					if (definition.GetInputs().Count != this.arguments.Length)
					{
						throw new FlowException(this.parent, "The module instance input list has another length");
					}

					IList<ModuleOutput> outputs;

					for (int i = 0; i < this.arguments.Length; i++)
					{
						ModuleInput input = definition.GetInputs()[i];

						if ((int)this.arguments[i].GetLevel() > (int)input.GetLevel())
						{
							// The reported number is the zero-based loop index, so the first
							// argument appears as no. 0.
							throw new FlowException(this.arguments[i], "Module instance input no. " + i.ToString() + " should have a lower level");
						}

						ActionShape inputShape = input.GetTypeRef().GetShape();

						if (inputShape != inputShape.Combine(this.arguments[i].GetTypeRef().GetShape()))
						{
							throw new FlowException(this.arguments[i], "Module instance input no. " + i.ToString() + " should have another data type");
						}
					}

					outputs = new List<ModuleOutput>();

					for (int i = 0; i < definition.GetOutputs().Count; i++)
					{
						ModuleOutput output = definition.GetOutputs()[i];
						ModuleOutput boundOutput = output.WithTypeRef(this.BindOutputType(output.GetName(), output.GetTypeRef()));
						outputs.Add(boundOutput);
					}

					return new TypeRef(new ModuleInstanceShape(new ModuleInstance(definition.WithOutputs(outputs), this.parent, this.arguments)));
				}
				else
				{
					// Reached when the type claims to be a module definition but its shape is not
					// a ModuleDefinitionShape.
					throw new FlowException(this.instance, "Expected the module instance definition");
				}
			}
			else if (this.instance.GetTypeRef().IsFunction())
			{
				ActionShape shape = ActionShape.Unit;

				for (int i = 0; i < this.arguments.Length; i++)
				{
					shape = shape.Combine(this.arguments[i].GetTypeRef().GetShape());

					if (!ActionShape.IsValid(shape))
					{
						throw new FlowException(this.arguments[i], "Expected argument no. " + i.ToString() + " to be a scalar expression");
					}
				}

				return new TypeRef(shape);
			}
			else
			{
				throw new FlowException(this.instance, "Expected the module instance definition");
			}
		}

		/// <summary>
		/// Resolves the result type, or returns an undefined type.
		/// </summary>
		public override TypeRef ResolveResult()
		{
			// When the instance resolves to a module with a main output, the expression's type is
			// that output's type, taken from the definition carried by the new instance, whose
			// outputs were rebound. Otherwise the resolved type itself is returned, which may be
			// Undefined or a function result shape.
			TypeRef opt = this.TryResolveInstanceType();

			if (opt.IsModuleInstance())
			{
				ModuleDefinition definition = ((ModuleInstanceShape)opt.GetShape()).GetInstance().GetDefinition();

				if (definition.HasMainOutput())
				{
					return definition.GetMainOutput().GetTypeRef();
				}
				else
				{
					return opt;
				}
			}
			else
			{
				return opt;
			}
		}

		/// <summary>
		/// Resolves the result type, or throws an exception.
		/// </summary>
		public override TypeRef ResolveResultOrThrow()
		{
			// Same choice as ResolveResult, but failures surface as FlowException from
			// ResolveInstanceType.
			TypeRef opt = this.ResolveInstanceType();

			if (opt.IsModuleInstance())
			{
				ModuleDefinition definition = ((ModuleInstanceShape)opt.GetShape()).GetInstance().GetDefinition();

				if (definition.HasMainOutput())
				{
					return definition.GetMainOutput().GetTypeRef();
				}
				else
				{
					return opt;
				}
			}
			else
			{
				return opt;
			}
		}

		/// <summary>
		/// Only output shapes are rebound; any other type is returned as given.
		/// </summary>
		private TypeRef BindOutputType(string name, TypeRef type)
		{
			OutputShape shape = type.GetShape() as OutputShape;

			if (shape != null)
			{
				return new TypeRef(this.BindOutputShape(name, shape));
			}
			else
			{
				return type;
			}
		}

		/// <summary>
		/// Output-symbol shapes are returned unchanged, so binding twice has no further effect. A
		/// named symbol is replaced by an OutputSymbol for the same definition, and any other
		/// symbol kind, or a null shape, raises InvalidOperationException.
		/// </summary>
		private OutputShape BindOutputShape(string name, OutputShape shape)
		{
			if (shape != null)
			{
				if (shape.GetSymbol() is OutputSymbol)
				{
					return shape;
				}
				else if (shape.GetSymbol() is NamedSymbol)
				{
					NamedSymbol symbol = (NamedSymbol)shape.GetSymbol();
					// The reference is built only when the name is requested, and
					// OutputReferenceGen resolves the module instance again at that point,
					// throwing if it does not resolve.
					Func<CodeExpression> getOutputName = () =>
					{
						return new OutputReferenceGen(this, name).BuildOutputReference();
					};

					// A root node has a null parent, so array indexing is taken from the instance
					// context's model.
					EvalContext theContext0 = this.parent != null ? this.parent : this.instance;
					return new OutputShape(shape.GetSource(), new OutputSymbol(symbol.GetDefinition(), getOutputName, theContext0.GetModel().GetArrayIndexing()));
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
		/// Returns the module instance corresponding to the expression,
		/// or null if there is no module instance.
		/// </summary>
		public ModuleInstance GetModuleInstance()
		{
			// Also returns null when the instance resolves through the function path, because that
			// result is not a module instance type.
			TypeRef opt = this.TryResolveInstanceType();

			if (opt.IsModuleInstance())
			{
				return ((ModuleInstanceShape)opt.GetShape()).GetInstance();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the module instance corresponding to the expression.
		/// </summary>
		public ModuleInstance GetModuleInstanceOrThrow()
		{
			// Relies on ResolveInstanceType to raise FlowException for unresolvable instances
			// before the cast is reached.
			return ((ModuleInstanceShape)this.ResolveInstanceType().GetShape()).GetInstance();
		}

		/// <summary>
		/// Creates the code generator for the expression.
		/// </summary>
		public override ValueExpression CreateInstanceGenerator()
		{
			// The generator keeps only the owner and resolves the module instance each time it is
			// asked for code.
			return new ModuleInstanceCodeGen(this);
		}

		/// <summary>
		/// Creates the code generator for the expression with the specified indices.
		/// </summary>
		public override ValueExpression CreateIndexedGenerator(CodeExpression[] indices)
		{
			return new ModuleInstanceCodeGen(this, indices);
		}

		/// <summary>
		/// Emits the type members of the module instance.
		/// </summary>
		public override void EmitMembers(CodeTypeMemberCollection members, GenOptions options)
		{
			// Each emit method resolves the instance anew and emits nothing when it does not
			// resolve to a module instance, for example when the instance is function-typed.
			ModuleInstance theInst0 = this.GetModuleInstance();

			if (theInst0 != null)
			{
				ModuleInstanceEmitter.EmitMembers(members, options, theInst0);
			}
		}

		/// <summary>
		/// Emits the statements of the module instance.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
		{
			ModuleInstance theInst0 = this.GetModuleInstance();

			if (theInst0 != null)
			{
				ModuleInstanceEmitter.EmitStatements(statements, options, theInst0);
			}
		}

		/// <summary>
		/// Emits the statements of the module instance at the specified position.
		/// </summary>
		public override void EmitStatementAt(CodeStatementCollection statements, GenOptions options, int index)
		{
			// The index is passed straight to the emitter together with the resolved instance.
			ModuleInstance theInst0 = this.GetModuleInstance();

			if (theInst0 != null)
			{
				ModuleInstanceEmitter.EmitStatementAt(statements, options, index, theInst0);
			}
		}

		/// <summary>
		/// Emits the initialization statements of the module instance.
		/// </summary>
		public override void EmitInitStatements(CodeStatementCollection statements, GenOptions options)
		{
			ModuleInstance theInst0 = this.GetModuleInstance();

			if (theInst0 != null)
			{
				ModuleInstanceEmitter.EmitInitStatements(statements, options, theInst0);
			}
		}

		/// <summary>
		/// Emits the update statements of the module instance.
		/// </summary>
		public override void EmitUpdateStatements(CodeStatementCollection statements, GenOptions options)
		{
			ModuleInstance theInst0 = this.GetModuleInstance();

			if (theInst0 != null)
			{
				ModuleInstanceEmitter.EmitUpdateStatements(statements, options, theInst0);
			}
		}

		/// <summary>
		/// Emits the final statements of the module instance.
		/// </summary>
		public override void EmitFinalStatements(CodeStatementCollection statements, GenOptions options)
		{
			ModuleInstance theInst0 = this.GetModuleInstance();

			if (theInst0 != null)
			{
				ModuleInstanceEmitter.EmitFinalStatements(statements, options, theInst0);
			}
		}

		/// <summary>
		/// Converts the expression to the simulation expression.
		/// </summary>
		public override Operand ToSimulationExpression()
		{
			// Arguments are converted in order, and the instance itself is converted only after
			// all of them.
			Operand[] args0 = new Operand[this.arguments.Length];

			for (int i = 0; i < this.arguments.Length; i++)
			{
				args0[i] = this.arguments[i].GetExpression().ToSimulationExpression();
			}

			// Only a non-root node whose parent is initial is wrapped in ComputationLift.
			if (this.parent != null && this.parent.IsInitial())
			{
				return new ComputationLift(new ModuleInstanceApplication(this.instance.GetExpression().ToSimulationExpression(), args0));
			}
			else
			{
				return new ModuleInstanceApplication(this.instance.GetExpression().ToSimulationExpression(), args0);
			}
		}

		/// <summary>
		/// Returns the expression as a string.
		/// </summary>
		public override string ToString()
		{
			// Produces the instance followed by its arguments in parentheses: an instance m with
			// arguments a and b gives "m(a, b)", and with no arguments "m()".
			StringBuilder theBuilder0 = new StringBuilder();
			theBuilder0.Append(this.instance);
			theBuilder0.Append("(");

			for (int i = 0; i < this.arguments.Length; i++)
			{
				if (i > 0)
				{
					theBuilder0.Append(", ");
				}

				theBuilder0.Append(this.arguments[i]);
			}

			theBuilder0.Append(")");
			return theBuilder0.ToString();
		}

		/// <summary>
		/// Generates the code for a reference to the module instance.
		/// </summary>
		protected class ModuleInstanceCodeGen : ValueExpression, IInstanceCall, ArgumentExpression, CountExpressionBase, IEmptyStream, IEmptySignal, IComputedExpression, IIndexable, IResultExpression, IValueSource, ITimedExpression, IRangeExpression, ISliceExpression, CodeBuilderStatsBase, IBoundedExpression
		{
			/// <summary>
			/// A null indices value selects the unindexed generators and instance call.
			/// </summary>
			private ModuleInstanceExpression owner;
			private CodeExpression[] indices;

			/// <summary>
			/// Creates the code generator for the module instance reference.
			/// </summary>
			/// <param name="owner">The module instance expression.</param>
			public ModuleInstanceCodeGen(ModuleInstanceExpression owner)
			{
				this.owner = owner;
				this.indices = null;
			}

			/// <summary>
			/// Creates the code generator for the module instance reference.
			/// </summary>
			/// <param name="owner">The module instance expression.</param>
			/// <param name="indices">The array indices.</param>
			public ModuleInstanceCodeGen(ModuleInstanceExpression owner, CodeExpression[] indices)
			{
				this.owner = owner;
				this.indices = indices;
			}

			/// <summary>
			/// Unlike the getters below, this uses the throwing resolution, so an unresolvable
			/// instance raises FlowException here.
			/// </summary>
			public CodeExpression BuildInstanceCall()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstanceOrThrow();

				if (this.indices == null)
				{
					return ModuleInstanceEmitter.GetInstanceCall(theInst0);
				}
				else
				{
					return ModuleInstanceEmitter.GetInstanceCall(theInst0, this.indices);
				}
			}

			/// <summary>
			/// Argument generators receive the same indices as this generator, so indexed calls
			/// index every argument alike.
			/// </summary>
			private ValueExpression GetArgumentValue(int index)
			{
				if (this.indices == null)
				{
					return this.owner.arguments[index].GetExpression().CreateInstanceGenerator();
				}
				else
				{
					return this.owner.arguments[index].GetExpression().CreateIndexedGenerator(this.indices);
				}
			}

			private ValueExpression GetInstanceValue()
			{
				if (this.indices == null)
				{
					return this.owner.instance.GetExpression().CreateInstanceGenerator();
				}
				else
				{
					return this.owner.instance.GetExpression().CreateIndexedGenerator(this.indices);
				}
			}

			/// <summary>
			/// With a main output, the call is the output value wrapped in Moments.Of. Otherwise
			/// each argument generator is cast to ArgumentExpression and the instance generator is
			/// cast to IArrayEvaluator to evaluate them, and a generator lacking either interface
			/// makes the cast throw InvalidCastException.
			/// </summary>
			public virtual CodeExpression GetCallExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return Moments.Of(this.GetOutputValue(theInst0));
				}

				ArgumentExpression[] args0 = new ArgumentExpression[this.owner.arguments.Length];

				for (int i = 0; i < this.owner.arguments.Length; i++)
				{
					args0[i] = (ArgumentExpression)this.GetArgumentValue(i);
				}

				return ((IArrayEvaluator)this.GetInstanceValue()).Evaluate(args0);
			}

			/// <summary>
			/// Without a main output, the rate is derived from the full call expression built by
			/// GetCallExpression.
			/// </summary>
			public virtual CodeExpression GetRateExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return Moments.RateOf(this.GetOutputValue(theInst0));
				}
				else
				{
					return Moments.RateOf(this.GetCallExpression());
				}
			}

			public virtual CodeExpression GetStateExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return Moments.StateOf(this.GetOutputValue(theInst0));
				}
				else
				{
					return Moments.StateOf(this.GetCallExpression());
				}
			}

			/// <summary>
			/// This and the following value-like getters all require a resolved instance with a
			/// main output and return the same output reference; in every other case they throw
			/// InvalidOperationException.
			/// </summary>
			public CodeExpression GetValueExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public CodeExpression GetCurrentExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public CodeExpression GetFinalExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public CodeExpression GetStartExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public virtual CodeExpression GetEndExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public CodeExpression GetTimeExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public CodeExpression GetCountExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public CodeExpression GetSizeExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			/// <summary>
			/// Differs from its siblings by converting the output through UnitConvert.ToUnit.
			/// </summary>
			public CodeExpression GetSliceExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetUnitOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			public CodeExpression GetResultExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return this.GetOutputValue(theInst0);
				}

				throw new InvalidOperationException();
			}

			/// <summary>
			/// Array bounds come from the OutputSymbol on the instance context's own type, which
			/// must be an OutputShape. The indices parameter is the one used here, not the
			/// generator's field.
			/// </summary>
			public ValueExpression IndexInstance(CodeExpression[] indices)
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					OutputShape shape = (OutputShape)theInst0.GetContext().GetTypeRef().GetShape();
					return new ArrayElementGen(this.GetOutputValue(theInst0), (OutputSymbol)shape.GetSymbol(), indices);
				}

				throw new InvalidOperationException();
			}

			/// <summary>
			/// The literal is always 0, yet it is still guarded by the main-output check.
			/// </summary>
			public CodeExpression GetZeroLiteral()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					return new CodePrimitiveExpression(0);
				}

				throw new InvalidOperationException();
			}

			/// <summary>
			/// Builds output.Length - 1, so an output of length 5 yields index 4.
			/// </summary>
			public CodeExpression GetLastIndexExpression()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstance();

				if (theInst0 != null && theInst0.GetDefinition().HasMainOutput())
				{
					CodePropertyReferenceExpression theLength0 = new CodePropertyReferenceExpression(this.GetOutputValue(theInst0), "Length");
					CodeExpression theOne0 = new CodePrimitiveExpression(1);
					return new CodeBinaryOperatorExpression(theLength0, CodeBinaryOperatorType.Subtract, theOne0);
				}

				throw new InvalidOperationException();
			}

			/// <summary>
			/// The flag has no effect; the result is the same as GetZeroLiteral.
			/// </summary>
			public CodeExpression GetZeroForFlag(bool flag)
			{
				return this.GetZeroLiteral();
			}

			public CodeExpression GetLastIndexForFlag(bool flag)
			{
				return this.GetLastIndexExpression();
			}

			/// <summary>
			/// A non-initial instance yields this.instN.Out, where N is the context id and Out is
			/// the main output's name; an initial instance goes through GetInitialOutputValue.
			/// </summary>
			private CodeExpression GetOutputValue(ModuleInstance inst)
			{
				if (inst.IsInitial())
				{
					return this.GetInitialOutputValue(inst);
				}
				else
				{
					return new CodePropertyReferenceExpression(GetInstanceField(inst), inst.GetDefinition().GetMainOutput().GetName());
				}
			}

			/// <summary>
			/// Unit, process, stream and signal outputs get a fixed empty value instead of a field
			/// read. Any other type reads the property with "Initial" appended, so output y on
			/// context 7 gives this.inst7.yInitial.
			/// </summary>
			private CodeExpression GetInitialOutputValue(ModuleInstance inst)
			{
				TypeRef type = inst.GetDefinition().GetMainOutput().GetTypeRef();

				if (type.IsUnit())
				{
					return CodeFactory.CreateUnit();
				}
				else if (type.IsProcess())
				{
					return EmptyProcessEmitter.Create();
				}
				else if (type.IsStream())
				{
					return EmptyStreamEmitter.Create();
				}
				else if (type.IsSignal())
				{
					return EmptySignalEmitter.Create();
				}
				else
				{
					return new CodePropertyReferenceExpression(GetInstanceField(inst), inst.GetDefinition().GetMainOutput().GetName() + "Initial");
				}
			}

			/// <summary>
			/// Unlike GetOutputValue, an initial instance here always reads the "Initial" property,
			/// with no special case for unit, process, stream or signal outputs.
			/// </summary>
			private CodeExpression GetUnitOutputValue(ModuleInstance inst)
			{
				if (inst.IsInitial())
				{
					return this.GetInitialUnitOutputValue(inst);
				}

				CodeExpression theExpr0 = new CodePropertyReferenceExpression(GetInstanceField(inst), inst.GetDefinition().GetMainOutput().GetName());
				return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(UnitConvert)), "ToUnit", theExpr0);
			}

			private CodeExpression GetInitialUnitOutputValue(ModuleInstance inst)
			{
				CodeExpression theExpr0 = new CodePropertyReferenceExpression(GetInstanceField(inst), inst.GetDefinition().GetMainOutput().GetName() + "Initial");
				return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(UnitConvert)), "ToUnit", theExpr0);
			}

			/// <summary>
			/// The field is "inst" followed by the context id, so id 3 gives this.inst3. If the
			/// context's model has array indexing, the model's own indices are applied to it, not
			/// this generator's.
			/// </summary>
			private static CodeExpression GetInstanceField(ModuleInstance inst)
			{
				EvalContext context = inst.GetContext();
				ArrayIndexing indexing = context.GetModel().GetArrayIndexing();
				CodeExpression[] theIndices0 = indexing != null ? indexing.GetIndices() : null;
				CodeExpression theField0 = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + context.GetId().ToString());

				if (indexing != null)
				{
					theField0 = indexing.Apply(theIndices0, theField0);
				}

				return theField0;
			}
		}

		/// <summary>
		/// Generates the code for a reference to the named output of the module instance.
		/// </summary>
		private class OutputReferenceGen : ValueExpression, IResultExpression
		{
			/// <summary>
			/// Builds the reference for one named output; it is created by the name generator
			/// captured in BindOutputShape.
			/// </summary>
			private ModuleInstanceExpression owner;
			private string name;

			public OutputReferenceGen(ModuleInstanceExpression owner, string name)
			{
				this.owner = owner;
				this.name = name;
			}

			public OutputReferenceGen(ModuleInstanceExpression owner, string name, CodeExpression[] indices)
			{
				this.owner = owner;
				this.name = name;
			}

			public CodeExpression GetResultExpression()
			{
				return this.BuildOutputReference();
			}

			/// <summary>
			/// The name is looked up in the definition's output map, and the mapped output's name
			/// is used as the property, with "Initial" appended while the instance is initial.
			/// </summary>
			public CodeExpression BuildOutputReference()
			{
				ModuleInstance theInst0 = this.owner.GetModuleInstanceOrThrow();

				if (theInst0.IsInitial())
				{
					return new CodePropertyReferenceExpression(GetInstanceField(theInst0.GetContext()), theInst0.GetDefinition().GetOutputMap()[this.name].GetName() + "Initial");
				}
				else
				{
					return new CodePropertyReferenceExpression(GetInstanceField(theInst0.GetContext()), theInst0.GetDefinition().GetOutputMap()[this.name].GetName());
				}
			}

			/// <summary>
			/// Mirrors ModuleInstanceCodeGen.GetInstanceField but takes the context directly; both
			/// must produce the same field reference.
			/// </summary>
			private static CodeExpression GetInstanceField(EvalContext context)
			{
				ArrayIndexing indexing = context.GetModel().GetArrayIndexing();
				CodeExpression[] theIndices0 = indexing != null ? indexing.GetIndices() : null;
				CodeExpression theField0 = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + context.GetId().ToString());

				if (indexing != null)
				{
					theField0 = indexing.Apply(theIndices0, theField0);
				}

				return theField0;
			}
		}

		/// <summary>
		/// Generates the code for an element of the array output.
		/// </summary>
		private class ArrayElementGen : ValueExpression, ArgumentExpression, CountExpressionBase, IEmptyStream, IEmptySignal, IComputedExpression, IResultExpression, IValueSource, ITimedExpression, IRangeExpression, ISliceExpression, CodeBuilderStatsBase, IBoundedExpression
		{
			/// <summary>
			/// The array expression is the main output reference that IndexInstance built.
			/// </summary>
			private CodeExpression array;
			/// <summary>
			/// Supplies the lower bound of each dimension when converting indices.
			/// </summary>
			private OutputSymbol symbol;
			private CodeExpression[] indices;

			public ArrayElementGen(CodeExpression array, OutputSymbol symbol, CodeExpression[] indices)
			{
				this.array = array;
				this.symbol = symbol;
				this.indices = indices;
			}

			/// <summary>
			/// Call, rate and state wrap the element in the matching Moments helper, while the
			/// remaining getters return the bare element.
			/// </summary>
			public CodeExpression GetCallExpression()
			{
				return Moments.Of(this.BuildElementExpression());
			}

			public CodeExpression GetRateExpression()
			{
				return Moments.RateOf(this.BuildElementExpression());
			}

			public CodeExpression GetStateExpression()
			{
				return Moments.StateOf(this.BuildElementExpression());
			}

			public CodeExpression GetValueExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetCurrentExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetFinalExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetStartExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetEndExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetTimeExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetCountExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetSizeExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetSliceExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetResultExpression()
			{
				return this.BuildElementExpression();
			}

			public CodeExpression GetZeroLiteral()
			{
				return new CodePrimitiveExpression(0);
			}

			/// <summary>
			/// Takes Length of the indexed element, not of the whole array, and subtracts one.
			/// </summary>
			public CodeExpression GetLastIndexExpression()
			{
				CodePropertyReferenceExpression theLength0 = new CodePropertyReferenceExpression(this.BuildElementExpression(), "Length");
				CodeExpression theOne0 = new CodePrimitiveExpression(1);
				return new CodeBinaryOperatorExpression(theLength0, CodeBinaryOperatorType.Subtract, theOne0);
			}

			public CodeExpression GetZeroForFlag(bool flag)
			{
				return this.GetZeroLiteral();
			}

			public CodeExpression GetLastIndexForFlag(bool flag)
			{
				return this.GetLastIndexExpression();
			}

			/// <summary>
			/// Each index is shifted by its dimension's lower bound and applied as a nested
			/// indexer: indices i and j with lower bounds 1 and 0 give array[i - 1][j - 0]. With no
			/// indices, the array is returned unchanged.
			/// </summary>
			private CodeExpression BuildElementExpression()
			{
				CodeExpression theExpr0 = this.array;

				for (int i = 0; i < this.indices.Length; i++)
				{
					CodeExpression theLower0 = this.symbol.GetLowerBound(i);
					CodeExpression theIndex0 = new CodeBinaryOperatorExpression(this.indices[i], CodeBinaryOperatorType.Subtract, theLower0);
					theExpr0 = new CodeArrayIndexerExpression(theExpr0, theIndex0);
				}

				return theExpr0;
			}
		}
	}
}
