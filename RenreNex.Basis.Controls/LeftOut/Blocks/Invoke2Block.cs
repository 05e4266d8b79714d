using System;
using Translation.Expressions;
using CodeDomAdapters;
using Simulation.Qualeto.Blocks;

namespace Blocks
{
	/// <summary>
	/// Represents the block that invokes a function of two arguments.
	/// </summary>
	public class Invoke2Block : Block
	{
		/// <summary>
		/// Creates the block by the specified function and its arguments.
		/// </summary>
		/// <param name="function">The function to invoke.</param>
		/// <param name="arg1">The first argument.</param>
		/// <param name="arg2">The second argument.</param>
		public Invoke2Block(Func<Expression, Expression, Expression> function, Expression arg1, Expression arg2) : base()
		{
			this.function = function;
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Translates the block in the forward direction.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			return Translate(curr, true);
		}
		
		/// <summary>
		/// Translates the block in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			return Translate(curr, false);
		}
		
		private Expression Translate(CodeContext curr, bool lifted)
		{
			Environment mb = curr.GetEnvironment();
			// The static counter numbers invocations across all instances, e.g. "(invoke2-1)",
			// "(invoke2-2)".
			string blockName = "(invoke2-" + invokeNumber++ + ")";
			ComponentBuilder builder = new ComponentBuilder(mb, blockName);
			CodeContext arg1Def = builder.GetFactory().Define("(arg1)");
			CodeContext arg2Def = builder.GetFactory().Define("(arg2)");
			CodeContext resultDef = builder.GetFactory().Define("(result)");
			CodeContext proxyDef = builder.GetFactory().Define("(proxy)");
			// Arguments are appended untranslated; the result slot sees them only through handles
			// to their definitions.
			arg1Def.Append((CodeVisitor)arg1);
			arg2Def.Append((CodeVisitor)arg2);
			resultDef.Append((CodeVisitor)function(new Handle(arg1Def), new Handle(arg2Def)));
			proxyDef.Append((CodeVisitor)new ProxyThunk(resultDef, function, arg1, arg2));
			// Forward translation binds the lifted proxy, backward binds the proxy itself; only
			// this choice differs between the directions.
			CodeContext blockDef = lifted ? proxyDef.Lift() : proxyDef;
			curr.GetBindings().Add(blockDef);
			// Arguments are marked local only after the proxy is bound, so only the proxy is
			// exposed to the current context.
			arg1Def.MarkLocal();
			arg2Def.MarkLocal();
			return new Handle(blockDef);
		}
		
		/// <summary>
		/// Reduces the result of the function applied to the arguments.
		/// </summary>
		public override Expression Reduce()
		{
			// Reduction and all Apply overloads combine both arguments first, then apply the
			// function to the combined pair, so the function sees the arguments in order.
			return arg1.Combine(ReduceCombined, arg2);
		}
		
		/// <summary>
		/// Applies the result of the function to the specified value.
		/// </summary>
		public override Expression Apply(Expression value)
		{
			return arg1.Combine((x, y) => function(x, y).Apply(value), arg2);
		}
		
		/// <summary>
		/// Applies the specified function to the result of the function.
		/// </summary>
		public override Expression Apply(Func<Expression, Expression> f)
		{
			return arg1.Combine((x, y) => function(x, y).Apply(f), arg2);
		}
		
		/// <summary>
		/// Applies the specified function to the result of the function and the other argument.
		/// </summary>
		public override Expression Apply(Func<Expression, Expression, Expression> f, Expression b)
		{
			return arg1.Combine((x, y) => function(x, y).Apply(f, b), arg2);
		}
		
		/// <summary>
		/// Applies the specified function to the result of the function and the other arguments.
		/// </summary>
		public override Expression Apply(Func<Expression, Expression, Expression, Expression> f, Expression b, Expression c)
		{
			return arg1.Combine((x, y) => function(x, y).Apply(f, b, c), arg2);
		}
		
		/// <summary>
		/// Applies the specified function to the result of the function and the other arguments.
		/// </summary>
		public override Expression Apply(Func<Expression, Expression, Expression, Expression, Expression> f, Expression b, Expression c, Expression d)
		{
			return arg1.Combine((x, y) => function(x, y).Apply(f, b, c, d), arg2);
		}
		
		/// <summary>
		/// Applies the specified function to the result of the function and the other arguments.
		/// </summary>
		public override Expression Apply(Func<Expression, Expression, Expression, Expression, Expression, Expression> f, Expression b, Expression c, Expression d, Expression e)
		{
			return arg1.Combine((x, y) => function(x, y).Apply(f, b, c, d, e), arg2);
		}
		
		public override string ToString()
		{
			return "invoke2..";
		}
		
		private Expression ReduceCombined(Expression x, Expression y)
		{
			return function(x, y).Reduce();
		}
		
		readonly Func<Expression, Expression, Expression> function;
		readonly Expression arg1;
		readonly Expression arg2;
		private static long invokeNumber = 1;
	}
}
