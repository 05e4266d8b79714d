using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace Abstractions
{
	/// <summary>
	/// Represents an undoable change of a rectangle member.
	/// </summary>
	public partial class RectangleMember : App.Layout.UndoableCommand
	{
		#region вложенные классы

		/// <summary>
		/// Represents an undoable change of the rectangle position.
		/// </summary>
		public partial class PositionMember : RectangleMember
		{
			/// <summary>
			/// Applies the recorded position.
			/// </summary>
			public override void ApplyPosition()
			{
				base.ApplyPosition();

				if (xHasValue)
				{
					BeginChange();
					GetTarget().SetValue(ourPt1);
					EndChange();
				}
			}

			/// <summary>
			/// Reverts to the second recorded position.
			/// </summary>
			public override void RevertPosition()
			{
				base.RevertPosition();

				if (hasSecondValue)
				{
					BeginChange();
					GetTarget().SetValue(ourPt2);
					EndChange();
				}
			}

			/// <summary>
			/// Copies the specified change to this object.
			/// </summary>
			/// <param name="t">The source that needs to be copied.</param>
			public override void CopyPositionFrom(Factories.ChangeRecord t)
			{
				// The as cast gives null for a record of another type, and the next line then
				// throws.
				PositionMember pt = t as PositionMember;

				hasSecondValue = pt.hasSecondValue;
				ourPt2 = pt.ourPt2;
			}

			/// <summary>
			/// Whether the position remains the same.
			/// </summary>
			/// <returns></returns>
			public override bool IsPositionUnchanged()
			{
				// The change counts as unchanged only when both values were recorded and they are
				// equal.
				return xHasValue
					&& hasSecondValue
					&& ourPt1 == ourPt2;
			}
		}

		/// <summary>
		/// Represents an undoable change of the rectangle size.
		/// </summary>
		public partial class SizeMember : RectangleMember
		{
			/// <summary>
			/// Applies the recorded size.
			/// </summary>
			public override void ApplySize()
			{
				base.ApplySize();

				if (yHasValue)
				{
					BeginChange();
					GetTarget().SetValue(ourPt1);
					EndChange();
				}
			}

			/// <summary>
			/// Reverts to the second recorded size.
			/// </summary>
			public override void RevertSize()
			{
				base.RevertSize();

				if (hasSecondValue)
				{
					BeginChange();
					GetTarget().SetValue(ourPt2);
					EndChange();
				}
			}

			/// <summary>
			/// Copies the specified change to this object.
			/// </summary>
			/// <param name="t">The source that needs to be copied.</param>
			public override void CopySizeFrom(Factories.ChangeRecord t)
			{
				SizeMember pt = t as SizeMember;

				hasSecondValue = pt.hasSecondValue;
				ourPt2 = pt.ourPt2;
			}

			/// <summary>
			/// Whether the size remains the same.
			/// </summary>
			/// <returns></returns>
			public override bool IsSizeUnchanged()
			{
				// The same rule as for position applies: both values must be present and equal.
				return yHasValue
					&& hasSecondValue
					&& ourPt1 == ourPt2;
			}
		}

		#endregion
	}
}
