namespace App.Expressions
{
	/// <summary>
	/// The code of a value of the unit type.
	/// </summary>
	public interface ExpressionEmitter : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types);
	}
}
