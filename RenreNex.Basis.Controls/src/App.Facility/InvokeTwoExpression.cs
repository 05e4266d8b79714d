/*
 * Wraps a two-argument expression function applied to two operands. Derivative and Gradient build
 * a uniquely numbered node whose argument units hold the operands and whose result unit holds the
 * function applied to references to those units. They return a reference to the node's proxy unit.
 * Copy, Identity and the Transform family go the other way: they apply the function to the
 * operands through ApplyBinary and run the requested operation on each result, using small closure
 * classes that carry the extra arguments.
 */
using System;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using Expressions;
using Models;
using App.Blocks;
using Invocations;
using App.Expressions;

namespace App.Facility {
	public partial class InvokeTwoExpression : ComputationFunction {
		/// <summary>
		/// Shared by all instances; it starts at 1 and each CreateInvocation takes the current
		/// value and adds one, giving node names "(invoke2-1)", "(invoke2-2)", and so on.
		/// </summary>
		private static long counter;
		private global::CodeDomAdapters.Expression second;
		private global::CodeDomAdapters.Expression first;
		private System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> function;
		public InvokeTwoExpression(Func<Expression, Expression, Expression> function, Expression first, Expression second) {
			this.function = function;
			this.first = first;
			this.second = second;
		}
		public override Expression Derivative(DataUnit target) {
			// Derivative passes true and Gradient passes false; that flag only decides whether the
			// proxy's init unit or the proxy unit itself is exposed.
			return this.CreateInvocation(target, true);
		}
		public override Expression Gradient(DataUnit target) {
			return this.CreateInvocation(target, false);
		}
		/// <summary>
		/// The function is invoked once here on MapReference objects, not on the operands, so the
		/// result unit refers to the argument units. For example, if function builds a sum, the
		/// result unit holds a sum of the references to "(arg1)" and "(arg2)", while those units
		/// hold first and second.
		/// </summary>
		private Expression CreateInvocation(DataUnit target, bool useInitUnit) {
			ChangeArgs context = target.GetContext();
			string prefix = "(invoke2-";
			long current = counter;
			counter = current + 1L;
			DataUnit firstUnit;
			DataUnit secondUnit;
			DataUnit resultUnit;
			DataUnit proxyUnit;
			DataUnit outputUnit;
			long id = current;
			TimerNode node = new TimerNode(context, string.Concat(prefix, id.ToString(), ")"));
			firstUnit = node.Value().Lookup("(arg1)");
			secondUnit = node.Value().Lookup("(arg2)");
			resultUnit = node.Value().Lookup("(result)");
			proxyUnit = node.Value().Lookup("(proxy)");
			firstUnit.SetValue((CodeGenerator)first);
			secondUnit.SetValue((CodeGenerator)this.second);
			resultUnit.SetValue((CodeGenerator)function.Invoke(new MapReference(firstUnit), new MapReference(secondUnit)));
			// The proxy keeps the result unit, the function and both original operands.
			proxyUnit.SetValue(new InvokeTwoBinding(resultUnit, function, first, this.second));
			outputUnit = useInitUnit ? proxyUnit.GetInitUnit() : proxyUnit;
			// The chosen unit is recorded as an input of the target, and the returned reference
			// points at that same unit.
			target.GetInputs().Append(outputUnit);
			// The argument units are bumped only after every unit has its value and the input is
			// recorded.
			firstUnit.Bump();
			secondUnit.Bump();
			return new MapReference(outputUnit);
		}
		/// <summary>
		/// Applies the function to the two operands through ApplyBinary, then copies each result in
		/// CopyResult.
		/// </summary>
		public override Expression Copy() {
			return first.ApplyBinary(new Func<Expression, Expression, Expression>(this.CopyResult), this.second);
		}
		/// <summary>
		/// Each of these methods stores the caller's arguments in a closure object and passes its
		/// method to ApplyBinary. For example, Transform(g) gives ApplyBinary on first and second
		/// with a step that computes function(left, right) and then calls Transform(g) on it.
		/// </summary>
		public override Expression Identity(Expression argument) {
			LiftApplyBinding binding = new LiftApplyBinding();
			binding.owner = this;
			binding.argument = argument;
			return first.ApplyBinary(new Func<Expression, Expression, Expression>(binding.ApplyWithSingleArg), this.second);
		}
		public override Expression Transform(Func<Expression, Expression> function) {
			LiftUnaryBinding binding = new LiftUnaryBinding();
			binding.owner = this;
			binding.function = function;
			return first.ApplyBinary(new Func<Expression, Expression, Expression>(binding.ApplyMapped), this.second);
		}
		public override Expression Transform2(Func<Expression, Expression, Expression> function, Expression argument) {
			LiftBinaryBinding binding = new LiftBinaryBinding();
			binding.owner = this;
			binding.function = function;
			binding.argument = argument;
			return first.ApplyBinary(new Func<Expression, Expression, Expression>(binding.ApplyWithBoundArgs), this.second);
		}
		public override Expression Transform3(Func<Expression, Expression, Expression, Expression> function, Expression argument1, Expression argument2) {
			LiftTernaryBinding binding = new LiftTernaryBinding();
			binding.owner = this;
			binding.function = function;
			binding.argument1 = argument1;
			binding.argument2 = argument2;
			return first.ApplyBinary(new Func<Expression, Expression, Expression>(binding.ApplyWithBoundTernary), this.second);
		}
		public override Expression Transform4(Func<Expression, Expression, Expression, Expression, Expression> function, Expression argument1, Expression argument2, Expression argument3) {
			LiftQuaternaryBinding binding = new LiftQuaternaryBinding();
			binding.owner = this;
			binding.function = function;
			binding.argument1 = argument1;
			binding.argument2 = argument2;
			binding.argument3 = argument3;
			return first.ApplyBinary(new Func<Expression, Expression, Expression>(binding.ApplyWithBoundQuaternary), this.second);
		}
		public override Expression Transform5(Func<Expression, Expression, Expression, Expression, Expression, Expression> function, Expression argument1, Expression argument2, Expression argument3, Expression argument4) {
			LiftQuinaryBinding binding = new LiftQuinaryBinding();
			binding.owner = this;
			binding.function = function;
			binding.argument1 = argument1;
			binding.argument2 = argument2;
			binding.argument3 = argument3;
			binding.argument4 = argument4;
			return first.ApplyBinary(new Func<Expression, Expression, Expression>(binding.ApplyWithBoundQuinary), this.second);
		}
		public override string ToString() {
			// Returns a fixed label and omits the operands.
			return "invoke2..";
		}
		static InvokeTwoExpression() {
			counter = 1L;
		}
		/// <summary>
		/// Applies the wrapped function to one pair and copies the resulting expression.
		/// </summary>
		private Expression CopyResult(Expression left, Expression right) {
			return function.Invoke(left, right).Copy();
		}
		private sealed partial class LiftUnaryBinding {
			internal System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> function;
			internal global::App.Facility.InvokeTwoExpression owner;
			public LiftUnaryBinding() {}
			internal Expression ApplyMapped(Expression left, Expression right) {
				return owner.function.Invoke(left, right).Transform(function);
			}
		}
		private sealed partial class LiftBinaryBinding {
			internal global::CodeDomAdapters.Expression argument;
			internal System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> function;
			internal global::App.Facility.InvokeTwoExpression owner;
			public LiftBinaryBinding() {}
			/// <summary>
			/// The function field here is the caller's transform, not owner.function, which is
			/// applied first.
			/// </summary>
			internal Expression ApplyWithBoundArgs(Expression left, Expression right) {
				return owner.function.Invoke(left, right).Transform2(function, argument);
			}
		}
		private sealed partial class LiftTernaryBinding {
			internal global::CodeDomAdapters.Expression argument2;
			internal global::CodeDomAdapters.Expression argument1;
			internal System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> function;
			internal global::App.Facility.InvokeTwoExpression owner;
			public LiftTernaryBinding() {}
			internal Expression ApplyWithBoundTernary(Expression left, Expression right) {
				return owner.function.Invoke(left, right).Transform3(function, argument1, this.argument2);
			}
		}
		private sealed partial class LiftQuaternaryBinding {
			internal global::CodeDomAdapters.Expression argument3;
			internal global::CodeDomAdapters.Expression argument2;
			internal global::CodeDomAdapters.Expression argument1;
			internal System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> function;
			internal global::App.Facility.InvokeTwoExpression owner;
			public LiftQuaternaryBinding() {}
			internal Expression ApplyWithBoundQuaternary(Expression left, Expression right) {
				return owner.function.Invoke(left, right).Transform4(function, argument1, this.argument2, this.argument3);
			}
		}
		private sealed partial class LiftQuinaryBinding {
			internal global::CodeDomAdapters.Expression argument4;
			internal global::CodeDomAdapters.Expression argument3;
			internal global::CodeDomAdapters.Expression argument2;
			internal global::CodeDomAdapters.Expression argument1;
			internal System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> function;
			internal global::App.Facility.InvokeTwoExpression owner;
			public LiftQuinaryBinding() {}
			internal Expression ApplyWithBoundQuinary(Expression left, Expression right) {
				return owner.function.Invoke(left, right).Transform5(function, argument1, this.argument2, this.argument3, this.argument4);
			}
		}
		private sealed partial class LiftApplyBinding {
			internal global::CodeDomAdapters.Expression argument;
			internal global::App.Facility.InvokeTwoExpression owner;
			public LiftApplyBinding() {}
			/// <summary>
			/// Applies the wrapped function to the pair, then calls Identity with the stored
			/// argument.
			/// </summary>
			internal Expression ApplyWithSingleArg(Expression left, Expression right) {
				return owner.function.Invoke(left, right).Identity(argument);
			}
		}
	}
}
