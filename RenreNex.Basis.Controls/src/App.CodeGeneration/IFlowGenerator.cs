using ModelGraph;

namespace App.CodeGeneration
{
	/// <summary>
	/// The code form of a conveyor, which gives the code forms of its flows.
	/// </summary>
	public interface IFlowGenerator : global::Core.ICodeGenerator
	{
		global::Core.ICodeGenerator CreateOutflow(SimulationCodeTypes types);

		global::Core.ICodeGenerator CreateOverflow(SimulationCodeTypes types);

		global::Core.ICodeGenerator CreateLeakFlow(SimulationCodeTypes types);

		global::Core.ICodeGenerator CreateMaxInflow(SimulationCodeTypes types);
	}
}
