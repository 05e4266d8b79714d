/*
 * Models a queue enqueue-count term as a compute node that can be transformed per data unit,
 * type-checked, turned into a text expression and emitted as CodeDom code. Prepend builds a new
 * node bound to a unit that carries the argument's gradient. Append instead goes straight to a
 * generator for the constant 0. The type checks, the translation and the string form read only the
 * argument. The emit methods pass both unit and argument to EnqueueCountCodeGen, while the nested
 * binder passes on only the unit.
 */
using System.CodeDom;
using App.CodeGeneration;
using App.FunctionTerms;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Represents the <code>Queue.enqueueCount</code> computation.
	/// </summary>
	public class QueueEnqueueCount : ComputeNodeBase
	{
		/// <summary>
		/// Null when the node comes from the public constructor. Only the protected constructor,
		/// reached through Prepend, sets it from a caller's unit, and every emit call passes it on
		/// as it is.
		/// </summary>
		private DataUnit unit;
		private Expression argument;

		/// <summary>
		/// Initializes a new instance of the <see cref="QueueEnqueueCount"/> class with
		/// the specified unit and argument.
		/// </summary>
		protected QueueEnqueueCount (DataUnit unit, Expression argument)
		{
			this.unit = unit;
			this.argument = argument;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="QueueEnqueueCount"/> class with the specified argument.
		/// </summary>
		public QueueEnqueueCount (Expression argument)
		{
			this.unit = null;
			this.argument = argument;
		}
		
		public override CodeGenerator Append (DataUnit unit)
		{
			// Uses neither field of this node: the result is whatever an IExpressionEmitter around
			// a constant 0 appends for the given unit.
			return new IExpressionEmitter (new ConstantReturn (0)).Append (unit);
		}
		
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// The new node keeps the given unit and takes the argument's gradient for that unit in
			// place of the argument.
			return new QueueEnqueueCount (unit, argument.Gradient (unit));
		}

		public override Marker ToDescriptor ()
		{
			// Boxed options on the simplified argument give a SizedNested marker, and any other
			// case returns Tertiary, so this check never throws, unlike ToReference.
			if (TypeMask.IsBoxed (argument.Simplify ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			}
			return Marker.Tertiary;
		}
		
		public override Marker ToReference ()
		{
			// Same test as ToDescriptor but on the normalized argument, and a failure throws
			// InvalidTermException naming the argument instead of returning Tertiary.
			if (TypeMask.IsBoxed (argument.Normalize ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			}
			throw new InvalidTermException (argument, "Expected the queue entity");
		}

		/// <summary>
		/// Return an expression for calculating the result.
		/// </summary>
		public override string Translate (string parameterName)
		{
			// The doubled braces are format escapes that come out as single braces. For example,
			// if argument.Describe returns "q", the text starts "simulation.Bind(q, function(r) {"
			// followed by a newline, and r is what the inner call receives.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.QueueEnqueueCountDynamicsExpression (r);\n}})", argument.Describe (parameterName));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new EnqueueCountBinder (this, types);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] arguments)
		{
			return new EnqueueCountBinder (this, types, arguments);
		}
		
		public override void EmitMember (CodeTypeMemberCollection memberCollection, SimulationCodeTypes types, CodeGenOptions options)
		{
			EnqueueCountCodeGen.AddEnqueueCountMember (memberCollection, types, options, unit, argument);
		}
		
		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			EnqueueCountCodeGen.AddEnqueueCountStatement (statements, types, options, unit, argument);
		}
		
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int targetIndex)
		{
			EnqueueCountCodeGen.AddEnqueueCountIndexedStatement (statements, types, options, targetIndex, unit, argument);
		}
		
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			EnqueueCountCodeGen.AddEnqueueCountCheckedStatement (statements, types, options, unit, argument);
		}
		
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			EnqueueCountCodeGen.AddEnqueueCountAssignment (statements, types, options, unit, argument);
		}

		public override Expression GetStatements ()
		{
			return new QueueEnqueueCountFunction (argument);
		}
		
		/// <summary>
		/// Returns a string representation of the computation.
		/// </summary>
		public override string ToString ()
		{
			// string.Concat treats a null as empty, so a node without an argument prints
			// "Queue.enqueueCount()".
			return string.Concat ("Queue.enqueueCount(", argument?.ToString(), ")");
		}

		/// <summary>
		/// Represents a code generator bound to the computation.
		/// </summary>
		protected class EnqueueCountBinder:
			IRoundOperator, ICodeGenerator
		{
			private DataUnit unit;

			public EnqueueCountBinder (QueueEnqueueCount outer, SimulationCodeTypes types)
			{
				// Copied from the outer node, so a binder made for a node built by the public
				// constructor holds null.
				this.unit = outer.unit;
			}
			
			public EnqueueCountBinder (QueueEnqueueCount outer, SimulationCodeTypes types, CodeExpression[] arguments)
			{
				this.unit = outer.unit;
			}
			
			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				// Each rendering hands EnqueueCountCodeGen only the unit; the outer node's
				// argument does not reach these calls.
				return EnqueueCountCodeGen.GenerateDelayValue (types, this.unit);
			}
			
			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return EnqueueCountCodeGen.RawEnqueueCountExpression (types, this.unit);
			}
			
			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return EnqueueCountCodeGen.WrappedEnqueueCountExpression (types, this.unit);
			}
		}
	}
}
