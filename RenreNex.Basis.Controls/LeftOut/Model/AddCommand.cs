using System.Xml.Serialization;

using App.Layout;
using Factories;

namespace Model
{
	/// <summary>
	/// It represents an undoable change of the key text.
	/// </summary>
	public partial class AddCommand : UndoableCommand
	{
		/// <summary>
		/// Initializes a new instance with the previous key string.
		/// </summary>
		public AddCommand(string key, ProjectRuntime item)
		{
			// This constructor records only the previous key. The new text stays unset until a
			// later record is merged in through B(ChangeRecord).
			cbg = item;
			m_key = key;
			m_keyNotNull = true;
		}

		/// <summary>
		/// Initializes a new instance with the new text.
		/// </summary>
		public AddCommand(ProjectRuntime item, string text)
		{
			cbg = item;
			Text = text;
			m_textNotNull = true;
		}

		private string m_key;
		private string Text;
		private bool m_keyNotNull;
		private bool m_textNotNull;

		/// <summary>
		/// Restores the previous key.
		/// </summary>
		public override void B()
		{
			base.B();

			if (m_keyNotNull)
			{
				// The call to c is wrapped between j and K. Keep the three calls together and in
				// this order.
				cbg.j();
				cbg.c(m_key);
				cbg.K();
			}
		}

		/// <summary>
		/// Applies the new text.
		/// </summary>
		public override void b()
		{
			base.b();

			if (m_textNotNull)
			{
				cbg.j();
				cbg.c(Text);
				cbg.K();
			}
		}

		/// <summary>
		/// Returns whether the specified record can be merged into this one.
		/// </summary>
		public override bool A(ChangeRecord record)
		{
			// Merging is allowed only while this record holds no new text yet and both records
			// target the same cbg. A record made from the previous key can therefore take in one
			// later record that carries the new text, and after that it accepts no more.
			AddCommand command = record as AddCommand;
			return command != null && !m_textNotNull && command.cbg == cbg;
		}

		/// <summary>
		/// Merges the specified record into this one.
		/// </summary>
		public override void B(ChangeRecord record)
		{
			// The cast is only reached when A(record) has returned true, so record is always an
			// AddCommand here. Only the new text and its flag are copied; the previous key stays
			// as it was.
			AddCommand command = (AddCommand)record;
			Text = command.Text;
			m_textNotNull = command.m_textNotNull;
		}

		/// <summary>
		/// Returns whether the change leaves the text as it was.
		/// </summary>
		public override bool C
		{
			// This is true only when both the key and the text are set and they are equal, so the
			// undo and redo would apply the same string. If either one is missing, it is false.
			get { return m_keyNotNull && m_textNotNull && m_key == Text; }
		}
	}
}
