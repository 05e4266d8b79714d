using Avalonia.Controls;

namespace App
{
	/// <summary>
	/// A panel of an editor.
	/// </summary>
	public abstract class PanelBase : UserControl
	{
	}
}
