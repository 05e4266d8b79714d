using System.Windows;

using Captions;
using Factories;

namespace Abstractions
{
	public partial class RectangleMember
	{
		private readonly RectangleBase target;

		/// <summary>
		/// Undoing writes back the position and the size from before the change.
		/// </summary>
		public override void Apply()
		{
			base.Apply();
			ApplyPosition();
			ApplySize();
		}

		/// <summary>
		/// Redoing writes back the position and the size from after the change.
		/// </summary>
		public override void Revert()
		{
			base.Revert();
			RevertPosition();
			RevertSize();
		}

		/// <summary>
		/// A merged record takes the later position and size of the other one.
		/// </summary>
		public override void MergeFrom(ChangeRecord record)
		{
			base.MergeFrom(record);
			CopyPositionFrom(record);
			CopySizeFrom(record);
		}

		/// <summary>
		/// A record whose position or size ends where it started changes nothing.
		/// </summary>
		public override bool IsRedundant()
		{
			return base.IsRedundant() || IsPositionUnchanged() || IsSizeUnchanged();
		}

		public virtual void ApplyPosition()
		{
		}

		public virtual void RevertPosition()
		{
		}

		public virtual void CopyPositionFrom(ChangeRecord record)
		{
		}

		public virtual bool IsPositionUnchanged()
		{
			return false;
		}

		public virtual void ApplySize()
		{
		}

		public virtual void RevertSize()
		{
		}

		public virtual void CopySizeFrom(ChangeRecord record)
		{
		}

		public virtual bool IsSizeUnchanged()
		{
			return false;
		}

		public partial class PositionMember
		{
			private bool xHasValue;
			private bool hasSecondValue;
			private Point ourPt1;
			private Point ourPt2;

			/// <summary>
			/// Captures the position from before the change.
			/// </summary>
			public PositionMember(Point value, RectangleBase target)
				: base(target)
			{
				xHasValue = true;
				ourPt1 = value;
			}

			/// <summary>
			/// Captures the position from after the change.
			/// </summary>
			public PositionMember(RectangleBase target, Point value)
				: base(target)
			{
				hasSecondValue = true;
				ourPt2 = value;
			}
		}

		public partial class SizeMember
		{
			private bool yHasValue;
			private bool hasSecondValue;
			private Size ourPt1;
			private Size ourPt2;

			/// <summary>
			/// Captures the size from before the change.
			/// </summary>
			public SizeMember(Size value, RectangleBase target)
				: base(target)
			{
				yHasValue = true;
				ourPt1 = value;
			}

			/// <summary>
			/// Captures the size from after the change.
			/// </summary>
			public SizeMember(RectangleBase target, Size value)
				: base(target)
			{
				hasSecondValue = true;
				ourPt2 = value;
			}
		}

		public partial class ObjectValueCommand
		{
			private RectangleValue firstValue;
			private RectangleValue secondValue;

			/// <summary>
			/// Captures the box from before the change.
			/// </summary>
			public ObjectValueCommand(RectangleValue value, RectangleBase target)
				: base(target)
			{
				hasFirstValue = true;
				firstValue = value;
			}

			/// <summary>
			/// Captures the box from after the change.
			/// </summary>
			public ObjectValueCommand(RectangleBase target, RectangleValue value)
				: base(target)
			{
				hasSecondValue = true;
				secondValue = value;
			}
		}
	}
}
