namespace App.Expressions
{
	/// <summary>
	/// The code of a value of a reference kind.
	/// </summary>
	public interface ExpressionRenderer : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
}
