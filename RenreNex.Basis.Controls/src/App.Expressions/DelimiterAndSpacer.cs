using System.Collections.Generic;

namespace App.Expressions {
    using SlotId = global::Core.SlotId;

    /// <summary>
    /// Represents a delimeter token.
    /// </summary>
    public class Delimiter: global::Model.Token {
        /// <summary>
        /// Keys are the exact symbol text; values are boxed SlotId entries, unboxed in
        /// LookupSlotId.
        /// </summary>
        static System.Collections.IDictionary slotIds;

        /// <summary>
        /// Creates a new delimeter token with the specified value.
        /// </summary>
        /// <param name="value">The value of the token.</param>
        public Delimiter(string value) : base(value, LookupSlotId(value)) { }

        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        /// <returns>A string that represents the object.</returns>
        public override string ToString () {
            return "(Delimeter: '" + A () + "')";
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so each symbol may appear only once; a repeated
        /// entry would make the type initializer fail and every later use of Delimiter throw
        /// TypeInitializationException.
        /// </summary>
        static Delimiter() {
            slotIds = new System.Collections.Hashtable ();
            slotIds.Add ("(", SlotId.Option13);
            slotIds.Add ("[", SlotId.Option14);
            slotIds.Add ("{", SlotId.Option15);
            slotIds.Add ("+", SlotId.Option2Alt);
            slotIds.Add ("-", SlotId.Option3);
            slotIds.Add ("*", SlotId.Option3Alt);
            slotIds.Add ("/", SlotId.Option4);
            slotIds.Add ("^", SlotId.Option4Alt);
            slotIds.Add (":+:", SlotId.Option5);
            slotIds.Add (")", SlotId.Option13Alt);
            slotIds.Add ("]", SlotId.Option14Alt);
            slotIds.Add ("}", SlotId.Option15Alt);
            slotIds.Add ("<", SlotId.Option10Alt);
            slotIds.Add (">", SlotId.Option11);
            slotIds.Add (":=", SlotId.Option7);
            slotIds.Add ("=", SlotId.Option5Alt);
            slotIds.Add ("==", SlotId.Option6);
            slotIds.Add ("!=", SlotId.Option6Alt);
            slotIds.Add ("<=", SlotId.Option11Alt);
            slotIds.Add (">=", SlotId.Option12);
            slotIds.Add (",", SlotId.Option16);
            slotIds.Add (";", SlotId.Option16Alt);
            slotIds.Add (":", SlotId.Option17);
            slotIds.Add ("|", SlotId.Option17Alt);
            // Multi-character symbols are matched only as whole strings here; splitting input such
            // as ">>>" versus ">>" is left to the caller.
            slotIds.Add ("..", SlotId.Option18);
            slotIds.Add ("->", SlotId.Option24Alt);
            slotIds.Add ("<-", SlotId.Option25);
            slotIds.Add (">>>", SlotId.Option27Alt);
            slotIds.Add ("[<", SlotId.Option32Alt);
            slotIds.Add (">]", SlotId.Option33);
            slotIds.Add (">>", SlotId.Option12Alt);
        }

        /// <summary>
        /// Called from the constructor initializer, before the base Token is built, so it must stay
        /// static. A null value makes the Hashtable indexer throw ArgumentNullException.
        /// </summary>
        private static SlotId LookupSlotId(string value) {
            object slotId;
            // A Hashtable indexer returns null for a missing key instead of throwing, so unlisted
            // symbols, including multi-character ones not in the table, fall through to Option0.
            slotId = slotIds [value];
            if (slotId == null) {
                return SlotId.Option0;
            }
            return (SlotId)slotId;
        }
    }

    /// <summary>
    /// Represents a spacer token.
    /// </summary>
    public class Spacer: global::Model.Token {

        /// <summary>
        /// Initializes a new instance of the <see cref="Spacer"/> class with the specified space.
        /// </summary>
        /// <param name="value">The space character or sequence.</param>
        public Spacer(string value) : base(value, SlotId.Option0Alt) { }

        /// <summary>
        /// Returns the string representation of the object.
        /// </summary>
        /// <returns>The string representation of the object.</returns>
        public override string ToString () {
            // Unlike Delimiter, the text is left out because whitespace would be unreadable in
            // diagnostics.
            return "Spacer";
        }
    }
}
