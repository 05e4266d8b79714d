/*
 * A collection that can be asked whether it holds a TreeNode and that offers activation lifecycle
 * subscriptions and four numbered observer subscriptions, each as an add and remove pair; the same
 * file also declares the ItemRemovedHandler delegate type.
 */
using System.Collections;

namespace App.TreeNodes
{
    public interface IFilterCollection : ICollection, IEnumerable
    {
        /// <summary>
        /// Contains2 takes a TreeNode, unlike the untyped members inherited from ICollection.
        /// </summary>
        bool Contains2(TreeNode p0);

        /// <summary>
        /// Activating, Activated, Deactivating and Deactivated all take StateHandler, so one
        /// handler can follow a full activation cycle.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddActivatingHandler(StateHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveActivatingHandler(StateHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddActivatedHandler(StateHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveActivatedHandler(StateHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddDeactivatingHandler(StateHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveDeactivatingHandler(StateHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddDeactivatedHandler(StateHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveDeactivatedHandler(StateHandler p0);

        /// <summary>
        /// The primary, secondary, tertiary and quaternary observers all take
        /// App.Events.CommandHandler, each with its own add and remove methods.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddPrimaryObserver(App.Events.CommandHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemovePrimaryObserver(App.Events.CommandHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddSecondaryObserver(App.Events.CommandHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveSecondaryObserver(App.Events.CommandHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddTertiaryObserver(App.Events.CommandHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveTertiaryObserver(App.Events.CommandHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddQuaternaryObserver(App.Events.CommandHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveQuaternaryObserver(App.Events.CommandHandler p0);
    }

    /// <summary>
    /// ItemRemovedHandler takes a sender and NavigationHostEventArgs and is declared here beside
    /// the interface.
    /// </summary>
    public delegate void ItemRemovedHandler(object p0, NavigationHostEventArgs p1);

}
