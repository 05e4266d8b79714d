/*
 * Fills an ItemViewer with a label showing a no-selection message that is read from resources once
 * for the type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Resources;
using App.Tree;

namespace RenreNex.UI.Equations
{
    /// <summary>Represents a stub for the description panel. 
    /// </summary>
    public class DescriptionPanelStub : ItemViewer
    {
        private static string noSelectedVariableText = null;

        /// <summary>
        /// Runs once, before the first instance is built, so every constructor below reads the
        /// already-loaded text.
        /// </summary>
        static DescriptionPanelStub()
        {
            ResourceManager resourceManager = new ResourceManager(typeof(DescriptionPanelStub));
            noSelectedVariableText = resourceManager.GetString("noSelectedVariableText");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:RenreNex.UI.Equations.DescriptionPanelStub" /> class.
        /// </summary>
        public DescriptionPanelStub()
        {
            Label text = new Label();
            // Stretching both ways lets the label fill the whole viewer area.
            text.HorizontalAlignment = HorizontalAlignment.Stretch;
            text.VerticalAlignment = VerticalAlignment.Stretch;
            text.Content = noSelectedVariableText;
            this.Content = text;
        }
    }
}
