/*
 * Groups pipeline nodes, a status-indexed set of three collections and a run of enums and
 * interfaces. A pipeline's public Refresh and RefreshCore are paired. Refresh registers the node
 * in its group and then activates it. RefreshCore removes it and deactivates it. Activation and
 * deactivation each run the base step first and then two calls on the node's Kind(), with
 * Alt-suffixed calls used on the way down.
 */
namespace App.Expressions
{
    using global::Core;
    using global::ModelGraph;

    internal class Pipeline : ComponentBase
    {

        internal LinkedCollection Dimension;
        internal Pipeline Inner;
        internal Pipeline Output;

        internal Pipeline(
            DataUnit unit)
            : base(
                unit)
        {
        }


        /// <summary>
        /// Adds this node as a key in the group from Group() before Activate runs, so the node is
        /// registered while its activation calls are made.
        /// </summary>
        public virtual void Refresh()
        {
            this.Group().AddKey(this);
            this.Activate();
        }

        /// <summary>
        /// Undoes Refresh in the same order: the group key is removed first, then Deactivate runs.
        /// </summary>
        public virtual void RefreshCore()
        {
            this.Group().RemoveKey(this);
            this.Deactivate();
        }

        /// <summary>
        /// The base activation runs before RouteTransition and ForwardRequest, so both calls see
        /// this node already activated by the base class.
        /// </summary>
        protected override void Activate()
        {
            base.Activate();
            this.Kind().RouteTransition(this);
            this.Kind().ForwardRequest(this);
        }

        /// <summary>
        /// Mirrors Activate: the base deactivation runs first, then the Alt counterparts of the
        /// same two Kind() calls.
        /// </summary>
        protected override void Deactivate()
        {
            base.Deactivate();
            this.Kind().RouteTransitionAlt(this);
            this.Kind().ForwardRequestAlt(this);
        }



    }
}

namespace App.Expressions
{
    using global::Core;
    using global::ModelGraph;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    [DefaultMember("Item")]
    internal class ComponentSet : IComponentIndexer
    {
        private LinkedCollection first;
        private LinkedCollection second;
        private LinkedCollection third;

        /// <summary>
        /// Stores the three references as given with no null check, so a null argument is only
        /// noticed by whoever uses the collection GetComponent returns.
        /// </summary>
        internal ComponentSet(
            LinkedCollection first,
            LinkedCollection second,
            LinkedCollection third)
        {
            this.first = first;
            this.second = second;
            this.third = third;
        }

        /// <summary>
        /// Maps exactly three statuses to the stored collections, for example Status.Value2 returns
        /// second. Every other status throws an ArgumentException with no message.
        /// </summary>
        [SpecialName]
        public ITokenCollection GetComponent(
            Status status)
        {
            switch (status)
            {
                case Status.Value1:
                    return this.first;
                case Status.Value2:
                    return this.second;
                case Status.Value4:
                    return this.third;
                default:
                    throw new global::System.ArgumentException();
            }
        }
    }
}

namespace Core
{
    /// <summary>
    /// No member has an explicit value, so values run from zero in declaration order: Alpha is 0,
    /// AlphaAlt is 1, and so on up to EtaAlt, which is 13.
    /// </summary>
    public enum Channel
    {

        Alpha,
        AlphaAlt,
        Beta,
        BetaAlt,
        Gamma,
        GammaAlt,
        Delta,
        DeltaAlt,
        Epsilon,
        EpsilonAlt,
        Zeta,
        ZetaAlt,
        Eta,
        EtaAlt,

    }
}

namespace Core
{
    /// <summary>
    /// Read is 0, ReadAlt is 1, Write is 2 and WriteAlt is 3.
    /// </summary>
    public enum Mode
    {

        Read,
        ReadAlt,
        Write,
        WriteAlt,

    }
}

namespace Core
{
    /// <summary>
    /// Empty is the only member and has value 0, so it equals default(Placeholder).
    /// </summary>
    public enum Placeholder
    {

        Empty,

    }
}

namespace Core
{
    public enum Phase
    {

        Start,
        StartAlt,
        Stop,
        StopAlt,

    }
}

namespace Core
{
    public enum Toggle
    {

        Off,
        OffAlt,

    }
}

namespace Core
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Extends the standard enumerator with NextNode, which yields the next item typed as
    /// ComponentBase.
    /// </summary>
    public interface ICursor : global::System.Collections.IEnumerator
    {

        [SpecialName]
        ComponentBase NextNode();

    }
}

namespace Core
{
    using global::ModelGraph;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    [DefaultMember("Item")]
    public interface IComponentIndexer
    {
        [SpecialName]
        ITokenCollection GetComponent(
            Status status);
    }
}

namespace Core
{
    /// <summary>
    /// The 68 members take values 0 to 67, with OptionN at 2N and OptionNAlt at 2N+1. For example,
    /// Option5 is 10 and Option5Alt is 11.
    /// </summary>
    public enum SlotId
    {

        Option0,
        Option0Alt,
        Option1,
        Option1Alt,
        Option2,
        Option2Alt,
        Option3,
        Option3Alt,
        Option4,
        Option4Alt,
        Option5,
        Option5Alt,
        Option6,
        Option6Alt,
        Option7,
        Option7Alt,
        Option8,
        Option8Alt,
        Option9,
        Option9Alt,
        Option10,
        Option10Alt,
        Option11,
        Option11Alt,
        Option12,
        Option12Alt,
        Option13,
        Option13Alt,
        Option14,
        Option14Alt,
        Option15,
        Option15Alt,
        Option16,
        Option16Alt,
        Option17,
        Option17Alt,
        Option18,
        Option18Alt,
        Option19,
        Option19Alt,
        Option20,
        Option20Alt,
        Option21,
        Option21Alt,
        Option22,
        Option22Alt,
        Option23,
        Option23Alt,
        Option24,
        Option24Alt,
        Option25,
        Option25Alt,
        Option26,
        Option26Alt,
        Option27,
        Option27Alt,
        Option28,
        Option28Alt,
        Option29,
        Option29Alt,
        Option30,
        Option30Alt,
        Option31,
        Option31Alt,
        Option32,
        Option32Alt,
        Option33,
        Option33Alt,

    }
}
