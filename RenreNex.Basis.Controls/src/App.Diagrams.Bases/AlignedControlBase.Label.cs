using Avalonia.Controls;

namespace App.Diagrams.Bases
{
	public abstract partial class AlignedControlBase
	{
		protected partial class AlignedControlBehavior
		{
			private partial class AlignedControlAttachment
			{
				/// <summary>
				/// The label of the element, aligned in its box; none while the text is hidden.
				/// </summary>
				private static Control CreateElement(AlignedControlBase l)
				{
					if (!l.IsTextVisible)
					{
						return null;
					}
					TextBlock text = new TextBlock
					{
						Text = l.LabelText.Text,
						Width = l.GetLength(),
						Height = ((global::Adapters.ValueSource)l).GetValue(),
						HorizontalAlignment = l.GetHorizontalAlignment(),
						VerticalAlignment = l.GetVerticalAlignment(),
						TextAlignment = l.GetTextAlignment()
					};
					Canvas.SetLeft(text, l.GetStart());
					Canvas.SetTop(text, l.GetPosition());
					return text;
				}
			}
		}
	}
}
