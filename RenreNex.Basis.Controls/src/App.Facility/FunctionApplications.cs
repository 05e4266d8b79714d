using System;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Invocations;
using Models;

namespace App.Facility
{
	/// <summary>
	/// Uses the number of parameters to invoke specified function.
	/// </summary>
	public class InvokeFourExpression : ComputationFunction
	{
		/// <summary>
		/// Shared by every InvokeFourExpression, so each Build gets a distinct node id. This
		/// counter is separate from the one in InvokeOneExpression, and the two use different id
		/// prefixes.
		/// </summary>
		static long nextId = 1L;

		/// <summary>
		/// The function is called once in Build and again inside every Copy, Identity and Transform
		/// lambda below, so it can run many times for one expression.
		/// </summary>
		readonly Func<Expression, Expression, Expression, Expression, Expression> funFun;
		readonly Expression exprArg1;
		readonly Expression exprArg2;
		readonly Expression exprArg3;
		readonly Expression exprArg4;

		/// <summary>
		/// Initializes a new instance of the InvokeFourExpression class with specified parameters. 
		/// </summary>
		/// <param name='fun'>function of 4 arguments</param>
		/// <param name='arg1'>argument 1</param>
        /// <param name='arg2'>argument 2</param>
        /// <param name='arg3'>argument 3</param>
        /// <param name='arg4'>argument 4</param>
		public InvokeFourExpression(System.Func<Expression, Expression, Expression, Expression, Expression> fun,
		                                        Expression arg1,
		                                        Expression arg2,
		                                        Expression arg3,
		                                        Expression arg4)
		{
			funFun = fun;
			this.exprArg1 = arg1;
			this.exprArg2 = arg2;
			this.exprArg3 = arg3;
			this.exprArg4 = arg4;
		}

        /// <summary>
        /// Build the function application in the strict mode.
        /// </summary>
        public override Expression Derivative(DataUnit z)
        {
            return Build(z, true);
        }

        /// <summary>
        /// Build the function application in the lazy mode.
        /// </summary>
        public override Expression Gradient(DataUnit z)
        {
            return Build(z, false);
        }

        /// <summary>
        /// Build the function application.
        /// </summary>
        /// <param name="z">the data unit</param>
        /// <param name="strict">whether the result is strict</param>
        /// <returns>The reference to the result</returns>
        Expression Build(DataUnit z, bool strict)
        {
            var space = z.GetContext();
            // create new id
            var id = "(invoke4-" + nextId++ + ")";
            // The cell names below are scoped to this freshly named node, which is why fixed names
            // like "(arg1)" can repeat from one build to the next.
            var laenv = new TimerNode(space, id);
            var le = laenv.Value ();
            var q1 = le.Lookup ("(arg1)");
            var q2 = le.Lookup ("(arg2)");
            var q3 = le.Lookup ("(arg3)");
            var q4 = le.Lookup ("(arg4)");
            var qr = le.Lookup ("(result)");
            var qproxy = le.Lookup ("(proxy)");
            // assign expressions
            q1.SetValue(exprArg1);
            q2.SetValue(exprArg2);
            q3.SetValue(exprArg3);
            q4.SetValue(exprArg4);
            // apply function to produce new expression
            qr.SetValue(funFun (
                new MapReference(q1),
                new MapReference(q2),
                new MapReference(q3),
                new MapReference(q4)
            ));
            // The proxy keeps the result cell together with the function and the original
            // arguments.
            qproxy.SetValue(new InvokeFourBinding (qr, funFun, exprArg1, exprArg2, exprArg3, exprArg4));
            // determine if we commit strict or not
            var eret = strict ? qproxy.GetInitUnit () : qproxy;
            // do not forget to tell the environment
            z.GetInputs().Add (eret);
            // The argument cells are bumped only after the returned cell has been registered with
            // the data unit. The result and proxy cells are never bumped.
            q1.Bump ();
            q2.Bump ();
            q3.Bump ();
            q4.Bump ();
            // Callers always get a reference to the registered cell, never the cell itself.
            return new MapReference(eret);
        }

        /// <summary>
        /// Create a copy of the expression
        /// </summary>
        /// <returns>the expression copied</returns>
        public override Expression Copy()
        {
            // Copy, Identity and the Transform overloads all follow one pattern. They apply the
            // function to the four arguments through exprArg1.ApplyQuaternary, with arguments 2 to
            // 4 passed in order, and then run the operation on the function's result.
            return exprArg1.ApplyQuaternary(
                (a, b, c, d) => funFun(a, b, c, d).Copy(),
                exprArg2, 
                exprArg3,
                exprArg4);
        }

        /// <summary>
        /// Create a new expression with respect to the specified expression
        /// </summary>
        /// <param name="x">the expression</param>
        /// <returns>the expression transformed</returns>
        public override Expression Identity(Expression x)
        {
            return exprArg1.ApplyQuaternary(
                (a, b, c, d) => funFun(a, b, c, d).Identity(x),
                exprArg2, 
                exprArg3,
                exprArg4);
        }

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 1 argument
        /// </summary>
        /// <param name="g">function that transforms expression by expression of 1 argument</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform(System.Func<Expression, Expression> g)
        {
            return exprArg1.ApplyQuaternary(
                (a, b, c, d) => funFun(a, b, c, d).Transform(g),
                exprArg2, 
                exprArg3,
                exprArg4);
        }

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 2 arguments
        /// </summary>
        /// <param name="g">function that transforms expression by expression of 2 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform2(System.Func<Expression, Expression, Expression> g, Expression x)
        {
            return exprArg1.ApplyQuaternary(
                (a, b, c, d) => funFun(a, b, c, d).Transform2(g, x),
                exprArg2, 
                exprArg3,
                exprArg4);
		}

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 3 arguments
        /// </summary>
        /// <param name="g">function that transforms expression by expression of 3 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform3(System.Func<Expression, Expression, Expression, Expression> g, Expression x, Expression y)
		{
		    return exprArg1.ApplyQuaternary(
                (a, b, c, d) => funFun(a, b, c, d).Transform3(g, x, y),
                exprArg2, 
                exprArg3,
                exprArg4);
		}

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 4 arguments
        /// </summary>
        /// <param name="g">function that transforms expression by expression of 4 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform4(System.Func<Expression, Expression, Expression, Expression, Expression> g, Expression x, Expression y, Expression z)
		{
		    return exprArg1.ApplyQuaternary(
                (a, b, c, d) => funFun(a, b, c, d).Transform4(g, x, y, z),
                exprArg2, 
                exprArg3,
                exprArg4);
		}

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 5 arguments
        /// </summary>
        /// <param name="g">function that transforms expression by expression of 5 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform5(System.Func<Expression, Expression, Expression, Expression, Expression, Expression> g,
                                             Expression x,
                                             Expression y,
                                             Expression z,
                                             Expression v)
		{
		    return exprArg1.ApplyQuaternary(
                (a, b, c, d) => funFun(a, b, c, d).Transform5(g, x, y, z, v),
                exprArg2, 
                exprArg3,
                exprArg4);
        }

        /// <summary>
        /// Convert the expression to string
        /// </summary>
        /// <returns>string result</returns>
        public override string ToString ()
        {
            // The arguments are not shown, so different applications print the same text.
            return "invoke4..";
        }
	}

	/// <summary>
	/// Uses the number of parameters to invoke specified function.
	/// </summary>
    public class InvokeOneExpression : ComputationFunction
	{
	    /// <summary>
	    /// This counter is independent of InvokeFourExpression's and yields ids "(invoke-1)",
	    /// "(invoke-2)", and so on.
	    /// </summary>
	    static long nextId = 1L;

	    readonly Func<Expression, Expression> g;
	    readonly Expression x;

	    /// <summary>
	    /// Initializes a new instance of the InvokeOneExpression class with specified parameters. 
	    /// </summary>
	    /// <param name='g'>function of 1 argument</param>
	    /// <param name='x'>the argument</param>
	    public InvokeOneExpression(System.Func<Expression, Expression> g, Expression x)
	    {
	        this.g = g;
	        this.x = x;
	    }

        /// <summary>
        /// Build the function application in the strict mode.
        /// </summary>
        public override Expression Derivative(DataUnit z)
        {
            return Build(z, true);
        }

        /// <summary>
        /// Build the function application in the lazy mode.
        /// </summary>
        public override Expression Gradient(DataUnit z)
        {
            return Build(z, false);
        }

        /// <summary>
        /// Build the function application.
        /// </summary>
        /// <param name="z">the data unit</param>
        /// <param name="strict">whether the result is strict</param>
        /// <returns>The reference to the result</returns>
        Expression Build(DataUnit z, bool strict)
        {
            var space = z.GetContext();
            // create new unique identifier
            var id = "(invoke-" + nextId++ + ")";
            var laenv = new TimerNode (space, id);
            var le = laenv.Value ();
            var q = le.Lookup ("(arg)");
            var qr = le.Lookup ("(result)");
            var qproxy = le.Lookup ("(proxy)");
            // The argument is stored unevaluated, and the function receives a reference to its
            // cell.
            q.SetValue(x);
            // apply the function and then store expression result
            qr.SetValue(g (new MapReference(q)));
            qproxy.SetValue(new InvokeOneBinding (qr, g, x));
            // Strict mode returns the proxy's init unit and lazy mode returns the proxy cell
            // itself.
            var eret = strict ? qproxy.GetInitUnit () : qproxy;
            // do not forget to store the expression
            z.GetInputs().Add (eret);
            // The argument cell is bumped after registration, as in the four-argument form.
            q.Bump ();
            return new MapReference(eret);
        }

        /// <summary>
        /// Create a copy of the expression
        /// </summary>
        /// <returns>the expression copied</returns>
        public override Expression Copy()
        {
            // Copy and the transforms apply g to the argument through x.Apply and operate on g's
            // result.
            return x.Apply(a => g(a).Copy());
        }

        /// <summary>
        /// Create a new expression with respect to the specified expression
        /// </summary>
        /// <param name="e">the expression</param>
        /// <returns>the expression transformed</returns>
        public override Expression Identity(Expression e)
        {
            return x.Apply(a => g(a).Identity(e));
        }

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 1 argument
        /// </summary>
        /// <param name="g">function that transforms the expression by expression of 1 argument</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform(System.Func<Expression, Expression> g)
        {
            // The parameter g hides the field here, so the field must be reached as this.g.
            return x.Apply(a => this.g(a).Transform(g));
        }

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 2 arguments
        /// </summary>
        /// <param name="g">function that transforms the expression by expression of 2 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform2(System.Func<Expression, Expression, Expression> g, Expression x)
        {
            // From here on, parameters also hide the field x, so this.x is the argument and the
            // bare x is the transform's argument.
            return this.x.Apply(a => this.g(a).Transform2(g, x));
        }

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 3 arguments
        /// </summary>
        /// <param name="g">function that transforms the expression by expression of 3 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform3(System.Func<Expression, Expression, Expression, Expression> g, Expression x, Expression y)
		{
			return this.x.Apply(a => this.g(a).Transform3 (g, x, y));
		}

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 4 arguments
        /// </summary>
        /// <param name="g">function that transforms the expression by expression of 4 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform4(System.Func<Expression, Expression, Expression, Expression, Expression> g, Expression x, Expression y, Expression z)
		{
			return this.x.Apply(a => this.g(a).Transform4(g, x, y, z));
		}

        /// <summary>
        /// Create a new expression with respect to new expression transformation function of 5 arguments
        /// </summary>
        /// <param name="g">function that transforms the expression by expression of 5 arguments</param>
        /// <returns>the expression transformed</returns>
        public override Expression Transform5(System.Func<Expression, Expression, Expression, Expression, Expression, Expression> g, Expression x, Expression y, Expression z, Expression v)
		{
			return this.x.Apply(a => this.g(a).Transform5(g, x, y, z, v));
        }
        
        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>string result</returns>
        public override string ToString ()
        {
            return "invoke..";
        }
	}
}
