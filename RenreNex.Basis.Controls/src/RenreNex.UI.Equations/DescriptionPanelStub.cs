/*
 * Fills a PanelBase with a single stretched label showing a localized message; the panel holds no
 * other state or behavior.
 */
using System.Resources;

using Avalonia.Controls;
using Avalonia.Layout;

using App;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// Shown when no variable is selected.
	/// </summary>
	public class DescriptionPanelStub: PanelBase
	{
		/// <summary>
		/// Read once per type from the resources tied to DescriptionPanelStub and shared by all
		/// instances.
		/// </summary>
		private static string noSelectedVariableText = 
			new ResourceManager(typeof(DescriptionPanelStub)).GetString("noSelectedVariableText");

		/// <summary>
		/// Constructor.
		/// </summary>
		public DescriptionPanelStub()
		{
			Label label = new Label();
			label.HorizontalAlignment = HorizontalAlignment.Stretch;
			label.VerticalAlignment = VerticalAlignment.Stretch;
			label.Content = noSelectedVariableText;
			Content = label;
		}
	}
}
