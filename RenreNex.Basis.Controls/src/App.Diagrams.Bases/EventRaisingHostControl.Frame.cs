using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace App.Diagrams.Bases
{
	public abstract partial class EventRaisingHostControl
	{
		private bool shouldRedraw;
		private bool isLocked;
		private bool isInteractive = true;
		private bool isFocusable = true;
		private bool hasTopCaption;
		private bool hasBottomCaption;

		/// <summary>
		/// Whether a caption is drawn above the hosted content.
		/// </summary>
		protected bool HasTopCaption
		{
			get { return hasTopCaption; }
			set { hasTopCaption = value; }
		}

		/// <summary>
		/// Whether a caption is drawn below the hosted content.
		/// </summary>
		protected bool HasBottomCaption
		{
			get { return hasBottomCaption; }
			set { hasBottomCaption = value; }
		}

		public void SetLocked(bool value)
		{
			isLocked = value;
		}

		protected partial class EventRaisingHostRenderer
		{
			private partial class EventRaisingHostAttachment
			{
				/// <summary>
				/// The frame of the host.
				/// </summary>
				private static Control CreateFirstShape(EventRaisingHostControl j)
				{
					return Band(j, j.GetPosition(), j.GetMaximum(), null);
				}

				/// <summary>
				/// The band of the top caption, when the host has one.
				/// </summary>
				private static Control CreateSecondShape(EventRaisingHostControl j)
				{
					return j.HasTopCaption ? Band(j, j.GetPosition(), j.GetPosition() + j.VerticalMargin, Brushes.LightGray) : null;
				}

				/// <summary>
				/// The band of the bottom caption, when the host has one.
				/// </summary>
				private static Control CreateThirdShape(EventRaisingHostControl j)
				{
					return j.HasBottomCaption ? Band(j, j.GetMaximum() - j.VerticalMargin, j.GetMaximum(), Brushes.LightGray) : null;
				}

				/// <summary>
				/// The mark of a locked host: its frame drawn dashed.
				/// </summary>
				private static Control CreateFourthShape(EventRaisingHostControl j)
				{
					if (!j.IsLocked())
					{
						return null;
					}
					Rectangle mark = (Rectangle)Band(j, j.GetPosition(), j.GetMaximum(), null);
					mark.StrokeDashArray = new Avalonia.Collections.AvaloniaList<double> { 2, 2 };
					return mark;
				}

				private static Control Band(EventRaisingHostControl j, double top, double bottom, IBrush fill)
				{
					Rectangle band = new Rectangle
					{
						Width = j.GetLength(),
						Height = System.Math.Max(0, bottom - top),
						Stroke = Brushes.Black,
						Fill = fill
					};
					Canvas.SetLeft(band, j.GetStart());
					Canvas.SetTop(band, top);
					return band;
				}
			}
		}
	}
}
