/*
 * Declares one code-generator contract per operator, each turning that operator into a CodeDom
 * expression for the given simulation code types. Most expose a single Render method. Some add
 * variants, such as RenderAlt and the flagged and inverted forms of comparison, and some use
 * numbered names (Render2 to Render5), so callers must use the exact name each interface declares.
 * IIndexOperator takes IRoundOperator operands, and BooleanConstantTerm's nested node implements
 * IRoundOperator by building Render5 and RenderNegated on top of RenderAlt.
 */
using System.CodeDom;

namespace CacheMetricExpressions
{
	public interface IAddOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface ISubtractOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IMultiplyOperator : global::Core.ICodeGenerator
	{
		/// <summary>
		/// The method name here is Render4, not Render, so generic code calling Render does not
		/// reach it.
		/// </summary>
		System.CodeDom.CodeExpression Render4(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IDivideOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
		/// <summary>
		/// Second rendering alongside Render; which form applies is left to the caller.
		/// </summary>
		System.CodeDom.CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IModuloOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface INegateOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface INotOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IComparisonOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
		/// <summary>
		/// The flag is only forwarded to the implementer, and the inverted forms are separate
		/// methods that the implementer renders itself.
		/// </summary>
		System.CodeDom.CodeExpression RenderFlagged(global::ModelGraph.SimulationCodeTypes types, bool flag);
		System.CodeDom.CodeExpression RenderInverted(global::ModelGraph.SimulationCodeTypes types);
		System.CodeDom.CodeExpression RenderFlaggedInverted(global::ModelGraph.SimulationCodeTypes types, bool flag);
	}
	public interface IPowerOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IMinOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IMaxOperator : global::Core.ICodeGenerator
	{
		/// <summary>
		/// Named Render2 rather than Render, unlike IMinOperator.
		/// </summary>
		System.CodeDom.CodeExpression Render2(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IAbsOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IIndexOperator : global::Core.ICodeGenerator
	{
		/// <summary>
		/// The only contract here that receives operands, passed as IRoundOperator generators, so
		/// each operand can be rendered through Render5, RenderNegated or RenderAlt.
		/// </summary>
		System.CodeDom.CodeExpression RenderArgs(global::ModelGraph.SimulationCodeTypes types, global::CacheMetricExpressions.IRoundOperator[] operands);
	}
	public interface ISqrtOperator : global::Core.ICodeGenerator
	{
		/// <summary>
		/// Named Render3 rather than Render.
		/// </summary>
		System.CodeDom.CodeExpression Render3(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface ILogOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface ICeilOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IFloorOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
		System.CodeDom.CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes types);
	}
	public interface IRoundOperator : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render5(global::ModelGraph.SimulationCodeTypes types);
		System.CodeDom.CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes types);
		System.CodeDom.CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes types);
	}
}
