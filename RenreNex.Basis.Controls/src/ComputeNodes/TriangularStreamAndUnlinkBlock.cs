/*
 * Defines two graph compute nodes and their code-generation helpers: one is built from three
 * operand expressions (minimum, mode, maximum), the other ties a value unit to chain, block and
 * entity units. Each node answers the same base-class questions: how it combines with a unit
 * through Prepend or Append, which type marker ToDescriptor and ToReference yield, what script
 * text Translate emits, which evaluation expression GetStatements returns, and which generator
 * CreateExpression builds. The nested generator classes resolve their operand generators once, at
 * construction, and pass them to a builder when output is requested. TRACE is defined so that the
 * Trace.Assert checks in the Prepend methods are compiled in.
 */
#define TRACE
#pragma warning disable 1591

namespace ComputeNodes
{
	
	/// <summary>
	/// Holds three operand expressions plus, when created through Prepend, the unit they were
	/// differentiated against; the public constructor leaves that unit null.
	/// </summary>
	public class TriangularStream : global::App.CodeGeneration.ComputeNodeBase
	{
		/// <summary>
		/// Null for nodes from the public constructor; GetStatements treats the node as empty only
		/// when this is non-null and an init unit.
		/// </summary>
		private readonly global::ModelGraph.DataUnit _unit;
		private readonly global::CodeDomAdapters.Expression _min;
		private readonly global::CodeDomAdapters.Expression _mode;
		private readonly global::CodeDomAdapters.Expression _max;
		
		/// <summary>
		/// Used by Prepend to carry the unit along with the already-differentiated operands.
		/// </summary>
		protected TriangularStream(global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression min, global::CodeDomAdapters.Expression mode, global::CodeDomAdapters.Expression max)
		{
			this._unit = unit;
			this._min = min;
			this._mode = mode;
			this._max = max;
		}
		
		public TriangularStream(global::CodeDomAdapters.Expression min, global::CodeDomAdapters.Expression mode, global::CodeDomAdapters.Expression max)
		{
			this._unit = null;
			this._min = min;
			this._mode = mode;
			this._max = max;
		}
		
		/// <summary>
		/// Ignores this node's operands and delegates to a fresh EmptyStream, so appending a unit
		/// gives whatever an empty stream gives.
		/// </summary>
		public override global::CodeDomAdapters.CodeGenerator Append(global::ModelGraph.DataUnit unit)
		{
			return new global::App.Translation.EmptyStream().Append(unit);
		}
		
		/// <summary>
		/// Builds a new node rather than changing this one: each operand is replaced by its
		/// Gradient with respect to unit, and unit is kept so GetStatements can later check
		/// IsInitUnit.
		/// </summary>
		public override global::CodeDomAdapters.CodeGenerator Prepend(global::ModelGraph.DataUnit unit)
		{
			return new global::ComputeNodes.TriangularStream(
				unit, 
				this._min.Gradient(unit), 
				this._mode.Gradient(unit), 
				this._max.Gradient(unit));
		}
		
		/// <summary>
		/// Non-throwing check: TypedFull only when all three masks pass IsOptional; any single
		/// failure yields the Error mask.
		/// </summary>
		private global::ModelGraph.TypeMask EvaluateScalar(global::ModelGraph.TypeMask min, global::ModelGraph.TypeMask m, global::ModelGraph.TypeMask max)
		{
			if ((global::ModelGraph.TypeMask.IsOptional(min) && global::ModelGraph.TypeMask.IsOptional(m)) && global::ModelGraph.TypeMask.IsOptional(max))
			{
				return global::ModelGraph.TypeMask.TypedFull;
			}
			return global::CodeDomAdapters.CounterDefaults.Error;
		}
		
		/// <summary>
		/// Throwing check that tests min, mode and max in that order and reports only the first
		/// failure, so if both min and max fail the exception names min.
		/// </summary>
		private global::ModelGraph.TypeMask EvaluateExpression(global::ModelGraph.TypeMask min, global::ModelGraph.TypeMask m, global::ModelGraph.TypeMask max)
		{
			if (!global::ModelGraph.TypeMask.IsOptional(min))
			{
				throw new global::CacheMetricExpressions.InvalidTermException(this._min, "Expected the first argument to be a scalar expression");
			}
			if (!global::ModelGraph.TypeMask.IsOptional(m))
			{
				throw new global::CacheMetricExpressions.InvalidTermException(this._mode, "Expected the second argument to be a scalar expression");
			}
			if (!global::ModelGraph.TypeMask.IsOptional(max))
			{
				throw new global::CacheMetricExpressions.InvalidTermException(this._max, "Expected the third argument to be a scalar expression");
			}
			return global::ModelGraph.TypeMask.TypedFull;
		}
		
		/// <summary>
		/// Uses the Simplify form of each operand together with the non-throwing check.
		/// </summary>
		public override global::ModelGraph.Marker ToDescriptor()
		{
			return new global::ModelGraph.Marker(
				this.EvaluateScalar(
					this._min.Simplify().Options(), 
					this._mode.Simplify().Options(), 
					this._max.Simplify().Options()));
		}
		
		/// <summary>
		/// Uses the Normalize form of each operand together with the throwing check, so a bad
		/// operand surfaces as an InvalidTermException here.
		/// </summary>
		public override global::ModelGraph.Marker ToReference()
		{
			return new global::ModelGraph.Marker(
				this.EvaluateExpression(
					this._min.Normalize().Options(), 
					this._mode.Normalize().Options(), 
					this._max.Normalize().Options()));
		}
		
		/// <summary>
		/// Emits nested Bind calls that evaluate min, mode and max in that order into m1, m2 and
		/// m3, then return TriangularStream(m1, m2, m3); each operand is rendered by Describe with
		/// the same simulation name, and the doubled braces are string.Format escapes that come out
		/// as single braces.
		/// </summary>
		public override string Translate(string currentSimulationName)
		{
			return string.Format("simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Bind({2}, function(m3) {{\n      return simulation.Return (TranslationOptionModule.TriangularStream(m1, m2, m3));\n    }})\n  }})\n}})", this._min.Describe(currentSimulationName), this._mode.Describe(currentSimulationName), this._max.Describe(currentSimulationName));
		}
		
		public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes context)
		{
			return new TriangularStream.TriangularCodeGen(this, context);
		}
		
		public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes context, System.CodeDom.CodeExpression[] args)
		{
			return new TriangularStream.TriangularCodeGen(this, context, args);
		}
		
		/// <summary>
		/// This and the other Emit methods below add nothing in their phases.
		/// </summary>
		public override void EmitMember(System.CodeDom.CodeTypeMemberCollection typeNamespace, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit, int tuples)
		{
		}
		
		public override void EmitInitialization(System.CodeDom.CodeStatementCollection fileLine, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		public override void EmitFinalization(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		/// <summary>
		/// Example: a node produced by Prepend with an init unit returns an empty stream
		/// expression, while one from the public constructor (unit null) always returns the
		/// triangular expression over the stored operands.
		/// </summary>
		public override global::CodeDomAdapters.Expression GetStatements()
		{
			if ((this._unit != null) && this._unit.IsInitUnit())
			{
				return new global::App.Evaluation.EmptyStreamExpression();
			}
			return new global::App.Evaluation.TriangularStream(this._min, this._mode, this._max);
		}
		
		/// <summary>
		/// The null-conditional calls mean a missing operand prints as an empty slot, for example
		/// "Stream.triangular(a, , c)", because string.Concat treats null as empty.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(
				"Stream.triangular(", 
				this._min?.ToString(), 
				", ", 
				this._mode?.ToString(), 
				", ", 
				this._max?.ToString(), 
				")");
		}
		
		
		/// <summary>
		/// Resolves the generator of each outer operand at construction and casts it to
		/// IRoundOperator; an operand whose generator does not implement that interface makes the
		/// constructor throw InvalidCastException.
		/// </summary>
		protected class TriangularCodeGen : global::App.Expressions.CodeStreamBase, global::Core.ICodeGenerator
		{
			private readonly global::CacheMetricExpressions.IRoundOperator _min;
			private readonly global::CacheMetricExpressions.IRoundOperator _mode;
			private readonly global::CacheMetricExpressions.IRoundOperator _max;
			
			public TriangularCodeGen(global::ComputeNodes.TriangularStream outer, global::ModelGraph.SimulationCodeTypes context)
			{
				this._min = (global::CacheMetricExpressions.IRoundOperator)outer._min.CreateExpression(context);
				this._mode = (global::CacheMetricExpressions.IRoundOperator)outer._mode.CreateExpression(context);
				this._max = (global::CacheMetricExpressions.IRoundOperator)outer._max.CreateExpression(context);
			}
			
			/// <summary>
			/// Indexed variant: the same args array is passed unchanged to each of the three
			/// operands.
			/// </summary>
			public TriangularCodeGen(global::ComputeNodes.TriangularStream outer, global::ModelGraph.SimulationCodeTypes context, System.CodeDom.CodeExpression[] args)
			{
				this._min = (global::CacheMetricExpressions.IRoundOperator)outer._min.CreateIndexedExpression(context, args);
				this._mode = (global::CacheMetricExpressions.IRoundOperator)outer._mode.CreateIndexedExpression(context, args);
				this._max = (global::CacheMetricExpressions.IRoundOperator)outer._max.CreateIndexedExpression(context, args);
			}
			
			/// <summary>
			/// Hands the three resolved operands to the builder in min, mode, max order.
			/// </summary>
			public virtual System.CodeDom.CodeExpression GetInitExpression(global::ModelGraph.SimulationCodeTypes context)
			{
				return global::CacheMetricExpressions.RandomTriangularMapBuilder.BuildRandomTriangularMap(context, this._min, this._mode, this._max);
			}
		}
	}
	
	/// <summary>
	/// References four units; Prepend requires that it be applied to the value unit, and the chain
	/// unit alone decides its type markers.
	/// </summary>
	public class UnlinkBlock : global::App.CodeGeneration.ComputeNodeBase
	{
		private readonly global::ModelGraph.DataUnit _value;
		private readonly global::ModelGraph.DataUnit _chain;
		private readonly global::ModelGraph.DataUnit _block;
		private readonly global::ModelGraph.DataUnit _entity;
		
		public UnlinkBlock(global::ModelGraph.DataUnit value, global::ModelGraph.DataUnit chain, global::ModelGraph.DataUnit block, global::ModelGraph.DataUnit entity)
		{
			this._value = value;
			this._chain = chain;
			this._block = block;
			this._entity = entity;
		}
		
		/// <summary>
		/// Ignores the stored units and delegates to a fresh ExpressionBuilder.
		/// </summary>
		public override global::CodeDomAdapters.CodeGenerator Append(global::ModelGraph.DataUnit unit)
		{
			return new global::App.Blocks.ExpressionBuilder().Append(unit);
		}
		
		/// <summary>
		/// Must be called with the same instance that was passed as value, which Trace.Assert
		/// checks by reference; it then registers block and entity as children and chain and entity
		/// as inputs, so entity appears in both lists, and returns this node rather than a new one.
		/// </summary>
		public override global::CodeDomAdapters.CodeGenerator Prepend(global::ModelGraph.DataUnit unit)
		{
			global::System.Diagnostics.Trace.Assert(object.ReferenceEquals(unit, this._value), "unit == value");
			unit.GetChildren().AddUnit(this._block);
			unit.GetChildren().AddUnit(this._entity);
			unit.GetInputs().AddUnit(this._chain);
			unit.GetInputs().AddUnit(this._entity);
			return this;
		}
		
		/// <summary>
		/// Gives TaggedOptional when the mask is cached and its qualifier is full or optional;
		/// every other case gives the Error mask.
		/// </summary>
		private global::ModelGraph.TypeMask EvaluateScalar(global::ModelGraph.TypeMask stamp)
		{
			if (global::ModelGraph.TypeMask.IsCached(stamp))
			{
				if (global::ModelGraph.Qualifier.IsFull(stamp.GetQualifier()) || global::ModelGraph.Qualifier.IsOptional(stamp.GetQualifier()))
				{
					return global::ModelGraph.TypeMask.TaggedOptional;
				}
			}
			return global::CodeDomAdapters.CounterDefaults.Error;
		}
		
		/// <summary>
		/// Same conditions as EvaluateScalar, but a failing mask throws InvalidUnitException naming
		/// the chain unit.
		/// </summary>
		private global::ModelGraph.TypeMask EvaluateExpression(global::ModelGraph.TypeMask stamp)
		{
			if (global::ModelGraph.TypeMask.IsCached(stamp))
			{
				if (global::ModelGraph.Qualifier.IsFull(stamp.GetQualifier()) || global::ModelGraph.Qualifier.IsOptional(stamp.GetQualifier()))
				{
					return global::ModelGraph.TypeMask.TaggedOptional;
				}
			}
			throw new global::CacheMetricExpressions.InvalidUnitException(this._chain, "Expected the LinkChain entity");
		}
		
		public override global::ModelGraph.Marker ToDescriptor()
		{
			// Both marker methods read only the chain unit's style options; block and entity are
			// not examined.
			return new global::ModelGraph.Marker(this.EvaluateScalar(this._chain.GetStyle().Options()));
		}
		
		public override global::ModelGraph.Marker ToReference()
		{
			return new global::ModelGraph.Marker(this.EvaluateExpression(this._chain.GetStyle().Options()));
		}
		
		public override string Translate(string currentSimulationName)
		{
			// The simulation name fills both {0} slots. Example: with name sim, the chain id goes
			// to get_Item in the Bind whose result becomes c, and the block id lookup is wrapped
			// in a function passed to Delay as x before UnlinkBlock(c, x) is returned.
			return string.Format("simulation.Bind({0}.get_Map().eval().get_Item({1}), function(c) {{\n  var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({2}); }});\n  return simulation.Return(TranslationOptionModule.UnlinkBlock (c, x));\n}})", currentSimulationName, this._chain.GetId(), this._block.GetId());
		}
		
		public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes context)
		{
			return new global::ComputeNodes.UnlinkBlock.UnlinkBlockCodeGen(this, context);
		}
		
		public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes context, System.CodeDom.CodeExpression[] args)
		{
			return new global::ComputeNodes.UnlinkBlock.UnlinkBlockCodeGen(this, context, args);
		}
		
		public override void EmitMember(System.CodeDom.CodeTypeMemberCollection typeNamespace, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit, int tuples)
		{
		}
		
		public override void EmitInitialization(System.CodeDom.CodeStatementCollection fileLine, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		public override void EmitFinalization(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
		{
		}
		
		public override string ToString()
		{
			// Uses the value unit's own description when its priority is nonzero; a priority of
			// zero falls back to fixed placeholder text.
			if (this._value.GetPriority() != 0)
			{
				return this._value.Describe();
			}
			return "unlink-block..";
		}
		
		public override global::CodeDomAdapters.Expression GetStatements()
		{
			// Builds the evaluation from the unwrapped values of the chain and block units only;
			// value and entity play no part here.
			return new global::App.Evaluation.BlockUnlink(global::CodeDomAdapters.CodeGenerator.Unwrap(this._chain.GetValue()), global::CodeDomAdapters.CodeGenerator.Unwrap(this._block.GetValue()));
		}
		
		
		/// <summary>
		/// Casts the chain generator to ILogOperator and the block generator to ISubtractOperator,
		/// so each constructor throws InvalidCastException if the unit's value yields a generator
		/// of another kind.
		/// </summary>
		protected class UnlinkBlockCodeGen : global::CacheMetricExpressions.ISubtractOperator, global::Core.ICodeGenerator
		{
			private readonly global::CacheMetricExpressions.ILogOperator _chain;
			private readonly global::CacheMetricExpressions.ISubtractOperator _block;
			
			public UnlinkBlockCodeGen(global::ComputeNodes.UnlinkBlock outer, global::ModelGraph.SimulationCodeTypes context)
			{
				this._chain = (global::CacheMetricExpressions.ILogOperator)outer._chain.GetValue().CreateExpression(context);
				this._block = (global::CacheMetricExpressions.ISubtractOperator)outer._block.GetValue().CreateExpression(context);
			}
			
			public UnlinkBlockCodeGen(global::ComputeNodes.UnlinkBlock outer, global::ModelGraph.SimulationCodeTypes context, System.CodeDom.CodeExpression[] args)
			{
				this._chain = (global::CacheMetricExpressions.ILogOperator)outer._chain.GetValue().CreateIndexedExpression(context, args);
				this._block = (global::CacheMetricExpressions.ISubtractOperator)outer._block.GetValue().CreateIndexedExpression(context, args);
			}
			
			/// <summary>
			/// Passes chain first, then block, to the builder.
			/// </summary>
			public virtual System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes context)
			{
				return global::CacheMetricExpressions.UnlinkBuilder.BuildUnlink(context, this._chain, this._block);
			}
		}
		
		public class UnitUnlinkBlock : global::ComputeNodes.UnsupportedComputeNode
		{
			private readonly global::ComputeNodes.UnlinkBlock _owner;
			
			public UnitUnlinkBlock(global::ComputeNodes.UnlinkBlock unlink)
			{
				this._owner = unlink;
			}
			
			public override global::CodeDomAdapters.CodeGenerator Append(global::ModelGraph.DataUnit unit)
			{
				// Appending to this node is not supported and always throws.
				throw new global::System.InvalidOperationException();
			}
			
			public override global::CodeDomAdapters.CodeGenerator Prepend(global::ModelGraph.DataUnit unit)
			{
				// Checks by reference that unit is the owner's entity and returns this node
				// unchanged.
				global::System.Diagnostics.Trace.Assert(object.ReferenceEquals(unit, this._owner._entity), "unit == unlink.entity");
				return this;
			}
			
			public override global::ModelGraph.Marker ToDescriptor()
			{
				// Both markers are Volatile whatever the owner's units hold.
				return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Volatile);
			}
			
			public override global::ModelGraph.Marker ToReference()
			{
				return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Volatile);
			}
			
			public override string Translate(string currentSimulationName)
			{
				// Ignores the simulation name and emits a fixed script that returns None.
				return "simulation.Return(TranslationOptionModule.None())";
			}
			
			public override void EmitMember(System.CodeDom.CodeTypeMemberCollection typeNamespace, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
			{
			}
			
			public override void EmitStatements(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
			{
			}
			
			public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit, int tuples)
			{
			}
			
			public override void EmitInitialization(System.CodeDom.CodeStatementCollection fileLine, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
			{
			}
			
			public override void EmitFinalization(System.CodeDom.CodeStatementCollection traversedStatements, global::ModelGraph.SimulationCodeTypes context, global::ModelGraph.CodeGenOptions unit)
			{
			}
			
			public override string ToString()
			{
				return "(... the unlink block entity unit ...)";
			}
			
			public override global::CodeDomAdapters.Expression GetStatements()
			{
				// Always throws, so callers must not ask this node for an evaluation expression.
				throw new global::System.NotSupportedException();
			}
		}
	}
}
