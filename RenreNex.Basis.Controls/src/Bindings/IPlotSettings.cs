namespace Bindings
{
	/// <summary>
	/// The settings of a plot: its kind, title, data step, marks and grid.
	/// </summary>
	public interface IPlotSettings
	{
		Units GetKind();

		void SetKind(Units value);

		string GetTitle();

		void SetTitle(string value);

		short GetDataStep();

		void SetDataStep(short value);

		bool GetShowMarks();

		void SetShowMarks(bool value);

		bool GetShowGrid();

		void SetShowGrid(bool value);
	}
}
