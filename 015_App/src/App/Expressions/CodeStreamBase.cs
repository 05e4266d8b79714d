namespace App.Expressions
{
	/// <summary>
	/// The code of a stream value.
	/// </summary>
	public interface CodeStreamBase : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression GetInitExpression(global::Core2.SimulationCodeTypes types);

		System.CodeDom.CodeExpression Render(global::Core2.SimulationCodeTypes types) => GetInitExpression(types);
	}
}
