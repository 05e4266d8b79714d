/*
 * Declares several singleton descriptors and the flow, link and reference elements, and it
 * implements a list of flows that keeps an integer priority and a value for each flow. Each
 * descriptor fills its instance and its array of dependency symbols once, in a static constructor.
 * FlowList renumbers priorities when prioritization is switched on or a flow is removed, sets a
 * value for each flow when specialization is on, and raises Prioritized, Specialized and
 * FlowChanged. FlowDispatcher has two FlowList subclasses, bound to slots a and B, that pass their
 * flag queries, log messages, resets and flow notifications on to the shared dispatcher. The two
 * subclasses differ only in the slot and the dispatcher callbacks they use.
 */
namespace Batching {

    /// <summary>
    /// Represents the SFM name.
    /// </summary>
    public partial class NameDescriptor : global::a.FlowTypeBase
    {
        /// <summary>
        /// The constructor is private, so the static constructor's single object is the only
        /// instance.
        /// </summary>
        NameDescriptor() { }

        public static NameDescriptor Instance { get { return instance; } }

        public override string TypeId { get { return "RenreNex.SFM.Name"; } }

        public override string DisplayName { get { return "SFM Name"; } }

        /// <summary>
        /// Every call returns the same array object that the static constructor built, so writing
        /// to the array changes it for all callers.
        /// </summary>
        public override global::a.FlowSymbol[] Dependencies {
            get {
                return dependencies;
            }
        }

        /// <summary>
        /// Runs once, before the type is first used, and sets both the singleton and its dependency
        /// list.
        /// </summary>
        static NameDescriptor() {
            instance = new NameDescriptor();
            dependencies = new global::a.FlowSymbol[] {
                global::Tracking.o.cec,
                global::f.u.czb
            };
        }
    }
}
namespace SfmFlows {

    /// <summary>
    /// The abstract element that represents a flow.
    /// </summary>
    public abstract partial class FlowBase : G
    {
        public FlowBase(string name)
            : base(name) {
        }

        protected override global::Elements.a CreateHandler() {
            return new FlowBaseHandler(this);
        }

        /// <summary>
        /// Always false, so flows derived from this class are writable.
        /// </summary>
        protected override bool IsReadOnly {
            get {
                return false;
            }
        }

        protected partial class FlowBaseHandler : global::g.m.om
        {
            /// <summary>
            /// FlowBaseHandler is stored in the handler's A field, like the link and process
            /// handlers.
            /// </summary>
            public FlowBaseHandler(FlowBase element)
                : base(element) {
                this.A = element;
            }

            public override int Priority { get { return priority; } }

            static FlowBaseHandler() {
                // Every FlowBase handler reports priority 19.
                priority = 19;
            }
        }
    }
}
namespace Elements
{
    /// <summary>
    /// The element that represents a link.
    /// </summary>
    public class LinkElement : global::SfmFlows.FlowBase
    {
        public LinkElement(string name)
            : base(name) {
        }

        public override global::Tracking.O FirstPort {
            get {
                return (global::Tracking.O)((global::a.FlowStorage)this).CF()[0];
            }
        }

        /// <summary>
        /// Slot 1 of CF() must hold a Tracking.ie, and slot 0 a Tracking.O, or the casts throw.
        /// </summary>
        public override global::Tracking.ie SecondPort {
            get {
                return (global::Tracking.ie)((global::a.FlowStorage)this).CF()[1];
            }
        }
    }
}
namespace Batching {

    /// <summary>
    /// Represents the SFM Link Polarity.
    /// </summary>
    public partial class PolarityDescriptor : global::a.FlowTypeBase
    {
        PolarityDescriptor() { }

        public static PolarityDescriptor Instance { get { return instance; } }

        public override string TypeId { get { return "RenreNex.SFM.Polarity"; } }

        public override string DisplayName { get { return "SFM Link Polarity"; } }

        public override global::a.FlowSymbol[] Dependencies {
            get {
                return dependencies;
            }
        }

        static PolarityDescriptor() {
            instance = new PolarityDescriptor();
            dependencies = new global::a.FlowSymbol[] {
                global::Tracking.o.cec,
                global::f.w.czf
            };
        }
    }
}
namespace Batching {

    /// <summary>
    /// Represents the SFM Rate.
    /// </summary>
    public partial class RateDescriptor : global::a.FlowTypeBase
    {
        RateDescriptor() { }

        public override string TypeId { get { return "RenreNex.SFM.Rate"; } }

        public override string DisplayName { get { return "SFM Valve"; } }

        public override global::a.FlowSymbol[] Dependencies {
            get {
                return dependencies;
            }
        }

        /// <summary>
        /// The static constructor sets instance and three dependencies: one from f.y and two from
        /// Tracking.
        /// </summary>
        static RateDescriptor() {
            instance = new RateDescriptor();
            dependencies = new global::a.FlowSymbol[] {
                global::f.y.czh,
                global::Tracking.I.cat,
                global::Tracking.G.cag
            };
        }
    }
}
namespace Batching {

    /// <summary>
    /// Represents the SFM reference name.
    /// </summary>
    public partial class ReferenceNameDescriptor : global::a.FlowTypeBase
    {
        ReferenceNameDescriptor() { }

        public static ReferenceNameDescriptor Instance { get { return instance; } }

        public override string TypeId { get { return "RenreNex.SFM.Reference"; } }

        public override string DisplayName { get { return "SFM Reference Name"; } }

        public override global::a.FlowSymbol[] Dependencies {
            get {
                return dependencies;
            }
        }

        static ReferenceNameDescriptor() {
            instance = new ReferenceNameDescriptor();
            dependencies = new global::a.FlowSymbol[] {
                global::Tracking.o.cec,
                global::f.z.czk
            };
        }
    }
}
namespace Elements
{
    /// <summary>
    /// The abstract element that represents a reference.
    /// </summary>
    public abstract class ReferenceElementBase : global::SfmFlows.x
    {
        public ReferenceElementBase(string name)
            : base(name) {
        }

        /// <summary>
        /// Every reference element accepts output, whatever its subclass.
        /// </summary>
        public override bool AllowsOutput {
            get {
                return true;
            }
        }
    }

    /// <summary>
    /// The element that represents a reference.
    /// </summary>
    public class ReferenceElement : ReferenceElementBase
    {
        public ReferenceElement(string name)
            : base(name) {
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
    }
}
namespace Batching {

    /// <summary>
    /// Represents the SFM Reflection.
    /// </summary>
    public partial class ReflectionDescriptor : global::a.FlowTypeBase
    {
        ReflectionDescriptor() { }

        public override string TypeId { get { return "RenreNex.SFM.Reflection"; } }

        public override string DisplayName { get { return "SFM Reference"; } }

        public override global::a.FlowSymbol[] Dependencies {
            get {
                return dependencies;
            }
        }

        static ReflectionDescriptor() {
            instance = new ReflectionDescriptor();
            dependencies = new global::a.FlowSymbol[] {
                global::G.a.czl,
                global::Tracking.I.cat
            };
        }
    }
}
namespace Batching {

    /// <summary>
    /// Represents the SFM Stock.
    /// </summary>
    public partial class StockDescriptor : global::a.FlowTypeBase
    {
        /// <summary>
        /// Unlike the other descriptors, this constructor is public, so other instances can exist
        /// besides Instance.
        /// </summary>
        public StockDescriptor() { }

        public static StockDescriptor Instance { get { return instance; } }

        public override string TypeId { get { return "RenreNex.SFM.Stock"; } }

        public override string DisplayName { get { return "SFM Stock"; } }

        public override global::a.FlowSymbol[] Dependencies {
            get {
                return dependencies;
            }
        }

        static StockDescriptor() {
            instance = new StockDescriptor();
            dependencies = new global::a.FlowSymbol[] {
                global::G.D.czv,
                global::G.b.czm,
                global::Tracking.G.cag,
                global::Tracking.X.czq
            };
        }

        /// <summary>
        /// Returns null for every argument.
        /// </summary>
        public global::c.z CreateLink(global::b.c x) {
            return null;
        }

        public string DescribeLink(global::b.c x) {
            return null;
        }

        /// <summary>
        /// Returns b.c.A whatever reference is passed in.
        /// </summary>
        public global::b.c ResolveReference(global::c.z reference) {
            return global::b.c.A;
        }
    }
}
namespace Batching {

    /// <summary>
    /// Dispatches the flow list notifications.
    /// </summary>
    public abstract partial class FlowDispatcher : global::B.o
    {
        private abstract partial class FlowDispatcherBase : FlowList
        {
            /// <summary>
            /// The argument 3 is passed to the FlowList base unchanged. flags is worked out once
            /// from the slot here; ConnectFlowPorts and RaiseFlowChanged then add one more bit to
            /// it each time they notify the dispatcher.
            /// </summary>
            public FlowDispatcherBase(FlowDispatcher dispatcher, global::B.FlowSlots slots)
                : base(3) {
                this.dispatcher = dispatcher;
                this.slots = slots;
                this.flags = FlowDispatcher.C(slots);
            }

            /// <summary>
            /// The dispatcher answers for this list's slot, so the primary and secondary lists can
            /// give different answers for the same dispatcher.
            /// </summary>
            public override bool ShouldPrioritize {
                get {
                    return dispatcher.a(slots);
                }
            }

            public override bool ShouldSpecialize {
                get {
                    return dispatcher.B(slots);
                }
            }

            protected override bool IsEnabled {
                get {
                    return dispatcher.A();
                }
            }

            protected override global::B.z DefaultValue() {
                return dispatcher.b(slots);
            }

            /// <summary>
            /// The dispatcher sees the message before the base list handles it.
            /// </summary>
            protected override void LogMessage(string message, bool flag) {
                dispatcher.A(message, flag);
                base.LogMessage(message, flag);
            }

            protected override void LogFlag(string message) {
                dispatcher.A(message);
                base.LogFlag(message);
            }

            /// <summary>
            /// The base reset runs first, and the dispatcher is told afterwards.
            /// </summary>
            protected override void ResetState() {
                base.ResetState();
                dispatcher.a();
            }

            protected override void ConnectFlowPorts(global::E.J flow, int first, int second, int third, int fourth) {
                base.ConnectFlowPorts(flow, first, second, third, fourth);
                dispatcher.A(flags | global::B.m.e);
            }

            protected override void RaiseFlowChanged(global::B.O flow, global::B.z oldValue, global::B.z newValue) {
                base.RaiseFlowChanged(flow, oldValue, newValue);
                dispatcher.A(flags | global::B.m.F);
            }

            /// <summary>
            /// The forward and backward handlers are attached before base.ConnectFlow adds
            /// FlowList's own handlers; DisconnectFlow detaches them in the same order.
            /// </summary>
            protected override void ConnectFlow(global::E.J flow, int index) {
                global::B.O item = (global::B.O)flow;
                item.A(new global::B.L(HandleForward));
                item.B(new global::B.L(HandleBackward));
                base.ConnectFlow(flow, index);
            }

            protected override void DisconnectFlow(global::E.J flow, int index) {
                global::B.O item = (global::B.O)flow;
                item.a(new global::B.L(HandleForward));
                item.b(new global::B.L(HandleBackward));
                base.DisconnectFlow(flow, index);
            }

            protected abstract void HandleForward(object sender, global::B.k e);

            protected abstract void HandleBackward(object sender, global::B.k e);

            /// <summary>
            /// These internal wrappers let the outer dispatcher start the protected PrioritizeFlows
            /// and SpecializeFlows.
            /// </summary>
            internal void RequestPrioritize() {
                PrioritizeFlows();
            }

            internal void RequestSpecialize() {
                SpecializeFlows();
            }
        }

        /// <summary>
        /// Bound to slot a, this list sends forward events to dispatcher.A and backward events to
        /// dispatcher.B; the secondary list uses slot B with dispatcher.a and dispatcher.b.
        /// </summary>
        private class FlowDispatcherPrimary : FlowDispatcherBase
        {
            public FlowDispatcherPrimary(FlowDispatcher dispatcher)
                : base(dispatcher, global::B.FlowSlots.a) {
            }

            protected override void HandleForward(object sender, global::B.k e) {
                dispatcher.A(sender, e);
            }

            protected override void HandleBackward(object sender, global::B.k e) {
                dispatcher.B(sender, e);
            }
        }

        private class FlowDispatcherSecondary : FlowDispatcherBase
        {
            public FlowDispatcherSecondary(FlowDispatcher dispatcher)
                : base(dispatcher, global::B.FlowSlots.B) {
            }

            protected override void HandleForward(object sender, global::B.k e) {
                dispatcher.a(sender, e);
            }

            protected override void HandleBackward(object sender, global::B.k e) {
                dispatcher.b(sender, e);
            }
        }
    }

    /// <summary>
    /// The list of flows that can be prioritized and specialized.
    /// </summary>
    public abstract partial class FlowList : global::G.h, global::B.IBindingTarget, global::E.j, global::b.q, System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// Casts the base element to B.O, so an element of another type throws
        /// InvalidCastException.
        /// </summary>
        public global::B.O FlowAt(int index) {
            return (global::B.O)base.A(index);
        }

        public event System.EventHandler Prioritized;

        public event System.EventHandler Specialized;

        public event global::B.N FlowChanged;

        /// <summary>
        /// When enabled, copies the current ShouldPrioritize value into every flow. If the value is
        /// true it also renumbers the list. Prioritized is raised even when the list is disabled.
        /// </summary>
        protected virtual void PrioritizeFlows() {
            if (IsEnabled) {
                bool prioritize = ShouldPrioritize;
                LogMessage("Updating the flow list prioritization", true);
                for (int i = 0; i < Count; i++) {
                    FlowAt(i).B(prioritize);
                }
                if (prioritize) {
                    ReorderFlows();
                }
                ResetState();
            }
            if (Prioritized != null) {
                Prioritized(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Works like PrioritizeFlows, but for the specialization flag; each flow's value is set
        /// again only when the flag is true.
        /// </summary>
        protected virtual void SpecializeFlows() {
            if (IsEnabled) {
                bool specialize = ShouldSpecialize;
                LogMessage("Updating the flow list specialization", true);
                for (int i = 0; i < Count; i++) {
                    FlowAt(i).b(specialize);
                }
                if (specialize) {
                    ApplySpecialValues();
                }
                ResetState();
            }
            if (Specialized != null) {
                Specialized(this, System.EventArgs.Empty);
            }
        }

        protected virtual void RaiseFlowChanged(global::B.O flow, global::B.z oldValue, global::B.z newValue) {
            if (FlowChanged != null) {
                FlowChanged(this, new w(flow, oldValue, newValue));
            }
        }

        /// <summary>
        /// Both flags are always copied to the new flow. When the list is enabled, the flow also
        /// gets a priority and a value as if it were appended at index Count. For example, with
        /// Count 2, a last flow at priority 3 and a new flow at 0, the new priority is max(0, 1 +
        /// max(2, 3)) = 4.
        /// </summary>
        public override int ConfigureFlow(global::E.J flow) {
            global::B.O item = (global::B.O)flow;
            if (IsEnabled) {
                LogMessage("Setting up the flow properties", true);
                item.B(ShouldPrioritize);
                item.b(ShouldSpecialize);
                item.B(RaisedPriority(item, Count));
                item.B(ResolveValue(item, Count));
                ResetState();
            } else {
                item.B(ShouldPrioritize);
                item.b(ShouldSpecialize);
            }
            return base.ConfigureFlow(flow);
        }

        protected override void ConnectFlow(global::E.J flow, int index) {
            global::B.O item = (global::B.O)flow;
            item.C(new global::B.L(OnFlowAdded));
            item.D(new global::B.L(OnFlowRemoved));
            item.A(new global::B.N(OnFlowChanged));
            base.ConnectFlow(flow, index);
        }

        /// <summary>
        /// When enabled, the removed flow's specialization flag is cleared. If flows remain at or
        /// after its index while prioritizing is on, their priorities are lowered from that index
        /// onward.
        /// </summary>
        protected override void DisconnectFlow(global::E.J flow, int index) {
            global::B.O item = (global::B.O)flow;
            item.c(new global::B.L(OnFlowAdded));
            item.d(new global::B.L(OnFlowRemoved));
            item.a(new global::B.N(OnFlowChanged));
            if (IsEnabled) {
                LogMessage("Making the flow parameter non-specialized", true);
                item.b(false);
                ResetState();
            }
            if (IsEnabled && index < Count && ShouldPrioritize) {
                ReorderTail(index);
            }
            base.DisconnectFlow(flow, index);
        }

        private void OnFlowAdded(object sender, global::B.k e) {
        }

        private void OnFlowRemoved(object sender, global::B.k e) {
        }

        /// <summary>
        /// Passes the change on through RaiseFlowChanged, so that subclasses overriding that
        /// method, such as FlowDispatcherBase, see it as well.
        /// </summary>
        private void OnFlowChanged(object sender, w e) {
            RaiseFlowChanged(((global::B.k)e).a(), e.a(), e.B());
        }

        /// <summary>
        /// By default neither flag is set and the list is enabled; FlowDispatcherBase overrides all
        /// three.
        /// </summary>
        public virtual bool ShouldPrioritize {
            get {
                return false;
            }
        }

        public virtual bool ShouldSpecialize {
            get {
                return false;
            }
        }

        protected virtual bool IsEnabled {
            get {
                return true;
            }
        }

        /// <summary>
        /// The final values come from the second loop, which gives index i the priority 1 + i.
        /// Three flows therefore end with priorities 1, 2 and 3.
        /// </summary>
        private void ReorderFlows() {
            LogMessage("Prioritizing the flow list", true);
            for (int i = Count - 1; i > 0; i--) {
                FlowAt(i).B(RaisedPriority(FlowAt(i), i));
            }
            for (int i = 0; i < Count; i++) {
                FlowAt(i).B(1 + i);
            }
            ResetState();
        }

        /// <summary>
        /// Moves forward, so each step reads its predecessor's value after that value has been
        /// lowered. For example, [1, 5, 9] with start 1 becomes [1, 2, 3]: min(5, 1 + max(1, 1)) =
        /// 2, then min(9, 1 + max(2, 2)) = 3.
        /// </summary>
        private void ReorderTail(int start) {
            LogMessage("Prioritizing the flow list tail", true);
            for (int i = start; i < Count; i++) {
                FlowAt(i).B(LoweredPriority(FlowAt(i), i));
            }
            ResetState();
        }

        private void ApplySpecialValues() {
            LogMessage("Specializing the flow list", true);
            for (int i = 0; i < Count; i++) {
                FlowAt(i).B(ResolveSpecialValue(FlowAt(i), i));
            }
            ResetState();
        }

        /// <summary>
        /// The result is never below the flow's own priority, and never at or below its index or
        /// its predecessor's priority. Index 0 always gets 1.
        /// </summary>
        private int RaisedPriority(global::B.O flow, int index) {
            if (index != 0) {
                return System.Math.Max(flow.B(), 1 + System.Math.Max(index, FlowAt(index - 1).B()));
            }
            return 1;
        }

        /// <summary>
        /// The mirror of RaisedPriority: the result never exceeds the flow's own priority, capped
        /// at 1 + max(index, predecessor's priority).
        /// </summary>
        private int LoweredPriority(global::B.O flow, int index) {
            if (index != 0) {
                return System.Math.Min(flow.B(), 1 + System.Math.Max(index, FlowAt(index - 1).B()));
            }
            return 1;
        }

        /// <summary>
        /// The default value is used only when H() is true and the flow's current value equals
        /// default(B.z); otherwise the current value is kept.
        /// </summary>
        private global::B.z ResolveValue(global::B.O flow, int index) {
            if (flow.H() && flow.f() == default(global::B.z)) {
                return DefaultValue();
            }
            return flow.f();
        }

        private global::B.z ResolveSpecialValue(global::B.O flow, int index) {
            if (flow.H() && flow.f() == default(global::B.z)) {
                return DefaultValue();
            }
            return flow.f();
        }

        protected virtual global::B.z DefaultValue() {
            return global::B.z.A;
        }

        /// <summary>
        /// Swaps the priority numbers of the two flows, not their positions in the list. If either
        /// flow is out of strict order with its neighbours, the whole list is renumbered first. For
        /// example, [1, 2, 3] with first 0 and second 2 becomes [3, 2, 1].
        /// </summary>
        public void SwapFlows(int first, int second) {
            global::B.O firstFlow = FlowAt(first);
            global::B.O secondFlow = FlowAt(second);
            LogFlag("Moving the flow element");
            if (!IsOrdered(first) || !IsOrdered(second)) {
                ReorderFlows();
            }
            int firstPriority = firstFlow.B();
            int secondPriority = secondFlow.B();
            firstFlow.B(secondPriority);
            secondFlow.B(firstPriority);
            ResetState();
        }

        /// <summary>
        /// True when the priority rises strictly across the flow's neighbours. For example, in [1,
        /// 3, 2], index 1 fails because 3 &lt; 2 is false. In a one-item list, only index 0 counts
        /// as ordered.
        /// </summary>
        private bool IsOrdered(int index) {
            if (Count == 1) {
                return index == 0;
            }
            if (index == 0) {
                return FlowAt(index).B() < FlowAt(index + 1).B();
            }
            if (index == Count - 1) {
                return FlowAt(index - 1).B() < FlowAt(index).B();
            }
            return FlowAt(index - 1).B() < FlowAt(index).B() && FlowAt(index).B() < FlowAt(index + 1).B();
        }
    }
}
