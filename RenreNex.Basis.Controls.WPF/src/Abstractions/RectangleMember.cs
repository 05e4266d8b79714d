/*
 * Records changes to one RectangleBase as undoable steps. The outer class holds the target and
 * wraps its BeginUpdate and EndUpdate. Each nested command records one setting, written through
 * SetX, SetWidth, SetRight, SetBottom or SetValue. Every nested command follows the same pattern:
 * the constructor taking the value first fills a first value that Attach writes, and the one
 * taking the target first fills a second value that Detach writes. CopyFrom copies the second
 * value from another record of the same type, so one record ends up holding both.
 */
using App.Layout;
using Captions;
using Factories;

namespace Abstractions
{
    public partial class RectangleMember : UndoableCommand
    {
        /// <summary>
        /// Every nested command built on this target sends all its writes to it.
        /// </summary>
        public RectangleMember(RectangleBase target)
        {
            this.target = target;
        }

        /// <summary>
        /// Gives the nested commands the target that their writes go to.
        /// </summary>
        protected RectangleBase GetTarget()
        {
            return target;
        }

        /// <summary>
        /// BeginChange and EndChange are called as a pair around each single write; every nested
        /// Attach and Detach follows that order.
        /// </summary>
        protected void BeginChange()
        {
            target.BeginUpdate();
        }

        protected void EndChange()
        {
            target.EndUpdate();
        }

        /// <summary>
        /// Records the target's X value, written through SetX.
        /// </summary>
        public class FirstValueCommand : RectangleMember
        {
            private bool hasFirstValue;
            private bool hasSecondValue;
            private double firstValue;
            private double secondValue;

            /// <summary>
            /// Value-first form: fills only the first value, so Detach has nothing to write until
            /// CopyFrom supplies a second value.
            /// </summary>
            public FirstValueCommand(double value, RectangleBase target)
                : base(target)
            {
                hasFirstValue = true;
                firstValue = value;
            }

            /// <summary>
            /// Target-first form: fills only the second value, so Attach on this record changes
            /// nothing.
            /// </summary>
            public FirstValueCommand(RectangleBase target, double value)
                : base(target)
            {
                hasSecondValue = true;
                secondValue = value;
            }

            /// <summary>
            /// base.Attach runs before the write, and the write is skipped when no first value was
            /// given.
            /// </summary>
            public override void Attach()
            {
                base.Attach();
                if (hasFirstValue)
                {
                    BeginChange();
                    GetTarget().SetX(firstValue);
                    EndChange();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasSecondValue)
                {
                    BeginChange();
                    GetTarget().SetX(secondValue);
                    EndChange();
                }
            }

            /// <summary>
            /// The as cast yields null for a record of another type, and the next line then throws
            /// NullReferenceException; only the second value is taken, and the first stays as
            /// built.
            /// </summary>
            public override void CopyFrom(ChangeRecord record)
            {
                FirstValueCommand other = record as FirstValueCommand;
                hasSecondValue = other.hasSecondValue;
                secondValue = other.secondValue;
            }

            /// <summary>
            /// True only when both values are present and equal. For example, 12.5 and 12.5 give
            /// true, and a missing value gives false. NaN against NaN also gives false, because NaN
            /// never equals itself under ==.
            /// </summary>
            public override bool HasSameValue()
            {
                return hasFirstValue && hasSecondValue && firstValue == secondValue;
            }
        }

        /// <summary>
        /// Records the target's width, written through SetWidth, in the same way FirstValueCommand
        /// handles X.
        /// </summary>
        public class SecondValueCommand : RectangleMember
        {
            private bool hasFirstValue;
            private bool hasSecondValue;
            private double firstValue;
            private double secondValue;

            public SecondValueCommand(double value, RectangleBase target)
                : base(target)
            {
                hasFirstValue = true;
                firstValue = value;
            }

            public SecondValueCommand(RectangleBase target, double value)
                : base(target)
            {
                hasSecondValue = true;
                secondValue = value;
            }

            public override void Attach()
            {
                base.Attach();
                if (hasFirstValue)
                {
                    BeginChange();
                    GetTarget().SetWidth(firstValue);
                    EndChange();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasSecondValue)
                {
                    BeginChange();
                    GetTarget().SetWidth(secondValue);
                    EndChange();
                }
            }

            public override void CopyFrom(ChangeRecord record)
            {
                SecondValueCommand other = record as SecondValueCommand;
                hasSecondValue = other.hasSecondValue;
                secondValue = other.secondValue;
            }

            /// <summary>
            /// Same test as FirstValueCommand.HasSameValue: both values must be present and equal
            /// under ==.
            /// </summary>
            public override bool HasSameValue()
            {
                return hasFirstValue && hasSecondValue && firstValue == secondValue;
            }
        }

        /// <summary>
        /// Records the target's right value through SetRight, in the same pattern as the other
        /// commands.
        /// </summary>
        public class ThirdValueCommand : RectangleMember
        {
            private bool hasFirstValue;
            private bool hasSecondValue;
            private double firstValue;
            private double secondValue;

            public ThirdValueCommand(double value, RectangleBase target)
                : base(target)
            {
                hasFirstValue = true;
                firstValue = value;
            }

            public ThirdValueCommand(RectangleBase target, double value)
                : base(target)
            {
                hasSecondValue = true;
                secondValue = value;
            }

            public override void Attach()
            {
                base.Attach();
                if (hasFirstValue)
                {
                    BeginChange();
                    GetTarget().SetRight(firstValue);
                    EndChange();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasSecondValue)
                {
                    BeginChange();
                    GetTarget().SetRight(secondValue);
                    EndChange();
                }
            }

            /// <summary>
            /// As in the other CopyFrom methods, a record of another type gives null and then a
            /// NullReferenceException.
            /// </summary>
            public override void CopyFrom(ChangeRecord record)
            {
                ThirdValueCommand other = record as ThirdValueCommand;
                hasSecondValue = other.hasSecondValue;
                secondValue = other.secondValue;
            }

            public override bool HasSameValue()
            {
                return hasFirstValue && hasSecondValue && firstValue == secondValue;
            }
        }

        /// <summary>
        /// Records the target's bottom value through SetBottom.
        /// </summary>
        public class FourthValueCommand : RectangleMember
        {
            private bool hasFirstValue;
            private bool hasSecondValue;
            private double firstValue;
            private double secondValue;

            public FourthValueCommand(double value, RectangleBase target)
                : base(target)
            {
                hasFirstValue = true;
                firstValue = value;
            }

            public FourthValueCommand(RectangleBase target, double value)
                : base(target)
            {
                hasSecondValue = true;
                secondValue = value;
            }

            public override void Attach()
            {
                base.Attach();
                if (hasFirstValue)
                {
                    BeginChange();
                    GetTarget().SetBottom(firstValue);
                    EndChange();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasSecondValue)
                {
                    BeginChange();
                    GetTarget().SetBottom(secondValue);
                    EndChange();
                }
            }

            public override void CopyFrom(ChangeRecord record)
            {
                FourthValueCommand other = record as FourthValueCommand;
                hasSecondValue = other.hasSecondValue;
                secondValue = other.secondValue;
            }

            public override bool HasSameValue()
            {
                return hasFirstValue && hasSecondValue && firstValue == secondValue;
            }
        }

        public partial class ObjectValueCommand : RectangleMember
        {
            /// <summary>
            /// Records a value written through the target's SetValue; these flags mark which of the
            /// two values this record holds.
            /// </summary>
            private bool hasFirstValue;
            private bool hasSecondValue;

            public override void Attach()
            {
                base.Attach();
                if (hasFirstValue)
                {
                    BeginChange();
                    GetTarget().SetValue(firstValue);
                    EndChange();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasSecondValue)
                {
                    BeginChange();
                    GetTarget().SetValue(secondValue);
                    EndChange();
                }
            }

            public override void CopyFrom(ChangeRecord record)
            {
                ObjectValueCommand other = record as ObjectValueCommand;
                hasSecondValue = other.hasSecondValue;
                secondValue = other.secondValue;
            }

            /// <summary>
            /// Here == compares whatever type the two values have, so the result follows that
            /// type's equality, not double comparison.
            /// </summary>
            public override bool HasSameValue()
            {
                return hasFirstValue && hasSecondValue && firstValue == secondValue;
            }
        }
    }
}
