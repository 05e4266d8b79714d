using System;
using System.Collections;

using RenreNex.UI.Projects;
using RenreNex.UI.Names;

namespace App.Tree
{
	public partial class Container
	{
		private OwnerBridge bridge;

		/// <summary>
		/// It joins the container to the items it keeps for its owner.
		/// </summary>
		private sealed class OwnerBridge
		{
			private readonly Container owner;
			private readonly ItemSet items;

			public OwnerBridge(Container owner)
			{
				this.owner = owner;
				items = new ItemSet();
			}

			/// <summary>
			/// Returns the items kept.
			/// </summary>
			public ItemSet A()
			{
				return items;
			}
		}

		/// <summary>
		/// The items kept, in the order they were added.
		/// </summary>
		private sealed class ItemSet
		{
			private readonly ArrayList items = new ArrayList();

			/// <summary>
			/// Adds the items.
			/// </summary>
			public void A(ICollection values)
			{
				foreach (object value in values)
				{
					items.Add(value);
				}
			}

			/// <summary>
			/// Removes the items.
			/// </summary>
			public void a(ICollection values)
			{
				foreach (object value in values)
				{
					items.Remove(value);
				}
			}
		}

		protected partial class NamePopupLauncher
		{
			public NamePopupLauncher(ProjectForm project)
			{
				this.project = project;
			}

			/// <summary>
			/// Gives the project the name entered.
			/// </summary>
			protected virtual void ApplyName(string name)
			{
				project.Runtime.SetText(name);
			}

			private sealed partial class LauncherState
			{
				/// <summary>
				/// Puts the name editor into the popup, answered by its OK and Cancel.
				/// </summary>
				public void FillPopup(ProjectPopup popup)
				{
					PopupResultState result = new PopupResultState();
					result.popup = popup;
					result.launchState = this;
					nameEditor.SetAnswer(launcher.project.Runtime.GetText());
					nameEditor.AddAccepted(new EventHandler(result.OnConfirm));
					nameEditor.AddCancelled(new EventHandler(result.OnCancel));
					popup.Content = nameEditor;
				}

				/// <summary>
				/// Called once the popup is done with.
				/// </summary>
				public void FinishPopup()
				{
					nameEditor = null;
				}
			}
		}
	}
}
