/*
 * Turns a parsed equation's syntax tree into a term of the expression model by recursive descent:
 * Bind switches on the node's type and hands names, binary operators, calls and arrays to
 * BindName, BindOperator, BindCall and BindArray, each of which calls Bind again on its parts.
 * BindCall sends a call by its token kind to BindBlockPhrase, whose arguments stay as unbound
 * phrases, to BindProcess for the kinds from Value110 up, or to its own switch. Small helpers such
 * as Expect, One, None, Counted and Lagged check the argument count before building the term. The
 * class holds no state. Every rejected input ends in an ErrorBase that carries the span of the
 * offending node, so the editor can point at it.
 */
using System;
using App.Evaluation;
using App.Facility;
using App.Functions;
using App.FunctionTerms;
using Blocks;
using Comparisons;
using ModelGraph;
using Model;
using Expression = CodeDomAdapters.Expression;

namespace Core
{
	/// <summary>
	/// Makes the expression of the model that an equation's syntax tree stands for: a name is a
	/// reference to the unit of that name in the unit's scope, a keyword is the value it names
	/// (time, starttime, stoptime, dt, pi, true, false, infinity, nan, runIndex, runCount), and a
	/// call of a built-in function is the term the function names (the arithmetic functions, min,
	/// max, mean, sum, prod, integ, the conveyor and its outflow, overflow and leakflow, not,
	/// init, discrete, step, pulse, ramp, the lookup table of
	/// points and its stepwise form, each applied to its argument as table(...)(x), the smooths
	/// and delays of the first, third and n-th order, forecast, trend, sinwave, coswave, and the
	/// random draws random, randomInt, triangular, normal, exponential, erlang, poisson and
	/// binomial from the generator of the run, and their parameter forms, randomParam to
	/// binomialParam, fixed for a run, and the net present values npv and npve of a stream). An
	/// array [ f(i1, ..., iM) | i1 &lt;- l1..h1, ..., iM &lt;- lM..hM ] is the item over the ranges
	/// of its indexes, a[i1, ..., iM] its element, length, low and high its length and bounds, of
	/// its first dimension or of the one given, and min, max, mean, sum and prod of an array alone
	/// aggregate its items. The process forms are the terms of the streams, signals, blocks and
	/// their composition b1 &gt;&gt;&gt; b2, generators and runs, of the queues, facilities,
	/// storages, chains, counters, references and statistics, and do! of an action, such as a run.
	/// A phrase that is not an expression of a variable is an error, with its place in the text.
	/// </summary>
	public class EquationBinder
	{
		/// <summary>
		/// Return the expression of the syntax tree.
		/// </summary>
		public static Expression Bind(Expr tree)
		{
			// The type tests run in order and the first match wins. A node of any other type falls
			// through to the error at the end, which quotes the tree's text.
			if (tree is IntegerLiteral integer)
			{
				// An integer literal stays an Int32 term here. Only Table widens integers to
				// double, when it reads its points.
				return Expression.LiftInt32(integer.Value);
			}
			if (tree is DoubleLiteral number)
			{
				return Expression.LiftDouble(number.Value);
			}
			if (tree is NamedBinding name)
			{
				return BindName(name);
			}
			if (tree is BinaryExpression binary)
			{
				return BindOperator(binary);
			}
			if (tree is Conditional conditional)
			{
				// All three parts are bound before the term is built, so an error in any branch is
				// raised even when the condition would never select that branch.
				return new IfThenElse(Bind(conditional.Condition), Bind(conditional.ThenBranch), Bind(conditional.ElseBranch));
			}
			if (tree is Application application)
			{
				return BindCall(application);
			}
			if (tree is DoExpression action)
			{
				return Expression.Epsilon(Bind(action.Operand));
			}
			if (tree is Sequence array)
			{
				return BindArray(array);
			}
			if (tree is IndexedAccess element)
			{
				// Both the source and each index come from the syntax tree and are bound
				// recursively, then joined by the Expression indexer. For a[i, j] the indexer
				// receives the two bound indexes in the order EquationParser.IndexesOf returns
				// them.
				return Bind((Expr)element.Source)[Array.ConvertAll(EquationParser.IndexesOf(element), index => Bind((Expr)index))];
			}
			// tree.Span() gives the error the node's place in the text, so the caller can show
			// where the unsupported phrase is.
			throw new ErrorBase(tree.Span(), "An expression is expected: " + tree);
		}

		private static Expression BindName(NamedBinding name)
		{
			// A name's binding kind decides its meaning. Value0 is an ordinary name and becomes a
			// reference, each other listed kind is a fixed term, and any kind not listed is a
			// keyword that cannot stand alone as a value.
			switch (name.GetBinding())
			{
				case TokenKind.Value0:
					// The reference keeps only the name. Finding the unit it stands for is left to
					// whoever evaluates the reference.
					return Expression.Reference(name.GetName());
				case TokenKind.Value1:
					return Expression.Zero;
				case TokenKind.Value2:
					return Expression.Spot;
				case TokenKind.Value3:
					return Expression.Strike;
				case TokenKind.Value4:
					return Expression.Rate;
				case TokenKind.Value7:
					return Expression.Pi;
				case TokenKind.Value8:
					return Expression.True;
				case TokenKind.Value9:
					return Expression.False;
				case TokenKind.Value10:
					// Value10 is lifted as the double PositiveInfinity, which is a separate term
					// from the Expression.Infinity that Value111 returns.
					return Expression.LiftDouble(double.PositiveInfinity);
				case TokenKind.Value11:
					return Expression.LiftDouble(double.NaN);
				case TokenKind.Value106:
					return Expression.Unit;
				case TokenKind.Value107:
					return Expression.Dividend;
				case TokenKind.Value110:
					return Expression.Empty;
				case TokenKind.Value111:
					return Expression.Infinity;
				case TokenKind.Value112:
					return Expression.Minimum;
				case TokenKind.Value125:
					return Expression.Maximum;
				case TokenKind.Value192:
					return Expression.SquareRoot;
				case TokenKind.Value193:
					return Expression.Exponential;
				case TokenKind.Value195:
					return Expression.Sign;
				case TokenKind.Value196:
					return Expression.Logarithm;
				default:
					// This covers keywords that are only valid as functions or phrases, for
					// example a function name written without its argument list.
					throw new ErrorBase(name.Span(), "The keyword " + name.GetName() + " is not a value");
			}
		}

		private static Expression BindOperator(BinaryExpression binary)
		{
			// Both operands are bound before the operator is checked. An error inside an operand
			// is therefore reported before an operator that equations do not allow.
			Expression left = Bind(binary.Left);
			Expression right = Bind(binary.Right);
			// Each operator maps to one of four families: BinaryArithmetic with a Category,
			// ComparisonExpression with a Phase, BinaryLogicOperator with a Level, or
			// Expression.Alpha for EtaAlt. The operand order is always kept.
			switch (binary.Operator)
			{
				case Channel.Alpha:
					return new BinaryArithmetic(left, Category.Value0, right);
				case Channel.AlphaAlt:
					return new BinaryArithmetic(left, Category.Value1, right);
				case Channel.Beta:
					return new BinaryArithmetic(left, Category.Value2, right);
				case Channel.BetaAlt:
					return new BinaryArithmetic(left, Category.Value3, right);
				case Channel.GammaAlt:
					return new ComparisonExpression(left, ModelGraph.Phase.Value0, right);
				case Channel.Delta:
					return new ComparisonExpression(left, ModelGraph.Phase.Value1, right);
				case Channel.EpsilonAlt:
					return new ComparisonExpression(left, ModelGraph.Phase.Value2, right);
				case Channel.Zeta:
					return new ComparisonExpression(left, ModelGraph.Phase.Value3, right);
				case Channel.ZetaAlt:
					return new ComparisonExpression(left, ModelGraph.Phase.Value4, right);
				case Channel.Eta:
					return new ComparisonExpression(left, ModelGraph.Phase.Value5, right);
				case Channel.DeltaAlt:
					return new BinaryLogicOperator(left, Level.Value0, right);
				case Channel.Epsilon:
					return new BinaryLogicOperator(left, Level.Value1, right);
				case Channel.EtaAlt:
					return Expression.Alpha(left, right);
				default:
					throw new ErrorBase(binary.Span(), "The operator is not allowed in an equation: " + binary);
			}
		}

		private static Expression BindCall(Application application)
		{
			// function is null when the callee is not a plain name, for example when the callee is
			// itself a call.
			NamedBinding function = application.Function as NamedBinding;
			// A call with several arguments carries them as an ExpressionList, and a call with one
			// carries the bare node. Both cases become one array, so f(x) gives one item and f(x,
			// y) gives two.
			Expr[] items = application.Argument is ExpressionList list ? list.Items : new Expr[] { application.Argument };
			// A call whose callee is itself a call, as in table(...)(x), binds the inner call
			// first. It then invokes the result on the outer arguments, each bound in turn.
			if (function == null && application.Function is Application)
			{
				return Expression.Invoke(Bind(application.Function), Array.ConvertAll(items, Bind));
			}
			// A callee that is neither a keyword nor a call can only be a user name, and a user
			// name is not a function here.
			if (function == null || function.GetBinding() == TokenKind.Value0)
			{
				throw new ErrorBase(application.Function.Span(), "Unknown function: " + application.Function);
			}
			if (function.GetBinding() == TokenKind.Value19)
			{
				// If every item is a list, the items are the table's points, so table((0,1),(2,3))
				// gives two points. Otherwise the whole argument is one point, so table((0,1))
				// gives the single point (0,1).
				return Table(application, Array.TrueForAll(items, item => item is ExpressionList) ? items : new Expr[] { application.Argument });
			}
			string word = function.GetName();
			// This test must come before the arguments are bound. These kinds take phrases such as
			// updates, assignments, connections and if-without-else, which Bind would reject.
			// Value145 lies above Value110, so it also has to be caught here before the process
			// branch takes it.
			if (function.GetBinding() >= TokenKind.Value236 || function.GetBinding() == TokenKind.Value145)
			{
				return BindBlockPhrase(application, word, function.GetBinding(), items);
			}
			// From here on every argument is a plain expression, bound left to right. An error in
			// an earlier argument is reported first.
			Expression[] args = new Expression[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				args[i] = Bind(items[i]);
			}
			// Every kind from Value110 up that was not taken above is a process form. Kinds below
			// it are handled by the switch that follows.
			if (function.GetBinding() >= TokenKind.Value110)
			{
				return BindProcess(application, word, function.GetBinding(), args);
			}
			switch (function.GetBinding())
			{
				case TokenKind.Value31:
					return Unary(application, word, args, Symbol.Value1);
				case TokenKind.Value32:
					return Unary(application, word, args, Symbol.Value2);
				case TokenKind.Value33:
					return Unary(application, word, args, Symbol.Value3);
				case TokenKind.Value34:
					return Unary(application, word, args, Symbol.Value4);
				case TokenKind.Value45:
					return Unary(application, word, args, Symbol.Value5);
				case TokenKind.Value46:
					// With two arguments this kind is a binary arithmetic term. With any other
					// count it falls to Unary, which needs exactly one argument, so three
					// arguments give the message that it takes 1 argument.
					return args.Length == 2 ? new BinaryArithmetic(args[0], Category.Value6, args[1]) : Unary(application, word, args, Symbol.Value6);
				case TokenKind.Value47:
					return Unary(application, word, args, Symbol.Value7);
				case TokenKind.Value48:
					return Unary(application, word, args, Symbol.Value8);
				case TokenKind.Value49:
					return Unary(application, word, args, Symbol.Value9);
				case TokenKind.Value50:
					return Unary(application, word, args, Symbol.Value10);
				case TokenKind.Value51:
					return Unary(application, word, args, Symbol.Value11);
				case TokenKind.Value52:
					// This has the same two-way rule as Value46: two arguments give a binary term
					// with Category.Value7, and otherwise exactly one is required.
					return args.Length == 2 ? new BinaryArithmetic(args[0], Category.Value7, args[1]) : Unary(application, word, args, Symbol.Value12);
				case TokenKind.Value53:
					return Unary(application, word, args, Symbol.Value13);
				case TokenKind.Value54:
					return Unary(application, word, args, Symbol.Value14);
				case TokenKind.Value55:
					return Unary(application, word, args, Symbol.Value15);
				case TokenKind.Value35:
					Expect(application, word, args, 2);
					return new BinaryArithmetic(args[0], Category.Value4, args[1]);
				case TokenKind.Value36:
					Expect(application, word, args, 2);
					return new BinaryArithmetic(args[0], Category.Value5, args[1]);
				case TokenKind.Value37:
					return Aggregate(application, word, args, Stage.Value0);
				case TokenKind.Value38:
					return Aggregate(application, word, args, Stage.Value1);
				case TokenKind.Value41:
					return Aggregate(application, word, args, Stage.Value2);
				case TokenKind.Value39:
					return Aggregate(application, word, args, Stage.Value3);
				case TokenKind.Value40:
					return Aggregate(application, word, args, Stage.Value4);
				case TokenKind.Value42:
					// Dimension reads the dimension number from the syntax tree and not from the
					// bound argument, so only an integer literal is accepted there.
					return Dimension(application, word, items, args, Expression.Lag, Expression.LagPeriods);
				case TokenKind.Value43:
					return Dimension(application, word, items, args, Expression.Lead, Expression.LeadPeriods);
				case TokenKind.Value44:
					return Dimension(application, word, items, args, Expression.Delta, Expression.DeltaPeriods);
				case TokenKind.Value20:
					Expect(application, word, args, 1);
					return Expression.Ln(args[0]);
				case TokenKind.Value22:
					Expect(application, word, args, 2);
					return new IntegrateExpression(args[0], args[1]);
				case TokenKind.Value86:
					// Each count from 2 to 5 picks its own factory. For example, three arguments
					// give ConvolveStep with the arguments in their written order.
					if (args.Length < 2 || args.Length > 5)
					{
						throw new ErrorBase(application.Span(), "The function " + word + " takes from 2 to 5 arguments");
					}
					return args.Length == 2 ? Expression.Convolve(args[0], args[1]) : args.Length == 3 ? Expression.ConvolveStep(args[0], args[1], args[2]) : args.Length == 4 ? Expression.ConvolveFour(args[0], args[1], args[2], args[3]) : Expression.ConvolveFive(args[0], args[1], args[2], args[3], args[4]);
				case TokenKind.Value90:
					Expect(application, word, args, 1);
					return Expression.OptionDelta(args[0]);
				case TokenKind.Value92:
					Expect(application, word, args, 1);
					return Expression.OptionGamma(args[0]);
				case TokenKind.Value93:
					Expect(application, word, args, 1);
					return Expression.OptionVega(args[0]);
				case TokenKind.Value13:
					Expect(application, word, args, 1);
					return Expression.Discrete(args[0]);
				case TokenKind.Value14:
					Expect(application, word, args, 1);
					return Expression.LiftReference(args[0]);
				case TokenKind.Value16:
					if (args.Length == 1)
					{
						// With one argument the height defaults to 1.0 and the single argument is
						// the start. So step(t0) becomes 1.0 when Step's test holds and 0.0
						// otherwise.
						return Step(Expression.LiftDouble(1.0), args[0]);
					}
					Expect(application, word, args, 2);
					return Step(args[0], args[1]);
				case TokenKind.Value17:
					// Two or three arguments are allowed. Any count other than three goes through
					// Expect with 2, so a wrong count reports that it takes 2 arguments.
					if (args.Length != 3)
					{
						Expect(application, word, args, 2);
					}
					// since is Expression.Zero minus the first argument, and with a third argument
					// it is further combined with that argument by Category.Value5.
					Expression since = args.Length == 3 ? new BinaryArithmetic(Expression.Zero - args[0], Category.Value5, args[2]) : Expression.Zero - args[0];
					// The result is 1.0 when both tests hold, joined by Level.Value0: the Value5
					// comparison of Expression.Zero with the first argument, and the Value2
					// comparison of since with the second argument. Otherwise the result is 0.0.
					return new IfThenElse(new BinaryLogicOperator(AtLeast(Expression.Zero, args[0]), Level.Value0, Below(since, args[1])), Expression.LiftDouble(1.0), Expression.LiftDouble(0.0));
				case TokenKind.Value18:
					Expect(application, word, args, 3);
					// The result is 0.0 when Expression.Zero compares Below the second argument.
					// Otherwise it is the first argument times the difference between the Value0
					// aggregate of Expression.Zero and the third argument, and the second
					// argument.
					return new IfThenElse(Below(Expression.Zero, args[1]), Expression.LiftDouble(0.0), args[0] * (new AggregateComputation(Stage.Value0, new Expression[] { Expression.Zero, args[2] }) - args[1]));
				case TokenKind.Value23:
					// Three arguments give Annuity directly. Any other count goes to Lagged, which
					// needs exactly two and passes them to AnnuityFromSpot.
					return args.Length == 3 ? Expression.Annuity(args[0], args[1], args[2]) : Lagged(application, word, args, Expression.AnnuityFromSpot);
				case TokenKind.Value24:
					return args.Length == 3 ? Expression.Annuity360(args[0], args[1], args[2]) : Lagged(application, word, args, Expression.AnnuityFromYield);
				case TokenKind.Value25:
					// Order is evaluated for every count except four, so two arguments fail there
					// because the third item is missing. With four arguments the literal order
					// replaces the bound third argument.
					return args.Length == 4 ? Expression.AnnuityTerms(args[0], args[1], Order(application, word, items), args[3]) : Expression.AnnuityPeriods(args[0], args[1], Order(application, word, items));
				case TokenKind.Value26:
					return args.Length == 3 ? Expression.Futures(args[0], args[1], args[2]) : Lagged(application, word, args, Expression.FuturesFromSpot);
				case TokenKind.Value27:
					return args.Length == 3 ? Expression.Futures360(args[0], args[1], args[2]) : Lagged(application, word, args, Expression.FuturesFromYield);
				case TokenKind.Value28:
					return args.Length == 4 ? Expression.FuturesTerms(args[0], args[1], Order(application, word, items), args[3]) : Expression.FuturesPeriods(args[0], args[1], Order(application, word, items));
				case TokenKind.Value29:
					Expect(application, word, args, 3);
					return Expression.Accrual(args[0], args[1], args[2]);
				case TokenKind.Value30:
					Expect(application, word, args, 3);
					return Expression.Yield(args[0], args[1], args[2]);
				case TokenKind.Value56:
					Expect(application, word, args, 2);
					return Expression.Scale(args[0], args[1]);
				case TokenKind.Value57:
					Expect(application, word, args, 2);
					return Expression.ScaleInverse(args[0], args[1]);
				case TokenKind.Value58:
					Expect(application, word, args, 2);
					return Expression.Sum2(args[0], args[1]);
				case TokenKind.Value59:
					Expect(application, word, args, 2);
					return Expression.Window(args[0], args[1]);
				case TokenKind.Value60:
					Expect(application, word, args, 3);
					return Expression.Max2(args[0], args[1], args[2]);
				case TokenKind.Value61:
					Expect(application, word, args, 2);
					return Expression.Rank(args[0], args[1]);
				case TokenKind.Value62:
					Expect(application, word, args, 1);
					return Expression.Count(args[0]);
				case TokenKind.Value63:
					Expect(application, word, args, 2);
					return Expression.Change(args[0], args[1]);
				case TokenKind.Value64:
					Expect(application, word, args, 1);
					return Expression.Median(args[0]);
				case TokenKind.Value65:
					Expect(application, word, args, 2);
					return Expression.Ratio(args[0], args[1]);
				case TokenKind.Value66:
					Expect(application, word, args, 2);
					return Expression.Covariance(args[0], args[1]);
				case TokenKind.Value67:
					Expect(application, word, args, 2);
					return Expression.Correlation(args[0], args[1]);
				case TokenKind.Value68:
					Expect(application, word, args, 3);
					return Expression.Regression(args[0], args[1], args[2]);
				case TokenKind.Value69:
					Expect(application, word, args, 2);
					return Expression.Beta(args[0], args[1]);
				case TokenKind.Value70:
					Expect(application, word, args, 1);
					return Expression.StdDev(args[0]);
				case TokenKind.Value71:
					Expect(application, word, args, 2);
					return Expression.Variance(args[0], args[1]);
				case TokenKind.Value72:
					Expect(application, word, args, 1);
					return Expression.Kurtosis(args[0]);
				case TokenKind.Value73:
					Expect(application, word, args, 2);
					return Expression.Skew(args[0], args[1]);
				case TokenKind.Value108:
					Expect(application, word, args, 4);
					return Expression.Apply4(args[0], args[1], args[2], args[3]);
				case TokenKind.Value109:
					Expect(application, word, args, 4);
					return Expression.Apply4Alt(args[0], args[1], args[2], args[3]);
				case TokenKind.Value76:
					Expect(application, word, args, 1);
					return new LogicalNotOperator(Mark.Value0, args[0]);
				default:
					// A keyword below Value110 that is a function but has no case here, such as
					// one only valid outside equations, ends in this error.
					throw new ErrorBase(function.Span(), "The function " + word + " cannot be used in an equation");
			}
		}

		/// <summary>
		/// The process forms: the streams and signals, the blocks, their generators and runs, the
		/// queues, facilities, storages, chains, counters and references, and the statistics, each
		/// the term of the expression model that builds it. A queue, depart, enter or leave takes
		/// one unit where no count is given.
		/// </summary>
		private static Expression BindProcess(Application application, string word, TokenKind kind, Expression[] args)
		{
			// Each case checks the argument count, through Expect or an adapter, before it builds
			// the term. No case binds anything itself, because the arguments were already bound by
			// BindCall.
			switch (kind)
			{
				case TokenKind.Value113:
					Expect(application, word, args, 2);
					// The two arguments are passed in reverse, the second first.
					return new ModelExpressions.TakeStreamExpression(args[1], args[0]);
				case TokenKind.Value116:
					Expect(application, word, args, 2);
					return Expression.Difference(args[0], args[1]);
				case TokenKind.Value117:
					Expect(application, word, args, 2);
					return Expression.Cross(args[0], args[1]);
				case TokenKind.Value118:
					Expect(application, word, args, 3);
					return Expression.Clamp(args[0], args[1], args[2]);
				case TokenKind.Value119:
					Expect(application, word, args, 2);
					return Expression.Area(args[0], args[1]);
				case TokenKind.Value120:
					return One(application, word, args, Expression.Sign2);
				case TokenKind.Value121:
					Expect(application, word, args, 2);
					return Expression.Dot(args[0], args[1]);
				case TokenKind.Value122:
					return One(application, word, args, Expression.Spread);
				case TokenKind.Value123:
					Expect(application, word, args, 2);
					return Expression.Projection(args[0], args[1]);
				case TokenKind.Value126:
					Expect(application, word, args, 2);
					return Expression.Shift(args[0], args[1]);
				case TokenKind.Value127:
					return One(application, word, args, Expression.Double);
				case TokenKind.Value128:
					Expect(application, word, args, 2);
					return Expression.Gamma(args[0], args[1]);
				case TokenKind.Value129:
					Expect(application, word, args, 2);
					return Expression.GammaLagged(args[0], args[1]);
				case TokenKind.Value130:
					Expect(application, word, args, 2);
					return Expression.GammaScaled(args[0], args[1]);
				case TokenKind.Value131:
					return One(application, word, args, Expression.Zeta);
				case TokenKind.Value132:
					return One(application, word, args, Expression.Eta);
				case TokenKind.Value133:
					return One(application, word, args, Expression.Lambda);
				case TokenKind.Value134:
					// Counted lets the count be left out, and it then passes a count of 1.
					return Counted(application, word, args, Expression.Compare);
				case TokenKind.Value135:
					return Counted(application, word, args, Expression.Hold);
				case TokenKind.Value136:
					return One(application, word, args, Expression.Wrap);
				case TokenKind.Value137:
					return One(application, word, args, Expression.Tail);
				case TokenKind.Value138:
					return One(application, word, args, Expression.Head);
				case TokenKind.Value139:
					return Counted(application, word, args, Expression.Slice);
				case TokenKind.Value140:
					return Counted(application, word, args, Expression.Repeat);
				case TokenKind.Value141:
					Expect(application, word, args, 2);
					return Expression.Zip(args[0], args[1]);
				case TokenKind.Value142:
					return One(application, word, args, Expression.Flatten);
				case TokenKind.Value143:
					return One(application, word, args, Expression.Unique);
				case TokenKind.Value144:
					return One(application, word, args, Expression.Reverse);
				case TokenKind.Value146:
					return One(application, word, args, Expression.Abs2);
				case TokenKind.Value147:
					Expect(application, word, args, 2);
					return Expression.Pair(args[0], args[1]);
				case TokenKind.Value148:
					return One(application, word, args, Expression.Quadruple);
				case TokenKind.Value149:
					return One(application, word, args, Expression.Theta);
				case TokenKind.Value150:
					return One(application, word, args, Expression.Rho);
				case TokenKind.Value153:
					return None(application, word, args, Expression.Zero2);
				case TokenKind.Value154:
					return None(application, word, args, Expression.One);
				case TokenKind.Value155:
					return One(application, word, args, Expression.Square);
				case TokenKind.Value156:
					return None(application, word, args, Expression.Two);
				case TokenKind.Value157:
					return One(application, word, args, Expression.Cube);
				case TokenKind.Value158:
					return One(application, word, args, Expression.Inverse);
				case TokenKind.Value159:
					return One(application, word, args, Expression.Exp2);
				case TokenKind.Value160:
					return One(application, word, args, Expression.Log2);
				case TokenKind.Value161:
					return One(application, word, args, Expression.Log10);
				case TokenKind.Value162:
					return One(application, word, args, Expression.Erf);
				case TokenKind.Value163:
					return One(application, word, args, Expression.Erfc);
				case TokenKind.Value164:
					return One(application, word, args, Expression.Gamma1);
				case TokenKind.Value165:
					return One(application, word, args, Expression.Gamma2);
				case TokenKind.Value166:
					return One(application, word, args, Expression.Beta3);
				case TokenKind.Value167:
					return One(application, word, args, Expression.Digamma);
				case TokenKind.Value168:
					return One(application, word, args, Expression.Sinh);
				case TokenKind.Value169:
					return One(application, word, args, Expression.Cosh);
				case TokenKind.Value170:
					return One(application, word, args, Expression.Tanh);
				case TokenKind.Value171:
					return One(application, word, args, Expression.Asinh);
				case TokenKind.Value172:
					return One(application, word, args, Expression.Acosh);
				case TokenKind.Value173:
					return One(application, word, args, Expression.Atanh);
				case TokenKind.Value174:
					return One(application, word, args, Expression.Asin);
				case TokenKind.Value175:
					return One(application, word, args, Expression.Atan);
				case TokenKind.Value176:
					return One(application, word, args, Expression.Sec);
				case TokenKind.Value177:
					return One(application, word, args, Expression.Csc);
				case TokenKind.Value178:
					return One(application, word, args, Expression.Cot);
				case TokenKind.Value179:
					return One(application, word, args, Expression.Haversine);
				case TokenKind.Value180:
					return One(application, word, args, Expression.Logistic);
				case TokenKind.Value181:
					return One(application, word, args, Expression.Softplus);
				case TokenKind.Value182:
					return One(application, word, args, Expression.Relu);
				case TokenKind.Value183:
					return One(application, word, args, Expression.LeakyRelu);
				case TokenKind.Value184:
					return One(application, word, args, Expression.Elu);
				case TokenKind.Value185:
					return One(application, word, args, Expression.Selu);
				case TokenKind.Value186:
					return One(application, word, args, Expression.Gelu);
				case TokenKind.Value188:
					return One(application, word, args, Expression.Triple);
				case TokenKind.Value189:
					return One(application, word, args, Expression.Frac);
				case TokenKind.Value190:
					return One(application, word, args, Expression.Fract);
				case TokenKind.Value197:
					return One(application, word, args, Expression.Mask0);
				case TokenKind.Value198:
					return One(application, word, args, Expression.Mask1);
				case TokenKind.Value199:
					return One(application, word, args, Expression.Mask2);
				case TokenKind.Value200:
					return One(application, word, args, Expression.Mask3);
				case TokenKind.Value201:
					return One(application, word, args, Expression.Mask4);
				case TokenKind.Value202:
					return One(application, word, args, Expression.Mask5);
				case TokenKind.Value203:
					return One(application, word, args, Expression.Mask6);
				case TokenKind.Value204:
					Expect(application, word, args, 2);
					// As with Value113, the arguments are passed to Pair2 in reverse order.
					return Expression.Pair2(args[1], args[0]);
				case TokenKind.Value205:
					Expect(application, word, args, 2);
					return Expression.Pair3(args[0], args[1]);
				case TokenKind.Value206:
					return One(application, word, args, Expression.Step0);
				case TokenKind.Value207:
					return One(application, word, args, Expression.Step1);
				case TokenKind.Value208:
					return One(application, word, args, Expression.Step2);
				case TokenKind.Value209:
					return One(application, word, args, Expression.Step3);
				case TokenKind.Value210:
					return One(application, word, args, Expression.Step4);
				case TokenKind.Value211:
					return One(application, word, args, Expression.Step5);
				case TokenKind.Value212:
					return One(application, word, args, Expression.Step6);
				case TokenKind.Value213:
					return One(application, word, args, Expression.Step7);
				case TokenKind.Value214:
					return One(application, word, args, Expression.Step8);
				case TokenKind.Value215:
					return One(application, word, args, Expression.Step9);
				case TokenKind.Value216:
					return One(application, word, args, Expression.Step10);
				case TokenKind.Value217:
					return One(application, word, args, Expression.Step11);
				case TokenKind.Value218:
					return One(application, word, args, Expression.Step12);
				case TokenKind.Value219:
					return One(application, word, args, Expression.Step13);
				case TokenKind.Value220:
					Expect(application, word, args, 3);
					return Expression.Chain(args[0], args[1], args[2]);
				case TokenKind.Value222:
					return None(application, word, args, Expression.ConstantA);
				case TokenKind.Value223:
					return None(application, word, args, Expression.ConstantB);
				case TokenKind.Value224:
					return None(application, word, args, Expression.ConstantC);
				case TokenKind.Value225:
					return None(application, word, args, Expression.ConstantD);
				case TokenKind.Value226:
					return One(application, word, args, Expression.Swish);
				case TokenKind.Value227:
					return One(application, word, args, Expression.Mish);
				case TokenKind.Value228:
					return One(application, word, args, Expression.Hardtanh);
				case TokenKind.Value229:
					return One(application, word, args, Expression.Sigmoid);
				case TokenKind.Value230:
					return One(application, word, args, Expression.Hardsigmoid);
				case TokenKind.Value232:
					return None(application, word, args, Expression.Empty2);
				case TokenKind.Value233:
					return One(application, word, args, Expression.Cbrt);
				case TokenKind.Value234:
					return One(application, word, args, Expression.Expm1);
				case TokenKind.Value235:
					return One(application, word, args, Expression.Log1p);
				default:
					// The error points at the function name, not at the whole call.
					throw new ErrorBase(application.Function.Span(), "The function " + word + " cannot be used in an equation");
			}
		}

		/// <summary>
		/// The block forms whose arguments are phrases: Block.select(if x then y else z),
		/// Block.preempt(f[, priorityMode=f1, removalMode=f2[, transfer(b) via transact.a]]),
		/// Block.assign(transact.a &lt;- v), Block.assign(ref(r) &lt;- v), Block.await(s),
		/// Block.await(transact.a &lt;- s), Block.unlink(c, transfer(b)), Block.unlink(c,
		/// transfer(b) if e) and Block.unlinkN(c, transfer(b), n). A preemption without its flags
		/// takes them false.
		/// </summary>
		private static Expression BindBlockPhrase(Application application, string word, TokenKind kind, Expr[] items)
		{
			// update is set only for a single argument that is an update phrase. A single update
			// phrase means Value238 and Value239; with more arguments it stays null.
			Update update = items.Length == 1 ? items[0] as Update : null;
			// Each case returns as soon as one of its accepted shapes matches. Any other shape
			// breaks out to the shared error, and so does any kind with no case.
			switch (kind)
			{
				case TokenKind.Value236:
					// Only an if with an else is accepted. An if without an else breaks out to the
					// error.
					if (items.Length == 1 && items[0] is Conditional select && select.ElseBranch != null)
					{
						return Expression.Between(Bind(select.Condition), Bind(select.ThenBranch), Bind(select.ElseBranch));
					}
					break;
				case TokenKind.Value237:
					// For the flagged form, the second and third items must be assignments named
					// exactly priorityMode and removalMode, in that order. The name comparison is
					// case-sensitive.
					Assignment priority = items.Length >= 3 ? items[1] as Assignment : null;
					Assignment removal = items.Length >= 3 ? items[2] as Assignment : null;
					Connection via = items.Length == 4 ? items[3] as Connection : null;
					if (items.Length == 1)
					{
						// A preemption with only its block sets both flags false.
						return Expression.Block(Bind(items[0]), false, false);
					}
					// Three items give the plain flagged form. Four items need a connection whose
					// target is a transact.a name, and that target's attribute becomes the name of
					// the block.
					if (priority != null && priority.Name == "priorityMode" && removal != null && removal.Name == "removalMode" && (items.Length == 3 || via != null && Attribute(via.Target) != null))
					{
						return via == null ? Expression.Block(Bind(items[0]), Bind(priority.Value), Bind(removal.Value)) : Expression.NamedBlock(Bind(items[0]), Bind(priority.Value), Bind(removal.Value), Transfer(via.Source), Attribute(via.Target));
					}
					break;
				case TokenKind.Value238:
					if (update != null && Attribute(update.Target) != null)
					{
						return Expression.NamedValue(Attribute(update.Target), Bind(update.Value));
					}
					// This form accepts an update whose target is a call with binding kind
					// Value189. It binds that call's argument, not the call itself.
					if (update != null && update.Target is Application reference && reference.Function is NamedBinding refWord && refWord.GetBinding() == TokenKind.Value189)
					{
						return Expression.Beta2(Bind(reference.Argument), Bind(update.Value));
					}
					break;
				case TokenKind.Value239:
					if (update != null && Attribute(update.Target) != null)
					{
						return Expression.Label(Bind(update.Value), Attribute(update.Target));
					}
					// A single argument that is not an update is awaited without a name. An update
					// whose target is not transact.a falls through to the error instead.
					if (items.Length == 1 && update == null)
					{
						return Expression.Label(Bind(items[0]), null);
					}
					break;
				case TokenKind.Value145:
					// An if without an else as the second argument adds its condition as the third
					// part. Its then-branch must still be written as transfer(b).
					if (items.Length == 2 && items[1] is Conditional when && when.ElseBranch == null)
					{
						return Expression.IndexRange(Bind(items[0]), Transfer(when.ThenBranch), Bind(when.Condition));
					}
					if (items.Length == 2)
					{
						return Expression.Index(Bind(items[0]), Transfer(items[1]));
					}
					break;
				case TokenKind.Value240:
					if (items.Length == 3)
					{
						return Expression.Interval(Bind(items[0]), Transfer(items[1]), Bind(items[2]));
					}
					break;
			}
			// The message does not list the accepted forms; they are given in this method's
			// summary.
			throw new ErrorBase(application.Span(), "The function " + word + " takes its arguments as the equation editor offers them");
		}

		/// <summary>
		/// The name of the attribute of transact.a, or null for another phrase.
		/// </summary>
		private static string Attribute(Expr tree)
		{
			NamedBinding name = tree as NamedBinding;
			// The prefix "transact." is nine characters long, so Substring(9) leaves the
			// attribute: "transact.a" gives "a". The comparison is ordinal, so the case of the
			// prefix must match exactly.
			return name != null && name.GetName().StartsWith("transact.", StringComparison.Ordinal) ? name.GetName().Substring(9) : null;
		}

		/// <summary>
		/// The block of transfer(b).
		/// </summary>
		private static Expression Transfer(Expr tree)
		{
			// Only the function's binding kind is checked, not how the name is spelled. The
			// argument of transfer is bound as the block.
			if (tree is Application transfer && transfer.Function is NamedBinding name && name.GetBinding() == TokenKind.Value84)
			{
				return Bind(transfer.Argument);
			}
			throw new ErrorBase(tree.Span(), "A transfer is written transfer(b)");
		}

		private static Expression None(Application application, string word, Expression[] args, Func<Expression> term)
		{
			Expect(application, word, args, 0);
			return term();
		}

		private static Expression One(Application application, string word, Expression[] args, Func<Expression, Expression> term)
		{
			Expect(application, word, args, 1);
			return term(args[0]);
		}

		private static Expression Counted(Application application, string word, Expression[] args, Func<Expression, Expression, Expression> term)
		{
			// One argument passes a count of 1. Any count other than one or two goes through
			// Expect with 2, so foo(a, b, c) reports that it takes 2 arguments.
			if (args.Length != 1)
			{
				Expect(application, word, args, 2);
			}
			return term(args[0], args.Length == 2 ? args[1] : Expression.LiftInt32(1));
		}

		/// <summary>
		/// The array of the item over the ranges of its indexes, low..high each.
		/// </summary>
		private static Expression BindArray(Sequence array)
		{
			// Item 0 is the expression being repeated, and every later item is one index. So [
			// f(i, j) | i <- 1..3, j <- 0..n ] gives names ["i", "j"] and two ranges.
			string[] names = new string[array.Items.Length - 1];
			Expression[] ranges = new Expression[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				// Each index must be an update with a name as its target and a range as its value.
				// Any other shape fails the casts with an InvalidCastException rather than an
				// ErrorBase.
				Update index = (Update)array.Items[i + 1];
				names[i] = ((NamedBinding)index.Target).GetName();
				ranges[i] = new global::Expressions.RangeComputation(Bind((Expr)((RangeExpr)index.Value).Low), Bind((Expr)((RangeExpr)index.Value).High));
			}
			// The names and ranges are passed as parallel arrays, so names[k] is the index that
			// ranges[k] runs over.
			return Expression.Call(Bind(array.Items[0]), ranges, names);
		}

		/// <summary>
		/// The length or a bound of an array: of its first dimension, or of the dimension that the
		/// second argument gives, a whole number counted from 0.
		/// </summary>
		private static Expression Dimension(Application application, string word, Expr[] items, Expression[] args, Func<Expression, Expression> first, Func<Expression, int, Expression> byDimension)
		{
			if (args.Length == 1)
			{
				return first(args[0]);
			}
			// args[1] has been bound but goes unused. Only the integer literal in the syntax tree
			// gives the dimension, so length(a, 1) calls byDimension(a, 1), while length(a, k)
			// with a name k is an error.
			if (args.Length != 2 || !(items[1] is IntegerLiteral dimension))
			{
				throw new ErrorBase(application.Span(), "The function " + word + " takes an array and its dimension, a whole number");
			}
			return byDimension(args[0], dimension.Value);
		}

		/// <summary>
		/// The lookup table of the points (x, y), each a pair of numbers.
		/// </summary>
		private static Expression Table(Application application, Expr[] points)
		{
			double[] xs = new double[points.Length];
			double[] ys = new double[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				// A point that is not a list gets an empty pair, so it fails the length test and
				// is reported at its own place in the text.
				Expr[] pair = points[i] is ExpressionList list ? list.Items : new Expr[0];
				// IsNumber writes the array slot even when it fails. The failure throws at once,
				// so no half-filled table is ever returned.
				if (pair.Length != 2 || !IsNumber(pair[0], out xs[i]) || !IsNumber(pair[1], out ys[i]))
				{
					throw new ErrorBase(points[i].Span(), "The table takes its points as pairs of numbers (x, y)");
				}
			}
			// The points are passed in the order they were written. Nothing here sorts them or
			// checks for repeated x values.
			return Expression.Interpolate(xs, ys);
		}

		private static bool IsNumber(Expr tree, out double value)
		{
			// An integer literal is widened to double. A node that is not a number gets NaN, and
			// the return value of false tells the caller to reject it.
			value = tree is IntegerLiteral integer ? integer.Value : tree is DoubleLiteral number ? number.Value : double.NaN;
			return tree is IntegerLiteral || tree is DoubleLiteral;
		}

		/// <summary>
		/// The height from the start time on, and zero before it.
		/// </summary>
		private static Expression Step(Expression height, Expression start)
		{
			// Expression.Zero is compared with the start by Phase.Value5, the same comparison
			// AtLeast uses in the pulse. The height is the result when the comparison holds and
			// 0.0 when it does not.
			return new IfThenElse(AtLeast(Expression.Zero, start), height, Expression.LiftDouble(0.0));
		}

		private static Expression AtLeast(Expression left, Expression right)
		{
			return new ComparisonExpression(left, ModelGraph.Phase.Value5, right);
		}

		private static Expression Below(Expression left, Expression right)
		{
			return new ComparisonExpression(left, ModelGraph.Phase.Value2, right);
		}

		private static Expression Lagged(Application application, string word, Expression[] args, Func<Expression, Expression, Expression> lag)
		{
			Expect(application, word, args, 2);
			return lag(args[0], args[1]);
		}

		/// <summary>
		/// The order of an n-th order smooth or delay: its third argument, a whole number.
		/// </summary>
		private static int Order(Application application, string word, Expr[] items)
		{
			// This accepts three or four items whose third item is an integer literal of at least
			// 1. For example, an order of 0, a name in its place, or two or five items are all
			// errors.
			if (items.Length < 3 || items.Length > 4 || !(items[2] is IntegerLiteral order) || order.Value < 1)
			{
				throw new ErrorBase(application.Span(), "The function " + word + " takes its order as its third argument, a whole number");
			}
			return order.Value;
		}

		private static Expression Unary(Application application, string word, Expression[] args, Symbol symbol)
		{
			Expect(application, word, args, 1);
			return new UnaryArithmetic(symbol, args[0]);
		}

		private static Expression Aggregate(Application application, string word, Expression[] args, Stage stage)
		{
			// Any non-empty count is accepted. The arguments are all handed to
			// AggregateComputation in their written order.
			if (args.Length == 0)
			{
				throw new ErrorBase(application.Span(), "The function " + word + " takes at least one argument");
			}
			return new AggregateComputation(stage, args);
		}

		private static void Expect(Application application, string word, Expression[] args, int count)
		{
			// The message says "argument" for a count of 1 and "arguments" for any other count,
			// including 0.
			if (args.Length != count)
			{
				throw new ErrorBase(application.Span(), "The function " + word + " takes " + count + (count == 1 ? " argument" : " arguments"));
			}
		}
	}
}
