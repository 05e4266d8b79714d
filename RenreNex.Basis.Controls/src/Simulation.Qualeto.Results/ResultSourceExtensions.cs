/*
 * Builds result sources for Queue, Facility, Storage, LinkChain, TransactCounter and Ref values,
 * and for Array1 through Array5 values of them. Every builder is an overload of one method name,
 * so the caller's static type picks the overload. A single value goes straight to its
 * ResultSourceModule factory. An array overload passes its value to a private Items overload, with
 * a lambda that calls that same factory for one item. Items asks Sources for one child source per
 * element and wraps them with ResultSourceModule.FromArray; for deeper arrays the per-element
 * function is Items again, so nesting unwinds one level per call.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Blocks;

namespace Simulation.Qualeto.Results;

/// <summary>
/// Creates the result sources of the resources and references of a model, and of arrays of them:
/// an array's source holds one source per item, named with the item's index, as in "name[2]" or
/// "name[1][3]" for nested arrays.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class ResultSourceExtensions
{
    /// <summary>
    /// A lone Queue goes to its factory unchanged. The five overloads after it differ only in how
    /// many array levels wrap the Queue, and each item lambda captures id, so every item source
    /// carries the same id as the array source around it.
    /// </summary>
    public static ResultSource __n752b98d93435d9d359ea7689(string name, Queue value, ResultId id) => ResultSourceModule.FromQueue(name, value, id);

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array1<Queue> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromQueue(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array2<Queue> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromQueue(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array3<Queue> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromQueue(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array4<Queue> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromQueue(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array5<Queue> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromQueue(s, x, id));

    /// <summary>
    /// The Facility overloads keep T generic and pass it through to the factory. The LinkChain and
    /// Ref groups below follow the same shape, and their item lambdas close over id in the same
    /// way.
    /// </summary>
    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Facility<T> value, ResultId id) => ResultSourceModule.FromFacility(name, value, id);

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array1<Facility<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromFacility(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array2<Facility<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromFacility(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array3<Facility<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromFacility(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array4<Facility<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromFacility(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array5<Facility<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromFacility(s, x, id));

    /// <summary>
    /// Storage follows the non-generic pattern of Queue: one overload for a single value, then one
    /// for each depth from Array1 to Array5.
    /// </summary>
    public static ResultSource __n752b98d93435d9d359ea7689(string name, Storage value, ResultId id) => ResultSourceModule.FromStorage(name, value, id);

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array1<Storage> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromStorage(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array2<Storage> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromStorage(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array3<Storage> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromStorage(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array4<Storage> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromStorage(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array5<Storage> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromStorage(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, LinkChain<T> value, ResultId id) => ResultSourceModule.FromLinkChain(name, value, id);

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array1<LinkChain<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromLinkChain(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array2<LinkChain<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromLinkChain(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array3<LinkChain<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromLinkChain(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array4<LinkChain<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromLinkChain(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array5<LinkChain<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromLinkChain(s, x, id));

    /// <summary>
    /// TransactCounter has the same set of six non-generic overloads, each building its items with
    /// FromTransactCounter.
    /// </summary>
    public static ResultSource __n752b98d93435d9d359ea7689(string name, TransactCounter value, ResultId id) => ResultSourceModule.FromTransactCounter(name, value, id);

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array1<TransactCounter> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromTransactCounter(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array2<TransactCounter> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromTransactCounter(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array3<TransactCounter> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromTransactCounter(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array4<TransactCounter> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromTransactCounter(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689(string name, Array5<TransactCounter> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromTransactCounter(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Ref<T> value, ResultId id) => ResultSourceModule.FromRef(name, value, id);

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array1<Ref<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromRef(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array2<Ref<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromRef(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array3<Ref<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromRef(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array4<Ref<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromRef(s, x, id));

    public static ResultSource __n752b98d93435d9d359ea7689<T>(string name, Array5<Ref<T>> value, ResultId id) =>
        Items(name, value, id, (s, x) => ResultSourceModule.FromRef(s, x, id));

    /// <summary>
    /// With one level, Sources applies item directly to each element. For name "q", StartIndex 1
    /// and three queues, the children are "q[1]", "q[2]" and "q[3]", grouped by FromArray under
    /// "q". An empty Array gives a zero-length children array, and a null Array throws at
    /// items.Length.
    /// </summary>
    private static ResultSource Items<T>(string name, Array1<T> array, ResultId id, Func<string, T, ResultSource> item) =>
        ResultSourceModule.FromArray(name, Sources(name, array.StartIndex, array.Array, item), id);

    /// <summary>
    /// Here the element function is Items again, so each element uses its own start index. With
    /// name "q", outer start 0 and inner start 1, the child is "q[0]" and its children are
    /// "q[0][1]", "q[0][2]" and so on. The item function and id pass unchanged to every level.
    /// </summary>
    private static ResultSource Items<T>(string name, Array2<T> array, ResultId id, Func<string, T, ResultSource> item) =>
        ResultSourceModule.FromArray(name, Sources(name, array.StartIndex, array.Array, (s, x) => Items(s, x, id, item)), id);

    /// <summary>
    /// Three to five levels repeat the two-level body; only the array type differs, and each
    /// element resolves to the Items overload for its own type.
    /// </summary>
    private static ResultSource Items<T>(string name, Array3<T> array, ResultId id, Func<string, T, ResultSource> item) =>
        ResultSourceModule.FromArray(name, Sources(name, array.StartIndex, array.Array, (s, x) => Items(s, x, id, item)), id);

    private static ResultSource Items<T>(string name, Array4<T> array, ResultId id, Func<string, T, ResultSource> item) =>
        ResultSourceModule.FromArray(name, Sources(name, array.StartIndex, array.Array, (s, x) => Items(s, x, id, item)), id);

    private static ResultSource Items<T>(string name, Array5<T> array, ResultId id, Func<string, T, ResultSource> item) =>
        ResultSourceModule.FromArray(name, Sources(name, array.StartIndex, array.Array, (s, x) => Items(s, x, id, item)), id);

    /// <summary>
    /// The index in each child name is startIndex plus the position in items, not the position
    /// alone, so a start index of 1 names the first child "[1]" and a start of 0 names it "[0]".
    /// </summary>
    private static ResultSource[] Sources<T>(string name, int startIndex, T[] items, Func<string, T, ResultSource> item)
    {
        // The result is sized to the element count, so it holds exactly one source per element, in
        // element order.
        ResultSource[] sources = new ResultSource[items.Length];
        for (int i = 0; i < items.Length; i++)
            sources[i] = item(name + "[" + (startIndex + i) + "]", items[i]);
        return sources;
    }
}
