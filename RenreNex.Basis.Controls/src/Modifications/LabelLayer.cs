using System;
using App.Selection;
using Model;

namespace Modifications
{
	/// <summary>
	/// The label layer of a node: the label element with its font, whose changes are reported to
	/// the node by kind.
	/// </summary>
	public class LabelLayer : Flows.LabelElement
	{
		private FontDescriptor font = new FontDescriptor("Arial", 10f);
		private RecordHandler changed;

		public LabelLayer()
		{
			AddMeasuredHandler(new FocusHandler(OnElementChanged));
		}

		public void AddChangedHandler(RecordHandler handler)
		{
			changed += handler;
		}

		public void RemoveChangedHandler(RecordHandler handler)
		{
			changed -= handler;
		}

		public string Text
		{
			get { return GetText(); }
			set { SetText(value); }
		}

		/// <summary>
		/// Whether the label has any text.
		/// </summary>
		public bool HasLines
		{
			get { return GetLineCount() > 0; }
		}

		public int LineCount
		{
			get { return GetLineCount(); }
		}

		public FontDescriptor Font
		{
			get { return font; }
			set
			{
				if (font != value)
				{
					font = value;
					OnChanged(EdgeKind.Font);
				}
			}
		}

		/// <summary>
		/// Reports a change of the layer to its node.
		/// </summary>
		public void OnChanged(EdgeKind kind)
		{
			if (changed != null)
			{
				changed(this, kind);
			}
		}

		private void OnElementChanged(Flows.LabelElement label, Sizing member)
		{
			OnChanged(member == Sizing.A ? EdgeKind.Text : EdgeKind.Default);
		}
	}
}
