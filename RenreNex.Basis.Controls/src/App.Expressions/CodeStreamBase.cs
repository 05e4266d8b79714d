namespace App.Expressions
{
	/// <summary>
	/// The code of a stream value.
	/// </summary>
	public interface CodeStreamBase : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression GetInitExpression(global::ModelGraph.SimulationCodeTypes types);

		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types) => GetInitExpression(types);
	}
}
