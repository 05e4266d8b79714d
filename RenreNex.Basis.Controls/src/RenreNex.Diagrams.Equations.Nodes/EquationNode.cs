namespace RenreNex.Diagrams.Equations.Nodes
{
	/// <summary>
	/// The equation node of a variable placed on a page.
	/// </summary>
	public class EquationNode : ComputationalNode
	{
		public EquationNode () : base ("RenreNex.Equation")
		{
		}
	}
}
