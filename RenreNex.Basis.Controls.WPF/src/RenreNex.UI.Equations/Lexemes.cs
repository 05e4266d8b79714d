using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Resources;
using App.Tree;

namespace RenreNex.UI.Equations
{
    /// <summary>
    /// Defines lexemes.
    /// </summary>
    public class Lexemes
    {
        #region Static Lexemes

        /// <summary>
        /// Represents the left round bracket.
        /// </summary>
        public static readonly Lexeme OpenParen = CreateSymbol("(");

        /// <summary>
        /// Represents the right round bracket.
        /// </summary>
        public static readonly Lexeme CloseParen = CreateSymbol(")");

        /// <summary>
        /// Represents the 0 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit0 = CreateSymbol("0");

        /// <summary>
        /// Represents the 1 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit1 = CreateSymbol("1");

        /// <summary>
        /// Represents the 2 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit2 = CreateSymbol("2");

        /// <summary>
        /// Represents the 3 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit3 = CreateSymbol("3");

        /// <summary>
        /// Represents the 4 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit4 = CreateSymbol("4");

        /// <summary>
        /// Represents the 5 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit5 = CreateSymbol("5");

        /// <summary>
        /// Represents the 6 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit6 = CreateSymbol("6");

        /// <summary>
        /// Represents the 7 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit7 = CreateSymbol("7");

        /// <summary>
        /// Represents the 8 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit8 = CreateSymbol("8");

        /// <summary>
        /// Represents the 9 decimal digit.
        /// </summary>
        public static readonly Lexeme Digit9 = CreateSymbol("9");

        /// <summary>
        /// Represents the comma.
        /// </summary>
        public static readonly Lexeme Comma = CreateSymbol(",");

        /// <summary>
        /// Represents the decimal dot delimiter.
        /// </summary>
        public static readonly Lexeme Dot = CreateSymbol(".");

        /// <summary>
        /// Represents the space symbol.
        /// </summary>
        public static readonly Lexeme Space = CreateSymbol(" ");

        /// <summary>
        /// Represents the ^ operator.
        /// </summary>
        public static readonly Lexeme ExponentOperator = CreateSymbol("^");

        /// <summary>
        /// Represents the * operator.
        /// </summary>
        public static readonly Lexeme Multiply = CreateSymbol("*");

        /// <summary>
        /// Represents the / operator.
        /// </summary>
        public static readonly Lexeme Divide = CreateSymbol("/");

        /// <summary>
        /// Represents the + operator.
        /// </summary>
        public static readonly Lexeme Plus = CreateSymbol("+");

        /// <summary>
        /// Represents the - operator.
        /// </summary>
        public static readonly Lexeme Minus = CreateSymbol("-");

        /// <summary>
        /// Represents the Not operator.
        /// </summary>
        public static readonly Lexeme Not = CreateOperator("not");

        /// <summary>
        /// Represents the And operator.
        /// </summary>
        public static readonly Lexeme And = CreateOperator("and");

        /// <summary>
        /// Represents the Or operator.
        /// </summary>
        public static readonly Lexeme Or = CreateOperator("or");

        /// <summary>
        /// Represents the | operator.
        /// </summary>
        public static readonly Lexeme VerticalBar = CreateOperator("|");

        /// <summary>
        /// Represents the == operator.
        /// </summary>
        public static readonly Lexeme Equal = CreateOperator("==");

        /// <summary>
        /// Represents the != operator.
        /// </summary>
        public static readonly Lexeme NotEqual = CreateOperator("!=");

        /// <summary>
        /// Represents the less than (<) operator.
        /// </summary>
        public static readonly Lexeme LessThan = CreateOperator("<");

        /// <summary>
        /// Represents the less than or equal (<=) operator.
        /// </summary>
        public static readonly Lexeme LessThanOrEqual = CreateOperator("<=");

        /// <summary>
        /// Represents the greater than (>) operator.
        /// </summary>
        public static readonly Lexeme GreaterThan = CreateOperator(">");

        /// <summary>
        /// Represents the greater than or equal (>=) operator.
        /// </summary>
        public static readonly Lexeme GreaterThanOrEqual = CreateOperator(">=");

        /// <summary>
        /// Represents the starttime variable.
        /// </summary>
        public static readonly Lexeme StartTime = CreateEntry("starttime", "starttime", "starttimeHelp");

        /// <summary>
        /// Represents the stoptime variable.
        /// </summary>
        public static readonly Lexeme StopTime = CreateEntry("stoptime", "stoptime", "stoptimeHelp");

        /// <summary>
        /// Represents the time variable.
        /// </summary>
        public static readonly Lexeme CurrentTime = CreateEntry("time", "time", "timeHelp");

        /// <summary>
        /// Represents the dt variable.
        /// </summary>
        public static readonly Lexeme TimeStep = CreateEntry("dt", "dt", "dtHelp");

        /// <summary>
        /// Represents the runIndex variable.
        /// </summary>
        public static readonly Lexeme RunIndex = CreateEntry("runIndex", "runIndex", "runIndexHelp");

        /// <summary>
        /// Represents the runCount variable.
        /// </summary>
        public static readonly Lexeme RunCount = CreateEntry("runCount", "runCount", "runCountHelp");

        /// <summary>
        /// Represents the infinity variable.
        /// </summary>
        public static readonly Lexeme Infinity = CreateEntry("infinity", "infinity", "infinityHelp");

        /// <summary>
        /// Represents the nan variable.
        /// </summary>
        public static readonly Lexeme NotANumber = CreateEntry("nan", "nan", "nanHelp");

        /// <summary>
        /// Represents the abs(x) function.
        /// </summary>
        public static readonly Lexeme Abs = CreateEntry("abs(x)", "abs()", "absHelp", 4);

        /// <summary>
        /// Represents the sqrt(x) function.
        /// </summary>
        public static readonly Lexeme Sqrt = CreateEntry("sqrt(x)", "sqrt()", "sqrtHelp", 5);

        /// <summary>
        /// Represents the int(x) function.
        /// </summary>
        public static readonly Lexeme IntegerPart = CreateEntry("int(x)", "int()", "intHelp", 4);

        /// <summary>
        /// Represents the round(x) function.
        /// </summary>
        public static readonly Lexeme Round = CreateEntry("round(x)", "round()", "roundHelp", 6);

        /// <summary>
        /// Represents the power(x, y) function.
        /// </summary>
        public static readonly Lexeme Power = CreateEntry("power(x, y)", "power(,)", "powerHelp", 6);

        /// <summary>
        /// Represents the mod(x, y) function.
        /// </summary>
        public static readonly Lexeme Modulo = CreateEntry("mod(x, y)", "mod(,)", "modHelp", 4);

        /// <summary>
        /// Represents the min(x1, x2, ...) function.
        /// </summary>
        public static readonly Lexeme Min = CreateEntry("min(x1, x2, ...)", "min()", "minHelp", 4);

        /// <summary>
        /// Represents the max(x1, x2, ...) function.
        /// </summary>
        public static readonly Lexeme Max = CreateEntry("max(x1, x2, ...)", "max()", "maxHelp", 4);

        /// <summary>
        /// Represents the sum(x1, x2, ...) function.
        /// </summary>
        public static readonly Lexeme Sum = CreateEntry("sum(x1, x2, ...)", "sum()", "sumHelp", 4);

        /// <summary>
        /// Represents the prod(x1, x2, ...) function.
        /// </summary>
        public static readonly Lexeme Product = CreateEntry("prod(x1, x2, ...)", "prod()", "prodHelp", 5);

        /// <summary>
        /// Represents the mean(x1, x2, ...) function.
        /// </summary>
        public static readonly Lexeme Mean = CreateEntry("mean(x1, x2, ...)", "mean()", "meanHelp", 5);

        /// <summary>
        /// Represents the pi variable.
        /// </summary>
        public static readonly Lexeme Pi = CreateEntry("pi", "pi", "piHelp");

        /// <summary>
        /// Represents the true variable.
        /// </summary>
        public static readonly Lexeme True = CreateEntry("true", "true", "trueHelp");

        /// <summary>
        /// Represents the false variable.
        /// </summary>
        public static readonly Lexeme False = CreateEntry("false", "false", "falseHelp");

        /// <summary>
        /// Represents the sin(x) function.
        /// </summary>
        public static readonly Lexeme Sine = CreateEntry("sin(x)", "sin()", "sinHelp", 4);

        /// <summary>
        /// Represents the cos(x) function.
        /// </summary>
        public static readonly Lexeme Cosine = CreateEntry("cos(x)", "cos()", "cosHelp", 4);

        /// <summary>
        /// Represents the tan(x) function.
        /// </summary>
        public static readonly Lexeme Tangent = CreateEntry("tan(x)", "tan()", "tanHelp", 4);

        /// <summary>
        /// Represents the arcsin(x) function.
        /// </summary>
        public static readonly Lexeme ArcSine = CreateEntry("arcsin(x)", "arcsin()", "arcsinHelp", 7);

        /// <summary>
        /// Represents the arccos(x) function.
        /// </summary>
        public static readonly Lexeme ArcCosine = CreateEntry("arccos(x)", "arccos()", "arccosHelp", 7);

        /// <summary>
        /// Represents the arctan(x) function.
        /// </summary>
        public static readonly Lexeme ArcTangent = CreateEntry("arctan(x)", "arctan()", "arctanHelp", 7);

        /// <summary>
        /// Represents the arctan(y, x) function.
        /// </summary>
        public static readonly Lexeme ArcTangent2 = CreateEntry("arctan(y, x)", "arctan(,)", "arctanYXHelp", 7);

        /// <summary>
        /// Represents the sinh(x) function.
        /// </summary>
        public static readonly Lexeme HyperbolicSine = CreateEntry("sinh(x)", "sinh()", "sinhHelp", 5);

        /// <summary>
        /// Represents the cosh(x) function.
        /// </summary>
        public static readonly Lexeme HyperbolicCosine = CreateEntry("cosh(x)", "cosh()", "coshHelp", 5);

        /// <summary>
        /// Represents the tanh(x) function.
        /// </summary>
        public static readonly Lexeme HyperbolicTangent = CreateEntry("tanh(x)", "tanh()", "tanhHelp", 5);

        /// <summary>
        /// Represents the sinwave(a, t) function.
        /// </summary>
        public static readonly Lexeme SineWave = CreateEntry("sinwave(a, t)", "sinwave(,)", "sinwaveHelp", 8);

        /// <summary>
        /// Represents the coswave(a, t) function.
        /// </summary>
        public static readonly Lexeme CosineWave = CreateEntry("coswave(a, t)", "coswave(,)", "coswaveHelp", 8);

        /// <summary>
        /// Represents the exp(x) function.
        /// </summary>
        public static readonly Lexeme Exponential = CreateEntry("exp(x)", "exp()", "expHelp", 4);

        /// <summary>
        /// Represents the log(x) function.
        /// </summary>
        public static readonly Lexeme NaturalLogarithm = CreateEntry("log(x)", "log()", "logHelp", 4);

        /// <summary>
        /// Represents the log(x, y) function.
        /// </summary>
        public static readonly Lexeme Logarithm = CreateEntry("log(x, y)", "log(,)", "logXYHelp", 4);

        /// <summary>
        /// Represents the random(a, b) function.
        /// </summary>
        public static readonly Lexeme RandomUniform = CreateEntry("random(a, b)", "random(,)", "randomHelp", 7);

        /// <summary>
        /// Represents the randomInt(a, b) function.
        /// </summary>
        public static readonly Lexeme RandomInteger = CreateEntry("randomInt(a, b)", "randomInt(,)", "randomIntHelp", 10);

        /// <summary>
        /// Represents the triangular(a, m, b) function.
        /// </summary>
        public static readonly Lexeme RandomTriangular = CreateEntry("triangular(a, m, b)", "triangular(, , )", "triangularHelp", 11);

        /// <summary>
        /// Represents the normal(μ, ν) function.
        /// </summary>
        public static readonly Lexeme RandomNormal = CreateEntry("normal(μ, ν)", "normal(,)", "normalHelp", 7);

        /// <summary>
        /// Represents the exponential(μ) function.
        /// </summary>
        public static readonly Lexeme RandomExponential = CreateEntry("exponential(μ)", "exponential()", "exponentialHelp", 12);

        /// <summary>
        /// Represents the erlang(β, m) function.
        /// </summary>
        public static readonly Lexeme RandomErlang = CreateEntry("erlang(β, m)", "erlang(, )", "erlangHelp", 7);

        /// <summary>
        /// Represents the binomial(p, n) function.
        /// </summary>
        public static readonly Lexeme RandomBinomial = CreateEntry("binomial(p, n)", "binomial(,)", "binomialHelp", 9);

        /// <summary>
        /// Represents the poisson(μ) function.
        /// </summary>
        public static readonly Lexeme RandomPoisson = CreateEntry("poisson(μ)", "poisson()", "poissonHelp", 8);

        /// <summary>
        /// Represents the randomParam(a, b) function.
        /// </summary>
        public static readonly Lexeme RandomParameter = CreateEntry("randomParam(a, b)", "randomParam(,)", "randomParamHelp", 12);

        /// <summary>
        /// Represents the randomIntParam(a, b) function.
        /// </summary>
        public static readonly Lexeme RandomIntegerParameter = CreateEntry("randomIntParam(a, b)", "randomIntParam(,)", "randomIntParamHelp", 15);

        /// <summary>
        /// Represents the triangularParam(a, m, b) function.
        /// </summary>
        public static readonly Lexeme RandomTriangularParameter = CreateEntry("triangularParam(a, m, b)", "triangularParam(, , )", "triangularParamHelp", 16);

        /// <summary>
        /// Represents the normalParam(μ, ν) function.
        /// </summary>
        public static readonly Lexeme RandomNormalParameter = CreateEntry("normalParam(μ, ν)", "normalParam(,)", "normalParamHelp", 12);

        /// <summary>
        /// Represents the exponentialParam(μ) function.
        /// </summary>
        public static readonly Lexeme RandomExponentialParameter = CreateEntry("exponentialParam(μ)", "exponentialParam()", "exponentialParamHelp", 17);

        /// <summary>
        /// Represents the erlangParam(β, m) function.
        /// </summary>
        public static readonly Lexeme RandomErlangParameter = CreateEntry("erlangParam(β, m)", "erlangParam(, )", "erlangParamHelp", 12);

        /// <summary>
        /// Represents the binomialParam(p, n) function.
        /// </summary>
        public static readonly Lexeme RandomBinomialParameter = CreateEntry("binomialParam(p, n)", "binomialParam(,)", "binomialParamHelp", 14);

        /// <summary>
        /// Represents the poissonParam(μ) function.
        /// </summary>
        public static readonly Lexeme RandomPoissonParameter = CreateEntry("poissonParam(μ)", "poissonParam()", "poissonParamHelp", 13);

        /// <summary>
        /// Represents the step(t) function.
        /// </summary>
        public static readonly Lexeme UnitStepTime = CreateEntry("step(t)", "step()", "stepTHelp", 5);

        /// <summary>
        /// Represents the step(h, t) function.
        /// </summary>
        public static readonly Lexeme StepWithHeight = CreateEntry("step(h, t)", "step(,)", "stepHelp", 5);

        /// <summary>
        /// Represents the pulse(t, d) function.
        /// </summary>
        public static readonly Lexeme Pulse = CreateEntry("pulse(t, d)", "pulse(,)", "pulse2Help", 6);

        /// <summary>
        /// Represents the pulse(t, d, p) function.
        /// </summary>
        public static readonly Lexeme PulseRepeated = CreateEntry("pulse(t, d, p)", "pulse(,,)", "pulse3Help", 6);

        /// <summary>
        /// Represents the ramp(s, t1, t2) function.
        /// </summary>
        public static readonly Lexeme Ramp = CreateEntry("ramp(s, t1, t2)", "ramp(,,)", "rampHelp", 5);

        /// <summary>
        /// Represents the table((x1, y1), (x2, y2), ...) function.
        /// </summary>
        public static readonly Lexeme Table = CreateEntry("table((x1, y1), (x2, y2), ...)", "table((,), (,))", "tableHelp", 7);

        /// <summary>
        /// Represents the table((x1, y1), (x2, y2), ...) (x) function.
        /// </summary>
        public static readonly Lexeme TableLookup = CreateEntry("table((x1, y1), (x2, y2), ...) (x)", "table((,), (,)) ()", "tableXHelp", 7);

        /// <summary>
        /// Represents the length(a) function.
        /// </summary>
        public static readonly Lexeme ArrayLength = CreateEntry("length(a)", "length()", "lengthHelp", 7);

        /// <summary>
        /// Represents the length(a, d) function.
        /// </summary>
        public static readonly Lexeme ArrayLengthByDimension = CreateEntry("length(a, d)", "length(,)", "length2Help", 7);

        /// <summary>
        /// Represents the low(a) function.
        /// </summary>
        public static readonly Lexeme ArrayLowerBound = CreateEntry("low(a)", "low()", "lowHelp", 4);

        /// <summary>
        /// Represents the low(a, d) function.
        /// </summary>
        public static readonly Lexeme ArrayLowerBoundByDimension = CreateEntry("low(a, d)", "low(,)", "low2Help", 4);

        /// <summary>
        /// Represents the high(a) function.
        /// </summary>
        public static readonly Lexeme ArrayUpperBound = CreateEntry("high(a)", "high()", "highHelp", 5);

        /// <summary>
        /// Represents the high(a, d) function.
        /// </summary>
        public static readonly Lexeme ArrayUpperBoundByDimension = CreateEntry("high(a, d)", "high(,)", "high2Help", 5);

        /// <summary>
        /// Represents the min(a) function.
        /// </summary>
        public static readonly Lexeme ArrayMin = CreateEntry("min(a)", "min()", "minAHelp", 4);

        /// <summary>
        /// Represents the max(a) function.
        /// </summary>
        public static readonly Lexeme ArrayMax = CreateEntry("max(a)", "max()", "maxAHelp", 4);

        /// <summary>
        /// Represents the sum(a) function.
        /// </summary>
        public static readonly Lexeme ArraySum = CreateEntry("sum(a)", "sum()", "sumAHelp", 4);

        /// <summary>
        /// Represents the prod(a) function.
        /// </summary>
        public static readonly Lexeme ArrayProduct = CreateEntry("prod(a)", "prod()", "prodAHelp", 5);

        /// <summary>
        /// Represents the mean(a) function.
        /// </summary>
        public static readonly Lexeme ArrayMean = CreateEntry("mean(a)", "mean()", "meanAHelp", 5);

        /// <summary>
        /// Represents the if x then y else z operator.
        /// </summary>
        public static readonly Lexeme Conditional = CreateEntry("if x then y else z", "if  then  else ", "ifHelp", 3);

        /// <summary>
        /// Represents the discrete(x) function.
        /// </summary>
        public static readonly Lexeme Discrete = CreateEntry("discrete(x)", "discrete()", "discreteHelp", 9);

        /// <summary>
        /// Represents the discrete(if x then y else z) function.
        /// </summary>
        public static readonly Lexeme DiscreteConditional = CreateEntry("discrete(if x then y else z)", "discrete(if  then  else )", "discreteIfHelp", 12);

        /// <summary>
        /// Represents the init(x) function.
        /// </summary>
        public static readonly Lexeme Init = CreateEntry("init(x)", "init()", "initHelp", 5);

        /// <summary>
        /// Represents the integ(d, i) function.
        /// </summary>
        public static readonly Lexeme Integral = CreateEntry("integ(d, i)", "integ(,)", "integHelp", 6);

        /// <summary>
        /// Represents the forecast(x, t, h) function.
        /// </summary>
        public static readonly Lexeme Forecast = CreateEntry("forecast(x, t, h)", "forecast(,,)", "forecastHelp", 9);

        /// <summary>
        /// Represents the trend(x, t, i) function.
        /// </summary>
        public static readonly Lexeme Trend = CreateEntry("trend(x, t, i)", "trend(,,)", "trendHelp", 6);

        /// <summary>
        /// Represents the smooth(x, t) function.
        /// </summary>
        public static readonly Lexeme Smooth = CreateEntry("smooth(x, t)", "smooth(,)", "smoothHelp", 7);

        /// <summary>
        /// Represents the smooth(x, t, i) function.
        /// </summary>
        public static readonly Lexeme SmoothWithInitial = CreateEntry("smooth(x, t, i)", "smooth(,,)", "smoothIHelp", 7);

        /// <summary>
        /// Represents the smooth3(x, t) function.
        /// </summary>
        public static readonly Lexeme Smooth3 = CreateEntry("smooth3(x, t)", "smooth3(,)", "smooth3Help", 8);

        /// <summary>
        /// Represents the smooth3(x, t, i) function.
        /// </summary>
        public static readonly Lexeme Smooth3WithInitial = CreateEntry("smooth3(x, t, i)", "smooth3(,,)", "smooth3IHelp", 8);

        /// <summary>
        /// Represents the smoothN(x, t, n) function.
        /// </summary>
        public static readonly Lexeme SmoothN = CreateEntry("smoothN(x, t, n)", "smoothN(,,)", "smoothNHelp", 8);

        /// <summary>
        /// Represents the smoothN(x, t, n, i) function.
        /// </summary>
        public static readonly Lexeme SmoothNWithInitial = CreateEntry("smoothN(x, t, n, i)", "smoothN(,,,)", "smoothNIHelp", 8);

        /// <summary>
        /// Represents the delay(x, t) function.
        /// </summary>
        public static readonly Lexeme Delay = CreateEntry("delay(x, t)", "delay(,)", "delayHelp", 6);

        /// <summary>
        /// Represents the delay(x, t, i) function.
        /// </summary>
        public static readonly Lexeme DelayWithInitial = CreateEntry("delay(x, t, i)", "delay(,,)", "delayIHelp", 6);

        /// <summary>
        /// Represents the delay3(x, t) function.
        /// </summary>
        public static readonly Lexeme Delay3 = CreateEntry("delay3(x, t)", "delay3(,)", "delay3Help", 7);

        /// <summary>
        /// Represents the delay3(x, t, i) function.
        /// </summary>
        public static readonly Lexeme Delay3WithInitial = CreateEntry("delay3(x, t, i)", "delay3(,,)", "delay3IHelp", 7);

        /// <summary>
        /// Represents the delayN(x, t, n) function.
        /// </summary>
        public static readonly Lexeme DelayN = CreateEntry("delayN(x, t, n)", "delayN(,,)", "delayNHelp", 7);

        /// <summary>
        /// Represents the delayN(x, t, n, i) function.
        /// </summary>
        public static readonly Lexeme DelayNWithInitial = CreateEntry("delayN(x, t, n, i)", "delayN(,,,)", "delayNIHelp", 7);

        /// <summary>
        /// Represents the conveyor(i, tt) function.
        /// </summary>
        public static readonly Lexeme Conveyor = CreateEntry("conveyor(i, tt)", "conveyor(,)", "conveyor2Help", 9);

        /// <summary>
        /// Represents the conveyor(i, tt, d) function.
        /// </summary>
        public static readonly Lexeme ConveyorWithDelay = CreateEntry("conveyor(i, tt, d)", "conveyor(,,)", "conveyor3Help", 9);

        /// <summary>
        /// Represents the conveyor(i, tt, d, c) function.
        /// </summary>
        public static readonly Lexeme ConveyorWithCapacity = CreateEntry("conveyor(i, tt, d, c)", "conveyor(,,,)", "conveyor4Help", 9);

        /// <summary>
        /// Represents the conveyor(i, tt, d, c, iv) function.
        /// </summary>
        public static readonly Lexeme ConveyorWithInitialValue = CreateEntry("conveyor(i, tt, d, c, iv)", "conveyor(,,,,)", "conveyor5Help", 9);

        /// <summary>
        /// Represents the outflow(s) function.
        /// </summary>
        public static readonly Lexeme Outflow = CreateEntry("outflow(s)", "outflow()", "outflowHelp", 8);

        /// <summary>
        /// Represents the overflow(s) function.
        /// </summary>
        public static readonly Lexeme Overflow = CreateEntry("overflow(s)", "overflow()", "overflowHelp", 9);

        /// <summary>
        /// Represents the leakflow(s) function.
        /// </summary>
        public static readonly Lexeme Leakflow = CreateEntry("leakflow(s)", "leakflow()", "leakflowHelp", 9);

        /// <summary>
        /// Represents the npv(s, r, i, f) function.
        /// </summary>
        public static readonly Lexeme NetPresentValue = CreateEntry("npv(s, r, i, f)", "npv(,,,)", "npvHelp", 4);

        /// <summary>
        /// Represents the npve(s, r, i, f) function.
        /// </summary>
        public static readonly Lexeme NetPresentValueExpected = CreateEntry("npve(s, r, i, f)", "npve(,,,)", "npveHelp", 5);

        /// <summary>
        /// Represents the array [ f(i) | i <- 1..N ] function.
        /// </summary>
        public static readonly Lexeme ArrayComprehension1D = CreateEntry("[ f(i) | i <- 1..N ]", "[ f(i) | i <- 1..N ]", "array1DHelp", 2);

        /// <summary>
        /// Represents the array [ f(i1, i2) | i1 <- 1..N1, i2 <- 1..N2 ] function.
        /// </summary>
        public static readonly Lexeme ArrayComprehension2D = CreateEntry("[ f(i1, i2) | i1 <- 1..N1, i2 <- 1..N2 ]", "[ f(i1, i2) | i1 <- 1..N1, i2 <- 1..N2 ]", "array2DHelp", 2);

        /// <summary>
        /// Represents the array [ f(i1, ..., iM) | i1 <- 1..N1, ..., iM <- 1..NM ] function.
        /// </summary>
        public static readonly Lexeme ArrayComprehensionMD = CreateEntry("[ f(i1, ..., iM) | i1 <- 1..N1, ..., iM <- 1..NM ]", "[ f(i1, ..., iM) | i1 <- 1..N1, ..., iM <- 1..NM ]", "arrayMDHelp", 2);

        /// <summary>
        /// Represents the transact.attribute expression.
        /// </summary>
        public static readonly Lexeme TransactAttribute = CreateEntry("transact.attribute", "transact.", "transactAttributeHelp", 9);

        /// <summary>
        /// Represents the Stream.empty expression.
        /// </summary>
        public static readonly Lexeme EmptyStream = CreateEntry("Stream.empty", "Stream.empty", "emptyStreamHelp", 12);

        /// <summary>
        /// Represents the Stream.take(s, n) expression.
        /// </summary>
        public static readonly Lexeme StreamTake = CreateEntry("Stream.take(s, n)", "Stream.take(, )", "takeStreamHelp", 12);

        /// <summary>
        /// Represents the Stream.random(a, b) expression.
        /// </summary>
        public static readonly Lexeme RandomStream = CreateEntry("Stream.random(a, b)", "Stream.random(, )", "randomStreamHelp", 14);

        /// <summary>
        /// Represents the Stream.randomInt(a, b) expression.
        /// </summary>
        public static readonly Lexeme RandomIntegerStream = CreateEntry("Stream.randomInt(a, b)", "Stream.randomInt(, )", "randomIntStreamHelp", 17);

        /// <summary>
        /// Represents the Stream.triangular(a, m, b) expression.
        /// </summary>
        public static readonly Lexeme RandomTriangularStream = CreateEntry("Stream.triangular(a, m, b)", "Stream.triangular(, , )", "triangularStreamHelp", 18);

        /// <summary>
        /// Represents the Stream.normal(μ, ν) expression.
        /// </summary>
        public static readonly Lexeme RandomNormalStream = CreateEntry("Stream.normal(μ, ν)", "Stream.normal(, )", "normalStreamHelp", 14);

        /// <summary>
        /// Represents the Stream.exponential(μ) expression.
        /// </summary>
        public static readonly Lexeme RandomExponentialStream = CreateEntry("Stream.exponential(μ)", "Stream.exponential()", "exponentialStreamHelp", 19);

        /// <summary>
        /// Represents the Stream.erlang(β, m) expression.
        /// </summary>
        public static readonly Lexeme RandomErlangStream = CreateEntry("Stream.erlang(β, m)", "Stream.erlang(, )", "erlangStreamHelp", 14);

        /// <summary>
        /// Represents the Stream.poisson(μ) expression.
        /// </summary>
        public static readonly Lexeme RandomPoissonStream = CreateEntry("Stream.poisson(μ)", "Stream.poisson()", "poissonStreamHelp", 15);

        /// <summary>
        /// Represents the Stream.binomial(p, n) expression.
        /// </summary>
        public static readonly Lexeme RandomBinomialStream = CreateEntry("Stream.binomial(p, n)", "Stream.binomial(, )", "binomialStreamHelp", 16);

        /// <summary>
        /// Represents the Signal.empty expression.
        /// </summary>
        public static readonly Lexeme EmptySignal = CreateEntry("Signal.empty", "Signal.empty", "emptySignalHelp", 12);

        /// <summary>
        /// Represents the Signal.merge(x, y) expression.
        /// </summary>
        public static readonly Lexeme MergeSignal = CreateEntry("Signal.merge(x, y)", "Signal.merge(, )", "mergeSignalHelp", 13);

        /// <summary>
        /// Represents the Signal.exponential(μ) expression.
        /// </summary>
        public static readonly Lexeme ExponentialSignal = CreateEntry("Signal.exponential(μ)", "Signal.exponential()", "exponentialSignalHelp", 19);

        /// <summary>
        /// Represents the do! action expression.
        /// </summary>
        public static readonly Lexeme DoAction = CreateEntry("do! action", "do! ", "doActionHelp", 4);

        /// <summary>
        /// Represents the b1 >>> b2 expression.
        /// </summary>
        public static readonly Lexeme ComposeBlock = CreateEntry("b1 >>> b2", " >>> ", "composeBlockHelp", 0);

        /// <summary>
        /// Represents the Block.select(if x then y else z) expression.
        /// </summary>
        public static readonly Lexeme SelectBlock = CreateEntry("Block.select(if x then y else z)", "Block.select(if  then  else )", "selectBlockHelp", 16);

        /// <summary>
        /// Represents the Block.preempt(f) expression.
        /// </summary>
        public static readonly Lexeme PreemptBlock = CreateEntry("Block.preempt(f)", "Block.preempt()", "preemptBlockHelp", 14);

        /// <summary>
        /// Represents the Block.preempt(f, priorityMode, removalMode) expression.
        /// </summary>
        public static readonly Lexeme PreemptBlockWithFlags = CreateEntry("Block.preempt(f, priorityMode=f1, removalMode=f2)", "Block.preempt(, priorityMode=, removalMode=)", "preemptBlockWithFlagsHelp", 14);

        /// <summary>
        /// Represents the Block.preempt(f, priorityMode, removalMode, transfer(...) via transact.attribute) expression.
        /// </summary>
        public static readonly Lexeme PreemptBlockViaTransfer = CreateEntry("Block.preempt(f, priorityMode=f1, removalMode=f2, transfer(b) via transact.attribute)", "Block.preempt(, priorityMode=, removalMode=, transfer() via transact.)", "preemptBlockViaTransferHelp", 14);

        /// <summary>
        /// Represents the Block.assign(transact.attribute <- v) expression.
        /// </summary>
        public static readonly Lexeme AssignBlock = CreateEntry("Block.assign(transact.attribute <- v)", "Block.assign(transact. <- )", "assignBlockHelp", 22);

        /// <summary>
        /// Represents the Block.assign(ref(r) <- v) expression.
        /// </summary>
        public static readonly Lexeme AssignReferenceBlock = CreateEntry("Block.assign(ref(r) <- v)", "Block.assign(ref() <- )", "assignReferenceComputationBlockHelp", 17);

        /// <summary>
        /// Represents the Block.await(s) expression.
        /// </summary>
        public static readonly Lexeme AwaitBlock = CreateEntry("Block.await(s)", "Block.await()", "awaitBlockHelp", 12);

        /// <summary>
        /// Represents the Block.await(transact.attribute <- s) expression.
        /// </summary>
        public static readonly Lexeme AwaitAssignBlock = CreateEntry("Block.await(transact.attribute <- s)", "Block.await(transact. <- )", "awaitAssignBlockHelp", 21);

        /// <summary>
        /// Represents the Block.terminate expression.
        /// </summary>
        public static readonly Lexeme TerminateBlock = CreateEntry("Block.terminate", "Block.terminate", "terminateBlockHelp", 15);

        /// <summary>
        /// Represents the Block.identity expression.
        /// </summary>
        public static readonly Lexeme IdentityBlock = CreateEntry("Block.identity", "Block.identity", "identityBlockHelp", 14);

        /// <summary>
        /// Represents the Block.run(g, b)) expression.
        /// </summary>
        public static readonly Lexeme RunBlock = CreateEntry("Block.run(g, b)", "Block.run(, )", "runBlockHelp", 10);

        /// <summary>
        /// Represents the Block.runByStream(s, b) expression.
        /// </summary>
        public static readonly Lexeme RunByStreamBlock = CreateEntry("Block.runByStream(s, b)", "Block.runByStream(, )", "runByStreamBlockHelp", 18);

        /// <summary>
        /// Represents the Block.runBySignal(s, b) expression.
        /// </summary>
        public static readonly Lexeme RunBySignalBlock = CreateEntry("Block.runBySignal(s, b)", "Block.runBySignal(, )", "runBySignalBlockHelp", 18);

        /// <summary>
        /// Represents the Block.transfer(b) expression.
        /// </summary>
        public static readonly Lexeme TransferBlock = CreateEntry("Block.transfer(b)", "Block.transfer()", "transferBlockHelp", 15);

        /// <summary>
        /// Represents the Block.advance(v) expression.
        /// </summary>
        public static readonly Lexeme AdvanceBlock = CreateEntry("Block.advance(v)", "Block.advance()", "advanceBlockHelp", 14);

        /// <summary>
        /// Represents the Block.priority(p) expression.
        /// </summary>
        public static readonly Lexeme PriorityBlock = CreateEntry("Block.priority(p)", "Block.priority()", "priorityBlockHelp", 15);

        /// <summary>
        /// Represents the Block.queue(q) expression.
        /// </summary>
        public static readonly Lexeme QueueBlock = CreateEntry("Block.queue(q)", "Block.queue()", "queueBlockHelp", 12);

        /// <summary>
        /// Represents the Block.queue(q, n) expression.
        /// </summary>
        public static readonly Lexeme QueueByIncrementBlock = CreateEntry("Block.queue(q, n)", "Block.queue(, )", "queueBlockByIncrementHelp", 12);

        /// <summary>
        /// Represents the Block.depart(q) expression.
        /// </summary>
        public static readonly Lexeme DepartBlock = CreateEntry("Block.depart(q)", "Block.depart()", "departBlockHelp", 13);

        /// <summary>
        /// Represents the Block.depart(q, n) expression.
        /// </summary>
        public static readonly Lexeme DepartByDecrementBlock = CreateEntry("Block.depart(q, n)", "Block.depart(, )", "departBlockByDecrementHelp", 13);

        /// <summary>
        /// Represents the Block.seize(f) expression.
        /// </summary>
        public static readonly Lexeme SeizeBlock = CreateEntry("Block.seize(f)", "Block.seize()", "seizeBlockHelp", 12);

        /// <summary>
        /// Represents the Block.release(f) expression.
        /// </summary>
        public static readonly Lexeme ReleaseBlock = CreateEntry("Block.release(f)", "Block.release()", "releaseBlockHelp", 14);

        /// <summary>
        /// Represents the Block.return(f) expression.
        /// </summary>
        public static readonly Lexeme ReturnBlock = CreateEntry("Block.return(f)", "Block.return()", "returnBlockHelp", 13);

        /// <summary>
        /// Represents the Block.enter(s) expression.
        /// </summary>
        public static readonly Lexeme EnterBlock = CreateEntry("Block.enter(s)", "Block.enter()", "enterBlockHelp", 12);

        /// <summary>
        /// Represents the Block.enter(s, n) expression.
        /// </summary>
        public static readonly Lexeme EnterByDecrementBlock = CreateEntry("Block.enter(s, n)", "Block.enter(, )", "enterBlockByDecrementHelp", 12);

        /// <summary>
        /// Represents the Block.leave(s) expression.
        /// </summary>
        public static readonly Lexeme LeaveBlock = CreateEntry("Block.leave(s)", "Block.leave()", "leaveBlockHelp", 12);

        /// <summary>
        /// Represents the Block.leave(s, n) expression.
        /// </summary>
        public static readonly Lexeme LeaveByIncrementBlock = CreateEntry("Block.leave(s, n)", "Block.leave(, )", "leaveBlockByIncrementHelp", 12);

        /// <summary>
        /// Represents the Block.split(n, b) expression.
        /// </summary>
        public static readonly Lexeme SplitBlock = CreateEntry("Block.split(n, b)", "Block.split(, )", "splitBlockHelp", 12);

        /// <summary>
        /// Represents the Block.assemble(n) expression.
        /// </summary>
        public static readonly Lexeme AssembleBlock = CreateEntry("Block.assemble(n)", "Block.assemble()", "assembleBlockHelp", 15);

        /// <summary>
        /// Represents the Block.gather(n) expression.
        /// </summary>
        public static readonly Lexeme GatherBlock = CreateEntry("Block.gather(n)", "Block.gather()", "gatherBlockHelp", 13);

        /// <summary>
        /// Represents the Block.matchChain(c) expression.
        /// </summary>
        public static readonly Lexeme MatchChainBlock = CreateEntry("Block.matchChain(c)", "Block.matchChain()", "matchChainBlockHelp", 17);

        /// <summary>
        /// Represents the Block.link(c) expression.
        /// </summary>
        public static readonly Lexeme LinkBlock = CreateEntry("Block.link(c)", "Block.link()", "linkBlockHelp", 11);

        /// <summary>
        /// Represents the Block.linkByPriority(c, p) expression.
        /// </summary>
        public static readonly Lexeme LinkByPriorityBlock = CreateEntry("Block.linkByPriority(c, p)", "Block.linkByPriority(, )", "linkByPriorityBlockHelp", 21);

        /// <summary>
        /// Represents the Block.unlink(c, transfer(b)) expression.
        /// </summary>
        public static readonly Lexeme UnlinkBlock = CreateEntry("Block.unlink(c, transfer(b))", "Block.unlink(, transfer())", "unlinkBlockHelp", 13);

        /// <summary>
        /// Represents the Block.unlink(c, transfer(b) if e) expression.
        /// </summary>
        public static readonly Lexeme UnlinkByPredicateBlock = CreateEntry("Block.unlink(c, transfer(b) if e)", "Block.unlink(, transfer() if )", "unlinkByPredicateBlockHelp", 13);

        /// <summary>
        /// Represents the Block.unlinkN(c, transfer(b), n) expression.
        /// </summary>
        public static readonly Lexeme UnlinkNBlock = CreateEntry("Block.unlinkN(c, transfer(b), n)", "Block.unlinkN(, transfer(), )", "unlinkNBlockHelp", 14);

        /// <summary>
        /// Represents the Block.count(c) expression.
        /// </summary>
        public static readonly Lexeme CountBlock = CreateEntry("Block.count(c)", "Block.count()", "countBlockHelp", 12);

        /// <summary>
        /// Represents the GeneratorBlock.byStream(s) expression.
        /// </summary>
        public static readonly Lexeme GeneratorBlockByStream = CreateEntry("GeneratorBlock.byStream(s)", "GeneratorBlock.byStream()", "generatorBlockByStreamHelp", 24);

        /// <summary>
        /// Represents the GeneratorBlock.bySignal(s) expression.
        /// </summary>
        public static readonly Lexeme GeneratorBlockBySignal = CreateEntry("GeneratorBlock.bySignal(s)", "GeneratorBlock.bySignal()", "generatorBlockBySignalHelp", 24);

        /// <summary>
        /// Represents the MatchChain.create() expression.
        /// </summary>
        public static readonly Lexeme CreateMatchChain = CreateEntry("MatchChain.create()", "MatchChain.create()", "createMatchChainHelp", 19);

        /// <summary>
        /// Represents the Queue.create() expression.
        /// </summary>
        public static readonly Lexeme CreateQueue = CreateEntry("Queue.create()", "Queue.create()", "createQueueHelp", 14);

        /// <summary>
        /// Represents the Queue.content(q) expression.
        /// </summary>
        public static readonly Lexeme QueueContent = CreateEntry("Queue.content(q)", "Queue.content()", "queueContentHelp", 14);

        /// <summary>
        /// Represents the Queue.contentStats(q) expression.
        /// </summary>
        public static readonly Lexeme QueueContentStats = CreateEntry("Queue.contentStats(q)", "Queue.contentStats()", "queueContentStatsHelp", 19);

        /// <summary>
        /// Represents the Queue.enqueueCount(q) expression.
        /// </summary>
        public static readonly Lexeme QueueEnqueueCount = CreateEntry("Queue.enqueueCount(q)", "Queue.enqueueCount()", "queueEnqueueCountHelp", 19);

        /// <summary>
        /// Represents the Queue.zeroEntryEnqueueCount(q) expression.
        /// </summary>
        public static readonly Lexeme QueueZeroEntryEnqueueCount = CreateEntry("Queue.zeroEntryEnqueueCount(q)", "Queue.zeroEntryEnqueueCount()", "queueZeroEntryEnqueueCountHelp", 28);

        /// <summary>
        /// Represents the Queue.waitTime(q) expression.
        /// </summary>
        public static readonly Lexeme QueueWaitTime = CreateEntry("Queue.waitTime(q)", "Queue.waitTime()", "queueWaitTimeHelp", 15);

        /// <summary>
        /// Represents the Queue.nonZeroEntryWaitTime(q) expression.
        /// </summary>
        public static readonly Lexeme QueueNonZeroEntryWaitTime = CreateEntry("Queue.nonZeroEntryWaitTime(q)", "Queue.nonZeroEntryWaitTime()", "queueNonZeroEntryWaitTimeHelp", 27);

        /// <summary>
        /// Represents the Facility.create() expression.
        /// </summary>
        public static readonly Lexeme CreateFacility = CreateEntry("Facility.create()", "Facility.create()", "createFacilityHelp", 17);

        /// <summary>
        /// Represents the Facility.isInterrupted(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityIsInterrupted = CreateEntry("Facility.isInterrupted(f)", "Facility.isInterrupted()", "facilityInterruptedHelp", 23);

        /// <summary>
        /// Represents the Facility.count(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityCount = CreateEntry("Facility.count(f)", "Facility.count()", "facilityCountHelp", 15);

        /// <summary>
        /// Represents the Facility.countStats(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityCountStats = CreateEntry("Facility.countStats(f)", "Facility.countStats()", "facilityCountStatsHelp", 20);

        /// <summary>
        /// Represents the Facility.captureCount(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityCaptureCount = CreateEntry("Facility.captureCount(f)", "Facility.captureCount()", "facilityCaptureCountHelp", 22);

        /// <summary>
        /// Represents the Facility.utilisationCount(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityUtilisationCount = CreateEntry("Facility.utilisationCount(f)", "Facility.utilisationCount()", "facilityUtilisationCountHelp", 26);

        /// <summary>
        /// Represents the Facility.utilisationCountStats(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityUtilisationCountStats = CreateEntry("Facility.utilisationCountStats(f)", "Facility.utilisationCountStats()", "facilityUtilisationCountStatsHelp", 31);

        /// <summary>
        /// Represents the Facility.queueLength(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityQueueLength = CreateEntry("Facility.queueLength(f)", "Facility.queueLength()", "facilityQueueLengthHelp", 21);

        /// <summary>
        /// Represents the Facility.queueLengthStats(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityQueueLengthStats = CreateEntry("Facility.queueLengthStats(f)", "Facility.queueLengthStats()", "facilityQueueLengthStatsHelp", 26);

        /// <summary>
        /// Represents the Facility.totalWaitTime(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityTotalWaitTime = CreateEntry("Facility.totalWaitTime(f)", "Facility.totalWaitTime()", "facilityTotalWaitTimeHelp", 23);

        /// <summary>
        /// Represents the Facility.waitTime(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityWaitTime = CreateEntry("Facility.waitTime(f)", "Facility.waitTime()", "facilityWaitTimeHelp", 18);

        /// <summary>
        /// Represents the Facility.totalHoldingTime(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityTotalHoldingTime = CreateEntry("Facility.totalHoldingTime(f)", "Facility.totalHoldingTime()", "facilityTotalHoldingTimeHelp", 26);

        /// <summary>
        /// Represents the Facility.holdingTime(f) expression.
        /// </summary>
        public static readonly Lexeme FacilityHoldingTime = CreateEntry("Facility.holdingTime(f)", "Facility.holdingTime()", "facilityHoldingTimeHelp", 21);

        /// <summary>
        /// Represents the Storage.create(n) expression.
        /// </summary>
        public static readonly Lexeme CreateStorage = CreateEntry("Storage.create(n)", "Storage.create()", "createStorageHelp", 15);

        /// <summary>
        /// Represents the Storage.capacity(s) expression.
        /// </summary>
        public static readonly Lexeme StorageCapacity = CreateEntry("Storage.capacity(s)", "Storage.capacity()", "storageCapacityHelp", 17);

        /// <summary>
        /// Represents the Storage.content(s) expression.
        /// </summary>
        public static readonly Lexeme StorageContent = CreateEntry("Storage.content(s)", "Storage.content()", "storageContentHelp", 16);

        /// <summary>
        /// Represents the Storage.contentStats(s) expression.
        /// </summary>
        public static readonly Lexeme StorageContentStats = CreateEntry("Storage.contentStats(s)", "Storage.contentStats()", "storageContentStatsHelp", 21);

        /// <summary>
        /// Represents the Storage.useCount(s) expression.
        /// </summary>
        public static readonly Lexeme StorageUseCount = CreateEntry("Storage.useCount(s)", "Storage.useCount()", "storageUseCountHelp", 17);

        /// <summary>
        /// Represents the Storage.usedContent(s) expression.
        /// </summary>
        public static readonly Lexeme StorageUsedContent = CreateEntry("Storage.usedContent(s)", "Storage.usedContent()", "storageUsedContentHelp", 20);

        /// <summary>
        /// Represents the Storage.contentUtilisation(s) expression.
        /// </summary>
        public static readonly Lexeme StorageContentUtilisation = CreateEntry("Storage.contentUtilisation(s)", "Storage.contentUtilisation()", "storageContentUtilisationHelp", 27);

        /// <summary>
        /// Represents the Storage.contentUtilisationStats(s) expression.
        /// </summary>
        public static readonly Lexeme StorageContentUtilisationStats = CreateEntry("Storage.contentUtilisationStats(s)", "Storage.contentUtilisationStats()", "storageContentUtilisationStatsHelp", 32);

        /// <summary>
        /// Represents the Storage.queueLength(s) expression.
        /// </summary>
        public static readonly Lexeme StorageQueueLength = CreateEntry("Storage.queueLength(s)", "Storage.queueLength()", "storageQueueLengthHelp", 20);

        /// <summary>
        /// Represents the Storage.queueLengthStats(s) expression.
        /// </summary>
        public static readonly Lexeme StorageQueueLengthStats = CreateEntry("Storage.queueLengthStats(s)", "Storage.queueLengthStats()", "storageQueueLengthStatsHelp", 25);

        /// <summary>
        /// Represents the Storage.totalWaitTime(s) expression.
        /// </summary>
        public static readonly Lexeme StorageTotalWaitTime = CreateEntry("Storage.totalWaitTime(s)", "Storage.totalWaitTime()", "storageTotalWaitTimeHelp", 22);

        /// <summary>
        /// Represents the Storage.waitTime(s) expression.
        /// </summary>
        public static readonly Lexeme StorageWaitTime = CreateEntry("Storage.waitTime(s)", "Storage.waitTime()", "storageWaitTimeHelp", 17);

        /// <summary>
        /// Represents the Storage.averageHoldingTime(s) expression.
        /// </summary>
        public static readonly Lexeme StorageAverageHoldingTime = CreateEntry("Storage.averageHoldingTime(s)", "Storage.averageHoldingTime()", "storageAverageHoldingTimeHelp", 27);

        /// <summary>
        /// Represents the Ref.create(v) expression.
        /// </summary>
        public static readonly Lexeme CreateRef = CreateEntry("Ref.create(v)", "Ref.create()", "createRefHelp", 11);

        /// <summary>
        /// Represents the ref(r) expression.
        /// </summary>
        public static readonly Lexeme RefValue = CreateEntry("ref(r)", "ref()", "refValueHelp", 4);

        /// <summary>
        /// Represents the Ref.changed(r) expression.
        /// </summary>
        public static readonly Lexeme RefChanged = CreateEntry("Ref.changed(v)", "Ref.changed()", "refChangedHelp", 12);

        /// <summary>
        ///  Represents the SamplingStats.emptyInts expression.
        /// </summary>
        public static readonly Lexeme EmptyIntSamplingStats = CreateEntry("SamplingStats.emptyInts", "SamplingStats.emptyInts", "emptyIntSamplingStatsHelp", 23);

        /// <summary>
        ///  Represents the SamplingStats.emptyFloats expression.
        /// </summary>
        public static readonly Lexeme EmptyFloatSamplingStats = CreateEntry("SamplingStats.emptyFloats", "SamplingStats.emptyFloats", "emptyDoubleSamplingStatsHelp", 25);

        /// <summary>
        ///  Represents the TimingStats.emptyInts expression.
        /// </summary>
        public static readonly Lexeme EmptyIntTimingStats = CreateEntry("TimingStats.emptyInts", "TimingStats.emptyInts", "emptyIntTimingStatsHelp", 21);

        /// <summary>
        ///  Represents the TimingStats.emptyFloats expression.
        /// </summary>
        public static readonly Lexeme EmptyFloatTimingStats = CreateEntry("TimingStats.emptyFloats", "TimingStats.emptyFloats", "emptyDoubleTimingStatsHelp", 23);

        /// <summary>
        ///  Represents the SamplingStats.count(st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsCount = CreateEntry("SamplingStats.count(st)", "SamplingStats.count()", "samplingStatsCountHelp", 20);

        /// <summary>
        ///  Represents the SamplingStats.min(st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsMin = CreateEntry("SamplingStats.min(st)", "SamplingStats.min()", "samplingStatsMinHelp", 18);

        /// <summary>
        ///  Represents the SamplingStats.max(st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsMax = CreateEntry("SamplingStats.max(st)", "SamplingStats.max()", "samplingStatsMaxHelp", 18);

        /// <summary>
        ///  Represents the SamplingStats.mean(st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsMean = CreateEntry("SamplingStats.mean(st)", "SamplingStats.mean()", "samplingStatsMeanHelp", 19);

        /// <summary>
        ///  Represents the SamplingStats.mean2(st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsMean2 = CreateEntry("SamplingStats.mean2(st)", "SamplingStats.mean2()", "samplingStatsMean2Help", 20);

        /// <summary>
        ///  Represents the SamplingStats.variance(st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsVariance = CreateEntry("SamplingStats.variance(st)", "SamplingStats.variance()", "samplingStatsVarianceHelp", 23);

        /// <summary>
        ///  Represents the SamplingStats.deviation(st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsDeviation = CreateEntry("SamplingStats.deviation(st)", "SamplingStats.deviation()", "samplingStatsDeviationHelp", 24);

        /// <summary>
        ///  Represents the SamplingStats.add(v, st) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsAdd = CreateEntry("SamplingStats.add(v, st)", "SamplingStats.add(, )", "samplingStatsAddHelp", 18);

        /// <summary>
        ///  Represents the SamplingStats.append(st1, st2) expression.
        /// </summary>
        public static readonly Lexeme SamplingStatsAppend = CreateEntry("SamplingStats.append(st1, st2)", "SamplingStats.append(, )", "samplingStatsAppendHelp", 21);

        /// <summary>
        ///  Represents the TimingStats.count(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsCount = CreateEntry("TimingStats.count(st)", "TimingStats.count()", "timingStatsCountHelp", 18);

        /// <summary>
        ///  Represents the TimingStats.min(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsMin = CreateEntry("TimingStats.min(st)", "TimingStats.min()", "timingStatsMinHelp", 16);

        /// <summary>
        ///  Represents the TimingStats.max(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsMax = CreateEntry("TimingStats.max(st)", "TimingStats.max()", "timingStatsMaxHelp", 16);

        /// <summary>
        ///  Represents the TimingStats.last(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsLast = CreateEntry("TimingStats.last(st)", "TimingStats.last()", "timingStatsLastHelp", 17);

        /// <summary>
        ///  Represents the TimingStats.minTime(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsMinTime = CreateEntry("TimingStats.minTime(st)", "TimingStats.minTime()", "timingStatsMinTimeHelp", 20);

        /// <summary>
        ///  Represents the TimingStats.maxTime(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsMaxTime = CreateEntry("TimingStats.maxTime(st)", "TimingStats.maxTime()", "timingStatsMaxTimeHelp", 20);

        /// <summary>
        ///  Represents the TimingStats.startTime(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsStartTime = CreateEntry("TimingStats.startTime(st)", "TimingStats.startTime()", "timingStatsStartTimeHelp", 22);

        /// <summary>
        ///  Represents the TimingStats.lastTime(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsLastTime = CreateEntry("TimingStats.lastTime(st)", "TimingStats.lastTime()", "timingStatsLastTimeHelp", 21);

        /// <summary>
        ///  Represents the TimingStats.sum(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsSum = CreateEntry("TimingStats.sum(st)", "TimingStats.sum()", "timingStatsSumHelp", 16);

        /// <summary>
        ///  Represents the TimingStats.sum2(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsSum2 = CreateEntry("TimingStats.sum2(st)", "TimingStats.sum2()", "timingStatsSum2Help", 17);

        /// <summary>
        ///  Represents the TimingStats.mean(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsMean = CreateEntry("TimingStats.mean(st)", "TimingStats.mean()", "timingStatsMeanHelp", 17);

        /// <summary>
        ///  Represents the TimingStats.mean2(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsMean2 = CreateEntry("TimingStats.mean2(st)", "TimingStats.mean2()", "timingStatsMean2Help", 18);

        /// <summary>
        ///  Represents the TimingStats.variance(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsVariance = CreateEntry("TimingStats.variance(st)", "TimingStats.variance()", "timingStatsVarianceHelp", 21);

        /// <summary>
        ///  Represents the TimingStats.deviation(st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsDeviation = CreateEntry("TimingStats.deviation(st)", "TimingStats.deviation()", "timingStatsDeviationHelp", 22);

        /// <summary>
        ///  Represents the TimingStats.add(t, v, st) expression.
        /// </summary>
        public static readonly Lexeme TimingStatsAdd = CreateEntry("TimingStats.add(t, v, st)", "TimingStats.add(, , )", "timingStatsAddHelp", 16);

        /// <summary>
        ///  Represents the LinkChain.createFIFO() expression.
        /// </summary>
        public static readonly Lexeme CreateLinkChainFifo = CreateEntry("LinkChain.createFIFO()", "LinkChain.createFIFO()", "createLinkChainFIFOHelp", 22);

        /// <summary>
        ///  Represents the LinkChain.createLIFO() expression.
        /// </summary>
        public static readonly Lexeme CreateLinkChainLifo = CreateEntry("LinkChain.createLIFO()", "LinkChain.createLIFO()", "createLinkChainLIFOHelp", 22);

        /// <summary>
        ///  Represents the LinkChain.createSIRO() expression.
        /// </summary>
        public static readonly Lexeme CreateLinkChainSiro = CreateEntry("LinkChain.createSIRO()", "LinkChain.createSIRO()", "createLinkChainSIROHelp", 22);

        /// <summary>
        ///  Represents the LinkChain.createByPriorities() expression.
        /// </summary>
        public static readonly Lexeme CreateLinkChainByPriorities = CreateEntry("LinkChain.createByPriorities()", "LinkChain.createByPriorities()", "createLinkChainByPrioritiesHelp", 30);

        /// <summary>
        ///  Represents the LinkChain.queueLength(c) expression.
        /// </summary>
        public static readonly Lexeme LinkChainQueueLength = CreateEntry("LinkChain.queueLength(c)", "LinkChain.queueLength()", "linkChainQueueLengthHelp", 22);

        /// <summary>
        ///  Represents the LinkChain.queueLengthStats(c) expression.
        /// </summary>
        public static readonly Lexeme LinkChainQueueLengthStats = CreateEntry("LinkChain.queueLengthStats(c)", "LinkChain.queueLengthStats()", "linkChainQueueLengthStatsHelp", 27);

        /// <summary>
        ///  Represents the LinkChain.totalWaitTime(c) expression.
        /// </summary>
        public static readonly Lexeme LinkChainTotalWaitTime = CreateEntry("LinkChain.totalWaitTime(c)", "LinkChain.totalWaitTime()", "linkChainTotalWaitTimeHelp", 24);

        /// <summary>
        ///  Represents the LinkChain.waitTime(c) expression.
        /// </summary>
        public static readonly Lexeme LinkChainWaitTime = CreateEntry("LinkChain.waitTime(c)", "LinkChain.waitTime()", "linkChainWaitTimeHelp", 19);

        /// <summary>
        ///  Represents the LinkChain.averageResidenceTime(c) expression.
        /// </summary>
        public static readonly Lexeme LinkChainAverageResidenceTime = CreateEntry("LinkChain.averageResidenceTime(c)", "LinkChain.averageResidenceTime()", "linkChainAverageResidenceTimeHelp", 31);

        /// <summary>
        ///  Represents the TransactCounter.create() expression.
        /// </summary>
        public static readonly Lexeme CreateTransactCounter = CreateEntry("TransactCounter.create()", "TransactCounter.create()", "createTransactCounterHelp", 24);

        /// <summary>
        ///  Represents the TransactCounter.totalCount(c) expression.
        /// </summary>
        public static readonly Lexeme TransactCounterTotalCount = CreateEntry("TransactCounter.totalCount(c)", "TransactCounter.totalCount()", "transactCounterTotalCountHelp", 27);

        /// <summary>
        ///  Represents the TransactCounter.count(c) expression.
        /// </summary>
        public static readonly Lexeme TransactCounterCount = CreateEntry("TransactCounter.count(c)", "TransactCounter.count()", "transactCounterCountHelp", 22);

        /// <summary>
        ///  Represents the TransactCounter.rate(c) expression.
        /// </summary>
        public static readonly Lexeme TransactCounterRate = CreateEntry("TransactCounter.rate(c)", "TransactCounter.rate()", "transactCounterRateHelp", 21);

        /// <summary>
        /// Runs after every static field initializer above, because C# runs static field
        /// initializers in textual order before the static constructor body. So each Localize call
        /// below sees a lexeme that is already built.
        /// </summary>
        static Lexemes()
        {
            // Looks up resources named after this type's full name in its own assembly. The help
            // keys passed as the third argument of CreateEntry are looked up here.
            var resources = new ResourceManager(typeof(Lexemes));

            // localize strings that cannot be initialized in compile time
            Localize(StartTime, resources);
            // Every lexeme made by CreateEntry must appear in this list. CreateEntry leaves the
            // lexeme writable and holds a resource key in Display. Without a Localize call here,
            // the lexeme stays mutable and the editor shows the raw key instead of help text.
            // Symbols and operators are not listed because they are sealed at creation and display
            // their own text.
            Localize(StopTime, resources);
            Localize(CurrentTime, resources);
            Localize(TimeStep, resources);
            Localize(RunIndex, resources);
            Localize(RunCount, resources);
            Localize(Infinity, resources);
            Localize(NotANumber, resources);
            // From here on, entries carry a SelectionStart. It is an offset into Insertion, not
            // into Text. For example, abs has Insertion "abs()" and offset 4, so the position is
            // just after "(".
            Localize(Abs, resources);
            Localize(Sqrt, resources);
            Localize(IntegerPart, resources);
            Localize(Round, resources);
            // Two-argument entries such as power use Insertion "power(,)" with offset 6. That puts
            // the position between "(" and ",", at the first argument slot.
            Localize(Power, resources);
            Localize(Modulo, resources);
            Localize(Min, resources);
            Localize(Max, resources);
            Localize(Sum, resources);
            Localize(Product, resources);
            Localize(Mean, resources);
            Localize(Pi, resources);
            Localize(True, resources);
            Localize(False, resources);
            Localize(Sine, resources);
            Localize(Cosine, resources);
            Localize(Tangent, resources);
            Localize(ArcSine, resources);
            Localize(ArcCosine, resources);
            Localize(ArcTangent, resources);
            Localize(ArcTangent2, resources);
            Localize(HyperbolicSine, resources);
            Localize(HyperbolicCosine, resources);
            Localize(HyperbolicTangent, resources);
            Localize(SineWave, resources);
            Localize(CosineWave, resources);
            Localize(Exponential, resources);
            Localize(NaturalLogarithm, resources);
            Localize(Logarithm, resources);
            Localize(RandomUniform, resources);
            Localize(RandomInteger, resources);
            Localize(RandomTriangular, resources);
            Localize(RandomNormal, resources);
            Localize(RandomExponential, resources);
            Localize(RandomErlang, resources);
            Localize(RandomBinomial, resources);
            Localize(RandomPoisson, resources);
            Localize(RandomParameter, resources);
            Localize(RandomIntegerParameter, resources);
            Localize(RandomTriangularParameter, resources);
            Localize(RandomNormalParameter, resources);
            Localize(RandomExponentialParameter, resources);
            Localize(RandomErlangParameter, resources);
            Localize(RandomBinomialParameter, resources);
            Localize(RandomPoissonParameter, resources);
            Localize(UnitStepTime, resources);
            Localize(StepWithHeight, resources);
            Localize(Pulse, resources);
            Localize(PulseRepeated, resources);
            Localize(Ramp, resources);
            // Table uses offset 7 in "table((,), (,))". That is just after "table((", at the first
            // x slot of the first pair.
            Localize(Table, resources);
            // TableLookup shares the offset with Table, so the position lands in the first pair
            // rather than in the trailing "()" argument.
            Localize(TableLookup, resources);
            Localize(ArrayLength, resources);
            Localize(ArrayLengthByDimension, resources);
            Localize(ArrayLowerBound, resources);
            Localize(ArrayLowerBoundByDimension, resources);
            Localize(ArrayUpperBound, resources);
            Localize(ArrayUpperBoundByDimension, resources);
            Localize(ArrayMin, resources);
            Localize(ArrayMax, resources);
            Localize(ArraySum, resources);
            Localize(ArrayProduct, resources);
            Localize(ArrayMean, resources);
            // Conditional inserts "if  then  else " with two spaces between keywords, leaving
            // empty slots. Offset 3 lands after "if ", at the condition slot.
            Localize(Conditional, resources);
            Localize(Discrete, resources);
            // DiscreteConditional uses offset 12. That is after "discrete(if ", at the condition
            // slot.
            Localize(DiscreteConditional, resources);
            Localize(Init, resources);
            Localize(Integral, resources);
            Localize(Forecast, resources);
            Localize(Trend, resources);
            Localize(Smooth, resources);
            Localize(SmoothWithInitial, resources);
            Localize(Smooth3, resources);
            Localize(Smooth3WithInitial, resources);
            Localize(SmoothN, resources);
            Localize(SmoothNWithInitial, resources);
            Localize(Delay, resources);
            Localize(DelayWithInitial, resources);
            Localize(Delay3, resources);
            Localize(Delay3WithInitial, resources);
            Localize(DelayN, resources);
            Localize(DelayNWithInitial, resources);
            Localize(Conveyor, resources);
            Localize(ConveyorWithDelay, resources);
            Localize(ConveyorWithCapacity, resources);
            Localize(ConveyorWithInitialValue, resources);
            Localize(Outflow, resources);
            Localize(Overflow, resources);
            Localize(Leakflow, resources);
            Localize(NetPresentValue, resources);
            Localize(NetPresentValueExpected, resources);
            // The array comprehension entries insert the full template text, placeholders
            // included. Offset 2 lands after "[ ", at the start of "f(".
            Localize(ArrayComprehension1D, resources);
            Localize(ArrayComprehension2D, resources);
            Localize(ArrayComprehensionMD, resources);
            // TransactAttribute inserts "transact." with offset 9, which equals the length of the
            // insertion. The position ends up after the dot, ready for an attribute name.
            Localize(TransactAttribute, resources);
            // Entries with no arguments, such as Stream.empty, use an offset equal to the
            // insertion length, 12 for "Stream.empty". The position therefore falls at the end of
            // the inserted text.
            Localize(EmptyStream, resources);
            Localize(StreamTake, resources);
            Localize(RandomStream, resources);
            Localize(RandomIntegerStream, resources);
            Localize(RandomTriangularStream, resources);
            Localize(RandomNormalStream, resources);
            Localize(RandomExponentialStream, resources);
            Localize(RandomErlangStream, resources);
            Localize(RandomPoissonStream, resources);
            Localize(RandomBinomialStream, resources);
            Localize(EmptySignal, resources);
            Localize(MergeSignal, resources);
            Localize(ExponentialSignal, resources);
            // DoAction inserts "do! " with offset 4, the position after the trailing space.
            Localize(DoAction, resources);
            // ComposeBlock inserts " >>> " with offset 0, so the position is before the operator,
            // at the left operand slot.
            Localize(ComposeBlock, resources);
            // SelectBlock uses offset 16. That is after "Block.select(if ", at the condition slot.
            Localize(SelectBlock, resources);
            Localize(PreemptBlock, resources);
            // Both preempt variants with named arguments keep offset 14, after "Block.preempt(".
            // The position is at the first unnamed argument, not at priorityMode.
            Localize(PreemptBlockWithFlags, resources);
            Localize(PreemptBlockViaTransfer, resources);
            // AssignBlock uses offset 22, after "Block.assign(transact.", where the attribute name
            // goes.
            Localize(AssignBlock, resources);
            // AssignReferenceBlock uses offset 17, after "Block.assign(ref(", inside the inner
            // parentheses.
            Localize(AssignReferenceBlock, resources);
            Localize(AwaitBlock, resources);
            // AwaitAssignBlock uses offset 21, after "Block.await(transact.".
            Localize(AwaitAssignBlock, resources);
            Localize(TerminateBlock, resources);
            Localize(IdentityBlock, resources);
            Localize(RunBlock, resources);
            Localize(RunByStreamBlock, resources);
            Localize(RunBySignalBlock, resources);
            Localize(TransferBlock, resources);
            Localize(AdvanceBlock, resources);
            Localize(PriorityBlock, resources);
            Localize(QueueBlock, resources);
            Localize(QueueByIncrementBlock, resources);
            Localize(DepartBlock, resources);
            Localize(DepartByDecrementBlock, resources);
            Localize(SeizeBlock, resources);
            Localize(ReleaseBlock, resources);
            Localize(ReturnBlock, resources);
            Localize(EnterBlock, resources);
            Localize(EnterByDecrementBlock, resources);
            Localize(LeaveBlock, resources);
            Localize(LeaveByIncrementBlock, resources);
            Localize(SplitBlock, resources);
            Localize(AssembleBlock, resources);
            Localize(GatherBlock, resources);
            Localize(MatchChainBlock, resources);
            Localize(LinkBlock, resources);
            Localize(LinkByPriorityBlock, resources);
            // The unlink variants use offset 13, after "Block.unlink(". The position is at the
            // chain argument, before "transfer(".
            Localize(UnlinkBlock, resources);
            Localize(UnlinkByPredicateBlock, resources);
            Localize(UnlinkNBlock, resources);
            Localize(CountBlock, resources);
            Localize(GeneratorBlockByStream, resources);
            Localize(GeneratorBlockBySignal, resources);
            Localize(CreateMatchChain, resources);
            Localize(CreateQueue, resources);
            Localize(QueueContent, resources);
            Localize(QueueContentStats, resources);
            Localize(QueueEnqueueCount, resources);
            // Long names need matching offsets. QueueZeroEntryEnqueueCount uses 28, the length of
            // "Queue.zeroEntryEnqueueCount(". If a name is renamed, its offset must change with
            // it.
            Localize(QueueZeroEntryEnqueueCount, resources);
            Localize(QueueWaitTime, resources);
            Localize(QueueNonZeroEntryWaitTime, resources);
            Localize(CreateFacility, resources);
            Localize(FacilityIsInterrupted, resources);
            Localize(FacilityCount, resources);
            Localize(FacilityCountStats, resources);
            Localize(FacilityCaptureCount, resources);
            Localize(FacilityUtilisationCount, resources);
            Localize(FacilityUtilisationCountStats, resources);
            Localize(FacilityQueueLength, resources);
            Localize(FacilityQueueLengthStats, resources);
            Localize(FacilityTotalWaitTime, resources);
            Localize(FacilityWaitTime, resources);
            Localize(FacilityTotalHoldingTime, resources);
            Localize(FacilityHoldingTime, resources);
            Localize(CreateStorage, resources);
            Localize(StorageCapacity, resources);
            Localize(StorageContent, resources);
            Localize(StorageContentStats, resources);
            Localize(StorageUseCount, resources);
            Localize(StorageUsedContent, resources);
            Localize(StorageContentUtilisation, resources);
            Localize(StorageContentUtilisationStats, resources);
            Localize(StorageQueueLength, resources);
            Localize(StorageQueueLengthStats, resources);
            Localize(StorageTotalWaitTime, resources);
            Localize(StorageWaitTime, resources);
            Localize(StorageAverageHoldingTime, resources);
            Localize(CreateRef, resources);
            Localize(RefValue, resources);
            Localize(RefChanged, resources);
            // The empty stats entries take no arguments. Each offset equals its insertion length,
            // for example 23 for "SamplingStats.emptyInts".
            Localize(EmptyIntSamplingStats, resources);
            Localize(EmptyFloatSamplingStats, resources);
            Localize(EmptyIntTimingStats, resources);
            Localize(EmptyFloatTimingStats, resources);
            Localize(SamplingStatsCount, resources);
            Localize(SamplingStatsMin, resources);
            Localize(SamplingStatsMax, resources);
            Localize(SamplingStatsMean, resources);
            Localize(SamplingStatsMean2, resources);
            Localize(SamplingStatsVariance, resources);
            Localize(SamplingStatsDeviation, resources);
            Localize(SamplingStatsAdd, resources);
            Localize(SamplingStatsAppend, resources);
            Localize(TimingStatsCount, resources);
            Localize(TimingStatsMin, resources);
            Localize(TimingStatsMax, resources);
            Localize(TimingStatsLast, resources);
            Localize(TimingStatsMinTime, resources);
            Localize(TimingStatsMaxTime, resources);
            Localize(TimingStatsStartTime, resources);
            Localize(TimingStatsLastTime, resources);
            Localize(TimingStatsSum, resources);
            Localize(TimingStatsSum2, resources);
            Localize(TimingStatsMean, resources);
            Localize(TimingStatsMean2, resources);
            Localize(TimingStatsVariance, resources);
            Localize(TimingStatsDeviation, resources);
            Localize(TimingStatsAdd, resources);
            // The LinkChain create entries also place the position at the end, after "()": offset
            // 22 for "LinkChain.createFIFO()".
            Localize(CreateLinkChainFifo, resources);
            Localize(CreateLinkChainLifo, resources);
            Localize(CreateLinkChainSiro, resources);
            Localize(CreateLinkChainByPriorities, resources);
            Localize(LinkChainQueueLength, resources);
            Localize(LinkChainQueueLengthStats, resources);
            Localize(LinkChainTotalWaitTime, resources);
            Localize(LinkChainWaitTime, resources);
            Localize(LinkChainAverageResidenceTime, resources);
            Localize(CreateTransactCounter, resources);
            Localize(TransactCounterTotalCount, resources);
            Localize(TransactCounterCount, resources);
            Localize(TransactCounterRate, resources);
        }

        /// <summary>
        /// Builds a lexeme for a single literal character or short token. It is inserted and
        /// displayed as typed, with no help key and no caret offset. The lexeme is sealed at once,
        /// so the static constructor does not need to process it.
        /// </summary>
        private static Lexeme CreateSymbol(string text)
        {
            // Text, Insertion and Display are all the same string. There is no help text to
            // localize for a symbol.
            var t = new Lexeme();
            t.Text = text;
            t.Insertion = text;
            t.Display = text;
            // Sealing here is what keeps symbols out of the static constructor's list. Moving this
            // call elsewhere would leave them writable.
            t.MakeReadOnly();
            return t;
        }

        /// <summary>
        /// Builds a lexeme like CreateSymbol but also sets PadInsertion. This is used for word and
        /// comparison operators such as "and" and "&lt;=". The punctuation symbols never set this
        /// flag.
        /// </summary>
        private static Lexeme CreateOperator(string text)
        {
            var t = new Lexeme();
            t.Text = text;
            t.Insertion = text;
            t.Display = text;
            // This is the only difference from CreateSymbol. Operator lexemes get the padding
            // flag; bare digits and brackets do not.
            t.PadInsertion = true;
            t.MakeReadOnly();
            return t;
        }

        /// <summary>
        /// Overload for entries with no caret offset. It passes -1 as SelectionStart, which is used
        /// by the built-in variables such as time and pi.
        /// </summary>
        private static Lexeme CreateEntry(string text, string insertion, string display)
        {
            // The -1 here stands for "no offset given". Every entry with arguments uses the
            // four-argument overload with a non-negative offset instead.
            return CreateEntry(text, insertion, display, -1);
        }

        /// <summary>
        /// Builds a help entry. The display argument is a resource key, not final text; Localize
        /// later swaps it for the looked-up string. selectionStart is an offset into insertion, or
        /// -1 when none is given.
        /// </summary>
        private static Lexeme CreateEntry(string text, string insertion, string display, int selectionStart)
        {
            // The lexeme is deliberately left writable on return. Display must still be replaced
            // by Localize in the static constructor, and sealing here would block that write.
            var t = new Lexeme();
            t.Text = text;
            t.Insertion = insertion;
            // Holds the resource key, such as "absHelp", until Localize runs.
            t.Display = display;
            t.SelectionStart = selectionStart;
            // All entries get the padding flag, the same as operators.
            t.PadInsertion = true;
            return t;
        }

        /// <summary>
        /// Replaces the resource key in Display with the localized string, then seals the lexeme.
        /// It must run only once per lexeme: after sealing, Display can no longer be changed, and a
        /// second lookup would use the translated text as a key.
        /// </summary>
        private static void Localize(Lexeme t, ResourceManager manager)
        {
            // ResourceManager.GetString returns null when no resource has the key. A missing or
            // misspelt help key therefore leaves Display null rather than throwing. Lookup uses
            // the current UI culture at the time the static constructor runs, so the help text
            // does not follow later culture changes.
            t.Display = manager.GetString(t.Display); 
            // Sealing comes after the write to Display. Reversing these two lines would attempt to
            // set a property on a read-only lexeme.
            t.MakeReadOnly();
        }

        #endregion // Static Lexemes

    }

}
