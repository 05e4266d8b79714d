using System;
using Avalonia.Controls;

using App.Selection;
using RenreNex.UI.Projects;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// The editor of the equation of the element selected on the current page. Without a selected
	/// variable it says so.
	/// </summary>
	public class EquationEditor : DiagramEditor
	{
		protected override string GetTitle(object element)
		{
			NodeDescriptor descriptor = element as NodeDescriptor;
			return descriptor == null ? "" : descriptor.GetName();
		}

		protected override Control CreateContent(object element)
		{
			if (element == null)
			{
				return new DescriptionPanelStub();
			}
			TextBlock text = new TextBlock();
			text.Text = element.ToString();
			return text;
		}
	}
}
