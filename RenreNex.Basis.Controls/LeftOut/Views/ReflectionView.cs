/*
 * A reflection view that reads its first, control, signal and measure ports from CF() slots 0 to
 * 3.
 */
namespace Views
{

    /// <summary>
    /// The view that represents a reflection.
    /// </summary>
    public class ReflectionView : global::Elements.ReflectionElement
    {
        public ReflectionView(string name) : base(name) {
        }

        public override global::Tracking.O FirstPort {
            get {
                return (global::Tracking.O)((global::a.FlowStorage)this).CF()[0];
            }
        }

        public override global::Tracking.h ControlPort {
            get {
                return (global::Tracking.h)((global::a.FlowStorage)this).CF()[1];
            }
        }

        private global::Tracking.f SignalPort {
            get {
                return (global::Tracking.f)((global::a.FlowStorage)this).CF()[2];
            }
        }

        /// <summary>
        /// The ReflectionElement base constructor registers callbacks on MeasurePort, so slot 3
        /// must already hold a Tracking.w when that constructor runs.
        /// </summary>
        public override global::Tracking.w MeasurePort {
            get {
                return (global::Tracking.w)((global::a.FlowStorage)this).CF()[3];
            }
        }
    }
}
