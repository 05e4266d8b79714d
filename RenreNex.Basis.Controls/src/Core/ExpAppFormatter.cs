/*
 * Provides shared helpers: localized message lookup with positional placeholders, a base component
 * that orders itself by level, kind and creation sequence, an integer ordinal value type, and
 * named scope keywords. ResourceStrings reads every message from one ResourceManager and fills
 * placeholders by plain text replacement. Each ComponentBase takes a stamp from a static counter
 * when it is constructed and caches facts read from its root unit, so compatibility and ordering
 * queries use those cached values. Ordering queries require both components to be in the same
 * group and, at equal level, of the same kind.
 */
using System;
using System.Resources;
using ModelGraph;
using App.Expressions;

namespace Core
{
    using Domain = App.Expressions.Domain;

    /// <summary>
    /// Represents a localized message container.
    /// </summary>
    public class ResourceStrings
    {
        /// <summary>
        /// A ResourceManager built from a type looks for resources named after that type's full
        /// name in that type's assembly; every Get overload shares this one instance.
        /// </summary>
        private static ResourceManager resources = new ResourceManager(typeof(ResourceStrings));
        
        /// <summary>
        /// Returns the localized message.
        /// </summary>
        /// <param name="id">the message identifier.</param>
        /// <returns>The message.</returns>
        public static String Get(String id)
        {
            // GetString uses the current UI culture and returns null for an id with no entry; this
            // overload hands that null back, which LocalizationKeys.VerifyKey relies on.
            return resources.GetString(id);
        }
        
        /// <summary>
        /// Returns the localized message.
        /// </summary>
        /// <param name="id">the message identifier.</param>
        /// <param name="argument0">a first argument.</param>
        /// <returns>The localized message.</returns>
        public static String Get(String id, String argument0) {
            // Substitution is literal replacement, not String.Format, so every "{0}" is replaced
            // and other braces need no escaping. A missing id makes GetString return null, and the
            // chained Replace then throws NullReferenceException.
            return resources.GetString(id).Replace("{0}", argument0);
        }
        
        /// <summary>
        /// Returns the localized message.
        /// </summary>
        /// <param name="id">the message identifier.</param>
        /// <param name="argument0">a first argument.</param>
        /// <param name="argument1">a second argument.</param>
        /// <returns>The localized message.</returns>
        public static String Get(String id, String argument0, String argument1)
        {
            // Replacements run in order, so text "{1}" inside argument0 is itself replaced by
            // argument1 on the next step; "{0} of {1}" with "a" and "b" gives "a of b".
            return resources.GetString(id).Replace("{0}", argument0).Replace("{1}", argument1);
        }
        
        /// <summary>
        /// Returns the localized message.
        /// </summary>
        /// <param name="id">the message identifier.</param>
        /// <param name="argument0">a first argument.</param>
        /// <param name="argument1">a second argument.</param>
        /// <param name="argument2">a third argument.</param>
        /// <returns>The localized message.</returns>
        public static String Get(String id, String argument0, String argument1, String argument2) {
            return resources.GetString(id).Replace("{0}", argument0).Replace("{1}", argument1).Replace("{2}", argument2);
        }
        
        /// <summary>
        /// Returns the localized message.
        /// </summary>
        /// <param name="id">the message identifier.</param>
        /// <param name="argument0">a first argument.</param>
        /// <param name="argument1">a second argument.</param>
        /// <param name="argument2">a third argument.</param>
        /// <param name="argument3">a fourth argument.</param>
        /// <returns>The localized message.</returns>
        public static String Get(String id, String argument0, String argument1, String argument2, String argument3) {
            return resources.GetString(id).Replace("{0}", argument0).Replace("{1}", argument1).Replace("{2}", argument2).Replace("{3}", argument3);
        }
    }

    /// <summary>
    /// Represents a base component ordered by its level and creation order.
    /// </summary>
    public class ComponentBase {
        /// <summary>
        /// Shared by all instances; each constructor reads and advances it, so the first component
        /// gets order 0, the next 1, and so on.
        /// </summary>
        private static long nextCreationOrder;

        protected readonly long CreationOrder;
        protected readonly DataUnit RootNode;
        protected readonly ITermSequence OwnerNode;
        protected readonly ModelingSystem GroupValue;
        protected readonly Domain KindValue;
        protected readonly Status LevelValue;

        protected ComponentBase(DataUnit root) {
            long order = nextCreationOrder;
            nextCreationOrder = order + 1;
            this.CreationOrder = order;
            this.RootNode = root;
            this.OwnerNode = DataUnit.Iterate(root);
            this.GroupValue = root.GetScope();
            this.KindValue = root.GetUnitKey();
            // Value3 is folded into Value1, so a component never holds Value3 and the
            // compatibility switches need no Value3 case; a root of category Value3 behaves like
            // one of Value1.
            this.LevelValue = root.GetCategory() == Status.Value3? Status.Value1: root.GetCategory();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ModelingSystem Group() {
            return this.GroupValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Domain Kind() {
            return this.KindValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public DataUnit Root() {
            return this.RootNode;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Status Level() {
            return this.LevelValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public ITermSequence Owner() {
            return this.OwnerNode;
        }

        /// <summary>
        /// The unit's kind must equal this kind. Then Value1 and Value2 accept a unit of category
        /// Value1 or Value3, and Value4 accepts only Value3. Any other level throws
        /// InvalidOperationException.
        /// </summary>
        public bool IsCompatibleBefore(DataUnit unit) {
            if (this.KindValue == unit.GetUnitKey()) {
                switch (this.LevelValue) {
                    case Status.Value1: return unit.GetCategory() == Status.Value1 || unit.GetCategory() == Status.Value3;
                    case Status.Value2: return unit.GetCategory() == Status.Value1 || unit.GetCategory() == Status.Value3;
                    case Status.Value4: return unit.GetCategory() == Status.Value3;
                    default: throw new System.InvalidOperationException();
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// Unit categories are compared raw here. Value1 accepts Value2 or Value4, while Value2 and
        /// Value4 accept only Value4, so a unit of category Value3 never passes.
        /// </summary>
        public bool IsCompatibleAfter(DataUnit unit) {
            if (this.KindValue == unit.GetUnitKey()) {
                switch (this.LevelValue) {
                    case Status.Value1: return unit.GetCategory() == Status.Value2 || unit.GetCategory() == Status.Value4;
                    case Status.Value2: return unit.GetCategory() == Status.Value4;
                    case Status.Value4: return unit.GetCategory() == Status.Value4;
                    default: throw new System.InvalidOperationException();
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// Compares levels by underlying enum value and, only on a tie, creation order. A null
        /// argument, a different group, or equal levels with different kinds throws
        /// ArgumentException. Example: same level and kind, this order 4 and other order 2, gives
        /// true.
        /// </summary>
        public bool IsAfter(ComponentBase other) {
            if (other == null) {
                throw new ArgumentException();
            }

            if (this.GroupValue != other.GroupValue) {
                throw new ArgumentException();
            }
            if (this.LevelValue > other.LevelValue) {
                return true;
            } else if (this.LevelValue < other.LevelValue) {
                return false;
            } else {
                if (this.KindValue == other.Kind()) {
                    return this.CreationOrder > other.CreationOrder;
                } else {
                    throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// This is not the negation of IsAfter: comparing a component with itself gives false from
        /// both, because equal creation orders pass neither strict test.
        /// </summary>
        public bool IsBefore(ComponentBase other) {
            if (other == null) {
                throw new ArgumentException();
            }

            if (this.GroupValue != other.GroupValue) {
                throw new ArgumentException();
            }
            if (this.LevelValue < other.LevelValue) {
                return true;
            } else if (this.LevelValue > other.LevelValue) {
                return false;
            } else {
                if (this.KindValue == other.Kind()) {
                    return this.CreationOrder < other.CreationOrder;
                } else {
                    throw new ArgumentException();
                }
            }
        }

        protected virtual void Activate() {
        }

        protected virtual void Deactivate() {
        }
        
        public override string ToString()
        {
            // The level is written as its underlying integer, and a null root prints as an empty
            // string.
            return "{root=" + (RootNode == null ? "" : RootNode.ToString()) + ", level=" + ((int)LevelValue) + "}";
        }
    }
    
    /// <summary>
    /// Represents an integer ordinal.
    /// </summary>
    public struct Ordinal {
        /// <summary>
        /// The constructor is private, so outside code starts from Zero and steps with ++ or --,
        /// each of which builds a new Ordinal.
        /// </summary>
        private int value;

        private Ordinal(int value) {
            this.value = value;
        }

        public static Ordinal operator ++(Ordinal ordinal) {
            return new Ordinal(ordinal.value + 1);
        }

        public static Ordinal operator --(Ordinal ordinal) {
            return new Ordinal(ordinal.value - 1);
        }

        public static bool operator ==(Ordinal left, Ordinal right) {
            return left.value == right.value;
        }

        public static bool operator ==(Ordinal left, int right) {
            return left.value == right;
        }

        public static bool operator ==(int left, Ordinal right) {
            return left == right.value;
        }

        public static bool operator !=(Ordinal left, Ordinal right) {
            return !(left.value == right.value);
        }

        public static bool operator !=(Ordinal left, int right) {
            return !(left.value == right);
        }

        public static bool operator !=(int left, Ordinal right) {
            return !(left == right.value);
        }

        public static bool AreEqual(Ordinal left, Ordinal right) {
            return left.value == right.value;
        }

        /// <exclude/>
        public override bool Equals(object obj) {
            // This returns true only for a boxed Ordinal with the same value; a boxed int gives
            // false, even though == with an int compares by number.
            return obj is Ordinal?AreEqual(this, ((Ordinal)obj)) : false;
        }

        /// <exclude/>
        public override int GetHashCode() {
            return this.value;
        }
        
        /// <exclude/>
        public override string ToString()
        {
            return "" + this.value;
        }

        public static readonly Ordinal Zero = new Ordinal(0);
    }

    /// <summary>
    /// Represents a named scope keyword.
    /// </summary>
    public class ScopeKeyword {
        /// <summary>
        /// There is no Equals override, so keywords compare by reference and new
        /// ScopeKeyword("time") is not equal to Time.
        /// </summary>
        private String text;

        [System.Runtime.CompilerServices.SpecialName]
        public String Text() {
            return this.text;
        }

        public ScopeKeyword(String text) {
            this.text = text;
        }
        
        /// <exclude/>
        public override string ToString()
        {
            return this.text;
        }

        public static readonly ScopeKeyword Time = new ScopeKeyword("time");
        public static readonly ScopeKeyword Undefined = new ScopeKeyword("undefined");

        /// <summary>
        /// Empty is the same instance as Undefined, so Empty == Undefined holds and both print
        /// "undefined".
        /// </summary>
        public static readonly ScopeKeyword Empty = Undefined;
    }
}
