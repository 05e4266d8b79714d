namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Checks the model of the project before a run: it has errors while the project holds no
	/// model source, or one whose code cannot be generated.
	/// </summary>
	public class ModelValidator
	{
		private readonly SimulationRun run;

		public ModelValidator(SimulationRun run)
		{
			this.run = run;
		}

		public bool HasErrors
		{
			get
			{
				return run.CurrentDocument == null || !run.CurrentDocument.IsResolved;
			}
		}
	}
}
