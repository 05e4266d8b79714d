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
	/// The text layer of a node.
	/// </summary>
	public class TextLayer
	{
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
	}
}
