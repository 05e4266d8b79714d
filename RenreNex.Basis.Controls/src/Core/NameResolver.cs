/*
 * Static helpers that read chains of indexed accesses such as a[i][j], where each access's Source
 * is the next inner access and the innermost Source is the root. Index names are extracted level
 * by level. They are then either compared between two chains or used to wrap an Expression once
 * per level, in one of two orders. Any level whose index is neither a name nor a list of names
 * stops the work with an ErrorBase carrying that index's span.
 */
using Blocks;
using CodeDomAdapters;
using Model;

namespace Core
{
    /// <summary>
    /// Resolves the index names of indexed accesses.
    /// </summary>
    public class NameResolver
    {
        private static string[] GetIndexNames(IndexedAccess access)
        {
            return GetIndexNames(access, access.Index);
        }

        /// <summary>
        /// A single name gives a one-element array, and a list node gives one name per item in
        /// order. So [i, j] yields {"i","j"} and an empty list yields an empty array.
        /// </summary>
        private static string[] GetIndexNames(IndexedAccess access, Node index)
        {
            NamedBinding binding = index as NamedBinding;
            if (binding != null)
            {
                return new string[] { binding.GetName() };
            }

            ArrayNode array = index as ArrayNode;
            if (array != null)
            {
                string[] names = new string[array.GetItems().Length];
                for (int i = 0; i < names.Length; i++)
                {
                    Node item = array.GetItems()[i];
                    if (item is NamedBinding)
                    {
                        names[i] = (item as NamedBinding).GetName();
                    }
                    else
                    {
                        // Rejects the first list item that is not a name, reporting that item's
                        // own span rather than the whole index.
                        throw new ErrorBase(item.Span(), "A variable name is expected: " + item?.ToString());
                    }
                }
                return names;
            }

            throw new ErrorBase(index.Span(), "An index name is expected");
        }

        /// <summary>
        /// Return the index items of the specified access.
        /// </summary>
        public static Node[] IndexItemsOf(IndexedAccess access)
        {
            return IndexItemsOf(access, access.Index);
        }

        /// <summary>
        /// Unlike the name lookup, this accepts any index node. A non-list index comes back alone,
        /// and a list's items are copied into a new array the caller may change.
        /// </summary>
        private static Node[] IndexItemsOf(IndexedAccess access, Node index)
        {
            ArrayNode array = index as ArrayNode;
            if (array == null)
            {
                return new Node[] { index };
            }

            Node[] items = new Node[array.GetItems().Length];
            array.GetItems().CopyTo(items, 0);
            return items;
        }

        /// <summary>
        /// Return the binding at the root of the specified access.
        /// </summary>
        public static NamedBinding FindRoot(IndexedAccess access)
        {
            // Walks inward to the innermost access; for a[i][j] the root is a, and null is
            // returned when that innermost source is not a name.
            while (access.Source is IndexedAccess)
            {
                access = (IndexedAccess)access.Source;
            }
            return access.Source as NamedBinding;
        }

        /// <summary>
        /// Apply the index scopes from the innermost access outwards.
        /// </summary>
        public static Expression ApplyScopes(IndexedAccess access, Expression expression)
        {
            // Wraps the expression with the given access's names first, then with each inner
            // level's, so a[i][j] gives Call(Call(e, {j}), {i}).
            while (access != null)
            {
                string[] names = GetIndexNames(access);
                access = access.Source as IndexedAccess;
                expression = Expression.Call(expression, Expression.LiftStringArray(names), names);
            }
            return expression;
        }

        /// <summary>
        /// Apply the index scopes from the outermost access inwards.
        /// </summary>
        public static Expression ApplyScopesRecursive(IndexedAccess access, Expression expression)
        {
            if (access != null)
            {
                string[] names = GetIndexNames(access);
                // Recursing before wrapping puts the innermost level's names closest to the
                // expression, so a[i][j] gives Invoke(Invoke(e, {i}), {j}).
                expression = ApplyScopesRecursive(access.Source as IndexedAccess, expression);
                expression = Expression.Invoke(expression, Expression.LiftStringArray(names));
            }
            return expression;
        }

        /// <summary>
        /// Test whether both accesses have the same index names.
        /// </summary>
        public static bool HasSameNames(IndexedAccess first, IndexedAccess second)
        {
            // Steps both chains together. At each level the name lists must match in length and,
            // in order, by ordinal string comparison. The roots are never compared, so a[i][j] and
            // b[i][j] match.
            for (; first != null && second != null; first = first.Source as IndexedAccess, second = second.Source as IndexedAccess)
            {
                string[] firstNames = GetIndexNames(first);
                string[] secondNames = GetIndexNames(second);
                if (firstNames.Length != secondNames.Length)
                {
                    return false;
                }
                for (int i = 0; i < firstNames.Length; i++)
                {
                    if (firstNames[i] != secondNames[i])
                    {
                        return false;
                    }
                }
            }
            // Both are null only when the chains ended together; chains of different depth count
            // as different.
            return first == null && second == null;
        }

        public NameResolver()
        {
        }
    }
}
