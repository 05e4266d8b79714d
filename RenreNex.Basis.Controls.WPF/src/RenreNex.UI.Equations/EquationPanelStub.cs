/*
 * Fills an ItemViewer with a single stretched label whose text comes from the type's resources and
 * is loaded once in the static constructor.
 */
#pragma warning disable 0105
using System.Data;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using App.Tree;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// Represents a panel stub
	/// </summary>
	public class EquationPanelStub : ItemViewer
	{
		static string noSelectedVariableText;
		
		static EquationPanelStub()
		{
			// The resources are looked up by this type, and the one string is cached for every
			// instance.
			var resources = new ResourceManager(typeof(EquationPanelStub));
			noSelectedVariableText = resources.GetString("noSelectedVariableText");
		}
		
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public EquationPanelStub()
		{
			Label label = new Label();
			label.HorizontalAlignment = HorizontalAlignment.Stretch;
			label.VerticalAlignment = VerticalAlignment.Stretch;
			label.Content = noSelectedVariableText;
			this.Content = label;
		}
	}
}
#pragma warning restore 0105
