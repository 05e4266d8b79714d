using System;
using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The port layer of a node.
	/// </summary>
	public class PortLayer
	{
	}

	/// <summary>
	/// The connector layer of a node.
	/// </summary>
	public class ConnectorLayer
	{
	}

	/// <summary>
	/// The text layer of a node: its text, drawn in the upper section, and the reference it
	/// names, drawn below; each line takes the line height.
	/// </summary>
	public class TextLayer : ShapeRendering.ElementDataModel
	{
		public const int LineHeight = 14;

		private string text;
		private string reference;
		private ValueHandler valueChanged;
		private ValueHandler valueInvalidated;

		public string GetText()
		{
			return text;
		}

		public void SetText(string value)
		{
			if (text != value)
			{
				text = value;
				valueChanged?.Invoke(this, LabelKind.Definition);
			}
		}

		public string GetReference()
		{
			return reference;
		}

		/// <summary>
		/// Sets the name of the referenced element; the values that depend on it are invalid.
		/// </summary>
		public void SetReference(string value)
		{
			if (reference != value)
			{
				reference = value;
				valueInvalidated?.Invoke(this, LabelKind.Instance);
			}
		}

		public override void AddValueChanged(ValueHandler handler)
		{
			valueChanged += handler;
		}

		public override void RemoveValueChanged(ValueHandler handler)
		{
			valueChanged -= handler;
		}

		public override void AddValueInvalidated(ValueHandler handler)
		{
			valueInvalidated += handler;
		}

		public override void RemoveValueInvalidated(ValueHandler handler)
		{
			valueInvalidated -= handler;
		}

		public override ShapeRendering.ViewState CreateState()
		{
			ShapeRendering.ViewState state = new ShapeRendering.ViewState();
			state.SetValue("text", text);
			state.SetValue("reference", reference);
			state.GetChangeLog().Clear();
			return state;
		}

		public override int UpdateElementRequiredDrawingUpperSection()
		{
			return LineCount(text) * LineHeight;
		}

		public override int UpdateElementRequiredReferenceDrawingHeight()
		{
			return LineCount(reference) * LineHeight;
		}

		private static int LineCount(string value)
		{
			return string.IsNullOrEmpty(value) ? 0 : value.Split('\n').Length;
		}
	}

	/// <summary>
	/// The anchor layer of a node.
	/// </summary>
	public class AnchorLayer
	{
	}

	/// <summary>
	/// The value layer of a node.
	/// </summary>
	public class ValueLayer
	{
	}

	/// <summary>
	/// The sequence layer of a node.
	/// </summary>
	public class Sequence
	{
	}

	/// <summary>
	/// The description layer of a node: its text, reported before and after each change.
	/// </summary>
	public class DescriptionLayer
	{
		private string text;
		private NodeHandler changing;
		private NodeHandler changed;

		public string GetText()
		{
			return text;
		}

		public void SetText(string value)
		{
			if (text != value)
			{
				if (changing != null)
				{
					changing(this, FlowKind.Default);
				}
				text = value;
				if (changed != null)
				{
					changed(this, FlowKind.Default);
				}
			}
		}

		public void AddChanging(NodeHandler handler)
		{
			changing += handler;
		}

		public void RemoveChanging(NodeHandler handler)
		{
			changing -= handler;
		}

		public void AddChanged(NodeHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(NodeHandler handler)
		{
			changed -= handler;
		}

		/// <summary>
		/// Gets the text, as GetText.
		/// </summary>
		public string i()
		{
			return GetText();
		}

		/// <summary>
		/// Sets the text, as SetText.
		/// </summary>
		public void B(string value)
		{
			SetText(value);
		}

		public void A(NodeHandler handler)
		{
			AddChanging(handler);
		}

		public void a(NodeHandler handler)
		{
			RemoveChanging(handler);
		}

		public void B(NodeHandler handler)
		{
			AddChanged(handler);
		}

		public void b(NodeHandler handler)
		{
			RemoveChanged(handler);
		}
	}
}
