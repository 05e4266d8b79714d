/*
 * Models a block that routes each transact by a condition as a compute node over three
 * expressions: a condition and two branch blocks. Prepend makes the bound copy by taking the
 * gradient of all three for a unit. It emits no members or statements, so its code exists only as
 * the expression from SelectBlockCodeExpressions, which builds the code forms of the three parts
 * and joins them in one lambda. Append yields a terminate block instead, and GetStatements also
 * falls back to one for an init unit.
 */
using System;
using System.CodeDom;

using App.CodeGeneration;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes {

	/// <summary>
	/// The block that sends each transact to one of two blocks by a condition on it:
	/// <c>Block.select (if c then a else b)</c>.
	/// </summary>
	public class SelectBlockOption : ComputeNodeBase {
		/// <summary>
		/// Null until Prepend binds the node; GetStatements reads it to tell an init unit.
		/// </summary>
		private readonly DataUnit scope;
		private readonly Expression condition;
		private readonly Expression left;
		private readonly Expression right;

		protected SelectBlockOption(DataUnit scope, Expression condition, Expression left, Expression right) {
			this.scope = scope;
			this.condition = condition;
			this.left = left;
			this.right = right;
		}

		public SelectBlockOption(Expression condition, Expression left, Expression right) {
			this.scope = null;
			this.condition = condition;
			this.left = left;
			this.right = right;
		}

		public override CodeGenerator Append(DataUnit u) {
			return new TerminateBlock().Append(u);
		}

		public override CodeGenerator Prepend(DataUnit u) {
			return new SelectBlockOption(u, this.condition.Gradient(u), this.left.Gradient(u), this.right.Gradient(u));
		}

		/// <summary>
		/// Lenient check: AlignedFull only when the condition is optional and both branches are
		/// aligned, and CounterDefaults.Empty otherwise, with no error.
		/// </summary>
		private TypeMask ToBlock(TypeMask c, TypeMask l, TypeMask r) {
			if (TypeMask.IsOptional(c) && TypeMask.IsAligned(l) && TypeMask.IsAligned(r)) {
				return TypeMask.AlignedFull;
			}
			return CounterDefaults.Empty;
		}

		/// <summary>
		/// Strict check in a fixed order, condition then left then right; the first part that fails
		/// throws, naming that part.
		/// </summary>
		private TypeMask ToProperBlock(TypeMask c, TypeMask l, TypeMask r) {
			if (!TypeMask.IsOptional(c)) {
				throw new InvalidTermException(this.condition, "Expected the condition to be a scalar expression");
			}
			if (!TypeMask.IsAligned(l)) {
				throw new InvalidTermException(this.left, "Expected a terminating block");
			}
			if (!TypeMask.IsAligned(r)) {
				throw new InvalidTermException(this.right, "Expected a terminating block");
			}
			return TypeMask.AlignedFull;
		}

		public override Marker ToDescriptor() {
			return new Marker(ToBlock(this.condition.Simplify().Options(), this.left.Simplify().Options(), this.right.Simplify().Options()));
		}

		public override Marker ToReference() {
			return new Marker(ToProperBlock(this.condition.Normalize().Options(), this.left.Normalize().Options(), this.right.Normalize().Options()));
		}

		public override string Translate(string p) {
			// Binds the left block to a and the right block to b, then returns SelectBlock over a
			// function of c that wraps the condition; the format takes left, right and condition
			// in that order.
			return string.Format(@"simulation.Bind({0}, function(a) {{
  return simulation.Bind({1}, function(b) {{
    return simulation.Return(TranslationOptionModule.SelectBlock (function(c) {{ return {2}; }}, a, b));
  }})
}})",
				this.left.Describe(p),
				this.right.Describe(p),
				this.condition.Describe(p));
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes u) {
			return new SelectBlockCodeExpressions(this, u, null);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes u, CodeExpression[] args) {
			return new SelectBlockCodeExpressions(this, u, args);
		}

		/// <summary>
		/// The node keeps no state, so all emit steps are empty.
		/// </summary>
		public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options) {
		}

		public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options) {
		}

		public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index) {
		}

		public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options) {
		}

		public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options) {
		}

		public override Expression GetStatements() {
			// An unbound node or one bound to a non-init unit gives the select expression; a node
			// bound to an init unit gives a terminate block.
			if (this.scope == null || !this.scope.IsInitUnit()) {
				return new global::Expressions.SelectBlock(this.condition, this.left, this.right);
			}
			return new ModelExpressions.TerminateBlockExpression();
		}

		public override string ToString() {
			return "Block.select (if " + this.condition + " then " + this.left + " else " + this.right + ")";
		}

		protected class SelectBlockCodeExpressions : ISubtractOperator, ICodeGenerator {
			private readonly IRoundOperator condition;
			private readonly ISubtractOperator left;
			private readonly ISubtractOperator right;

			public SelectBlockCodeExpressions(SelectBlockOption owner, SimulationCodeTypes u, CodeExpression[] args) {
				// All three parts get the same indices; a part whose code form lacks the expected
				// interface fails at this cast with an InvalidCastException.
				this.condition = (IRoundOperator)(args == null ? owner.condition.CreateExpression(u) : owner.condition.CreateIndexedExpression(u, args));
				this.left = (ISubtractOperator)(args == null ? owner.left.CreateExpression(u) : owner.left.CreateIndexedExpression(u, args));
				this.right = (ISubtractOperator)(args == null ? owner.right.CreateExpression(u) : owner.right.CreateIndexedExpression(u, args));
			}

			public virtual CodeExpression Render(SimulationCodeTypes u) {
				// The condition reads the transact and the point under the names of the lambda.
				string transactType = global::Core.CodeGenerator.GenerateExpression(u.TransactTypeExpression());
				// The second type argument is the F# unit type, written out as source text.
				string unitType = global::Core.CodeGenerator.GenerateExpression(new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Core.Unit)));
				CodeExpression transact = new CodeArgumentReferenceExpression("transact");
				// Both branches run on the same transact argument of the lambda.
				CodeExpression runLeft = new CodeMethodInvokeExpression(u.BlockModuleExpression(), "Run", transact, this.left.Render(u));
				CodeExpression runRight = new CodeMethodInvokeExpression(u.BlockModuleExpression(), "Run", transact, this.right.Render(u));
				// With condition code c, this gives text such as "(c) ? M.Run(transact, L) :
				// M.Run(transact, R)", where M is the block module and L and R are the branch
				// codes; only the chosen branch runs.
				string body = "(" + global::Core.CodeGenerator.GenerateExpression(this.condition.RenderAlt(u)) + ") ? "
					+ global::Core.CodeGenerator.GenerateExpression(runLeft) + " : " + global::Core.CodeGenerator.GenerateExpression(runRight);
				// The type arguments are written into the method name as text, and the lambda is
				// passed as a raw snippet with parameters transact, time and point.
				return new CodeMethodInvokeExpression(u.BlockModuleExpression(), "ArrCDelegateTimePoint<" + transactType + ", " + unitType + ">",
					new CodeSnippetExpression("(transact, time, point) => " + body));
			}
		}
	}
}
