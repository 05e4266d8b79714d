using App;
using Avalonia.Media;
using Diagrams.Styles;
using Panels;

namespace RenreNex.UI.Models
{
	/// <summary>
	/// The item of a simulation variable: its name item, then its description and its error
	/// message, each in its own color.
	/// </summary>
	public class VariableModelNode : ItemsPanel
	{
		/// <summary>
		/// The simulation variable.
		/// </summary>
		protected readonly object Variable;

		private readonly PanelItem nameItem;
		private readonly TextLabel descriptionItem = new TextLabel();
		private readonly TextLabel errorMessageItem = new TextLabel();

		public VariableModelNode(object variable, PanelItem nameItem) : base(3)
		{
			Variable = variable;
			this.nameItem = nameItem;
			nameItem.SetForeground(Brushes.Black);
			descriptionItem.SetForeground(Brushes.Orange);
			errorMessageItem.SetForeground(Brushes.Red);
			Items().Add3(nameItem);
			Items().Add3(descriptionItem);
			Items().Add3(errorMessageItem);
		}

		public object GetVariable()
		{
			return Variable;
		}

		public void SetDescription(string text)
		{
			descriptionItem.SetText(text);
		}
	}
}
