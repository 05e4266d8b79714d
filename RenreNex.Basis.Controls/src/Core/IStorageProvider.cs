/*
 * A named, owned storage item that exposes a tag dictionary, a versioned name that ChangeName
 * replaces, and its node source owner, and lets handlers subscribe to changing, renamed,
 * committed, modified and detached notifications through add and remove pairs.
 */
using System.Collections;

namespace Core
{
    public interface IStorageProvider
    {
        [System.Runtime.CompilerServices.SpecialName]
        IDictionary Tags();

        [System.Runtime.CompilerServices.SpecialName]
        VersionedName Name();

        [System.Runtime.CompilerServices.SpecialName]
        void ChangeName(VersionedName p0);

        [System.Runtime.CompilerServices.SpecialName]
        global::Nodes.INodeSource Owner();

        /// <summary>
        /// Changing takes ValueChangedHandler, renamed and committed share ValueHandler with
        /// NameChangedArgs, and modified and detached use plain System.EventHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddChanging(ValueChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveChanging(ValueChangedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddRenamed(ValueHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveRenamed(ValueHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddCommitted(ValueHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveCommitted(ValueHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddModified(System.EventHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveModified(System.EventHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddDetached(System.EventHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveDetached(System.EventHandler p0);
    }
}
