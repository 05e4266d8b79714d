/*
 * Wraps an expression that must yield a reference to one of six value kinds and turns it into type
 * markers, script text and CodeDom code. The two validators and GetReferenceValueCodeType test the
 * reference's qualifier in the same order (sized, optional, weak, global, lazy, static), and the
 * first match wins. That keeps the type marker and the CLR type in step: a weak qualifier gives
 * WeakNested and SamplingStats<Int32>. The Emit methods pass the unit, the wrapped expression and
 * that CLR type to ExpressionCodeBuilder. RefAccessor renders expressions from the unit alone.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.CodeGeneration;
using Expressions;
using Random;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>Represents a function that applies the reference and returns the current value of the computation.</summary>
	public class InitBaseExpression : ComputeNodeBase
	{
		/// <summary>
		/// Null when built through the public constructor, so every ExpressionCodeBuilder call and
		/// RefAccessor receives a null unit until Prepend binds one.
		/// </summary>
		private readonly DataUnit _unit;
		/// <summary>
		/// Protected so subclasses can reach the wrapped reference expression; every type check,
		/// translation and emit step reads it.
		/// </summary>
		protected readonly Expression _data;

		/// <summary>Initializes a new instance with the specified data unit and data.</summary>
		protected InitBaseExpression (DataUnit unit, Expression data)
		{
			_unit = unit;
			_data = data;
		}
		
		/// <summary>Initializes a new instance with the specified entity data.</summary>
		public InitBaseExpression (Expression data)
		{
			// An unbound instance. Prepend creates the bound copies.
			_unit = null;
			_data = data;
		}
		
		/// <summary>Create the generator bound to the specified data unit.</summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Returns a ReferenceInitExpression, not an instance of this class, built over the
			// derivative of the data for the unit.
			return new ReferenceInitExpression (unit, _data.Derivative (unit));
		}
		
		/// <summary>Create a copy for the specified data unit.</summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// Keeps this node type but binds it to the unit and replaces the data with its
			// gradient for that unit.
			return new InitBaseExpression (unit, _data.Gradient (unit));
		}

		/// <summary>
		/// Non-throwing check used by ToDescriptor. Any mask that is not async, or an async mask
		/// whose qualifier matches none of the six tests, yields CounterDefaults.Error.
		/// </summary>
		private TypeMask OnValidateReferenceValueAndGetType (TypeMask referenceType)
		{
			if (TypeMask.IsAsync (referenceType)) {
				// The cast takes for granted that an async mask is a ClrTypeDescriptor. Its
				// qualifier names the type of the referenced value.
				var valueType = ((ClrTypeDescriptor)referenceType).GetQualifier ();
				if (TypeMask.IsSized (valueType)) {
					// The order of these tests decides the result when a qualifier passes more
					// than one of them, so keep it the same in all three methods.
					return TypeMask.SizedNested;
				} else if (TypeMask.IsOptional (valueType)) {
					return TypeMask.OptionalNested;
				} else if (TypeMask.IsWeak (valueType)) {
					return TypeMask.WeakNested;
				} else if (TypeMask.IsGlobal (valueType)) {
					return TypeMask.GlobalNested;
				} else if (TypeMask.IsLazy (valueType)) {
					return TypeMask.LazyNested;
				} else if (TypeMask.IsStatic (valueType)) {
					return TypeMask.StaticNested;
				} else {
					// An unknown qualifier gives the error mask rather than an exception.
					return CounterDefaults.Error;
				}
			} else {
				return CounterDefaults.Error;
			}
		}

		/// <summary>
		/// Throwing form of the check above, used by ToReference. It gives the same results for the
		/// same input but raises InvalidTermException tied to the data where the other returns
		/// Error.
		/// </summary>
		private TypeMask OnValidateReferenceValueAndGetTypeWhyFail (TypeMask referenceType)
		{
			if (TypeMask.IsAsync (referenceType)) {
				var valueType = ((ClrTypeDescriptor)referenceType).GetQualifier ();
				if (TypeMask.IsSized (valueType)) {
					return TypeMask.SizedNested;
				} else if (TypeMask.IsOptional (valueType)) {
					return TypeMask.OptionalNested;
				} else if (TypeMask.IsWeak (valueType)) {
					return TypeMask.WeakNested;
				} else if (TypeMask.IsGlobal (valueType)) {
					return TypeMask.GlobalNested;
				} else if (TypeMask.IsLazy (valueType)) {
					return TypeMask.LazyNested;
				} else if (TypeMask.IsStatic (valueType)) {
					return TypeMask.StaticNested;
				} else {
					// The message lists the six accepted reference types, one for each branch
					// above.
					throw new InvalidTermException (_data, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
				}
			} else {
				throw new InvalidTermException (_data, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
			}
		}
		
		/// <summary>Get the type of the entity.</summary>
		public override Marker ToDescriptor ()
		{
			// Takes the type from the simplified data and never throws on a bad type.
			return new Marker (OnValidateReferenceValueAndGetType (_data.Simplify ().Options ()));
		}
		
		/// <summary>Check and get the type of the entity.</summary>
		public override Marker ToReference ()
		{
			// Takes the type from the normalized data and throws InvalidTermException when the
			// type is not accepted.
			return new Marker (OnValidateReferenceValueAndGetTypeWhyFail (_data.Normalize ().Options ()));
		}

		/// <summary>
		/// Maps the reference's value type to the CLR type used in generated code. Unlike the
		/// validators it throws a plain InvalidOperationException, so callers should validate
		/// first.
		/// </summary>
		private CodeTypeReference GetReferenceValueCodeType ()
		{			
			// Uses the simplified form, as ToDescriptor does, so both take their type from the
			// same form of the data.
			var type = _data.Simplify ().Options ();
			if (TypeMask.IsAsync (type)) {
				var valueType = ((ClrTypeDescriptor)type).GetQualifier ();
				if (TypeMask.IsSized (valueType)) {
					// Sized maps to Int32 and optional maps to Double. The stats branches follow
					// the same integer and double split.
					return new CodeTypeReference (typeof(Int32));
				} else if (TypeMask.IsOptional (valueType)) {
					return new CodeTypeReference (typeof(Double));
				} else if (TypeMask.IsWeak (valueType)) {
					return new CodeTypeReference (typeof(global::Simulation.Qualeto.SamplingStats<Int32>));
				} else if (TypeMask.IsGlobal (valueType)) {
					return new CodeTypeReference (typeof(global::Simulation.Qualeto.SamplingStats<Double>));
				} else if (TypeMask.IsLazy (valueType)) {
					return new CodeTypeReference (typeof(global::Simulation.Qualeto.TimingStats<Int32>));
				} else if (TypeMask.IsStatic (valueType)) {
					return new CodeTypeReference (typeof(global::Simulation.Qualeto.TimingStats<Double>));
				} else {
					throw new InvalidOperationException ();
				}
			} else {
				throw new InvalidOperationException ();
			}	
		}

		/// <summary>Return the script expression.</summary>
		public override string Translate (string tag)
		{
			// The doubled braces come out as literal braces, and {0} is the description of the
			// data for the tag. The result is a script call that binds the data and passes the
			// bound value r to the dynamics function.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.ReferenceComputationValueDynamicsExpression (r);\n}})", _data.Describe (tag));
		}
		
		/// <summary>Create the code generator for the expression.</summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			// Both factory methods hand this node to RefAccessor, which keeps only its unit.
			return new InitBaseExpression.RefAccessor (this, types);
		}
		
		/// <summary>Create the code generator for the expression with the specified arguments.</summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new InitBaseExpression.RefAccessor (this, types, args);
		}
		
		/// <summary>Generate the member declarations.</summary>
		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes types, CodeGenOptions options)
		{
			// Each emit method passes the same unit, data and CLR value type, so an unsupported
			// type throws here at code generation time.
			ExpressionCodeBuilder.AddMemberAccessor (decls, types, options, _unit, _data, GetReferenceValueCodeType ());
		}
		
		/// <summary>Generate the statements.</summary>
		public override void EmitStatements (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExpressionCodeBuilder.AppendStatementAccessor (main, types, options, _unit, _data, GetReferenceValueCodeType ());
		}
		
		/// <summary>Generate the statements at the specified index.</summary>
		public override void EmitStatementsAt (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options, int index)
		{
			ExpressionCodeBuilder.AppendIndexedStatementAccessor (main, types, options, index, _unit, _data, GetReferenceValueCodeType ());
		}
		
		/// <summary>Generate the initialization statements.</summary>
		public override void EmitInitialization (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExpressionCodeBuilder.AppendAccessorStatement (main, types, options, _unit, _data, GetReferenceValueCodeType ());
		}
		
		/// <summary>Generate the final statements.</summary>
		public override void EmitFinalization (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExpressionCodeBuilder.AppendWriteStatement (main, types, options, _unit, _data, GetReferenceValueCodeType ());
		}
		
		/// <summary>Create the definition.</summary>
		public override Expression GetStatements ()
		{
			// The definition wraps the original data, not the simplified or normalized form.
			return new RefDispatch (_data);
		}
		
		/// <summary>Return the string representation.</summary>
		public override string ToString ()
		{
			// A null data value prints as "ref()".
			return string.Concat ("ref(", _data?.ToString (), ")");
		}
		
		/// <summary>Represents a writer of the model's code for C# language.</summary>
		protected class RefAccessor : IRoundOperator, ICodeGenerator, ISqrtOperator, IMultiplyOperator, IRangeNode, IAbsOperator
		{
			/// <summary>
			/// Copied from the outer node at construction. The types and args given to the
			/// constructors are not stored.
			/// </summary>
			private readonly DataUnit _unit;

			/// <summary>Create a new writer.</summary>
			public RefAccessor (InitBaseExpression data, SimulationCodeTypes types)
			{
				this._unit = data._unit;
			}
			
			/// <summary>Create a new writer.</summary>
			public RefAccessor (InitBaseExpression data, SimulationCodeTypes types, CodeExpression[] args)
			{
				this._unit = data._unit;
			}
			
			///<summary>Generate the expression.</summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				// Each render method below passes only the stored unit to a different
				// ExpressionCodeBuilder method, so the output depends on the unit and the types
				// argument and not on the wrapped data.
				return ExpressionCodeBuilder.GenerateDelayValue (types, this._unit);
			}
			
			///<summary>Generate the expression.</summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return ExpressionCodeBuilder.ToSecondaryExpression (types, this._unit);
			}
			
			///<summary>Generate the expression.</summary>
			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return ExpressionCodeBuilder.ToTertiaryExpression (types, this._unit);
			}
			
			///<summary>Generate the expression.</summary>
			public virtual CodeExpression Render3 (SimulationCodeTypes types)
			{
				return ExpressionCodeBuilder.ToRawExpression (types, this._unit);
			}
			
			///<summary>Generate the expression.</summary>
			public virtual CodeExpression Render4 (SimulationCodeTypes types)
			{
				return ExpressionCodeBuilder.ToDirectExpression (types, this._unit);
			}
			
			///<summary>Generate the expression.</summary>
			public virtual CodeExpression GetPointerExpression (SimulationCodeTypes types)
			{
				return ExpressionCodeBuilder.ToPlainExpression (types, this._unit);
			}
			
			///<summary>Generate the expression.</summary>
			public virtual CodeExpression Render (SimulationCodeTypes types)
			{
				return ExpressionCodeBuilder.ToIndexedExpression (types, this._unit);
			}
		}
	}
}
