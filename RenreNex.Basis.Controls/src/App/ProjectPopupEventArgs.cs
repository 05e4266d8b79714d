/*
 * Event data that carries the action taking a ProjectPopup, exactly as given to the constructor.
 */
using System;

using RenreNex.UI.Projects;

namespace App
{
	public class ProjectPopupEventArgs : EventArgs
	{
		public ProjectPopupEventArgs(Action<ProjectPopup> popupAction)
		{
			this.popupAction = popupAction;
		}

		public Action<ProjectPopup> PopupAction
		{
			get
			{
				return popupAction;
			}
		}

		private Action<ProjectPopup> popupAction;
	}
}
