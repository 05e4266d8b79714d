/*
 * Models a smooth node whose state is held in evaluation contexts rather than operand trees: e
 * (named "value" by the assertion messages), its initial context e.aD(), input toInp, delay toDel,
 * plus aux and smooth, and an integer i that is passed to every emitter. Generate must receive
 * e.aD() and wraps the init operand, while GenerateChained must receive e, registers the other
 * contexts with it and returns this same node. The nested units SmoothSynchronizationUnit and
 * SmoothEntityUnit read the outer node's fields: the first checks the input and delay contexts and
 * emits through SmoothCode.oq, and the second links the smooth context back to e.aD(). All
 * generated code comes from SmoothCode overloads.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using Translation;

using AppExpr = App.Expressions;
using SmoothCode = D.X;
using StringTable = A.s;

namespace BlockComputations
{

	public class SmoothBlock : ComputationBase
	{

		/// <summary>
		/// Stores the contexts as given, without checks; Generate and GenerateChained assert later
		/// which unit they receive.
		/// </summary>
		public SmoothBlock(EvalContext e, EvalContext toInp, EvalContext toDel,
			EvalContext aux, EvalContext smooth, int i, Operand init)
		{
			this.e = e;
			this.toInp = toInp;
			this.toDel = toDel;
			this.aux = aux;
			this.smooth = smooth;
			this.i = i;
			this.init = init;
		}

		// Visitor

		public override ExpressionNode Generate(EvalContext unit)
		{
			// The check compares references, so an equal but distinct context still fails the
			// assertion. Init is rewritten with G, not g, before it is wrapped.
			Trace.Assert(ReferenceEquals(unit, this.e.aD()), "unit == value.Initial");
			return new ConstantBlocks.WrappedExpression(unit, init.G(unit));
		}

		public override ExpressionNode GenerateChained(EvalContext unit)
		{
			// Both assertions run before any registration. toInp, toDel, aux and smooth are then
			// added through unit.w().F, and smooth is also added through unit.v().F. The node
			// returns itself instead of a copy.
			Trace.Assert(ReferenceEquals(unit, this.e), "unit == value");
			Trace.Assert(unit.ac(), "unit.HasInitial");
			unit.w().F(toInp);
			unit.w().F(toDel);
			unit.w().F(aux);
			unit.w().F(this.smooth);
			unit.v().F(this.smooth);
			return this;
		}

		// Identifier

		public override TypeRef ResolveTargetEntity()
		{
			// Only the initial context is tested; if u().b() fails there, the result is
			// TypeRef.ami instead of an error.
			if (!this.e.aD().u().b())
				return TypeRef.ami;
			else
				return new TypeRef(ActionShape.apu);
		}

		// AST Constructors

		public override TypeRef ResolveSourceEntity()
		{
			// Strict counterpart: the same failure throws against init, with the message looked up
			// under "Scalar_Init_Smooth".
			if (!this.e.aD().u().b())
				throw new CompilationError(init, StringTable.A("Scalar_Init_Smooth"));
			else
				return new TypeRef(ActionShape.apu);
		}

		public override String BuildBindScript(string simulation)
		{
			// {0} is the simulation string itself and appears three times. {1}, {2} and {3} are
			// R() of the initial, input and delay contexts, and {4} is the field i. The script's
			// own parameter i is the bound initial value, not the field. With i = 3 the call reads
			// SmoothN(x, t, 3, i), where x and t are delayed lookups.
			return String.Format(
				"simulation.Bind({0}.get_Map().eval().get_Item({1}), function(i) {{\n"+
				"  var x = simulation.Delay(function() {{\n"+
				"    return {0}.get_Map().eval().get_Item({2});\n"+
				"  }});\n"+
				"  var t = simulation.Delay(function() {{\n"+
				"    return {0}.get_Map().eval().get_Item({3});\n"+
				"  }});\n"+
				"  return simulation.Return(TranslationOptionModule.SmoothN(x, t, {4}, i));\n"+
				"}})",
				simulation, this.e.aD().R(), this.toInp.R(), this.toDel.R(), this.i);
		}

		public override ValueExpression CreateExpression()
		{
			return new SmoothBlockExpression(this);
		}

		public override ValueExpression CreateExpression(CodeExpression[] args)
		{
			return new SmoothBlockExpression(this, args);
		}

		/// <summary>
		/// Every Emit hook passes e and i to SmoothCode. The overload is picked by collection type
		/// and by the row argument: A for members and statements, a for declarations, B for post
		/// statements.
		/// </summary>
		public override void EmitTypeMembers(CodeTypeMemberCollection body, GenOptions d)
		{
			SmoothCode.A(body, d, e, i);
		}

		public override void EmitStatements(CodeStatementCollection body, GenOptions d)
		{
			SmoothCode.A(body, d, e, i);
		}

		public override void EmitStatementsAt(CodeStatementCollection body, GenOptions d, int row)
		{
			SmoothCode.A(body, d, row, e, i);
		}

		public override void EmitDeclarations(CodeStatementCollection body, GenOptions d)
		{
			SmoothCode.a(body, d, e, i);
		}

		public override void EmitPostStatements(CodeStatementCollection body, GenOptions d)
		{
			SmoothCode.B(body, d, e, i);
		}

		// Equivalence

		public override String ToString()
		{
			// A zero aB() gives the placeholder "smooth..", otherwise e.S() supplies the text.
			if (e.aB() == 0)
				return "smooth..";
			else
				return e.S();
		}

		// LIFT

		public override Operand ResolveBlock()
		{
			// The argument order is input, delay, the integer i, then the initial context, each
			// context going through Z() and ExpressionNode.A.
			return new AppExpr.SmoothNBlock(
				ExpressionNode.A(toInp.Z()),
				ExpressionNode.A(toDel.Z()),
				i,
				ExpressionNode.A(e.aD().Z()));
		}

		// Code

		protected class SmoothBlockExpression : ArgumentExpression, ValueExpression
		{

			/// <summary>
			/// Passing null args makes HasArguments false, so this path always uses the overloads
			/// without arguments.
			/// </summary>
			public SmoothBlockExpression(SmoothBlock expr)
				: this(expr, null)
			{ }

			public SmoothBlockExpression(SmoothBlock expr, CodeExpression[] args)
			{
				this.expr = expr;
				this.args = args;
			}

			bool HasArguments()
			{
				// Both conditions are needed. A node built through CreateExpression() has null
				// args and uses the plain overloads even when e.T().i() is non-null.
				return args != null && this.expr.e.T().i() != null;
			}

			// Code

			public virtual CodeExpression CreateValueExpression()
			{
				// Each of the three forms picks the SmoothCode overload with or without args by
				// the same test.
				if (!HasArguments())
					return SmoothCode.A(expr.e);
				else
					return SmoothCode.A(args, expr.e);
			}

			public virtual CodeExpression CreatePlainExpression()
			{
				if (!HasArguments())
					return SmoothCode.a(expr.e);
				else
					return SmoothCode.a(args, expr.e);
			}

			public virtual CodeExpression CreateAlternateExpression()
			{
				if (!HasArguments())
					return SmoothCode.B(expr.e);
				else
					return SmoothCode.B(args, expr.e);
			}

			// Fields

			SmoothBlock expr;
			CodeExpression[] args;
		}

		/// <summary>
		/// Companion unit for the input and delay contexts. It reuses the outer node's contexts and
		/// i, and keeps inp and del only as positions for error reports.
		/// </summary>
		public class SmoothSynchronizationUnit : StreamAndUnlinkExpressions.InvokeBase
		{
			public SmoothSynchronizationUnit(SmoothBlock outer,
				Operand inp, Operand del)
			{
				this.outer = outer;
				this.inp = inp;
				this.del = del;
			}

			// Visitor

			public override ExpressionNode CloneForUnit(EvalContext unit)
			{
				// This unit cannot be cloned for another unit; it is only rebound.
				throw new InvalidOperationException();
			}

			public override ExpressionNode RebindToUnit(EvalContext unit)
			{
				// Unlike SmoothEntityUnit, this does not assert which unit it receives. It
				// registers e, toInp, toDel and smooth through v().F and returns itself.
				unit.v().F(this.outer.e);
				unit.v().F(this.outer.toInp);
				unit.v().F(this.outer.toDel);
				unit.v().F(this.outer.smooth);
				return this;
			}

			// Identifier

			public override TypeRef GetEntryState()
			{
				// Input is tested before delay; if either fails, the result is TypeRef.ami.
				if (!this.outer.toInp.u().b())
					return TypeRef.ami;
				if (!this.outer.toDel.u().b())
					return TypeRef.ami;
				return new TypeRef(ActionShape.apu);
			}

			// AST Constructors

			public override TypeRef GetExitState()
			{
				// The input failure is reported first, against inp; the delay failure is reported
				// against del.
				if (!this.outer.toInp.u().b())
					throw new CompilationError(inp, StringTable.A("Scalar_Input_Smooth"));
				if (!this.outer.toDel.u().b())
					throw new CompilationError(del, StringTable.A("Scalar_Delay_Smooth"));
				return new TypeRef(ActionShape.apu);
			}

			public override String ToScript(string simulation)
			{
				// The simulation parameter is ignored; the script always returns None().
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMembers(CodeTypeMemberCollection body, GenOptions d)
			{
				// Each hook passes the outer node's e, toInp, toDel and i to the matching
				// SmoothCode.oq overload.
				SmoothCode.oq.A(body, d, outer.e, outer.toInp, outer.toDel, outer.i);
			}

			public override void EmitStatements(CodeStatementCollection body, GenOptions d)
			{
				SmoothCode.oq.A(body, d, outer.e, outer.toInp, outer.toDel, outer.i);
			}

			public override void EmitIndexedStatements(CodeStatementCollection body, GenOptions d, int row)
			{
				SmoothCode.oq.A(body, d, row, outer.e, outer.toInp, outer.toDel, outer.i);
			}

			public override void EmitPrologue(CodeStatementCollection body, GenOptions d)
			{
				SmoothCode.oq.a(body, d, outer.e, outer.toInp, outer.toDel, outer.i);
			}

			public override void EmitEpilogue(CodeStatementCollection body, GenOptions d)
			{
				SmoothCode.oq.B(body, d, outer.e, outer.toInp, outer.toDel, outer.i);
			}

			// Equivalence

			public override String ToString()
			{
				return "(... the smooth synchronization unit ...)";
			}

			// LIFT

			public override Operand CreateRuntimeBlock()
			{
				// This unit has no runtime operand of its own.
				throw new NotSupportedException();
			}

			// Fields

			public SmoothBlock outer;
			public Operand inp;
			public Operand del;
		}

		/// <summary>
		/// Companion unit for the smooth context. It links that context back to the outer node's
		/// initial context and generates no code.
		/// </summary>
		public class SmoothEntityUnit : StreamAndUnlinkExpressions.InvokeBase
		{
			public SmoothEntityUnit(SmoothBlock outer)
			{
				this.outer = outer;
			}

			// Visitor

			public override ExpressionNode CloneForUnit(EvalContext unit)
			{
				throw new InvalidOperationException();
			}

			public override ExpressionNode RebindToUnit(EvalContext unit)
			{
				// The unit must be the very object held in outer.smooth; after that, e.aD() is
				// registered through v().F.
				Trace.Assert(ReferenceEquals(unit, this.outer.smooth), "unit == smooth.entity");
				unit.v().F(outer.e.aD());
				return this;
			}

			// Identifier

			public override TypeRef GetEntryState()
			{
				// Entry and exit states are both aqf with no check, so this unit never yields
				// TypeRef.ami or throws.
				return new TypeRef(ActionShape.aqf);
			}

			// AST Constructors

			public override TypeRef GetExitState()
			{
				return new TypeRef(ActionShape.aqf);
			}

			public override String ToScript(string simulation)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			/// <summary>
			/// No code is emitted at any stage.
			/// </summary>
			public override void EmitMembers(CodeTypeMemberCollection body, GenOptions d) {}

			public override void EmitStatements(CodeStatementCollection body, GenOptions d) {}

			public override void EmitIndexedStatements(CodeStatementCollection body, GenOptions d, int row) {}

			public override void EmitPrologue(CodeStatementCollection body, GenOptions d) {}

			public override void EmitEpilogue(CodeStatementCollection body, GenOptions d) {}

			// Equivalence

			public override String ToString()
			{
				return "(... the smooth entity unit ...)";
			}

			// LIFT

			public override Operand CreateRuntimeBlock()
			{
				throw new NotSupportedException();
			}

			// Fields

			public SmoothBlock outer;
		}

		// Fields

		EvalContext e;
		EvalContext toInp;
		EvalContext toDel;
		EvalContext aux;
		EvalContext smooth;
		int i;
		Operand init;
	}
}
