/*
 * Checks how two sorted lists of parameter references are compared, both as a RecordKind and as a
 * message, and how a ReferenceRecorder records key and storage changes in an undo history.
 * Parameter types are TypeNode objects that carry no data, so two types differ only by object
 * identity.
 */
using System;
using System.Collections;
using App.Controls.Base;
using App.Events;
using App.Rules;
using RenreNex.Names.Parameters;
using Xunit;

namespace RenreNex.Tests
{
    /// <summary>
    /// The parameter lists of the model, on which its commands and adapters rest.
    /// </summary>
    public class ParameterListTests
    {
        /// <summary>A storage node that stands for a parameter's type.</summary>
        private sealed class TypeNode : global::Core.IStorageProvider
        {
            private readonly Hashtable tags = new Hashtable();
            public IDictionary Tags() => tags;
            public global::Core.VersionedName Name() => global::Core.VersionedName.Empty;
            /// <summary>
            /// Renaming is refused and every event registration below does nothing; the node
            /// answers only Tags, Name and Owner.
            /// </summary>
            public void ChangeName(global::Core.VersionedName p0) => throw new NotSupportedException();
            public global::Nodes.INodeSource Owner() => null;
            public void AddChanging(global::Core.ValueChangedHandler p0) { }
            public void RemoveChanging(global::Core.ValueChangedHandler p0) { }
            public void AddRenamed(global::Core.ValueHandler p0) { }
            public void RemoveRenamed(global::Core.ValueHandler p0) { }
            public void AddCommitted(global::Core.ValueHandler p0) { }
            public void RemoveCommitted(global::Core.ValueHandler p0) { }
            public void AddModified(EventHandler p0) { }
            public void RemoveModified(EventHandler p0) { }
            public void AddDetached(EventHandler p0) { }
            public void RemoveDetached(EventHandler p0) { }
        }

        /// <summary>
        /// Builds a list with one ReferenceBase per entry; InsertSorted places each by key, so the
        /// argument order does not decide the list order.
        /// </summary>
        private static SortedObservableList Names(params (string name, TypeNode type)[] entries)
        {
            var list = new SortedObservableList();
            foreach (var (name, type) in entries)
            {
                var reference = new ReferenceBase();
                reference.SetKey(global::Core.VersionedName.Parse(name));
                reference.SetStorage(type);
                list.InsertSorted(reference);
            }
            return list;
        }

        [Fact]
        public void ParameterListsAgreeOnlyOnSameNamesWithSameTypes()
        {
            var number = new TypeNode();
            var text = new TypeNode();
            // Given b before a: it still agrees with a list built a then b on the next line, which
            // rests on the sorted insert.
            var mine = Names(("b", text), ("a", number));

            Assert.Equal(RecordKind.None, ParameterConsistencyCheck.Compare(mine, Names(("a", number), ("b", text))));
            // Same names, but a's type differs: the result is RecordKind.simple, while a missing
            // or replaced name on the next two lines gives RecordKind.Simple.
            Assert.Equal(RecordKind.simple, ParameterConsistencyCheck.Compare(mine, Names(("a", text), ("b", text))));
            Assert.Equal(RecordKind.Simple, ParameterConsistencyCheck.Compare(mine, Names(("a", number))));
            Assert.Equal(RecordKind.Simple, ParameterConsistencyCheck.Compare(mine, Names(("a", number), ("c", text))));
            // With a listed twice in the first list, the comparison gives RecordKind.none.
            Assert.Equal(RecordKind.none, ParameterConsistencyCheck.Compare(Names(("a", number), ("a", number), ("b", text)), mine));

            // Describe returns null when the lists agree and otherwise names one parameter: b
            // missing from the second list, or a bound to another type.
            Assert.Null(ParameterConsistencyCheck.Describe(mine, Names(("a", number), ("b", text))));
            Assert.Equal("The parameter b is not applied.", ParameterConsistencyCheck.Describe(mine, Names(("a", number))));
            Assert.Equal("The parameter a has another type here.", ParameterConsistencyCheck.Describe(mine, Names(("a", text), ("b", text))));
        }

        [Fact]
        public void ReferenceKeyAndStorageChangesAreUndoneAndRedoneOneByOne()
        {
            var history = new global::Wrappers.UndoManager();
            var reference = new ReferenceRecorder(history);
            var number = new TypeNode();
            var text = new TypeNode();
            // Setup between Suspend and Resume is not recorded, so only the three changes that
            // follow can be undone and CanUndo is false after three undos.
            history.Suspend();
            reference.SetKey(global::Core.VersionedName.Parse("a"));
            reference.SetStorage(number);
            history.Resume();

            reference.SetKey(global::Core.VersionedName.Parse("b"));
            reference.SetKey(global::Core.VersionedName.Parse("a"));
            reference.SetStorage(text);

            // Undo goes back one change at a time in reverse order: storage back to number, then
            // key b, then key a.
            history.Undo();
            Assert.Same(number, reference.GetStorage());
            history.Undo();
            Assert.Equal("b", reference.GetKey().ToString());
            history.Undo();
            Assert.Equal("a", reference.GetKey().ToString());
            Assert.False(history.CanUndo);
            // Redo replays forward in the original order: key b, key a, then storage text.
            history.Redo();
            Assert.Equal("b", reference.GetKey().ToString());
            history.Redo();
            history.Redo();
            Assert.Equal("a", reference.GetKey().ToString());
            Assert.Same(text, reference.GetStorage());
        }
    }
}
