/*
 * Models applying a target context to a list of input contexts, which resolves either to a call of
 * a module definition or to a plain scalar kind. TryResolve and Resolve do the checking and
 * argument wrapping; the first returns CodeExpressionInfo.als on failure and the second throws
 * SpaceException. TryEvaluate, Evaluate, TryGetInstance, GetInstance and the code generation
 * methods all go through one of them. ModuleInstanceExpression turns a resolved instance into
 * CodeDom reads on an inst-named field, ModuleFieldExpression reads one named argument field when
 * asked, and ModuleIndexedExpression applies offset-adjusted array indexing to such a read.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Text;
using CodeContext = a.CodeContext;
using CodeExpressionInfo = a.CodeExpressionInfo;
using CodeGenContext = a.CodeGenContext;
using ScalarKind = ExpressionSemantics.ScalarKind;
using SpaceInfo = a.SpaceInfo;
using CodeExpressionResult = CodeExpressions.CodeExpressionResult;
using CodeFactory = B.CodeFactory;
using ModuleArg = B.ModuleArg;
using ModuleDef = B.ModuleDef;
using ModuleInput = B.ModuleInput;
using ModuleInstanceInfo = B.ModuleInstanceInfo;
using CodeVisitor = C.CodeVisitor;
using Expression = C.Expression;
using ModuleCall = C.ModuleCall;
using ModuleValue = C.ModuleValue;
using ScalarExpr = C.ScalarExpr;
using ModuleCodeGen = D.ModuleCodeGen;
using DeferredValue = E.DeferredValue;
using LazyExpression = E.LazyExpression;
using ArrayExpr = G.ArrayExpr;
using ExpressionWrapper = Blocks.ExpressionWrapper;
using OneCode = c.OneCode;
using UnitCode = c.UnitCode;
using ZeroCode = c.ZeroCode;
using CodeEmitterBase = d.CodeEmitterBase;
using DefaultValueCode = d.DefaultValueCode;
using IArrayAccess = d.IArrayAccess;
using IBoundAccess = d.IBoundAccess;
using ICollectionAccess = d.ICollectionAccess;
using ICountAccess = d.ICountAccess;
using IFallbackAccess = d.IFallbackAccess;
using IIndexedAccess = d.IIndexedAccess;
using IInitialAccess = d.IInitialAccess;
using ILengthAccess = d.ILengthAccess;
using IMemberAccess = d.IMemberAccess;
using IOffsetAccess = d.IOffsetAccess;
using IRawValue = d.IRawValue;
using IScalarAccess = d.IScalarAccess;
using IStateAccess = d.IStateAccess;
using IUnitAccess = d.IUnitAccess;
using SpaceException = d.SpaceException;

namespace Modules
{
	public partial class ModuleInstance : global::CodeGeneration.OperationNode
	{
		/// <summary>
		/// Holds one context per module input, in definition order; TryResolve and Resolve require
		/// its length to equal definition.bqh().Count.
		/// </summary>
		private a.CodeContext[] inputs;
		protected ModuleInstance(CodeContext space, CodeContext target, CodeContext[] inputs)
		{
			this.space = space;
			this.target = target;
			this.inputs = inputs;
		}

		/// <summary>
		/// space starts null here and is set only on the nodes created by ApplyToSpace and
		/// ApplyToSpaceLazy.
		/// </summary>
		public ModuleInstance(CodeContext target, CodeContext[] inputs)
		{
			space = null;
			this.target = target;
			this.inputs = inputs;
		}

		public override bool HasConstantOperand()
		{
			// This is the same test that sends TryResolve and Resolve into the module-definition
			// branch.
			return target.u().p();
		}

		public override CodeVisitor ApplyToSpace(CodeContext context)
		{
			CodeContext[] copies;
			// The results of aD() go into a fresh array, so this instance's inputs array is not
			// modified.
			copies = new CodeContext[inputs.Length];
			for (int i = 0; i < inputs.Length; i++)
			{
				copies[i] = inputs[i].aD();
			}
			foreach (CodeContext copy in copies)
			{
				// Each copied input is registered with the space before the target, and the target
				// copy registered is the same one passed to the constructor.
				context.v().F(copy);
			}
			CodeContext targetCopy = target.aD();
			context.v().F(targetCopy);
			// The target is copied once, so the registered target and the stored target are the
			// same object.
			return new ModuleInstance(context, targetCopy, copies);
		}

		public override CodeVisitor ApplyToSpaceLazy(CodeContext context)
		{
			// Unlike ApplyToSpace, the existing input and target objects are registered, and the
			// new instance shares the same inputs array.
			foreach (CodeContext input in inputs)
			{
				context.v().F(input);
			}
			context.v().F(target);
			return new ModuleInstance(context, target, inputs);
		}

		private CodeExpressionInfo TryResolve()
		{
			// Module branch: the target must yield a ModuleValue whose definition takes exactly
			// inputs.Length inputs; a two-input definition with three inputs gives
			// CodeExpressionInfo.als.
			if (target.u().p())
			{
				ModuleValue value;
				value = target.u().A() as ModuleValue;
				if (value != null)
				{
					ModuleDef definition;
					definition = value.B();
					if (definition.bqh().Count != inputs.Length)
					{
						return CodeExpressionInfo.als;
					}
					IList<ModuleArg> list;
					for (int i = 0; i < inputs.Length; i++)
					{
						ModuleInput input;
						input = definition.bqh()[i];
						// Each input's aA() must not exceed the definition input's B(); equal
						// values pass.
						if (inputs[i].aA() > input.B())
						{
							return CodeExpressionInfo.als;
						}
						ScalarKind kind;
						kind = input.a().A();
						// The input's kind passes only if combining the expected kind with it
						// through A leaves the expected kind unchanged.
						if (kind != kind.A(inputs[i].u().A()))
						{
							return CodeExpressionInfo.als;
						}
					}
					// Every definition argument goes through WrapArgument, so a deferred scalar
					// argument becomes a lazy read built by ModuleFieldExpression and keyed by
					// arg.A().
					list = new List<ModuleArg>();
					for (int j = 0; j < definition.C().Count; j++)
					{
						ModuleArg arg;
						arg = definition.C()[j];
						ModuleArg wrapped;
						wrapped = arg.A(WrapArgument(arg.A(), arg.a()));
						list.Add(wrapped);
					}
					// The call info keeps this node's space and the same inputs array, not a copy.
					return new CodeExpressionInfo(new ModuleCall(new ModuleInstanceInfo(definition.A(list), space, inputs)));
				}
				return CodeExpressionInfo.als;
			}
			// Scalar branch: kinds are folded from ScalarKind.ape through each input in turn. No
			// inputs leaves ape, and the first input after which the folded kind fails
			// ScalarKind.B ends the fold with als.
			if (target.u().d())
			{
				ScalarKind kind;
				kind = ScalarKind.ape;
				for (int k = 0; k < inputs.Length; k++)
				{
					if (!ScalarKind.B(kind = kind.A(inputs[k].u().A())))
					{
						return CodeExpressionInfo.als;
					}
				}
				return new CodeExpressionInfo(kind);
			}
			return CodeExpressionInfo.als;
		}

		private CodeExpressionInfo Resolve()
		{
			// Runs the same checks as TryResolve in the same order, but each failure throws
			// SpaceException; input numbers in the messages are zero-based, so a failing third
			// input is reported as no. 2.
			if (target.u().p())
			{
				ModuleValue value;
				value = target.u().A() as ModuleValue;
				if (value != null)
				{
					ModuleDef definition;
					definition = value.B();
					if (definition.bqh().Count != inputs.Length)
					{
						throw new SpaceException(space, "The module instance input list has another length");
					}
					IList<ModuleArg> list;
					for (int i = 0; i < inputs.Length; i++)
					{
						ModuleInput input;
						input = definition.bqh()[i];
						if (inputs[i].aA() > input.B())
						{
							throw new SpaceException(inputs[i], "Module instance input no. " + i + " should have a lower level");
						}
						ScalarKind kind;
						kind = input.a().A();
						if (kind != kind.A(inputs[i].u().A()))
						{
							throw new SpaceException(inputs[i], "Module instance input no. " + i + " should have another data type");
						}
					}
					list = new List<ModuleArg>();
					for (int j = 0; j < definition.C().Count; j++)
					{
						ModuleArg arg;
						arg = definition.C()[j];
						ModuleArg wrapped;
						wrapped = arg.A(WrapArgument(arg.A(), arg.a()));
						list.Add(wrapped);
					}
					return new CodeExpressionInfo(new ModuleCall(new ModuleInstanceInfo(definition.A(list), space, inputs)));
				}
				throw new SpaceException(target, "Expected the module instance definition");
			}
			if (target.u().d())
			{
				ScalarKind kind;
				kind = ScalarKind.ape;
				for (int k = 0; k < inputs.Length; k++)
				{
					if (!ScalarKind.B(kind = kind.A(inputs[k].u().A())))
					{
						throw new SpaceException(inputs[k], "Expected argument no. " + k + " to be a scalar expression");
					}
				}
				return new CodeExpressionInfo(kind);
			}
			// Reached when the target is neither a module nor a scalar; the message is the same as
			// for a target that yields no ModuleValue.
			throw new SpaceException(target, "Expected the module instance definition");
		}

		public override CodeExpressionInfo TryEvaluate()
		{
			CodeExpressionInfo info;
			info = TryResolve();
			// The cast assumes that when P() holds, A() is the ModuleCall built in TryResolve;
			// anything else raises InvalidCastException. A definition whose d() holds replaces the
			// call info with definition.E().a().
			if (info.P())
			{
				ModuleDef definition;
				definition = ((ModuleCall)info.A()).B().A();
				if (definition.d())
				{
					return definition.E().a();
				}
				return info;
			}
			return info;
		}

		public override CodeExpressionInfo Evaluate()
		{
			CodeExpressionInfo info;
			info = Resolve();
			// Mirrors TryEvaluate on top of Resolve, so both give the same replacement for
			// definitions where d() holds.
			if (info.P())
			{
				ModuleDef definition;
				definition = ((ModuleCall)info.A()).B().A();
				if (definition.d())
				{
					return definition.E().a();
				}
				return info;
			}
			return info;
		}

		/// <summary>
		/// Only ScalarExpr values are rewritten; any other info is returned unchanged.
		/// </summary>
		private CodeExpressionInfo WrapArgument(string name, CodeExpressionInfo info)
		{
			ScalarExpr scalar;
			scalar = info.A() as ScalarExpr;
			if (scalar != null)
			{
				return new CodeExpressionInfo(WrapScalar(name, scalar));
			}
			return info;
		}

		private ScalarExpr WrapScalar(string name, ScalarExpr scalar)
		{
			// A LazyExpression is kept as it is, a DeferredValue becomes a LazyExpression whose
			// builder lambda captures this and name, and any other kind throws
			// InvalidOperationException.
			if (scalar != null)
			{
				if (scalar.b() is LazyExpression)
				{
					return scalar;
				}
				if (scalar.b() is DeferredValue)
				{
					DeferredValue deferred;
					deferred = scalar.b() as DeferredValue;
					// The lambda calls BuildIndexedField only when it is invoked, and that calls
					// GetInstance, so a target that does not resolve then throws SpaceException at
					// that point rather than here.
					return new ScalarExpr(scalar.B(), new LazyExpression(deferred.f(), () => new ModuleFieldExpression(this, name).BuildIndexedField(), space.T().i()));
				}
				throw new InvalidOperationException();
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns null rather than throwing, which lets the Generate methods and the
		/// ModuleInstanceExpression accessors test for an unresolved target.
		/// </summary>
		public ModuleInstanceInfo TryGetInstance()
		{
			CodeExpressionInfo info;
			info = TryResolve();
			if (!info.P())
			{
				return null;
			}
			return ((ModuleCall)info.A()).B();
		}

		/// <summary>
		/// There is no P() check: the result of Resolve is cast to ModuleCall directly, so this
		/// suits only callers that need a module target.
		/// </summary>
		public ModuleInstanceInfo GetInstance()
		{
			return ((ModuleCall)Resolve().A()).B();
		}

		public override CodeExpressionResult ToCodeValue()
		{
			return new ModuleInstanceExpression(this);
		}

		public override CodeExpressionResult ToCodeValueWithArgs(CodeExpression[] args)
		{
			return new ModuleInstanceExpression(this, args);
		}

		/// <summary>
		/// Each Generate method below emits nothing when TryGetInstance returns null, and otherwise
		/// hands the instance info to ModuleCodeGen.
		/// </summary>
		public override void GenerateMembers(CodeTypeMemberCollection members, CodeGenContext context)
		{
			ModuleInstanceInfo info;
			info = TryGetInstance();
			if (info != null)
			{
				ModuleCodeGen.A(members, context, info);
			}
		}

		public override void GenerateStatements(CodeStatementCollection statements, CodeGenContext context)
		{
			ModuleInstanceInfo info;
			info = TryGetInstance();
			if (info != null)
			{
				ModuleCodeGen.A(statements, context, info);
			}
		}

		public override void GenerateStatementAt(CodeStatementCollection statements, CodeGenContext context, int index)
		{
			ModuleInstanceInfo info;
			info = TryGetInstance();
			if (info != null)
			{
				ModuleCodeGen.A(statements, context, index, info);
			}
		}

		public override void GenerateInit(CodeStatementCollection statements, CodeGenContext context)
		{
			ModuleInstanceInfo info;
			info = TryGetInstance();
			if (info != null)
			{
				ModuleCodeGen.B(statements, context, info);
			}
		}

		public override void GenerateUpdate(CodeStatementCollection statements, CodeGenContext context)
		{
			ModuleInstanceInfo info;
			info = TryGetInstance();
			if (info != null)
			{
				ModuleCodeGen.b(statements, context, info);
			}
		}

		public override void GenerateFinal(CodeStatementCollection statements, CodeGenContext context)
		{
			ModuleInstanceInfo info;
			info = TryGetInstance();
			if (info != null)
			{
				ModuleCodeGen.C(statements, context, info);
			}
		}

		/// <summary>
		/// Inputs and target are turned into operands through Z().ToOperand(), giving an ArrayExpr
		/// of the target applied to the inputs; space.aC() adds an ExpressionWrapper around it.
		/// </summary>
		public override Expression ToOperand()
		{
			Expression[] array;
			array = new Expression[inputs.Length];
			for (int i = 0; i < inputs.Length; i++)
			{
				array[i] = inputs[i].Z().ToOperand();
			}
			if (!space.aC())
			{
				return new ArrayExpr(target.Z().ToOperand(), array);
			}
			return new ExpressionWrapper(new ArrayExpr(target.Z().ToOperand(), array));
		}

		/// <summary>
		/// Prints the target followed by the inputs in parentheses: target T with inputs A and B
		/// prints T(A, B), and no inputs print T().
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder;
			stringBuilder = new StringBuilder();
			stringBuilder.Append(target);
			stringBuilder.Append("(");
			for (int i = 0; i < inputs.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(", ");
				}
				stringBuilder.Append(inputs[i]);
			}
			stringBuilder.Append(")");
			return stringBuilder.ToString();
		}

		protected partial class ModuleInstanceExpression : CodeExpressionResult, IRawValue, CodeEmitterBase, ILengthAccess, IInitialAccess, IUnitAccess, ICollectionAccess, IScalarAccess, IIndexedAccess, ICountAccess, IStateAccess, IBoundAccess, IMemberAccess, IOffsetAccess, IFallbackAccess
		{
			/// <summary>
			/// When null, inputs and target become code values through ToCodeValue; otherwise args
			/// are passed on through ToCodeValueWithArgs.
			/// </summary>
			private System.CodeDom.CodeExpression[] args;
			private global::Modules.ModuleInstance owner;
			public ModuleInstanceExpression(ModuleInstance owner)
			{
				this.owner = owner;
				args = null;
			}

			public ModuleInstanceExpression(ModuleInstance owner, CodeExpression[] args)
			{
				this.owner = owner;
				this.args = args;
			}

			/// <summary>
			/// Uses GetInstance, so an unresolved target throws instead of yielding null.
			/// </summary>
			public CodeExpression BuildExpression()
			{
				ModuleInstanceInfo info;
				info = owner.GetInstance();
				if (args == null)
				{
					return ModuleCodeGen.A(info);
				}
				return ModuleCodeGen.A(info, args);
			}

			private CodeExpressionResult GetInput(int index)
			{
				if (args == null)
				{
					return owner.inputs[index].Z().ToCodeValue();
				}
				return owner.inputs[index].Z().ToCodeValueWithArgs(args);
			}

			private CodeExpressionResult GetTarget()
			{
				if (args == null)
				{
					return owner.target.Z().ToCodeValue();
				}
				return owner.target.Z().ToCodeValueWithArgs(args);
			}

			/// <summary>
			/// A resolved instance whose definition's d() holds is read from its field. Otherwise
			/// the target's code value, cast to IArrayAccess, is applied to the inputs' code
			/// values, each cast to CodeEmitterBase; a value lacking those interfaces raises
			/// InvalidCastException.
			/// </summary>
			public virtual CodeExpression CallExpression()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return CodeFactory.A(ReadField(info));
				}
				CodeEmitterBase[] array;
				array = new CodeEmitterBase[owner.inputs.Length];
				for (int i = 0; i < owner.inputs.Length; i++)
				{
					array[i] = (CodeEmitterBase)GetInput(i);
				}
				return ((IArrayAccess)GetTarget()).A(array);
			}

			/// <summary>
			/// Takes the same branch as CallExpression, with CodeFactory.a applied either to the
			/// field read or to the whole call.
			/// </summary>
			public virtual CodeExpression AsInitial()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return CodeFactory.a(ReadField(info));
				}
				return CodeFactory.a(CallExpression());
			}

			/// <summary>
			/// As AsInitial, but with CodeFactory.B.
			/// </summary>
			public virtual CodeExpression AsNormalized()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return CodeFactory.B(ReadField(info));
				}
				return CodeFactory.B(CallExpression());
			}

			/// <summary>
			/// The accessors from here on work only for a resolved instance whose definition's d()
			/// holds and throw InvalidOperationException otherwise. They all return ReadField,
			/// except GetBoundaryValue, which uses ReadUnitField.
			/// </summary>
			public CodeExpression GetValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetCurrentValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetNextValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetCellValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public virtual CodeExpression GetOutputValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetBoundValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetNodeValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetMemberValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetBoundaryValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadUnitField(info);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression GetSeedValue()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return ReadField(info);
				}
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Requires info.a() to yield a ScalarExpr whose b() is a LazyExpression, since both
			/// casts are unchecked; that lazy expression supplies the index offsets used by
			/// ModuleIndexedExpression.
			/// </summary>
			public CodeExpressionResult Index(CodeExpression[] indices)
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				ScalarExpr scalar;
				if (info != null && info.A().d())
				{
					scalar = (ScalarExpr)info.a().u().A();
					return new ModuleIndexedExpression(ReadField(info), (LazyExpression)scalar.b(), indices);
				}
				throw new InvalidOperationException();
			}

			public CodeExpression ZeroIndex()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return new CodePrimitiveExpression(0);
				}
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Subtracts one from the Length of the field read: a field of length 4 gives 3, and an
			/// empty one gives -1.
			/// </summary>
			public CodeExpression LastIndex()
			{
				ModuleInstanceInfo info;
				info = owner.TryGetInstance();
				if (info != null && info.A().d())
				{
					return new CodeBinaryOperatorExpression(new CodePropertyReferenceExpression(ReadField(info), "Length"), CodeBinaryOperatorType.Subtract, new CodePrimitiveExpression(1));
				}
				throw new InvalidOperationException();
			}

			/// <summary>
			/// The flag is ignored; both variants return the same expression as their forms without
			/// a flag.
			/// </summary>
			public CodeExpression ZeroIndexFor(bool flag)
			{
				return ZeroIndex();
			}

			public CodeExpression LastIndexFor(bool flag)
			{
				return LastIndex();
			}

			/// <summary>
			/// info.b() selects the initial-value read; otherwise the property named
			/// info.A().E().A() is read on the instance reference.
			/// </summary>
			private CodeExpression ReadField(ModuleInstanceInfo info)
			{
				if (info.b())
				{
					return ReadInitialField(info);
				}
				return new CodePropertyReferenceExpression(InstanceReference(info), info.A().E().A());
			}

			/// <summary>
			/// The kind tests run in the order h, H, i, J, and the first match returns a constant
			/// code instead of a field read. Only when none holds is the field read, with Initial
			/// appended to its name, so a field X becomes XInitial.
			/// </summary>
			private CodeExpression ReadInitialField(ModuleInstanceInfo info)
			{
				CodeExpressionInfo kind;
				kind = info.A().E().a();
				if (kind.h())
				{
					return DefaultValueCode.A();
				}
				if (kind.H())
				{
					return UnitCode.A();
				}
				if (kind.i())
				{
					return ZeroCode.A();
				}
				if (kind.J())
				{
					return OneCode.A();
				}
				return new CodePropertyReferenceExpression(InstanceReference(info), info.A().E().A() + "Initial");
			}

			/// <summary>
			/// Wraps the field read in UnitConvert.ToUnit; unlike ReadInitialField, the initial
			/// path here never substitutes a constant code and always reads the Initial field.
			/// </summary>
			private CodeExpression ReadUnitField(ModuleInstanceInfo info)
			{
				CodeExpression field;
				if (info.b())
				{
					return ReadInitialUnitField(info);
				}
				field = new CodePropertyReferenceExpression(InstanceReference(info), info.A().E().A());
				return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(global::RenreNex.Lang.Simulations.Utils.UnitConvert)), "ToUnit", field);
			}

			private CodeExpression ReadInitialUnitField(ModuleInstanceInfo info)
			{
				CodeExpression field;
				field = new CodePropertyReferenceExpression(InstanceReference(info), info.A().E().A() + "Initial");
				return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(global::RenreNex.Lang.Simulations.Utils.UnitConvert)), "ToUnit", field);
			}

			/// <summary>
			/// With context.R().ToString() giving 3, the base is this.inst3. When context.T().i()
			/// is non-null, spaceInfo.A receives that reference together with spaceInfo.E(), and
			/// its result is returned instead.
			/// </summary>
			private static CodeExpression InstanceReference(ModuleInstanceInfo info)
			{
				CodeContext context;
				SpaceInfo spaceInfo;
				CodeExpression[] array;
				CodeExpression result;
				context = info.a();
				spaceInfo = context.T().i();
				array = ((spaceInfo != null) ? spaceInfo.E() : null);
				result = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + context.R().ToString());
				if (spaceInfo != null)
				{
					result = spaceInfo.A(array, result);
				}
				return result;
			}
		}

		private partial class ModuleFieldExpression : CodeExpressionResult, IIndexedAccess
		{
			/// <summary>
			/// Key into info.A().D() naming the argument whose field is read; WrapScalar passes the
			/// argument name here.
			/// </summary>
			private string index;
			private global::Modules.ModuleInstance owner;
			public ModuleFieldExpression(ModuleInstance owner, string index)
			{
				this.owner = owner;
				this.index = index;
			}

			public ModuleFieldExpression(ModuleInstance owner, string index, CodeExpression[] args)
			{
				this.owner = owner;
				this.index = index;
			}

			public CodeExpression GetValue()
			{
				return BuildIndexedField();
			}

			/// <summary>
			/// Uses GetInstance, so it throws when the target does not resolve; info.b() adds the
			/// Initial suffix to the field name, as ReadField does for the call result.
			/// </summary>
			public CodeExpression BuildIndexedField()
			{
				ModuleInstanceInfo info;
				info = owner.GetInstance();
				if (info.b())
				{
					return new CodePropertyReferenceExpression(InstanceReference(info.a()), info.A().D()[index].A() + "Initial");
				}
				return new CodePropertyReferenceExpression(InstanceReference(info.a()), info.A().D()[index].A());
			}

			/// <summary>
			/// Follows the same naming as ModuleInstanceExpression.InstanceReference, but takes the
			/// context directly.
			/// </summary>
			private static CodeExpression InstanceReference(CodeContext context)
			{
				SpaceInfo spaceInfo;
				CodeExpression[] array;
				CodeExpression result;
				spaceInfo = context.T().i();
				array = ((spaceInfo != null) ? spaceInfo.E() : null);
				result = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + context.R().ToString());
				if (spaceInfo != null)
				{
					result = spaceInfo.A(array, result);
				}
				return result;
			}
		}

		private partial class ModuleIndexedExpression : CodeExpressionResult, CodeEmitterBase, ILengthAccess, IInitialAccess, IUnitAccess, ICollectionAccess, IIndexedAccess, ICountAccess, IStateAccess, IBoundAccess, IMemberAccess, IOffsetAccess, IFallbackAccess
		{
			/// <summary>
			/// Holds one code expression per array dimension, applied in order from the outermost.
			/// </summary>
			private System.CodeDom.CodeExpression[] indices;
			private System.CodeDom.CodeExpression baseExpr;
			public ModuleIndexedExpression(CodeExpression baseExpr, LazyExpression lookup, CodeExpression[] indices)
			{
				this.baseExpr = baseExpr;
				this.lookup = lookup;
				this.indices = indices;
			}

			/// <summary>
			/// Every accessor here builds the same indexed read; CallExpression, AsInitial and
			/// AsNormalized only wrap it with the matching CodeFactory call.
			/// </summary>
			public CodeExpression CallExpression()
			{
				return CodeFactory.A(BuildIndexedValue());
			}

			public CodeExpression AsInitial()
			{
				return CodeFactory.a(BuildIndexedValue());
			}

			public CodeExpression AsNormalized()
			{
				return CodeFactory.B(BuildIndexedValue());
			}

			public CodeExpression GetValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetCurrentValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetNextValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetCellValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetOutputValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetBoundValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetNodeValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetMemberValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetBoundaryValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression GetSeedValue()
			{
				return BuildIndexedValue();
			}

			public CodeExpression ZeroIndex()
			{
				return new CodePrimitiveExpression(0);
			}

			/// <summary>
			/// Length is taken of the fully indexed value, so with two indices it is the length of
			/// baseExpr[i0 - o0][i1 - o1].
			/// </summary>
			public CodeExpression LastIndex()
			{
				return new CodeBinaryOperatorExpression(new CodePropertyReferenceExpression(BuildIndexedValue(), "Length"), CodeBinaryOperatorType.Subtract, new CodePrimitiveExpression(1));
			}

			public CodeExpression ZeroIndexFor(bool flag)
			{
				return ZeroIndex();
			}

			public CodeExpression LastIndexFor(bool flag)
			{
				return LastIndex();
			}

			/// <summary>
			/// Each index i is shifted by subtracting lookup.A(i) before indexing: indices x and y
			/// with offsets o0 and o1 give baseExpr[x - o0][y - o1], and no indices return baseExpr
			/// itself.
			/// </summary>
			private CodeExpression BuildIndexedValue()
			{
				CodeExpression codeExpression;
				codeExpression = baseExpr;
				for (int i = 0; i < indices.Length; i++)
				{
					CodeExpression offset;
					offset = lookup.A(i);
					CodeExpression index;
					index = new CodeBinaryOperatorExpression(indices[i], CodeBinaryOperatorType.Subtract, offset);
					codeExpression = new CodeArrayIndexerExpression(codeExpression, new CodeExpression[]
					{
						index
					});
				}
				return codeExpression;
			}
		}
	}
}
