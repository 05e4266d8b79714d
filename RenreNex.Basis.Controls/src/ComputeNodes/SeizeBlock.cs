using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using App.CodeGeneration;
using App.Facility;
using App.Blocks;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{
	/// <summary>The seize of the block.</summary>
	public class SeizeBlock : ComputeNodeBase
	{
		private readonly DataUnit _unit;
		private readonly Expression _data;

		/// <summary>Initializes a new instance with the specified data unit and data.</summary>
		protected SeizeBlock (DataUnit unit, Expression data)
		{
			_unit = unit;
			_data = data;
		}
		
		/// <summary>Initializes a new instance with the specified entity data.</summary>
		public SeizeBlock (Expression data)
		{
			_unit = null;
			_data = data;
		}
		
		/// <summary>Create the generator bound to the specified data unit.</summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// The bound generator depends only on the unit, not on the data.
			return new App.Blocks.ExpressionBuilder().Append (unit);
		}
		
		/// <summary>Create a copy for the specified data unit.</summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new SeizeBlock (unit, _data.Gradient (unit));
		}

		/// <summary>
		/// Only a looped type whose qualifier is full or optional is a facility, and it is always
		/// reported as TaggedOptional. Anything else returns the error mask without throwing.
		/// </summary>
		private TypeMask OnValidateFacilityAndGetType (TypeMask type)
		{
			if (TypeMask.IsLooped (type)) {
				if (Qualifier.IsFull (type.GetQualifier ()) || Qualifier.IsOptional (type.GetQualifier ())) {
					return TypeMask.TaggedOptional;
				}
			}
			return CounterDefaults.Error;
		}
		
		/// <summary>
		/// Throwing counterpart used by GetOutputType; its condition must stay identical to
		/// OnValidateFacilityAndGetType.
		/// </summary>
		private TypeMask OnValidateFacilityAndCheckType (TypeMask type)
		{
			if (TypeMask.IsLooped (type)) {
				if (Qualifier.IsFull (type.GetQualifier ()) || Qualifier.IsOptional (type.GetQualifier ())) {
					return TypeMask.TaggedOptional;
				}
			}
			throw new InvalidTermException (_data, "Expected the facility entity");
		}
		
		/// <summary>Get the type of the entity.</summary>
		public override Marker ToDescriptor ()
		{
			return new Marker (OnValidateFacilityAndGetType (_data.Simplify ().Options ()));
		}
		
		/// <summary>Check and get the type of the entity.</summary>
		public override Marker ToReference ()
		{
			return new Marker (OnValidateFacilityAndCheckType (_data.Normalize ().Options ()));
		}
		
		/// <summary>Return the script expression.</summary>
		public override string Translate (string tag)
		{
			// The seize is wrapped in simulation.Return so the bound function yields a
			// computation, not a raw value.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.SeizeBlock(r));\n}})", _data.Describe (tag));
		}
		
		/// <summary>Create the code generator for the expression.</summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new SeizeBlock.SeizeAccessor (this, types);
		}
		
		/// <summary>Create the code generator for the expression with the specified arguments.</summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new SeizeBlock.SeizeAccessor (this, types, args);
		}

		/// <summary>Generate the member declarations.</summary>
		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Generate the statements.</summary>
		public override void EmitStatements (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Generate the statements at the specified index.</summary>
		public override void EmitStatementsAt (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options, int size)
		{
		}
		
		/// <summary>Generate the initialization statements.</summary>
		public override void EmitInitialization (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Generate the final statements.</summary>
		public override void EmitFinalization (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Create the definition.</summary>
		public override Expression GetStatements ()
		{
			// An init unit gets an identity block, so no seize is defined during initialisation.
			// An unbound node (null unit) always gets the seize.
			if (_unit == null || !_unit.IsInitUnit ()) {
				return new Expressions.SeizeBlock (_data);
			} else {
				return new IdentityBlock ();
			}
		}
		
		/// <summary>Return the string representation.</summary>
		public override string ToString ()
		{
			// Null data renders as "Block.seize()".
			return string.Concat ("Block.seize(", _data?.ToString (), ")");
		}
		
		/// <summary>Represents a writer of the model's code for C# language.</summary>
		protected class SeizeAccessor : ISubtractOperator, ICodeGenerator
		{
			private readonly IDivideOperator _operand;

			/// <summary>Create a new writer.</summary>
			public SeizeAccessor (SeizeBlock data, SimulationCodeTypes types)
			{
				// Throws InvalidCastException if the operand's generator does not implement
				// IDivideOperator.
				this._operand = (IDivideOperator)data._data.CreateExpression (types);
			}
			
			/// <summary>Create a new writer.</summary>
			public SeizeAccessor (SeizeBlock data, SimulationCodeTypes types, CodeExpression[] args)
			{
				this._operand = (IDivideOperator)data._data.CreateIndexedExpression (types, args);
			}
			
			/// <summary>Generate an expression.</summary>
			public virtual CodeExpression Render (SimulationCodeTypes types)
			{
				return SeizeResourceGenerator.GenerateSeize (types, this._operand);
			}
		}
	}
}
