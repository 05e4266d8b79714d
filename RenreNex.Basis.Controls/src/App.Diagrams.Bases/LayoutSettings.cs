using App.Selection;
using Modifications;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// Where the label of an element is placed within its box.
	/// </summary>
	public enum UIAlignment
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	/// <summary>
	/// The settings of the label of an element: its layer and its alignment. A change of the
	/// alignment is the first kind of change, a change of the layer the second.
	/// </summary>
	public class LayoutSettings
	{
		private readonly LabelLayer label;
		private UIAlignment alignment = UIAlignment.Center;

		public LayoutSettings(LabelLayer label)
		{
			this.label = label;
			label.AddChangedHandler(new RecordHandler(OnLabelChanged));
		}

		public event RecordHandler FirstStateChanged;

		public event RecordHandler SecondStateChanged;

		public LabelLayer Label
		{
			get { return label; }
		}

		public UIAlignment Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				if (alignment != value)
				{
					alignment = value;
					FirstStateChanged?.Invoke(label, EdgeKind.Default);
				}
			}
		}

		private void OnLabelChanged(LabelLayer sender, EdgeKind kind)
		{
			SecondStateChanged?.Invoke(sender, kind);
		}
	}

	/// <summary>
	/// An element with a label.
	/// </summary>
	public interface ILabelInterface
	{
		LayoutSettings GetLayoutSettings();
	}

	/// <summary>
	/// An element that draws data.
	/// </summary>
	public interface IDataElement
	{
	}
}
