/*
 * Partial toggle classes each hold an owning binding plus an optional old value and an optional
 * new value, with a flag per side telling whether that side was captured. The node, ref and value
 * toggles choose the side by argument order: with the value first only the old value is set, and
 * with the owner first only the new one. The index toggles hold int values and the flag and state
 * toggles hold bool values. All fields are readonly, so a toggle's record is fixed once it is
 * constructed.
 */
namespace Modifications
{
	public partial class ModificationBinding
	{
		protected partial class ModifyNodeToggle
		{
			private readonly ModificationBinding owner;
			/// <summary>
			/// Needed because oldValue is an object and may be null, so the flag, not the value,
			/// shows that an old value was recorded.
			/// </summary>
			private readonly bool hasOldValue;
			private readonly object oldValue;
			private readonly bool hasNewValue;
			private readonly object newValue;

			/// <summary>
			/// Value first records the old value, owner first the new one.
			/// </summary>
			public ModifyNodeToggle (object oldValue, ModificationBinding owner)
			{
				this.owner = owner;
				hasOldValue = true;
				this.oldValue = oldValue;
			}

			/// <summary>
			/// Leaves hasOldValue false and oldValue null, so this toggle carries only the new
			/// value.
			/// </summary>
			public ModifyNodeToggle (ModificationBinding owner, object newValue)
			{
				this.owner = owner;
				hasNewValue = true;
				this.newValue = newValue;
			}
		}

		protected partial class ModifyIndexToggle
		{
			private readonly ModificationBinding owner;
			private readonly bool hasOldValue;
			/// <summary>
			/// An int defaults to 0, so only hasOldValue tells a recorded 0 apart from no old
			/// value.
			/// </summary>
			private readonly int oldValue;
			private readonly bool hasNewValue;
			private readonly int newValue;
		}

		protected partial class ModifyRefToggle
		{
			private readonly ModificationBinding owner;
			private readonly bool hasOldValue;
			private readonly object oldValue;
			private readonly bool hasNewValue;
			private readonly object newValue;

			/// <summary>
			/// Value first records the old value, owner first the new one.
			/// </summary>
			public ModifyRefToggle (object oldValue, ModificationBinding owner)
			{
				this.owner = owner;
				hasOldValue = true;
				this.oldValue = oldValue;
			}

			public ModifyRefToggle (ModificationBinding owner, object newValue)
			{
				this.owner = owner;
				hasNewValue = true;
				this.newValue = newValue;
			}
		}

		protected partial class ModifyValueToggle
		{
			private readonly ModificationBinding owner;
			private readonly bool hasOldValue;
			private readonly object oldValue;
			private readonly bool hasNewValue;
			private readonly object newValue;

			/// <summary>
			/// Value first records the old value, owner first the new one.
			/// </summary>
			public ModifyValueToggle (object oldValue, ModificationBinding owner)
			{
				this.owner = owner;
				hasOldValue = true;
				this.oldValue = oldValue;
			}

			public ModifyValueToggle (ModificationBinding owner, object newValue)
			{
				this.owner = owner;
				hasNewValue = true;
				this.newValue = newValue;
			}
		}

		protected partial class ModifyFlagToggle
		{
			private readonly ModificationBinding owner;
			private readonly bool hasOldValue;
			private readonly bool oldValue;
			private readonly bool hasNewValue;
			private readonly bool newValue;
		}

		protected partial class ModifyStateToggle
		{
			private readonly ModificationBinding owner;
			private readonly bool hasOldValue;
			private readonly bool oldValue;
			private readonly bool hasNewValue;
			private readonly bool newValue;
		}

	}
}
