/*
 * Represents applying a left-hand unit to a list of argument units, checking that call and
 * producing CodeDom code and script text for it. Append and Prepend return a copy bound to a
 * requesting unit and register the arguments and the left unit as that unit's inputs. TryAnalyse
 * and Analyse run the same checks: the first returns Marker.Tertiary on failure and the second
 * throws. The result-type queries, the instance getters and the Emit methods each call one of
 * them. The nested InstanceExpression renders the instance field, named inst plus a unit id, or
 * its output properties. ArrayItemExpression indexes an array output, shifting each index by a
 * lower bound.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Text;
using Core;
using ModelGraph;
using Model;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.CodeGeneration;
using App.Expressions;
using App.Streams;
using App.Facility;
using App.Generators;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Defines the module instance expression, which applies
	/// the module definition to the specified inputs.
	/// </summary>
	public class LookupComponent : ComputeNodeBase
	{
		/// <summary>
		/// The unit this expression is bound to. It is null for an instance made by the public
		/// constructor and is set only through the protected constructor. GetStatements and
		/// ReplaceArrayType call methods on it, so they expect a bound copy.
		/// </summary>
		private DataUnit reqUnit;
		/// <summary>
		/// Its style picks the analysis branch: a ModuleDefinitionTerm when IsOption31 holds, or
		/// the type-mask case when IsOption6 holds.
		/// </summary>
		private DataUnit left;
		/// <summary>
		/// Argument units, matched by position to the module inputs. This order is kept in the
		/// checks, the generated input list, Translate and ToString.
		/// </summary>
		private DataUnit[] embeddedArgs;

		/// <summary>
		/// Defines the module instance expression bound to the specified unit.
		/// </summary>
		protected LookupComponent (DataUnit reqUnit, DataUnit left, DataUnit[] embeddedArgs)
		{
			// Append and Prepend call this constructor after they have added these units to
			// reqUnit's inputs.
			this.reqUnit = reqUnit;
			this.left = left;
			this.embeddedArgs = embeddedArgs;
		}

		/// <summary>
		/// Defines the module instance expression.
		/// </summary>
		public LookupComponent (DataUnit left, DataUnit[] embeddedArgs)
		{
			// An unbound instance: reqUnit stays null until Append or Prepend returns a bound
			// copy.
			this.reqUnit = null;
			this.left = left;
			this.embeddedArgs = embeddedArgs;
		}

		/// <summary>
		/// Return whether the module part is defined.
		/// </summary>
		public override bool HasPendingChanges ()
		{
			// This is the same test that opens TryAnalyse and Analyse, so true means the left unit
			// takes the module-definition branch there.
			return left.GetStyle ().IsOption31 ();
		}

		/// <summary>
		/// Bind the expression with copies of its parts to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit partUnit)
		{
			// Each argument is replaced by its GetInitUnit counterpart, keeping positions; three
			// arguments give a three-element array in the same order.
			DataUnit[] embeddedDuplicateArgsList = new DataUnit[embeddedArgs.Length];

			for (int i = 0; i < embeddedArgs.Length; i++)
			{
				embeddedDuplicateArgsList [i] = embeddedArgs [i].GetInitUnit ();
			}

			// The counterparts, not the originals, become inputs of partUnit, followed by the left
			// unit's counterpart, so arguments come before the module in the input list.
			foreach (DataUnit embeddedArg in embeddedDuplicateArgsList)
			{
				partUnit.GetInputs ().Add (embeddedArg);
			}

			partUnit.GetInputs ().Add (left.GetInitUnit ());
			// The returned copy is bound to partUnit and holds the counterparts. This instance's
			// own fields are not reassigned.
			return new LookupComponent (partUnit, left.GetInitUnit (), embeddedDuplicateArgsList);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit partUnit)
		{
			// Unlike Append, the returned copy shares the same argument and left units. They are
			// added in argument order, and left is added last.
			foreach (DataUnit embeddedArg in embeddedArgs)
			{
				partUnit.GetInputs ().Add (embeddedArg);
			}

			partUnit.GetInputs ().Add (left);
			return new LookupComponent (partUnit, left, embeddedArgs);
		}

		/// <summary>
		/// Analyse the expression without throwing an exception.
		/// </summary>
		private Marker TryAnalyse ()
		{
			// This branch is tested first, so a style that satisfies both IsOption31 and IsOption6
			// takes the module path.
			if (left.GetStyle ().IsOption31 ())
			{
				// A style that passes IsOption31 but whose Options are not a ModuleDefinitionTerm
				// gives Tertiary below. It never reaches the IsOption6 branch.
				ModuleDefinitionTerm leftReference = left.GetStyle ().Options () as ModuleDefinitionTerm;

				if (leftReference != null)
				{
					Procedure leftUnit = leftReference.GetQualifier ();

					// Arity check: a module with two inputs called with three arguments fails
					// here, before any per-argument check.
					if (leftUnit.Inputs .Count != embeddedArgs.Length)
					{
						return Marker.Tertiary;
					}

					IList <Result> args;

					for (int i = 0; i < embeddedArgs.Length; i++)
					{
						Argument arg = leftUnit.Inputs  [i];

						// An argument's category must not exceed the LowerBound of the matching
						// input, and an equal value passes. With a bound of 1, category 1 passes
						// and category 2 fails.
						if (embeddedArgs [i].GetCategory () > arg.LowerBound )
						{
							return Marker.Tertiary;
						}

						TypeMask aType = arg.Kind .Options ();

						// The check passes only when intersecting the input's declared mask with
						// the argument's mask leaves the declared mask unchanged.
						if (aType != aType.Intersect (embeddedArgs [i].GetStyle ().Options ()))
						{
							return Marker.Tertiary;
						}
					}

					// Outputs are rebuilt in their original order, with array kinds rewritten by
					// ReplaceResultKind so that fixed arrays become sized arrays read from this
					// instance.
					args = new List <Result> ();

					for (int i = 0; i < leftUnit.Outputs .Count; i++)
					{
						Result arg = leftUnit.Outputs  [i];
						Result newArg = arg.WithKind (ReplaceResultKind (arg.Name , arg.Kind ));

						args.Add (newArg);
					}

					// TryAnalyse builds a new Guarded on each call, so every caller gets a fresh
					// object holding the rewritten procedure, reqUnit and the arguments.
					return new Marker (new ModuleInstance (new Guarded (leftUnit.WithOutputs (args), reqUnit, embeddedArgs)));
				}

				return Marker.Tertiary;
			}

			if (left.GetStyle ().IsOption6 ())
			{
				// The mask starts at OptionalNested and each argument narrows it in turn. The loop
				// stops at the first argument after which IsOptional fails. With no arguments the
				// result is OptionalNested itself.
				TypeMask aType = TypeMask.OptionalNested;

				for (int i = 0; i < embeddedArgs.Length; i++)
				{
					if (!TypeMask.IsOptional (aType = aType.Intersect (embeddedArgs [i].GetStyle ().Options ())))
					{
						return Marker.Tertiary;
					}
				}

				// In this case the narrowed mask is the result; no module instance is built.
				return new Marker (aType);
			}

			return Marker.Tertiary;
		}

		/// <summary>
		/// Analyse the expression.
		/// </summary>
		private Marker Analyse ()
		{
			// Mirrors TryAnalyse step for step. Changes to one must be made in the other so that
			// the throwing and non-throwing queries agree.
			if (left.GetStyle ().IsOption31 ())
			{
				ModuleDefinitionTerm leftReference = left.GetStyle ().Options () as ModuleDefinitionTerm;

				if (leftReference != null)
				{
					Procedure leftUnit = leftReference.GetQualifier ();

					if (leftUnit.Inputs .Count != embeddedArgs.Length)
					{
						// The arity error names reqUnit, while the level and type errors below
						// name the offending argument unit.
						throw new InvalidUnitException (reqUnit, "The module instance input list has another length");
					}

					IList <Result> args;

					for (int i = 0; i < embeddedArgs.Length; i++)
					{
						Argument arg = leftUnit.Inputs  [i];

						if (embeddedArgs [i].GetCategory () > arg.LowerBound )
						{
							// The message numbers arguments from zero, since it prints the loop
							// index i.
							throw new InvalidUnitException (
								embeddedArgs [i],
								"Module instance input no. " + i.ToString () + " should have a lower level");
						}

						TypeMask aType = arg.Kind .Options ();

						if (aType != aType.Intersect (embeddedArgs [i].GetStyle ().Options ()))
						{
							throw new InvalidUnitException (
								embeddedArgs [i],
								"Module instance input no. " + i.ToString () + " should have another data type");
						}
					}

					args = new List <Result> ();

					for (int i = 0; i < leftUnit.Outputs .Count; i++)
					{
						Result arg = leftUnit.Outputs  [i];
						Result newArg = arg.WithKind (ReplaceResultKind (arg.Name , arg.Kind ));

						args.Add (newArg);
					}

					return new Marker (new ModuleInstance (new Guarded (leftUnit.WithOutputs (args), reqUnit, embeddedArgs)));
				}

				throw new InvalidUnitException (left, "Expected the module instance definition");
			}

			if (left.GetStyle ().IsOption6 ())
			{
				TypeMask aType = TypeMask.OptionalNested;

				for (int i = 0; i < embeddedArgs.Length; i++)
				{
					// The assignment inside the condition keeps the narrowed mask for the next
					// argument.
					if (!TypeMask.IsOptional (aType = aType.Intersect (embeddedArgs [i].GetStyle ().Options ())))
					{
						throw new InvalidUnitException (
							embeddedArgs [i],
							"Expected argument no. " + i.ToString () + " to be a scalar expression");
					}
				}

				return new Marker (aType);
			}

			throw new InvalidUnitException (left, "Expected the module instance definition");
		}

		/// <summary>
		/// Return the result type without throwing an exception.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// When the marker passes IsOption30, its Options are cast to ModuleInstance. A
			// function module then reports its first output's kind instead of the instance marker;
			// any other marker is returned unchanged.
			Marker result = TryAnalyse ();

			if (result.IsOption30 ())
			{
				Procedure unit = ((ModuleInstance) result.Options ()).GetQualifier ().Owner ();

				if (unit.IsFunction )
				{
					return unit.FirstOutput .Kind;
				}

				return result;
			}

			return result;
		}

		/// <summary>
		/// Return the result type.
		/// </summary>
		public override Marker ToReference ()
		{
			// Same as ToDescriptor but through Analyse, so an invalid call throws
			// InvalidUnitException instead of returning Tertiary.
			Marker result = Analyse ();

			if (result.IsOption30 ())
			{
				Procedure unit = ((ModuleInstance) result.Options ()).GetQualifier ().Owner ();

				if (unit.IsFunction )
				{
					return unit.FirstOutput .Kind;
				}

				return result;
			}

			return result;
		}

		/// <summary>
		/// Replace the array kind of the module output by the specified name.
		/// </summary>
		private Marker ReplaceResultKind (string name, Marker kind)
		{
			// Only kinds whose Options are an ArrayValueType are rewritten; every other kind
			// passes through unchanged.
			ArrayValueType arrayType = kind.Options () as ArrayValueType;

			if (arrayType != null)
			{
				return new Marker (ReplaceArrayType (name, arrayType));
			}

			return kind;
		}

		/// <summary>
		/// Replace the fixed array type by the sized one that reads the module output.
		/// </summary>
		private ArrayValueType ReplaceArrayType (string name, ArrayValueType arrayType)
		{
			if (arrayType != null)
			{
				// An already sized array is returned as is, so a type that has been rewritten once
				// is not rewritten again.
				if (arrayType.HasMarked () is SizedArrayReference)
				{
					return arrayType;
				}

				// A fixed array becomes a sized one that keeps the qualifier and the fixed
				// reference's elements. It adds a render delegate and the layer of reqUnit's
				// context.
				if (arrayType.HasMarked () is FixedArrayReference)
				{
					FixedArrayReference fixedReference = arrayType.HasMarked () as FixedArrayReference;
					// The delegate captures this and name. GetModuleInstance runs only when the
					// delegate is invoked, so an invalid call throws at that point, not here.
					Func <SimulationCodeTypes, CodeExpression> render =
						nm => new InstanceFieldAccess (this, name).GetInitialOrValue (nm);

					return new ArrayValueType (
						arrayType.GetQualifier (),
						new SizedArrayReference (fixedReference.GetElements (), render, reqUnit.GetContext ().GetLayer ()));
				}

				// Array references that are neither sized nor fixed raise
				// InvalidOperationException, and so does a null array type.
				throw new InvalidOperationException ();
			}

			throw new InvalidOperationException ();
		}

		/// <summary>
		/// Get the module instance or null.
		/// </summary>
		public Guarded GetModuleInstanceOrNull ()
		{
			// Any marker for which IsOption30 is false gives null here instead of an exception.
			Marker result = TryAnalyse ();

			if (!result.IsOption30 ())
			{
				return null;
			}

			return ((ModuleInstance) result.Options ()).GetQualifier ();
		}

		/// <summary>
		/// Get the module instance for sure.
		/// </summary>
		public Guarded GetModuleInstance ()
		{
			// Throws InvalidUnitException through Analyse for an invalid call. The cast requires
			// the analysis to have produced a ModuleInstance marker.
			return ((ModuleInstance) Analyse ().Options ()).GetQualifier ();
		}

		/// <summary>
		/// Return the model slices that the module instance takes from outside the model, or
		/// null: a module defined within the model takes none.
		/// </summary>
		public SimulationModelSlicesCollection GetModelSlices ()
		{
			return null;
		}

		/// <summary>
		/// Return the script that reads the module instance from the model's map, with its inputs.
		/// </summary>
		public override string Translate (string name)
		{
			StringBuilder builder = new StringBuilder ();
			// For name m, left id 5 and argument ids 7 and 8, this builds
			// simulation.Return(TranslationOptionModule.ModuleInstance(m.get_Map().eval().get_Item(5),
			// [m.get_Map().eval().get_Item(7), m.get_Map().eval().get_Item(8)])).
			builder.AppendFormat ("simulation.Return(TranslationOptionModule.ModuleInstance({0}.get_Map().eval().get_Item({1}), [", name, left.GetId ());
			for (int i = 0; i < embeddedArgs.Length; i++)
			{
				// A separator goes before every argument except the first, so with no arguments
				// the list is an empty bracket pair.
				if (i > 0)
				{
					builder.Append (", ");
				}
				builder.AppendFormat ("{0}.get_Map().eval().get_Item({1})", name, embeddedArgs [i].GetId ());
			}
			builder.Append ("]))");
			return builder.ToString ();
		}

		/// <summary>
		/// Create the code generator for the expression.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes nm)
		{
			// The generator keeps a reference to this expression and analyses it only when it
			// renders.
			return new InstanceExpression (this, nm);
		}

		/// <summary>
		/// Create the code generator for the expression with the specified indices.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes nm, CodeExpression[] args)
		{
			// The generator keeps args and forwards them to the generators of the left unit and of
			// each argument, and to InstanceCallExpression.
			return new InstanceExpression (this, nm, args);
		}

		/// <summary>
		/// Declare the module instance fields.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			// Each Emit method asks for the instance without throwing and emits nothing when the
			// result is null, so an invalid call adds no fields or statements. Errors are left to
			// ToReference and the generators.
			Guarded instance = GetModuleInstanceOrNull ();
			if (instance != null) {
				InstanceCodeBuilder.AddInstanceFields (declarations, nm, sp, instance);
			}
		}

		/// <summary>
		/// Initialize the module instance in the constructor.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			// The constructor statements come from the builder; a fresh Guarded from TryAnalyse is
			// passed on each call.
			Guarded instance = GetModuleInstanceOrNull ();
			if (instance != null) {
				InstanceCodeBuilder.AppendInstanceInitialization (declarations, nm, sp, instance);
			}
		}

		/// <summary>
		/// Initialize the module instance in the constructor at the specified iteration.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp, int index)
		{
			Guarded instance = GetModuleInstanceOrNull ();
			if (instance != null) {
				// index is passed unchanged to the builder together with the instance.
				InstanceCodeBuilder.AppendIteration (declarations, nm, sp, index, instance);
			}
		}

		/// <summary>
		/// Correct the module instance in the constructor.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection initializators, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			Guarded instance = GetModuleInstanceOrNull ();
			if (instance != null) {
				// Correction statements are added to the initializator collection only when the
				// call analyses.
				InstanceCodeBuilder.AppendCorrection (initializators, nm, sp, instance);
			}
		}

		/// <summary>
		/// Pass the inputs to the module instance.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection initializators, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			Guarded instance = GetModuleInstanceOrNull ();
			if (instance != null) {
				// The builder emits the statements that pass the argument values to the instance.
				InstanceCodeBuilder.AppendSubElementInputs (initializators, nm, sp, instance);
			}
		}

		/// <summary>
		/// Dispose the module instance.
		/// </summary>
		public override void EmitPrologue (CodeStatementCollection initializators, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			Guarded instance = GetModuleInstanceOrNull ();
			if (instance != null) {
				// The disposal statements for the instance go into the prologue collection.
				InstanceCodeBuilder.AppendDisposal (initializators, nm, sp, instance);
			}
		}

		/// <summary>
		/// Return the expression that applies the module to its inputs.
		/// </summary>
		public override Expression GetStatements ()
		{
			// Inputs are built in argument order from each unit's value and applied to the left
			// unit's value. When reqUnit is an init unit, the application is wrapped in
			// InitWrapper.
			Expression[] inputs = new Expression[embeddedArgs.Length];
			for (int i = 0; i < embeddedArgs.Length; i++)
			{
				inputs [i] = embeddedArgs [i].GetValue ().GetStatements ();
			}

			// reqUnit is dereferenced here, so this method expects a copy bound by Append or
			// Prepend.
			if (!reqUnit.IsInitUnit ())
			{
				return new ModuleApplication (left.GetValue ().GetStatements (), inputs);
			}

			return new InitWrapper (new ModuleApplication (left.GetValue ().GetStatements (), inputs));
		}

		/// <summary>
		/// ToString().
		/// </summary>
		public override string ToString ()
		{
			StringBuilder builder = new StringBuilder ();
			// The text relies on each DataUnit's own ToString: a left unit shown as f with
			// arguments x and y gives f(x, y).
			builder.Append (left);
			builder.Append ("(");

			for (int i = 0; i < embeddedArgs.Length; i++)
			{
				if (i > 0)
				{
					builder.Append (", ");
				}

				builder.Append (embeddedArgs [i]);
			}

			builder.Append (")");
			return builder.ToString ();
		}

		/// <summary>
		/// Represents the code generator for the module instance expression.
		/// </summary>
		protected class InstanceExpression : ICodeGenerator, INotOperator, IRoundOperator, ISubtractOperator,
		CodeStreamBase, CacheMetricExpressions.ExpressionBase, IValueSource, IIndexBinder, IMinOperator,
		IComparisonOperator, IUnitSource, ISqrtOperator, IMultiplyOperator, IRangeNode, IAbsOperator
		{
			private LookupComponent parentConstruct;
			/// <summary>
			/// args is null for the plain generator. When set, it is forwarded to every
			/// sub-generator and selects the call form in INotOperator.Render.
			/// </summary>
			private CodeExpression[] args;

			/// <summary>
			/// Represents the code generator for the module instance expression.
			/// </summary>
			public InstanceExpression (LookupComponent parentConstruct, SimulationCodeTypes nm)
			{
				this.parentConstruct = parentConstruct;
				this.args = null;
			}

			/// <summary>
			/// Represents the code generator for the module instance expression with indices.
			/// </summary>
			public InstanceExpression (LookupComponent parentConstruct, SimulationCodeTypes nm, CodeExpression[] args)
			{
				this.parentConstruct = parentConstruct;
				this.args = args;
			}

			/// <summary>
			/// Return the reference to the module instance.
			/// </summary>
			CodeExpression INotOperator.Render (SimulationCodeTypes nm)
			{
				// Unlike the other render methods here, this one uses the throwing
				// GetModuleInstance, so an invalid call surfaces as InvalidUnitException.
				Guarded instance = parentConstruct.GetModuleInstance ();
				if (args == null)
				{
					return InstanceCodeBuilder.InstanceFieldReference (nm, instance);
				}
				return InstanceCodeBuilder.InstanceCallExpression (nm, instance, args);
			}

			/// <summary>
			/// Create the code generator for the input by the specified index.
			/// </summary>
			private ICodeGenerator CreateInputExpression (SimulationCodeTypes nm, int index)
			{
				// index selects a position in the parent's argument array, so it must be less than
				// that array's length.
				if (args == null)
				{
					return parentConstruct.embeddedArgs [index].GetValue ().CreateExpression (nm);
				}
				return parentConstruct.embeddedArgs [index].GetValue ().CreateIndexedExpression (nm, args);
			}

			/// <summary>
			/// Create the code generator for the module part.
			/// </summary>
			private ICodeGenerator CreateTargetExpression (SimulationCodeTypes nm)
			{
				if (args == null)
				{
					return parentConstruct.left.GetValue ().CreateExpression (nm);
				}
				return parentConstruct.left.GetValue ().CreateIndexedExpression (nm, args);
			}

			/// <summary>
			/// Return the real value.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes nm)
			{
				// A function module is read through its first output, converted to double. Any
				// other case casts the left unit's generator to IIndexOperator and passes it one
				// generator per argument.
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return ConvertHelper.ToDouble (nm.MapExpression (GetOutputExpression (nm, instance)));
				}

				IRoundOperator[] inputs = new IRoundOperator[parentConstruct.embeddedArgs.Length];
				for (int i = 0; i < parentConstruct.embeddedArgs.Length; i++)
				{
					// Each argument generator must implement IRoundOperator for this cast to
					// succeed.
					inputs [i] = (IRoundOperator) CreateInputExpression (nm, i);
				}

				return ((IIndexOperator) CreateTargetExpression (nm)).RenderArgs (nm, inputs);
			}

			/// <summary>
			/// Return the integer value.
			/// </summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					// A function module's output is converted directly. Otherwise the double from
					// Render5 is converted, so a non-function call goes through a double first.
					return ConvertHelper.ToInt32 (nm.MapExpression (GetOutputExpression (nm, instance)));
				}
				return ConvertHelper.ToInt32 (Render5 (nm));
			}

			/// <summary>
			/// Return the boolean value.
			/// </summary>
			public virtual CodeExpression RenderAlt (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					// Boolean form: same two paths as RenderNegated, converting with ToBoolean.
					return ConvertHelper.ToBoolean (nm.MapExpression (GetOutputExpression (nm, instance)));
				}
				return ConvertHelper.ToBoolean (Render5 (nm));
			}

			public CodeExpression Render3 (SimulationCodeTypes nm)
			{
				// The accessors from here on serve only function modules and throw
				// InvalidOperationException otherwise. Some pass the output through
				// nm.MapExpression; ISubtractOperator.Render, GetInitExpression,
				// GetPlainExpression and IMinOperator.Render return it unmapped.
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return nm.MapExpression (GetOutputExpression (nm, instance));
				}
				throw new InvalidOperationException ();
			}

			public CodeExpression Render4 (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return nm.MapExpression (GetOutputExpression (nm, instance));
				}
				throw new InvalidOperationException ();
			}

			public CodeExpression GetPointerExpression (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return nm.MapExpression (GetOutputExpression (nm, instance));
				}
				throw new InvalidOperationException ();
			}

			CodeExpression IAbsOperator.Render (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return nm.MapExpression (GetOutputExpression (nm, instance));
				}
				throw new InvalidOperationException ();
			}

			public virtual CodeExpression RenderConverted (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return nm.MapExpression (GetOutputExpression (nm, instance));
				}
				throw new InvalidOperationException ();
			}

			CodeExpression ISubtractOperator.Render (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return GetOutputExpression (nm, instance);
				}
				throw new InvalidOperationException ();
			}

			public CodeExpression GetInitExpression (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return GetOutputExpression (nm, instance);
				}
				throw new InvalidOperationException ();
			}

			public CodeExpression GetPlainExpression (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return GetOutputExpression (nm, instance);
				}
				throw new InvalidOperationException ();
			}

			public CodeExpression RenderUnit (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					// The unit form wraps the current or Initial property in UnitConvert.ToUnit
					// instead of mapping it.
					return GetOutputUnitExpression (nm, instance);
				}
				throw new InvalidOperationException ();
			}

			CodeExpression IMinOperator.Render (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					return GetOutputExpression (nm, instance);
				}
				throw new InvalidOperationException ();
			}

			/// <summary>
			/// Bind the array output to the specified indices.
			/// </summary>
			public ICodeGenerator BindArguments (SimulationCodeTypes nm, CodeExpression[] indices)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					// The array type is read from the Trigger unit's style. Its reference must be
					// a SizedArrayReference so that the item generator can subtract the lower
					// bounds.
					ArrayValueType arrayType = (ArrayValueType) instance.Trigger ().GetStyle ().Options ();
					return new ArrayItemExpression (GetOutputExpression (nm, instance), (SizedArrayReference) arrayType.HasMarked (), indices);
				}
				throw new InvalidOperationException ();
			}

			/// <summary>
			/// Return the lower bound of the array output.
			/// </summary>
			CodeExpression IComparisonOperator.Render (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					// For the array output, the lower bound is rendered as the constant 0.
					return new CodePrimitiveExpression (0);
				}
				throw new InvalidOperationException ();
			}

			/// <summary>
			/// Return the upper bound of the array output.
			/// </summary>
			public CodeExpression RenderInverted (SimulationCodeTypes nm)
			{
				Guarded instance = parentConstruct.GetModuleInstanceOrNull ();
				if (instance != null && instance.Owner ().IsFunction )
				{
					// The upper bound is Length minus one: an output of length 10 gives 9.
					CodePropertyReferenceExpression length = new CodePropertyReferenceExpression (GetOutputExpression (nm, instance), "Length");
					CodeExpression one = new CodePrimitiveExpression (1);
					return new CodeBinaryOperatorExpression (length, CodeBinaryOperatorType.Subtract, one);
				}
				throw new InvalidOperationException ();
			}

			/// <summary>
			/// isElementOrArray is not read; both flagged forms defer to the unflagged bounds.
			/// </summary>
			public CodeExpression RenderFlagged (SimulationCodeTypes nm, bool isElementOrArray)
			{
				return ((IComparisonOperator) this).Render (nm);
			}

			public CodeExpression RenderFlaggedInverted (SimulationCodeTypes nm, bool isElementOrArray)
			{
				return RenderInverted (nm);
			}

			/// <summary>
			/// Return the output of the module instance.
			/// </summary>
			private CodeExpression GetOutputExpression (SimulationCodeTypes nm, Guarded instance)
			{
				// An active instance uses the initial output. Otherwise the first output is read
				// as a property of the instance field: an output y on unit 12, with no layer,
				// gives this.inst12.y.
				if (instance.IsActive ())
				{
					return GetInitialOutputExpression (nm, instance);
				}
				return new CodePropertyReferenceExpression (GetInstanceReference (nm, instance), instance.Owner ().FirstOutput .Name);
			}

			/// <summary>
			/// Return the initial output of the module instance.
			/// </summary>
			private CodeExpression GetInitialOutputExpression (SimulationCodeTypes nm, Guarded instance)
			{
				Marker kind = instance.Owner ().FirstOutput .Kind;
				// Four kinds have their own fixed expressions. Every other kind reads the first
				// output's property with the suffix Initial, for example this.inst12.yInitial.
				if (kind.IsOption14 ())
				{
					return TerminateExpression.Build (nm);
				}
				if (kind.IsOption13 ())
				{
					return IdentityGenerator.CreateIdentityCall (nm);
				}
				if (kind.IsOption16 ())
				{
					return EmptyReferenceCodeGen.BuildEmptyReferenceExpression (nm);
				}
				if (kind.IsOption17 ())
				{
					return EmptyCodeGen.BuildEmptyExpression (nm);
				}
				return new CodePropertyReferenceExpression (GetInstanceReference (nm, instance), instance.Owner ().FirstOutput .Name + "Initial");
			}

			/// <summary>
			/// Return the output of the module instance converted to the unit value.
			/// </summary>
			private CodeExpression GetOutputUnitExpression (SimulationCodeTypes nm, Guarded instance)
			{
				// Unlike GetOutputExpression, there are no special kinds here; both branches end
				// in UnitConvert.ToUnit on the current or the Initial property.
				if (instance.IsActive ())
				{
					return GetInitialOutputUnitExpression (nm, instance);
				}
				CodeExpression output = new CodePropertyReferenceExpression (GetInstanceReference (nm, instance), instance.Owner ().FirstOutput .Name);
				return new CodeMethodInvokeExpression (
					new CodeTypeReferenceExpression (typeof (RenreNex.Lang.Simulations.Utils.UnitConvert)),
					"ToUnit",
					new CodeExpression[] { output });
			}

			/// <summary>
			/// Return the initial output of the module instance converted to the unit value.
			/// </summary>
			private CodeExpression GetInitialOutputUnitExpression (SimulationCodeTypes nm, Guarded instance)
			{
				CodeExpression output = new CodePropertyReferenceExpression (GetInstanceReference (nm, instance), instance.Owner ().FirstOutput .Name + "Initial");
				return new CodeMethodInvokeExpression (
					new CodeTypeReferenceExpression (typeof (RenreNex.Lang.Simulations.Utils.UnitConvert)),
					"ToUnit",
					new CodeExpression[] { output });
			}

			/// <summary>
			/// Return the reference to the module instance field.
			/// </summary>
			private static CodeExpression GetInstanceReference (SimulationCodeTypes nm, Guarded instance)
			{
				// The field is named inst plus the Trigger unit's id. When that unit's context has
				// a layer, the layer wraps the field reference with its parameters, addressing the
				// instance per index.
				DataUnit unit = instance.Trigger ();
				IExpressionNode indexNode = unit.GetContext ().GetLayer ();
				CodeExpression[] parameters = indexNode != null ? indexNode.Parameters () : null;
				CodeExpression result = new CodeFieldReferenceExpression (new CodeThisReferenceExpression (), "inst" + unit.GetId ().ToString ());
				if (indexNode != null)
				{
					result = indexNode.RenderWithArgs (nm, parameters, result);
				}
				return result;
			}
		}

		/// <summary>
		/// Represents the access to the module instance output by the specified name.
		/// </summary>
		private class InstanceFieldAccess : ICodeGenerator, IMinOperator
		{
			private LookupComponent parentConstruct;
			private string name;

			public InstanceFieldAccess (LookupComponent parentConstruct, string name)
			{
				this.parentConstruct = parentConstruct;
				this.name = name;
			}

			public InstanceFieldAccess (LookupComponent parentConstruct, string name, CodeExpression[] args)
			{
				this.parentConstruct = parentConstruct;
				this.name = name;
			}

			public CodeExpression Render (SimulationCodeTypes nm)
			{
				return GetInitialOrValue (nm);
			}

			/// <summary>
			/// Return the initial or current output value.
			/// </summary>
			public CodeExpression GetInitialOrValue (SimulationCodeTypes nm)
			{
				// Throws through GetModuleInstance for an invalid call. The property name comes
				// from OutputsByName under name, with the Initial suffix while the instance is
				// active.
				Guarded instance = parentConstruct.GetModuleInstance ();
				if (instance.IsActive ())
				{
					return new CodePropertyReferenceExpression (GetInstanceReference (nm, instance.Trigger ()), instance.Owner ().OutputsByName  [name].Name + "Initial");
				}
				return new CodePropertyReferenceExpression (GetInstanceReference (nm, instance.Trigger ()), instance.Owner ().OutputsByName  [name].Name);
			}

			/// <summary>
			/// Return the reference to the module instance field.
			/// </summary>
			private static CodeExpression GetInstanceReference (SimulationCodeTypes nm, DataUnit unit)
			{
				// Same field naming and layer wrapping as InstanceExpression.GetInstanceReference,
				// but it takes the unit directly.
				IExpressionNode indexNode = unit.GetContext ().GetLayer ();
				CodeExpression[] parameters = indexNode != null ? indexNode.Parameters () : null;
				CodeExpression result = new CodeFieldReferenceExpression (new CodeThisReferenceExpression (), "inst" + unit.GetId ().ToString ());
				if (indexNode != null)
				{
					result = indexNode.RenderWithArgs (nm, parameters, result);
				}
				return result;
			}
		}

		/// <summary>
		/// Represents the item of the array output.
		/// </summary>
		private class ArrayItemExpression : ICodeGenerator, IRoundOperator, ISubtractOperator, CodeStreamBase,
		CacheMetricExpressions.ExpressionBase, IValueSource, IMinOperator, IComparisonOperator, IUnitSource,
		ISqrtOperator, IMultiplyOperator, IRangeNode, IAbsOperator
		{
			private CodeExpression array;
			private SizedArrayReference reference;
			private CodeExpression[] indices;

			public ArrayItemExpression (CodeExpression array, SizedArrayReference reference, CodeExpression[] indices)
			{
				// array is the output expression, reference supplies a lower bound per dimension,
				// and indices holds the index to apply in each dimension.
				this.array = array;
				this.reference = reference;
				this.indices = indices;
			}

			public CodeExpression Render5 (SimulationCodeTypes nm)
			{
				// The double, integer and boolean forms convert the mapped element; the forms
				// below return it mapped or raw, following the same split as InstanceExpression.
				return ConvertHelper.ToDouble (nm.MapExpression (GetElementExpression (nm)));
			}

			public CodeExpression RenderNegated (SimulationCodeTypes nm)
			{
				return ConvertHelper.ToInt32 (nm.MapExpression (GetElementExpression (nm)));
			}

			public CodeExpression RenderAlt (SimulationCodeTypes nm)
			{
				return ConvertHelper.ToBoolean (nm.MapExpression (GetElementExpression (nm)));
			}

			public CodeExpression Render3 (SimulationCodeTypes nm)
			{
				return nm.MapExpression (GetElementExpression (nm));
			}

			public CodeExpression Render4 (SimulationCodeTypes nm)
			{
				return nm.MapExpression (GetElementExpression (nm));
			}

			public CodeExpression GetPointerExpression (SimulationCodeTypes nm)
			{
				return nm.MapExpression (GetElementExpression (nm));
			}

			CodeExpression IAbsOperator.Render (SimulationCodeTypes nm)
			{
				return nm.MapExpression (GetElementExpression (nm));
			}

			public CodeExpression RenderConverted (SimulationCodeTypes nm)
			{
				return nm.MapExpression (GetElementExpression (nm));
			}

			CodeExpression ISubtractOperator.Render (SimulationCodeTypes nm)
			{
				return GetElementExpression (nm);
			}

			public CodeExpression GetInitExpression (SimulationCodeTypes nm)
			{
				return GetElementExpression (nm);
			}

			public CodeExpression GetPlainExpression (SimulationCodeTypes nm)
			{
				return GetElementExpression (nm);
			}

			public CodeExpression RenderUnit (SimulationCodeTypes nm)
			{
				return GetElementExpression (nm);
			}

			CodeExpression IMinOperator.Render (SimulationCodeTypes nm)
			{
				return GetElementExpression (nm);
			}

			CodeExpression IComparisonOperator.Render (SimulationCodeTypes nm)
			{
				// The item's lower bound is rendered as 0, and its upper bound as the element's
				// Length minus one.
				return new CodePrimitiveExpression (0);
			}

			public CodeExpression RenderInverted (SimulationCodeTypes nm)
			{
				CodePropertyReferenceExpression length = new CodePropertyReferenceExpression (GetElementExpression (nm), "Length");
				CodeExpression one = new CodePrimitiveExpression (1);
				return new CodeBinaryOperatorExpression (length, CodeBinaryOperatorType.Subtract, one);
			}

			public CodeExpression RenderFlagged (SimulationCodeTypes nm, bool isElementOrArray)
			{
				return ((IComparisonOperator) this).Render (nm);
			}

			public CodeExpression RenderFlaggedInverted (SimulationCodeTypes nm, bool isElementOrArray)
			{
				return RenderInverted (nm);
			}

			/// <summary>
			/// Return the array item shifted by the lower bounds.
			/// </summary>
			private CodeExpression GetElementExpression (SimulationCodeTypes nm)
			{
				// One indexer is added per index, each subtracting the expression reference.Render
				// gives for that dimension. Indices i and j with bounds 1 and 0 give array[i -
				// 1][j - 0]. With no indices the array itself is returned.
				CodeExpression result = array;
				for (int i = 0; i < indices.Length; i++)
				{
					CodeExpression lowerBound = reference.Render (nm, i);
					CodeExpression index = new CodeBinaryOperatorExpression (indices [i], CodeBinaryOperatorType.Subtract, lowerBound);
					result = new CodeArrayIndexerExpression (result, new CodeExpression[] { index });
				}
				return result;
			}
		}
	}
}
