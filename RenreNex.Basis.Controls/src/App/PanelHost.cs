namespace App
{
	/// <summary>
	/// The control that hosts a tree of panel items and draws them.
	/// </summary>
	public interface PanelHost
	{
		/// <summary>
		/// Makes the item the selected one of the host.
		/// </summary>
		void SelectItem(PanelItem item);

		/// <summary>
		/// Holds the redrawing back until the matching EndUpdate.
		/// </summary>
		void BeginUpdate();

		/// <summary>
		/// Ends an update started with BeginUpdate.
		/// </summary>
		void EndUpdate();

		/// <summary>
		/// Asks the host to draw its items again.
		/// </summary>
		void ScheduleRedraw();
	}
}
