/*
 * Forward scans over a GraphNode array that begin at a given index and return the first node at or
 * after it that has a particular type. The typed overloads first pass that node, cast, to the
 * given callback and then return it, while FindLeaf only returns it. If no such node lies between
 * the start index and the end, each throws KeyNotFoundException.
 */
namespace XmlParsing;

using App.Bases;
using App.Abstractions;
using App.Model;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Shapes;

internal static class ArraySearch
{
    /// <summary>
    /// Example: for nodes [A, s, B] where only s is an ObservableShape, index 0 skips A, calls
    /// action on s and returns s; index 2 reaches the end and throws.
    /// </summary>
    internal static GraphNode FindFromConnector(
        FSharpFunc<ObservableShape, Unit> action, GraphNode[] nodes, int index)
    {
        while (index < nodes.Length)
        {
            if (nodes[index] is ObservableShape shape)
            {
                // The callback runs only for the first match, before the return, so later matching
                // nodes are never seen.
                action.Invoke(shape);
                return nodes[index];
            }

            index = index + 1;
        }

        throw new System.Collections.Generic.KeyNotFoundException("An index satisfying the predicate was not found in the collection.");
    }

    internal static GraphNode FindFromConnector(
        FSharpFunc<DrawingElement, Unit> action, GraphNode[] nodes, int index)
    {
        while (index < nodes.Length)
        {
            if (nodes[index] is DrawingElement element)
            {
                action.Invoke(element);
                return nodes[index];
            }

            index = index + 1;
        }

        throw new System.Collections.Generic.KeyNotFoundException("An index satisfying the predicate was not found in the collection.");
    }

    /// <summary>
    /// Takes no callback; if the index is at or past the length, the loop never runs and it throws
    /// at once.
    /// </summary>
    internal static GraphNode FindLeaf(GraphNode[] nodes, int index)
    {
        while (index < nodes.Length)
        {
            if (nodes[index] is DrawingElement)
            {
                return nodes[index];
            }

            index = index + 1;
        }

        throw new System.Collections.Generic.KeyNotFoundException("An index satisfying the predicate was not found in the collection.");
    }

    internal static GraphNode FindFromConnector(
        FSharpFunc<ShapeElement, Unit> action, GraphNode[] nodes, int index)
    {
        while (index < nodes.Length)
        {
            if (nodes[index] is ShapeElement element)
            {
                action.Invoke(element);
                return nodes[index];
            }

            index = index + 1;
        }

        throw new System.Collections.Generic.KeyNotFoundException("An index satisfying the predicate was not found in the collection.");
    }

    internal static GraphNode FindFromConnector(
        FSharpFunc<NamedItem, Unit> action, GraphNode[] nodes, int index)
    {
        while (index < nodes.Length)
        {
            if (nodes[index] is NamedItem item)
            {
                action.Invoke(item);
                return nodes[index];
            }

            index = index + 1;
        }

        throw new System.Collections.Generic.KeyNotFoundException("An index satisfying the predicate was not found in the collection.");
    }
}
