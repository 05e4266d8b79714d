/*
 * Models taking the first items of a stream as a compute node over a count and a stream. Prepend
 * makes the bound copy by taking the gradient of both for a unit. It emits no members or
 * statements, so its code exists only as the expression from TakeBinding, which builds the code
 * forms of both parts and passes them to TakeExpression.Build. Append yields an empty stream
 * instead, and GetStatements also falls back to one for an init unit.
 */
using System.CodeDom;

using App.CodeGeneration;
using App.Expressions;
using App.Translation;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace ComputeNodes {
	/// <summary>
	/// The stream of the first items of a stream: <c>Stream.take</c>.
	/// </summary>
	public class TakeStreamNode : ComputeNodeBase {

		/// <summary>
		/// Null until Prepend binds the node; GetStatements reads it to tell an init unit.
		/// </summary>
		private readonly DataUnit _unit;
		private readonly Expression _count;
		private readonly Expression _stream;

		protected TakeStreamNode (DataUnit unit, Expression count, Expression stream) {
			_unit = unit;
			_count = count;
			_stream = stream;
		}

		public TakeStreamNode (Expression count, Expression stream) {
			_unit = null;
			_count = count;
			_stream = stream;
		}

		public override CodeGenerator Append (DataUnit unit)
		{
			// Append drops count and stream and returns an empty stream appended to the unit.
			return new EmptyStream ().Append (unit);
		}

		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new TakeStreamNode (unit, _count.Gradient (unit), _stream.Gradient (unit));
		}

		/// <summary>
		/// Lenient check: an optional count with an indexed stream yields the stream's own mask,
		/// and anything else yields CounterDefaults.DefaultMask, with no error.
		/// </summary>
		private TypeMask GetDescriptorMask (TypeMask count, TypeMask stream)
		{
			if (TypeMask.IsOptional (count) && TypeMask.IsIndexed (stream)) {
				return stream;
			}
			return CounterDefaults.DefaultMask;
		}

		/// <summary>
		/// Strict check that tests the stream before the count, so a call where both are wrong
		/// reports the stream.
		/// </summary>
		private TypeMask GetReferenceMask (TypeMask count, TypeMask stream)
		{
			if (!TypeMask.IsIndexed (stream)) {
				throw new InvalidTermException (_stream, "Expected the second argument to be a stream");
			}
			if (!TypeMask.IsOptional (count)) {
				throw new InvalidTermException (_count, "Expected the first argument to be an integer count");
			}
			return stream;
		}

		public override Marker ToDescriptor ()
		{
			return new Marker (GetDescriptorMask (_count.Simplify ().Options (), _stream.Simplify ().Options ()));
		}

		public override Marker ToReference ()
		{
			return new Marker (GetReferenceMask (_count.Normalize ().Options (), _stream.Normalize ().Options ()));
		}

		/// <summary>
		/// Binds the count to n and the stream to s, then returns TakeStream(n, s); the format
		/// takes count, then stream.
		/// </summary>
		public override string Translate (string exprValue) {
			return string.Format (
				"simulation.Bind({0}, function(n) {{\n  return simulation.Bind({1}, function(s) {{\n    return simulation.Return (TranslationOptionModule.TakeStream(n, s));\n  }})\n}})",
				_count.Describe (exprValue),
				_stream.Describe (exprValue));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new TakeBinding (this, types, null);
		}

		/// <summary>
		/// Count and stream both get the same indices.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new TakeBinding (this, types, args);
		}

		public override void EmitMember (CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
		{
		}

		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override Expression GetStatements ()
		{
			// An unbound node or one bound to a non-init unit takes from the stream; a node bound
			// to an init unit gives an empty stream.
			if (_unit == null || !_unit.IsInitUnit ()) {
				return new ModelExpressions.TakeStreamExpression (_count, _stream);
			}
			return new App.Evaluation.EmptyStreamExpression ();
		}

		public override string ToString ()
		{
			return "Stream.take(" + _count + ", " + _stream + ")";
		}

		protected class TakeBinding : CodeStreamBase, ICodeGenerator {
			private readonly IRoundOperator count;
			private readonly CodeStreamBase stream;

			public TakeBinding (TakeStreamNode owner, SimulationCodeTypes types, CodeExpression[] args)
			{
				// A part whose code form lacks the expected type fails at this cast with an
				// InvalidCastException.
				count = (IRoundOperator)(args == null ? owner._count.CreateExpression (types) : owner._count.CreateIndexedExpression (types, args));
				stream = (CodeStreamBase)(args == null ? owner._stream.CreateExpression (types) : owner._stream.CreateIndexedExpression (types, args));
			}

			public virtual CodeExpression GetInitExpression (SimulationCodeTypes types)
			{
				// The stream comes before the count in this call, the reverse of the node's own
				// argument order.
				return TakeExpression.Build (types, stream, count);
			}
		}
	}
}
