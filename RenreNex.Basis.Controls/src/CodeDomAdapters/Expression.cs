/*
 * Assembles expression trees for a CodeDom-based code generator. The abstract Expression declares
 * what every concrete node must supply: DataUnit-based derivative and gradient, a result type,
 * simplified and normalized Marker forms, a description and code generators. The static members
 * build concrete nodes and return them typed as Expression. Callers compose trees with the
 * overloaded operators, the implicit conversions from double, int and bool, and named factories,
 * most of which call a single node constructor. Composite builders such as ForwardRate,
 * DiscountFactor, BlackPrice, Accrual and Yield chain those factories into larger trees.
 */
using System;
using App.Evaluation;
using App.Expressions;
using App.Facility;
using App.Functions;
using App.FunctionTerms;
using App.Streams;
using Comparisons;
using ComputeNodes;
using Core;
using ModelGraph;
using Expressions;
using Model;
using ModelExpressions;
using Scoping;
using Phase = ModelGraph.Phase;
using ResourceStrings = ModelGraph.ResourceStrings;
using ErlangParam = App.FunctionTerms.ErlangParam;
using ReturnBlock = Expressions.ReturnBlock;
using RunBlock = Expressions.RunBlock;
using SeizeBlock = Expressions.SeizeBlock;
using ErlangStream = App.Evaluation.ErlangStream;
using ExponentialStream = App.Evaluation.ExponentialStream;
using FacilityQueueLength = App.Facility.FacilityQueueLength;
using PreemptBlock = App.Streams.PreemptBlock;
using PriorityBlock = App.Streams.PriorityBlock;
using QueueBlock = App.Streams.QueueBlock;
using QueueLengthBlock = ModelExpressions.QueueLengthBlock;
using QueueLengthStatsBlock = ModelExpressions.QueueLengthStatsBlock;
using ReleaseBlock = Expressions.ReleaseBlock;
using ResultBlock = Expressions.ResultBlock;
using SamplingStatsAccessor = Expressions.SamplingStatsAccessor;
using SamplingStatsAdd = App.Evaluation.SamplingStatsAdd;
using SamplingStatsAppend = Expressions.SamplingStatsAppend;
using SelectBlock = Expressions.SelectBlock;
using SmoothNBlock = Expressions.SmoothNBlock;
using SplitBlock = Expressions.SplitBlock;
using TableExpression = ModelExpressions.TableExpression;
using UnlinkBlockByPredicate = ModelExpressions.UnlinkBlockByPredicate;

namespace CodeDomAdapters {

/// <summary>
/// Root of the node hierarchy: concrete nodes implement the abstract members, and callers combine
/// nodes through operators and the factories below instead of naming node classes directly.
/// </summary>
public abstract class Expression : IExpressionWriter, CountOptions<DataUnit>
{
	/// <summary>
	/// Static readonly nodes like this one are built once, in declaration order, during type
	/// initialization. Every tree that refers to the field then reuses that same instance. Spot,
	/// Strike, Rate, Volatility and Maturity are all GuardedComputation nodes that differ only in
	/// the resource string passed in.
	/// </summary>
	public static readonly Expression Spot = new GuardedComputation (ResourceStrings.FirstString);

	public static readonly Expression Strike = new GuardedComputation (ResourceStrings.SecondString);

	/// <summary>
	/// Zero holds a TimeVariableExpression. ForwardPrice, ForwardRate, DiscountFactor, BlackPrice,
	/// Scale and ScaleInverse all reference this one shared instance.
	/// </summary>
	public static readonly Expression Zero = new TimeVariableExpression ();

	public static readonly Expression Rate = new GuardedComputation (ResourceStrings.FourthString);

	public static readonly Expression Volatility = new GuardedComputation (ResourceStrings.FifthString);

	public static readonly Expression Maturity = new GuardedComputation (ResourceStrings.SixthString);

	/// <summary>
	/// The value of PI number.
	/// </summary>
	public static readonly Expression Pi = new DoubleValueTerm (Math.PI);

	/// <summary>
	/// Const. If true.
	/// </summary>
	public static readonly Expression True = new BooleanConstantTerm (true);

	/// <summary>
	/// Const. If false.
	/// </summary>
	public static readonly Expression False = new BooleanConstantTerm (false);

	/// <summary>
	/// Unit through Sign each hold a single parameterless node of a different class, created once
	/// and shared like the fields above.
	/// </summary>
	public static readonly Expression Unit = new RunIndex ();

	public static readonly Expression Dividend = new RunCountRewriter ();

	public static readonly Expression Empty = new TerminateBlockExpression ();

	public static readonly Expression Infinity = new IdentityBlock ();

	public static readonly Expression Minimum = new EmptyStreamExpression ();

	public static readonly Expression Maximum = new EmptyBlockTerm ();

	public static readonly Expression SquareRoot = new EmptySamplingTerm ();

	public static readonly Expression Exponential = new EmptyComputation ();

	/// <summary>
	/// Qualified with App.Evaluation so the class name resolves to that namespace among the many
	/// imported ones.
	/// </summary>
	public static readonly Expression Logarithm = new App.Evaluation.EmptyTimingStats ();

	public static readonly Expression Sign = new EmptyValueTerm ();

	/// <summary>
	/// Derivative and Gradient both take a DataUnit and must return another Expression; each
	/// concrete node decides how.
	/// </summary>
	public abstract Expression Derivative(DataUnit a);

	public abstract Expression Gradient(DataUnit a);

	public abstract DynamicValue ResultType();

	/// <summary>
	/// Simplify and Normalize return a Marker rather than an Expression, so their result cannot be
	/// fed straight back into the factories here.
	/// </summary>
	public abstract Marker Simplify();

	public abstract Marker Normalize();

	public abstract string Describe(string d);

	/// <summary>
	/// CreateExpression works from the SimulationCodeTypes context alone, while
	/// CreateIndexedExpression also receives CodeDom argument expressions that have already been
	/// built.
	/// </summary>
	public abstract ICodeGenerator CreateExpression(SimulationCodeTypes c);

	public abstract ICodeGenerator CreateIndexedExpression(SimulationCodeTypes c, System.CodeDom.CodeExpression[] args);

	/// <summary>
	/// Indexer: e[x, y] builds an ApplyExpression holding e and the argument array; an existing
	/// Expression[] can also be passed directly through params.
	/// </summary>
	public Expression this [params Expression[] args] { get => new ApplyExpression(this, args); }
	/// <summary>
	/// ToMatrix wraps this node in an IExpressionEmitter and hands it back typed as CodeGenerator.
	/// </summary>
	public CodeGenerator ToMatrix() => new IExpressionEmitter(this);

	/// <summary>
	/// The default copy wraps this node in a ResultBlock instead of cloning its fields. Overrides
	/// take effect through Materialize, which calls this method virtually.
	/// </summary>
	public virtual Expression Copy() => new ResultBlock(this);
	/// <summary>
	/// Int literals become ConstantReturn, while double literals become DoubleValueTerm, so
	/// (Expression)1 and (Expression)1d are different node types. Accrual and Yield use the int
	/// form, while ForwardPrice and DiscountFactor use the double form.
	/// </summary>
	public static implicit operator Expression (double a) => new DoubleValueTerm(a);
	public static implicit operator Expression (int a) => new ConstantReturn(a);
	public static implicit operator Expression (bool a) => new BooleanConstantTerm(a);

	/// <summary>
	/// Return the Double value for literals or return null for the rest of expressions, where this value is unknown in compile time.
	/// Convenient to optimize the evaluation when we can deduce the result in compile time rather than in runtime.
	/// </summary>
	public virtual double? AsNullableDouble() => default;
	/// <summary>
	/// The base class returns null, so code that folds constants must treat null as "not a literal"
	/// and keep the node as it is.
	/// </summary>
	public virtual int? AsNullableInt32() => default;

	/// <summary>
	/// These predicates all answer false for every input at this level; only subclasses that
	/// override them can report a constant, a value or index at a point, definedness, or
	/// enablement.
	/// </summary>
	public virtual bool IsConstant() => false;
	public virtual bool HasValueAt(double a) => false;
	public virtual bool HasIndexAt(int a) => false;

	public virtual bool IsDefined() => false;
	public virtual bool IsEnabledFor(bool a) => false;

	/// <summary>
	/// LiftExpression wraps a node in a NonIntegerWrapper. The Lift methods for double, int and
	/// bool build the same node types as the implicit conversions above.
	/// </summary>
	public static Expression LiftExpression(Expression a) => new NonIntegerWrapper(a);

	/// <summary>
	/// Return a constant of Double type.
	/// </summary>
	public static Expression LiftDouble(double a) => new DoubleValueTerm(a);

	/// <summary>
	/// Return a constant of Int32 type.
	/// </summary>
	public static Expression LiftInt32(int a) => new ConstantReturn(a);

	/// <summary>
	/// Return a constant of Boolean type.
	/// </summary>
	public static Expression LiftBoolean(bool a) => new BooleanConstantTerm(a);

	/// <summary>
	/// Return a verbatime string.
	/// </summary>
	public static Expression LiftString(string a) => new StringLiteralBlock(a);

	/// <summary>
	/// AnnuityFromSpot, FuturesFromSpot, Yield and their relatives use this wrapper, so the same
	/// argument can appear in a tree both as given and inside an InitWrapper.
	/// </summary>
	public static Expression LiftReference(Expression a) => new InitWrapper(a);

	/// <summary>
	/// Element-wise LiftReference: returns a new array of equal length whose slot i holds an
	/// InitWrapper around a[i], leaving the input array unchanged. An empty array gives an empty
	/// result, and a null array throws NullReferenceException when Length is read.
	/// </summary>
	public static Expression[] LiftArray(Expression[] a)
	{
		Expression[] r = new Expression[a.Length];
		for (int i = 0; i < r.Length; i++)
		{
			// Every slot gets its own new wrapper, so the same node at two positions still yields
			// two separate InitWrapper objects.
			r[i] = new InitWrapper(a[i]);
		}
		return r;
	}

	/// <summary>
	/// ForwardPrice, ForwardRate, BlackPrice and Ln apply this DiscreteTerm wrapper as their
	/// outermost step.
	/// </summary>
	public static Expression Discrete(Expression a) => new DiscreteTerm(a);

	public static Expression Reference(string a) => new BlockReference(a);

	/// <summary>
	/// Element-wise Reference: each string becomes its own BlockReference, in the same order, with
	/// the same empty and null behaviour as LiftArray.
	/// </summary>
	public static Expression[] LiftStringArray(string[] a)
	{
		Expression[] r = new Expression[a.Length];
		for (int i = 0; i < r.Length; i++)
		{
			r[i] = new BlockReference(a[i]);
		}
		return r;
	}

	/// <summary>
	/// Variable and Parameter both take a DataUnit but build different nodes, SystemVariable and
	/// MapReference.
	/// </summary>
	public static Expression Variable(DataUnit a) => new SystemVariable(a);

	public static Expression Parameter(DataUnit a) => new MapReference(a);

	/// <summary>
	/// Call and CallTyped differ only in the element type of names, string or UnitKey, and overload
	/// resolution picks the matching SubscriptedTerm constructor. Both arrays are passed on with no
	/// length check here.
	/// </summary>
	public static Expression Call(Expression a, Expression[] args, string[] names) => new SubscriptedTerm(a, args, names);
	public static Expression CallTyped(Expression a, Expression[] args, UnitKey[] names) => new SubscriptedTerm(a, args, names);

	/// <summary>
	/// Sum puts any number of operands into one SumExpression. Repeated + instead nests
	/// BinaryArithmetic nodes pairwise: a + b + c becomes ((a + b) + c).
	/// </summary>
	public static Expression Sum(params Expression[] items) => new SumExpression(items);

	/// <summary>
	/// Both double arrays go to TableExpression.Create as given; nothing here checks that their
	/// lengths match.
	/// </summary>
	public static Expression Interpolate(double[] tm, double[] tv) => TableExpression.Create(tm, tv);

	public static Expression Invoke(Expression tm, params Expression[] tv) => new App.Functions.BoundFunction(tm, tv);

	/// <summary>
	/// Add.
	/// </summary>
	public static Expression operator + (Expression a, Expression b) => new BinaryArithmetic(a, Category.Value0, b);

	/// <summary>
	/// Subtract.
	/// </summary>
	public static Expression operator - (Expression a, Expression b) => new BinaryArithmetic(a, Category.Value1, b);

	/// <summary>
	/// Multiply.
	/// </summary>
	public static Expression operator * (Expression a, Expression b) => new BinaryArithmetic(a, Category.Value2, b);

	/// <summary>
	/// Divide.
	/// </summary>
	public static Expression operator / (Expression a, Expression b) => new BinaryArithmetic(a, Category.Value3, b);

	/// <summary>
	/// Modulo.
	/// </summary>
	public static Expression operator % (Expression a, Expression b) => new BinaryArithmetic(a, Category.Value5, b);

	/// <summary>
	/// Negate.
	/// </summary>
	public static Expression operator - (Expression a) => new UnaryArithmetic(Symbol.Value0, a);

	/// <summary>
	/// If then else.
	/// </summary>
	public static Expression Conditional(Expression a, Expression b, Expression c) => new IfThenElse(a, b, c);

	/// <summary>
	/// If then else.
	/// </summary>
	public static Expression ConditionalAlt(Expression a, Expression b, Expression c) => new IfThenElse(a, b, c);

	/// <summary>
	/// Builds Discrete(IfThenElse(And(Zero + Rate / 2d, b), a, 0d)). Here b feeds only the
	/// condition, and a is the branch taken when the condition holds. Because / binds first, the
	/// left operand of And is Zero + (Rate / 2d).
	/// </summary>
	public static Expression ForwardPrice(Expression a, Expression b) => Discrete(ConditionalAlt(And(Zero + Rate / (Expression)2d, b), a, (Expression)0d));

	/// <summary>
	/// Produces a 0/1 indicator: Discrete(IfThenElse(Less(a2, a3), 1d, 0d)). DiscountFactor calls
	/// this with its shifted first argument.
	/// </summary>
	public static Expression ForwardRate(Expression a, Expression b) {
		// a1 is built once and placed under both a2 and a3, so the finished tree shares this
		// subtree rather than holding two copies.
		var a1 = Zero + Rate / (Expression) 2d;
		var a2 = And(a1, a);
		// With a = 3 and b = 2 passed as int literals, this is BinaryArithmetic(ConstantReturn(3),
		// +, ConstantReturn(2)) inside Equal, not a folded 5.
		var a3 = Equal(a1, a + b);
		// Less takes the two ComparisonExpression nodes a2 and a3 as its operands, not numeric
		// values.
		var a4 = Less(a2, a3);
		var a5 = ConditionalAlt(a4, (Expression) 1d, (Expression) 0d);
		// Discrete is applied last, so the returned object is the DiscreteTerm, with the
		// IfThenElse beneath it.
		return Discrete(a5);
	}

	/// <summary>
	/// Computes an offset a6 and returns ForwardRate(a + a6, b). The offset is Round((Zero - a) /
	/// h) * h when Less(And(h, 0d), And(Zero, a)) holds, and 0d otherwise.
	/// </summary>
	public static Expression DiscountFactor(Expression a, Expression b, Expression h) {
		var a1 = And(h, (Expression)0d);
		var a2 = And(Zero, a);
		// With a = 2 and h = 0.5 this builds the node Round((Zero - 2) / 0.5), not a number. h
		// also appears in a1 and a4, so that subtree is referenced three times.
		var a3 = Round((Zero - a) / h);
		var a4 = a3 * h;
		var a5 = Less(a1, a2);
		var a6 = ConditionalAlt(a5, a4, (Expression) 0d);
		// a appears again here after a2 and a3, so the caller's node ends up at several places in
		// the tree.
		return ForwardRate(a + a6, b);
	}

	/// <summary>
	/// Chooses between tm * (Zero - tv) and tm * (h - tv) depending on Equal(Zero - Rate / 2d, h).
	/// That choice is kept only when And(Zero + Rate / 2d, tv) holds; otherwise the result is 0.
	/// </summary>
	public static Expression BlackPrice(Expression tm, Expression tv, Expression h) {
		var a0 = Zero + Rate / (Expression) 2d;
		var a1 = Zero - Rate / (Expression) 2d;
		var a2 = And(a0, tv);
		var a3 = Equal(a1, h);
		// tv is shared by a2, a4 and a5, and h by a3 and a5.
		var a4 = tm * (Zero - tv);
		var a5 = tm * (h - tv);
		var a6 = ConditionalAlt(a3, a4, a5);
		// This plain 0 goes through the int conversion to ConstantReturn(0), unlike the 0d used in
		// ForwardPrice.
		var a7 = ConditionalAlt(a2, a6, 0);
		return Discrete(a7);
	}

	/// <summary>
	/// Unlike Pow, which builds BinaryArithmetic tagged Category.Value6, Power builds an
	/// IntegrateExpression.
	/// </summary>
	public static Expression Power(Expression tm, Expression tv) => new IntegrateExpression(tm, tv);

	/// <summary>
	/// Every Annuity overload builds SmoothNBlock(tm, tv, n, fourth). Annuity passes n = 1,
	/// Annuity360 passes 3, and AnnuityTerms takes n from the caller.
	/// </summary>
	public static Expression Annuity(Expression tm, Expression tv, Expression k) => new SmoothNBlock(tm, tv, 1, k);

	public static Expression Annuity360(Expression tm, Expression tv, Expression k) => new SmoothNBlock(tm, tv, 3, k);

	public static Expression AnnuityTerms(Expression tm, Expression tv, int k, Expression h) => new SmoothNBlock(tm, tv, k, h);

	/// <summary>
	/// These variants take no fourth argument and use LiftReference(tm) in its place, so tm enters
	/// the node twice. AnnuityFromSpot and AnnuityFromYield differ only by n = 1 versus 3.
	/// </summary>
	public static Expression AnnuityFromSpot(Expression tm, Expression tv) => new SmoothNBlock(tm, tv, 1, LiftReference(tm));

	public static Expression AnnuityFromYield(Expression tm, Expression tv) => new SmoothNBlock(tm, tv, 3, LiftReference(tm));

	public static Expression AnnuityPeriods(Expression tm, Expression tv, int k) => new SmoothNBlock(tm, tv, k, LiftReference(tm));

	/// <summary>
	/// The Futures overloads mirror the Annuity ones with DelayNode in place of SmoothNBlock: the
	/// same n values 1 and 3 and the same LiftReference(tm) default.
	/// </summary>
	public static Expression Futures(Expression tm, Expression tv, Expression k) => new DelayNode(tm, tv, 1, k);

	public static Expression Futures360(Expression tm, Expression tv, Expression k) => new DelayNode(tm, tv, 3, k);

	public static Expression FuturesTerms(Expression tm, Expression tv, int k, Expression h) => new DelayNode(tm, tv, k, h);

	public static Expression FuturesFromSpot(Expression tm, Expression tv) => new DelayNode(tm, tv, 1, LiftReference(tm));

	public static Expression FuturesFromYield(Expression tm, Expression tv) => new DelayNode(tm, tv, 3, LiftReference(tm));

	public static Expression FuturesPeriods(Expression tm, Expression tv, int k) => new DelayNode(tm, tv, k, LiftReference(tm));

	/// <summary>
	/// By C# precedence this is tm * (1 + ((tm / AnnuityFromSpot(tm, tv) - 1) / tv) * h), so the
	/// division by tv happens before the multiplication by h. tm is referenced four times, two of
	/// them inside the SmoothNBlock.
	/// </summary>
	public static Expression Accrual(Expression tm, Expression tv, Expression h) => tm * ((Expression)1 + (tm / AnnuityFromSpot(tm, tv) - (Expression)1) / tv * h);

	/// <summary>
	/// Builds (tm / Annuity(tm, tv, k) - 1) / tv with k = LiftReference(tm) / (1 + h *
	/// LiftReference(tv)). The int 1 literals become ConstantReturn nodes.
	/// </summary>
	public static Expression Yield(Expression tm, Expression tv, Expression h) => (tm / Annuity(tm, tv, LiftReference(tm) / ((Expression) 1 + h * LiftReference(tv))) - (Expression)1) / tv;

	public static Expression NamedCall(Expression tm, string tv, Expression h) => new UnsupportedExpression(tm, tv, h);

	/// <summary>
	/// Less and LessOrEqual build BinaryLogicOperator nodes tagged by Level. Greater through Or
	/// build ComparisonExpression nodes tagged by Phase, so a tree of comparisons can contain
	/// either class.
	/// </summary>
	public static Expression Less(Expression a, Expression b) => new BinaryLogicOperator(a, Level.Value0, b);

	public static Expression LessOrEqual(Expression a, Expression b) => new BinaryLogicOperator(a, Level.Value1, b);

	/// <summary>
	/// Not uses its own LogicalNotOperator class with Mark.Value0 rather than either comparison
	/// class.
	/// </summary>
	public static Expression Not(Expression a) => new LogicalNotOperator(Mark.Value0, a);

	public static Expression Greater(Expression a, Expression b) => new ComparisonExpression(a, Phase.Value0, b);

	public static Expression GreaterOrEqual(Expression a, Expression b) => new ComparisonExpression (a, Phase.Value1, b);

	public static Expression Equal(Expression a, Expression b) => new ComparisonExpression(a, Phase.Value2, b);

	public static Expression NotEqual(Expression a, Expression b) => new ComparisonExpression(a, Phase.Value3, b);

	/// <summary>
	/// And and Or share the ComparisonExpression class with the comparisons above and differ only
	/// by Phase.Value4 and Phase.Value5.
	/// </summary>
	public static Expression And(Expression a, Expression b) => new ComparisonExpression(a, Phase.Value4, b);

	public static Expression Or(Expression a, Expression b) => new ComparisonExpression(a, Phase.Value5, b);

	/// <summary>
	/// Floor through Acos all build UnaryArithmetic and differ only by the Symbol tag.
	/// Symbol.Value0 is taken by the unary minus operator, so the named functions use Value1 to
	/// Value15.
	/// </summary>
	public static Expression Floor(Expression z) => new UnaryArithmetic(Symbol.Value1, z);

	public static Expression Ceiling(Expression z) => new UnaryArithmetic(Symbol.Value2, z);

	public static Expression Abs(Expression z) => new UnaryArithmetic(Symbol.Value3, z);

	public static Expression Round(Expression z) => new UnaryArithmetic(Symbol.Value4, z);

	public static Expression Truncate(Expression z) => new UnaryArithmetic(Symbol.Value5, z);

	public static Expression Sqrt(Expression z) => new UnaryArithmetic(Symbol.Value6, z);

	/// <summary>
	/// Pow and Min are BinaryArithmetic nodes like the arithmetic operators, tagged Category.Value6
	/// and Category.Value7.
	/// </summary>
	public static Expression Pow(Expression a, Expression b) => new BinaryArithmetic(a, Category.Value6, b);
	public static Expression Exp(Expression z) => new UnaryArithmetic(Symbol.Value7, z);

	public static Expression Sin(Expression z) => new UnaryArithmetic(Symbol.Value8, z);

	public static Expression Log(Expression z) => new UnaryArithmetic(Symbol.Value9, z);

	public static Expression Arctan(Expression z) => new UnaryArithmetic(Symbol.Value10, z);

	public static Expression Arcsin(Expression z) => new UnaryArithmetic(Symbol.Value11, z);

	public static Expression Min(Expression a, Expression b) => new BinaryArithmetic(a, Category.Value7, b);
	public static Expression Cos(Expression z) => new UnaryArithmetic(Symbol.Value12, z);

	public static Expression Tan(Expression z) => new UnaryArithmetic(Symbol.Value13, z);

	public static Expression Arcsinh(Expression z) => new UnaryArithmetic(Symbol.Value14, z);

	public static Expression Acos(Expression z) => new UnaryArithmetic(Symbol.Value15, z);

	/// <summary>
	/// Precedence makes the exponent ((2d * Pi) * Zero) / b, built from the shared Pi and Zero
	/// nodes. ScaleInverse has the same shape with Sin in place of Exp.
	/// </summary>
	public static Expression Scale(Expression a, Expression b) => a * Exp((Expression)2d * Pi * Zero / b);

	public static Expression ScaleInverse(Expression a, Expression b) => a * Sin((Expression)2d * Pi * Zero / b);

	/// <summary>
	/// Mod uses Category.Value4, while the % operator uses Category.Value5, so the two produce
	/// BinaryArithmetic nodes with different tags.
	/// </summary>
	public static Expression Mod(Expression a, Expression b) => new BinaryArithmetic(a, Category.Value4, b);

	/// <summary>
	/// Ln does not use UnaryArithmetic: it wraps a StepExpression tagged Unit2.Value0 in a
	/// DiscreteTerm.
	/// </summary>
	public static Expression Ln(Expression z) => Discrete(new StepExpression(Unit2.Value0, z));

	/// <summary>
	/// These builders put any number of operands into one AggregateComputation tagged by Stage;
	/// called with no arguments, they pass an empty array.
	/// </summary>
	public static Expression MaxOf(params Expression[] xs) => new App.Evaluation.AggregateComputation(Stage.Value0, xs);

	public static Expression MinOf(params Expression[] xs) => new App.Evaluation.AggregateComputation(Stage.Value1, xs);

	public static Expression AverageOf(params Expression[] xs) => new App.Evaluation.AggregateComputation(Stage.Value2, xs);

	public static Expression Concat(params Expression[] xs) => new App.Evaluation.AggregateComputation(Stage.Value3, xs);

	public static Expression Join(params Expression[] xs) => new App.Evaluation.AggregateComputation(Stage.Value4, xs);

	/// <summary>
	/// Lag, Lead and Delta use Tag values 0, 1 and 2 across two classes. The one-argument forms
	/// build ArrayMemberComputation; the Periods forms build ArrayDimension and pass the count n on
	/// as given.
	/// </summary>
	public static Expression Lag(Expression a) => new ArrayMemberComputation(a, Tag.Value0);
	public static Expression LagPeriods(Expression i, int n) => new Expressions.ArrayDimension(i, Tag.Value0, n);

	public static Expression Lead(Expression a) => new ArrayMemberComputation(a, Tag.Value1);
	public static Expression LeadPeriods(Expression i, int n) => new Expressions.ArrayDimension(i, Tag.Value1, n);

	public static Expression Delta(Expression a) => new ArrayMemberComputation(a, Tag.Value2);
	public static Expression DeltaPeriods(Expression i, int n) => new Expressions.ArrayDimension(i, Tag.Value2, n);

	/// <summary>
	/// Sum3 wraps only its last argument in ConstantTerm. Window, Rank, Max2/Max3, Change, Ratio
	/// and Median/Quantile treat their extra trailing argument the same way.
	/// </summary>
	public static Expression Sum2(Expression a, Expression b) => new RandomComputation(a, b);

	public static Expression Sum3(Expression v, Expression y, Expression x) => new RandomComputation(v, y, new ConstantTerm(x));

	public static Expression Window(Expression a, Expression b) => new RandomIntBoundedFunction(a, b);
	public static Expression WindowStep(Expression v, Expression y, Expression x) => new RandomIntBoundedFunction(v, y, new ConstantTerm(x));

	public static Expression Rank(Expression a, Expression b) => new NormalBlockFunction(a, b);
	public static Expression Rank3(Expression v, Expression y, Expression x) => new NormalBlockFunction(v, y, new ConstantTerm(x));

	public static Expression Max2(Expression a, Expression b, Expression c) => new TriangularOptionalFunction(a, b, c);
	public static Expression Max3(Expression c, Expression y, Expression b, Expression x) => new TriangularOptionalFunction(c, y, b, new ConstantTerm(x));

	/// <summary>
	/// Count and CountWhere both build ExponentialOptional, but here the second argument is passed
	/// unwrapped, unlike the other optional-argument pairs.
	/// </summary>
	public static Expression Count(Expression a) => new ExponentialOptional(a);

	public static Expression CountWhere(Expression a, Expression b) => new ExponentialOptional(a, b);

	public static Expression Change(Expression y, Expression v) => new ErlangOptional(y, v);

	public static Expression ChangeStep(Expression v, Expression y, Expression x) => new ErlangOptional(v, y, new ConstantTerm(x));

	public static Expression Ratio(Expression a, Expression b) => new BinomialWithOptionalTerm(a, b);

	public static Expression RatioStep(Expression v, Expression y, Expression x) => new BinomialWithOptionalTerm(v, y, new ConstantTerm(x));

	public static Expression Median(Expression a) => new PoissonFunction(a);
	public static Expression Quantile(Expression y, Expression x) => new PoissonFunction(y, new ConstantTerm(x));

	public static Expression Covariance(Expression a, Expression b) => new RandomParamFunction(a, b);

	public static Expression Correlation(Expression a, Expression b) => new RandomIntParamFunction(a, b);

	public static Expression Regression(Expression c, Expression y, Expression v) => new TriangularParamFunction(c, y, v);

	public static Expression Beta(Expression a, Expression b) => new NormalParamFunction(a, b);
	public static Expression StdDev(Expression a) => new ExponentialParam(a);

	/// <summary>
	/// ErlangParam resolves through the alias at the top to App.FunctionTerms.ErlangParam.
	/// </summary>
	public static Expression Variance(Expression a, Expression b) => new ErlangParam(a, b);

	public static Expression Skew(Expression a, Expression b) => new BinomialParamTerm(a, b);

	public static Expression Kurtosis(Expression a) => new PoissonParamComputation(a);

	/// <summary>
	/// ConveyorTerm is reached through overloads with two to five arguments, passed in order.
	/// </summary>
	public static Expression Convolve(Expression a, Expression b) => new ConveyorTerm(a, b);

	public static Expression ConvolveStep(Expression v1, Expression v2, Expression v3) => new ConveyorTerm(v1, v2, v3);

	public static Expression ConvolveFour(Expression a, Expression b, Expression c, Expression d) => new ConveyorTerm(a, b, c, d);

	public static Expression ConvolveFive(Expression mv, Expression ss, Expression sv, Expression iv, Expression vs) => new ConveyorTerm(mv, ss, sv, iv, vs);
	/// <summary>
	/// The four Option builders wrap their argument in a BlockWrapper with one of the shared
	/// Operation singletons. Every node from the same builder therefore references the same
	/// Operation object.
	/// </summary>
	public static Expression OptionValue(Expression a) => new BlockWrapper(Operation.Negation, a);

	public static Expression OptionDelta(Expression a) => new BlockWrapper(Operation.Absolute, a);

	public static Expression OptionGamma(Expression z) => new BlockWrapper(Operation.Reciprocal, z);
	public static Expression OptionVega(Expression z) => new BlockWrapper(Operation.Identity2, z);
	/// <summary>
	/// Pipeline gathers any number of nodes into one SequenceComputation, whereas Alpha builds a
	/// two-node SequenceBlock.
	/// </summary>
	public static Expression Pipeline(params Expression[] xs) => new SequenceComputation(xs);

	public static Expression Alpha(Expression a, Expression b) => new SequenceBlock(a, b);

	public static Expression Beta2(Expression a, Expression b) => new Beta2Term(a, b);

	/// <summary>
	/// GammaLagged and GammaScaled wrap a first: for example, GammaLagged(x, y) gives
	/// RunBlock(ByStreamBlockGenerator(x), y).
	/// </summary>
	public static Expression Gamma(Expression a, Expression b) => new RunBlock(a, b);

	public static Expression GammaLagged(Expression a, Expression b) => Gamma(Theta(a), b);

	public static Expression GammaScaled(Expression a, Expression b) => Gamma(Rho(a), b);

	public static Expression Theta(Expression a) => new ByStreamBlockGenerator(a);

	public static Expression Rho(Expression a) => new BlockGeneratorBySignal(a);

	public static Expression Epsilon(Expression a) => new App.Evaluation.DoAction(a);

	public static Expression Zeta(Expression a) => new ModelExpressions.BlockTransfer(a);

	public static Expression Eta(Expression a) => new AdvanceBlockTerm(a);

	public static Expression Lambda(Expression a) => new PriorityBlock(a);

	public static Expression NamedValue(string a, Expression b) => new NamedValueTerm(a, b);

	public static Expression Select(Expression a, Expression b) => new SelectTerm(a, b);

	/// <summary>
	/// Each bound is wrapped in its own TransactBarrier, while a is passed as given.
	/// </summary>
	public static Expression Between(Expression a, Expression b, Expression c) => new SelectBlock(a, new ModelExpressions.TransactBarrier(b), new ModelExpressions.TransactBarrier(c));

	/// <summary>
	/// Most block builders from here to Quadruple wrap their first argument in ConstantTerm and
	/// pass the rest as given.
	/// </summary>
	public static Expression Compare(Expression a, Expression b) => new QueueBlock(new ConstantTerm(a), b);

	public static Expression Hold(Expression a, Expression b) => new DepartBlock(new ConstantTerm(a), b);

	public static Expression Wrap(Expression a) => new SeizeBlock(new ConstantTerm(a));

	/// <summary>
	/// NamedBlock and Block call two PreemptBlock constructors; NamedBlock adds a fourth node and a
	/// string.
	/// </summary>
	public static Expression NamedBlock(Expression a, Expression b, Expression c, Expression d, string e) => new PreemptBlock(new ConstantTerm(a), b, c, d, e);
	public static Expression Block(Expression a, Expression b, Expression c) => new PreemptBlock(new ConstantTerm(a), b, c);

	public static Expression Tail(Expression z) => new ReleaseBlock(new ConstantTerm(z));

	public static Expression Head(Expression a) => new ReturnBlock(new ConstantTerm(a));

	public static Expression Slice(Expression a, Expression b) => new SliceTerm(new ConstantTerm(a), b);
	public static Expression Repeat(Expression a, Expression b) => new LeaveBlock(new ConstantTerm(a), b);

	/// <summary>
	/// Zip, Flatten, Unique, Reverse, Label and Lookup pass every argument unwrapped, unlike the
	/// block builders around them.
	/// </summary>
	public static Expression Zip(Expression a, Expression b) => new SplitBlock(a, b);

	public static Expression Flatten(Expression a) => new AssembleBlockTerm(a);
	public static Expression Unique(Expression a) => new UniqueNode(a);

	public static Expression Reverse(Expression a) => new ReverseComputation(a);
	public static Expression Label(Expression a, string b) => new LabelTerm(a, b);

	public static Expression Abs2(Expression a) => new LinkBlock(new ConstantTerm(a));

	public static Expression Pair(Expression a, Expression b) => new LinkBlockByPriority(new ConstantTerm(a), b);

	public static Expression Index(Expression a, Expression b) => new BlockUnlink(new ConstantTerm(a), b);
	/// <summary>
	/// IndexRange and Interval take the same three operands but build UnlinkBlockByPredicate and
	/// UnlinkBlockCount.
	/// </summary>
	public static Expression IndexRange(Expression a, Expression b, Expression c) => new UnlinkBlockByPredicate(new ConstantTerm(a), b, c);
	public static Expression Interval(Expression a, Expression b, Expression c) => new UnlinkBlockCount(new ConstantTerm(a), b, c);
	public static Expression Lookup(Expression a, Expression b, Expression c) => new TimeoutBlockExpression(a, b, c);

	public static Expression Quadruple(Expression a) => new BlockCountTerm(new ConstantTerm(a));

	/// <summary>
	/// Take wraps only its second argument, the reverse of the block builders above.
	/// </summary>
	public static Expression Take(Expression a, Expression b) => new TakeStreamExpression(a, new ConstantTerm(b));

	/// <summary>
	/// Difference through Projection wrap every argument. For example, Clamp(a, b, c) gives
	/// TriangularStream(ConstantTerm(a), ConstantTerm(b), ConstantTerm(c)).
	/// </summary>
	public static Expression Difference(Expression a, Expression b) => new RandomStream(new ConstantTerm(a), new ConstantTerm(b));

	public static Expression Cross(Expression a, Expression b) => new RandomIntStreamFunction(new ConstantTerm(a), new ConstantTerm(b));

	public static Expression Clamp(Expression a, Expression b, Expression c) => new App.Evaluation.TriangularStream(new ConstantTerm(a), new ConstantTerm(b), new ConstantTerm(c));

	public static Expression Area(Expression a, Expression b) => new NormalStreamNode(new ConstantTerm(a), new ConstantTerm(b));

	public static Expression Sign2(Expression a) => new ExponentialStream(new ConstantTerm(a));

	public static Expression Dot(Expression a, Expression b) => new ErlangStream(new ConstantTerm(a), new ConstantTerm(b));

	public static Expression Spread(Expression a) => new PoissonStreamComputation(new ConstantTerm(a));

	public static Expression Projection(Expression a, Expression b) => new ProjectionTerm(new ConstantTerm(a), new ConstantTerm(b));
	public static Expression Shift(Expression a, Expression b) => new MergeComputation(a, b);
	public static Expression Double(Expression a) => new DoubleTerm(a);

	/// <summary>
	/// Parameterless creators build a new node on every call, unlike the static readonly fields,
	/// which hand out one shared instance.
	/// </summary>
	public static Expression Zero2() => new QueueCreateTerm();

	public static Expression One() => new FacilityCreateTerm();
	public static Expression Square(Expression a) => new StorageCreator(new ConstantTerm(a));

	public static Expression Two() => new MatchChainCreateTerm();

	/// <summary>
	/// ConstantA to ConstantD differ only by the Option value, Value0 to Value3, given to
	/// LinkChainCreateTerm.
	/// </summary>
	public static Expression ConstantA() => new LinkChainCreateTerm(Option.Value0);

	public static Expression ConstantB() => new LinkChainCreateTerm(Option.Value1);

	public static Expression ConstantC() => new LinkChainCreateTerm(Option.Value2);
	public static Expression ConstantD() => new LinkChainCreateTerm(Option.Value3);

	public static Expression Empty2() => new TransactCounterCreator();

	/// <summary>
	/// Triple, like Square, wraps its argument in ConstantTerm; Cube and the single-argument
	/// builders after it pass the argument as given.
	/// </summary>
	public static Expression Triple(Expression a) => new RefNode(new ConstantTerm(a));
	public static Expression Cube(Expression a) => new CubeNode(a);

	public static Expression Inverse(Expression z) => new InverseNode(z);

	public static Expression Exp2(Expression z) => new Exp2Node(z);

	public static Expression Log2(Expression z) => new CaptureCount(z);

	public static Expression Log10(Expression z) => new UtilisationCountFunction(z);

	public static Expression Erf(Expression z) => new UtilisationCountStatsFunction(z);

	/// <summary>
	/// FacilityQueueLength resolves through the alias at the top to
	/// App.Facility.FacilityQueueLength.
	/// </summary>
	public static Expression Erfc(Expression z) => new FacilityQueueLength(z);

	public static Expression Gamma1(Expression z) => new Gamma1Node(z);
	public static Expression Gamma2(Expression z) => new Gamma2Node(z);

	public static Expression Beta3(Expression z) => new WaitTimeDispatcher(z);

	public static Expression Digamma(Expression z) => new TotalHoldingTimeDispatcher(z);

	public static Expression Sinh(Expression z) => new SinhNode(z);

	public static Expression Cosh(Expression z) => new StorageCapacityTransact(z);

	public static Expression Tanh(Expression z) => new StorageContentSelector(z);

	public static Expression Asinh(Expression z) => new ContentStatsFunction(z);

	public static Expression Acosh(Expression z) => new UseCountComputation(z);

	public static Expression Atanh(Expression z) => new UsedContentComputation(z);

	public static Expression Asin(Expression z) => new ContentUtilisationFunction(z);

	public static Expression Atan(Expression z) => new StorageContentUtilisationStatsSelector(z);

	public static Expression Sec(Expression z) => new QueueLengthBlock(z);

	public static Expression Csc(Expression z) => new QueueLengthStatsBlock(z);

	public static Expression Cot(Expression z) => new TotalWaitTimeComputation(z);

	public static Expression Haversine(Expression z) => new WaitTimeComputation(z);
	public static Expression Logistic(Expression z) => new StorageAverageHoldingTimeSelector(z);

	public static Expression Softplus(Expression z) => new QueueContentFunction(z);

	public static Expression Relu(Expression z) => new QueueContentStatsFunction(z);

	public static Expression LeakyRelu(Expression z) => new QueueEnqueueCountFunction(z);

	/// <summary>
	/// The global:: prefix reaches the top-level Expressions namespace explicitly.
	/// </summary>
	public static Expression Elu(Expression z) => new global::Expressions.Expressions2(z);

	public static Expression Selu(Expression z) => new QueueWaitTimeFunction(z);

	public static Expression Gelu(Expression z) => new QueueNonZeroEntryWaitTimeFunction(z);

	public static Expression Swish(Expression z) => new SwishComputation(z);

	public static Expression Mish(Expression z) => new QueueLengthStatsRouter(z);

	public static Expression Hardtanh(Expression z) => new HardtanhComputation(z);

	public static Expression Sigmoid(Expression z) => new SigmoidComputation(z);

	public static Expression Hardsigmoid(Expression z) => new LinkChainAverageResidenceTimeFunction(z);

	public static Expression Cbrt(Expression z) => new TransactCounterTotalCountDispatcher(z);

	public static Expression Expm1(Expression z) => new TransactCounterCountDispatcher(z);

	public static Expression Log1p(Expression z) => new TransactCounterRateDispatcher(z);

	public static Expression Frac(Expression z) => new RefDispatch(z);

	public static Expression Fract(Expression z) => new ReferenceChangedFunction(z);

	/// <summary>
	/// Mask0 to Mask6 build SamplingStatsAccessor nodes that differ only by Kind.Value0 to
	/// Kind.Value6.
	/// </summary>
	public static Expression Mask0(Expression z) => new SamplingStatsAccessor(Kind.Value0, z);

	public static Expression Mask1(Expression z) => new SamplingStatsAccessor(Kind.Value1, z);

	public static Expression Mask2(Expression z) => new SamplingStatsAccessor(Kind.Value2, z);

	public static Expression Mask3(Expression z) => new SamplingStatsAccessor(Kind.Value3, z);

	public static Expression Mask4(Expression z) => new SamplingStatsAccessor(Kind.Value4, z);

	public static Expression Mask5(Expression z) => new SamplingStatsAccessor(Kind.Value5, z);

	public static Expression Mask6(Expression z) => new SamplingStatsAccessor(Kind.Value6, z);

	public static Expression Pair2(Expression v, Expression y) => new SamplingStatsAdd(v, y);

	public static Expression Pair3(Expression v, Expression y) => new SamplingStatsAppend(v, y);

	/// <summary>
	/// Step0 to Step13 are fourteen TimingStatsFunction builders that differ only by Grade.Value0
	/// to Grade.Value13.
	/// </summary>
	public static Expression Step0(Expression z) => new TimingStatsFunction(Grade.Value0, z);

	public static Expression Step1(Expression z) => new TimingStatsFunction(Grade.Value1, z);

	public static Expression Step2(Expression z) => new TimingStatsFunction(Grade.Value2, z);

	public static Expression Step3(Expression z) => new TimingStatsFunction(Grade.Value3, z);

	public static Expression Step4(Expression z) => new TimingStatsFunction(Grade.Value4, z);

	public static Expression Step5(Expression z) => new TimingStatsFunction(Grade.Value5, z);

	public static Expression Step6(Expression z) => new TimingStatsFunction(Grade.Value6, z);

	public static Expression Step7(Expression z) => new TimingStatsFunction(Grade.Value7, z);

	public static Expression Step8(Expression z) => new TimingStatsFunction(Grade.Value8, z);

	public static Expression Step9(Expression z) => new TimingStatsFunction(Grade.Value9, z);

	public static Expression Step10(Expression z) => new TimingStatsFunction(Grade.Value10, z);

	public static Expression Step11(Expression z) => new TimingStatsFunction(Grade.Value11, z);

	public static Expression Step12(Expression z) => new TimingStatsFunction(Grade.Value12, z);

	public static Expression Step13(Expression z) => new TimingStatsFunction(Grade.Value13, z);

	public static Expression Chain(Expression c, Expression y, Expression v) => new TimingStatsAddExpression(c, y, v);
	/// <summary>
	/// The Apply methods store the delegate and this node in an invoke node without calling the
	/// delegate. The Transform methods below call it at once and return whatever it builds.
	/// </summary>
	public Expression Apply(Func<Expression, Expression> v) => new InvokeOneExpression(v, this);
	public Expression ApplyBinary(Func<Expression, Expression, Expression> v, Expression y) => new InvokeTwoExpression(v, this, y);
	public Expression ApplyTernary(Func<Expression, Expression, Expression, Expression> v, Expression y, Expression x) => new Invoke3Node(v, this, y, x);
	public Expression ApplyQuaternary(Func<Expression, Expression, Expression, Expression, Expression> v, Expression y, Expression x, Expression w) => new InvokeFourExpression(v, this, y, x, w);
	/// <summary>
	/// Identity ignores this and returns y itself unless a subclass overrides it.
	/// </summary>
	public virtual Expression Identity(Expression y) => y;
	/// <summary>
	/// Passes this as the first delegate argument, followed by the extra nodes in order; a null
	/// delegate throws NullReferenceException.
	/// </summary>
	public virtual Expression Transform(Func<Expression, Expression> y) => y(this);
	public virtual Expression Transform2(Func<Expression, Expression, Expression> y, Expression x) => y(this, x);
	public virtual Expression Transform3(Func<Expression, Expression, Expression, Expression> y, Expression x, Expression w) => y(this, x, w);
	public virtual Expression Transform4(Func<Expression, Expression, Expression, Expression, Expression> y, Expression x, Expression w, Expression v) => y(this, x, w, v);
	public virtual Expression Transform5(Func<Expression, Expression, Expression, Expression, Expression, Expression> y, Expression x, Expression w, Expression v, Expression u) => y(this, x, w, v, u);
	/// <summary>
	/// Apply4 and Apply4Alt take the same four nodes in the same order and differ only in the class
	/// built.
	/// </summary>
	public static Expression Apply4(Expression c, Expression y, Expression v, Expression x) => new NormalParamMatrixNode(c, y, v, x);
	public static Expression Apply4Alt(Expression c, Expression y, Expression v, Expression x) => new NormalParamVectorNode(c, y, v, x);
	public static Expression Named(Expression c, string y) => new NamedComputation(c, y);
	public static Expression FromSource(Procedure a) => new ProcedureComputation(a);

	/// <summary>
	/// Copy is called virtually, so a subclass override replaces the default ResultBlock wrapping;
	/// a null argument throws NullReferenceException.
	/// </summary>
	public static Expression Materialize(Expression a) => a.Copy();
}

}
