using System.Xml.Serialization;

using App.Layout;
using Factories;

namespace Model
{
	/// <summary>
	/// It represents an undoable change of a value.
	/// </summary>
	public partial class RemoveCommand : UndoableCommand
	{
		private bool m_oldNotNull;
		private bool m_newNotNull;

		/// <summary>
		/// Restores the previous value.
		/// </summary>
		public override void B()
		{
			base.B();

			if (m_oldNotNull)
			{
				// The call to A is wrapped between j and K. Keep them together and in this order.
				cbk.j();
				cbk.A(cbl);
				cbk.K();
			}
		}

		/// <summary>
		/// Applies the new value.
		/// </summary>
		public override void b()
		{
			base.b();

			if (m_newNotNull)
			{
				cbk.j();
				cbk.A(this.a);
				cbk.K();
			}
		}

		/// <summary>
		/// Returns whether the specified record can be merged into this one.
		/// </summary>
		public override bool A(ChangeRecord record)
		{
			RemoveCommand command = record as RemoveCommand;
			// Merging is allowed only while this record holds no new value and both records target
			// the same cbk. This lets one later record fill in the new value.
			return command != null && !m_newNotNull && command.cbk == cbk;
		}

		/// <summary>
		/// Merges the specified record into this one.
		/// </summary>
		public override void B(ChangeRecord record)
		{
			// This is only reached after A(record) has returned true, so the cast holds. The old
			// value cbl stays untouched.
			RemoveCommand command = (RemoveCommand)record;
			this.a = command.a;
			m_newNotNull = command.m_newNotNull;
		}

		/// <summary>
		/// Returns whether the change leaves the value as it was.
		/// </summary>
		public override bool C
		{
			// The values are compared with cbl.A, not with ==. This is false unless both the old
			// and the new value are present.
			get { return m_oldNotNull && m_newNotNull && cbl.A(this.a); }
		}
	}
}
