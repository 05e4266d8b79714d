/*
 * Builds session nodes and supplies small F# function objects and helper predicates for code that
 * works on a graph of nodes and relation pairs. The closures in SessionFunctions pick the Source
 * out of ChangeArgs, test IsComplete on it, and append the writer from Create to a shared list.
 * UnionComparer hashes and compares the seven cases of GraphTerm by tag, then by each case's two
 * fields. Its other helpers test item membership across a pair's endpoint attributes, add or
 * remove a pair on its Source owner after guarding against pending markers, look keys up in a
 * local dictionary before falling back to document children, and check that two nodes' owners
 * match pair by pair.
 */
using System.Collections;
using System.Collections.Generic;
using App.Bases;
using App.Contracts;
using App.Events;
using App.Model;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace XmlParsing {
public static class SessionFunctions {
  /// <summary>
  /// Returns a new Node with the given name, its focus set to a fresh DocumentNode and its action
  /// set to the given option, which may be None.
  /// </summary>
  public static Node CreateSession(string name, FSharpOption<ActionRegister> action) { Node session = new Node(name);
    Node target = session; System.Guid id = System.Guid.NewGuid();
    // The DocumentNode's id is the lowercased text of a new Guid, so every call gives the session
    // a new focus id.
    target.SetFocus(FSharpOption<IDocumentNode>.Some(new DocumentNode(id.ToString().ToLower()))); session.SetAction(action); return session; }
  /// <summary>
  /// A stateless F# function that maps ChangeArgs to its Source; the shared Instance means no
  /// per-use allocation.
  /// </summary>
  [System.Serializable] internal sealed class ProjectValue : FSharpFunc<ChangeArgs, IOperationSource> { [System.Diagnostics.DebuggerNonUserCode] internal ProjectValue() {}
    public override IOperationSource Invoke(ChangeArgs args) { return args.Source; } internal static readonly ProjectValue Instance = new ProjectValue(); }
  /// <summary>
  /// A predicate that passes a source on only when IsComplete returns true.
  /// </summary>
  [System.Serializable] internal sealed class TestValue : FSharpFunc<IOperationSource, bool> { [System.Diagnostics.DebuggerNonUserCode] internal TestValue() {}
    public override bool Invoke(IOperationSource source) { return source.IsComplete(); } internal static readonly TestValue Instance = new TestValue(); }
  /// <summary>
  /// Holds the caller's list by reference, so every Invoke adds to that same list and the caller
  /// sees the results after the iteration ends.
  /// </summary>
  [System.Serializable] internal sealed class AppendToList : FSharpFunc<IOperationSource, Unit> { public List<IOperationWriter> Items;
    [System.Diagnostics.DebuggerNonUserCode] internal AppendToList(List<IOperationWriter> items) { this.Items = items; }
    /// <summary>
    /// Returning null here is the F# Unit value, which is all a side-effecting FSharpFunc needs to
    /// return.
    /// </summary>
    public override Unit Invoke(IOperationSource source) { this.Items.Add(source.Create()); return null; } }
  /// <summary>
  /// Same projection as ProjectValue, kept as a separate singleton type.
  /// </summary>
  [System.Serializable] internal sealed class ProjectEntry : FSharpFunc<ChangeArgs, IOperationSource> { [System.Diagnostics.DebuggerNonUserCode] internal ProjectEntry() {}
    public override IOperationSource Invoke(ChangeArgs args) { return args.Source; } internal static readonly ProjectEntry Instance = new ProjectEntry(); }
  [System.Serializable] internal sealed class TestEntry : FSharpFunc<IOperationSource, bool> { [System.Diagnostics.DebuggerNonUserCode] internal TestEntry() {}
    public override bool Invoke(IOperationSource source) { return source.IsComplete(); } internal static readonly TestEntry Instance = new TestEntry(); }
  /// <summary>
  /// Same behaviour as AppendToList: each Invoke calls Create on the source and adds the writer to
  /// the shared Items list.
  /// </summary>
  [System.Serializable] internal sealed class AppendEntries : FSharpFunc<IOperationSource, Unit> { public List<IOperationWriter> Items;
    [System.Diagnostics.DebuggerNonUserCode] internal AppendEntries(List<IOperationWriter> items) { this.Items = items; }
    public override Unit Invoke(IOperationSource source) { this.Items.Add(source.Create()); return null; } } }
internal static class UnionComparer {
  /// <summary>
  /// Seeds the hash with the case tag, so two cases that hold equal fields still hash differently,
  /// then mixes in both fields.
  /// </summary>
  internal static int HashUnionCase(IEqualityComparer comparer, GraphTerm term, Unit unit) { int hash = 0;
    switch (term.Tag) {
      case 0:
      // Any tag not listed falls through to this branch and is read as a JoinTerm.
      default: {
        GraphTerm.JoinTerm join = term as GraphTerm.JoinTerm; hash = 0;
        // Mixing step: the new hash is the constant plus the field hash plus the old hash shifted
        // left 6 and right 2. For tag 0 the first step gives the constant plus hash(Right), since
        // 0 shifted is 0. Overflow wraps because the arithmetic is unchecked.
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, join.Right) + ((hash << 6) + (hash >> 2)));
        // Left is mixed in after Right, so the order matters; swapping the two lines would change
        // every hash stored so far.
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, join.Left) + ((hash << 6) + (hash >> 2))); return hash; }
      case 1: {
        GraphTerm.LinkTerm link = term as GraphTerm.LinkTerm; hash = 1;
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, link.Right) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, link.Left) + ((hash << 6) + (hash >> 2))); return hash; }
      case 2: {
        GraphTerm.ForkTerm fork = term as GraphTerm.ForkTerm; hash = 2;
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, fork.Right) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, fork.Left) + ((hash << 6) + (hash >> 2))); return hash; }
      case 3: {
        GraphTerm.BranchTerm branch = term as GraphTerm.BranchTerm; hash = 3;
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, branch.Right) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, branch.Left) + ((hash << 6) + (hash >> 2))); return hash; }
      case 4: {
        GraphTerm.ChainTerm chain = term as GraphTerm.ChainTerm; hash = 4;
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, chain.Right) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, chain.Left) + ((hash << 6) + (hash >> 2))); return hash; }
      case 5: {
        GraphTerm.BindTerm bind = term as GraphTerm.BindTerm; hash = 5;
        // BindTerm mixes Mapping first and then Source, and ApplyTerm mixes Argument first and
        // then Function.
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<Node>(comparer, bind.Mapping) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, bind.Source) + ((hash << 6) + (hash >> 2))); return hash; }
      case 6: {
        GraphTerm.ApplyTerm apply = term as GraphTerm.ApplyTerm; hash = 6;
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<GraphNode>(comparer, apply.Argument) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (GenericHashWithComparerIntrinsic<Node>(comparer, apply.Function) + ((hash << 6) + (hash >> 2))); return hash; } } }
  /// <summary>
  /// Reads the case from first only and casts second to that same case, so callers must already
  /// know that both terms have the same Tag.
  /// </summary>
  internal static bool UnionCasesEqual(GraphTerm first, GraphTerm second, IEqualityComparer comparer, Unit unit) {
    switch (first.Tag) {
      case 0:
      default: {
        GraphTerm.JoinTerm x = first as GraphTerm.JoinTerm; GraphTerm.JoinTerm y = second as GraphTerm.JoinTerm;
        // Short-circuits: Right is compared only when Left is equal.
        if (GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Left, y.Left)) return GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Right, y.Right); return false; }
      case 1: {
        GraphTerm.LinkTerm x = first as GraphTerm.LinkTerm; GraphTerm.LinkTerm y = second as GraphTerm.LinkTerm;
        if (GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Left, y.Left)) return GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Right, y.Right); return false; }
      case 2: {
        GraphTerm.ForkTerm x = first as GraphTerm.ForkTerm; GraphTerm.ForkTerm y = second as GraphTerm.ForkTerm;
        if (GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Left, y.Left)) return GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Right, y.Right); return false; }
      case 3: {
        GraphTerm.BranchTerm x = first as GraphTerm.BranchTerm; GraphTerm.BranchTerm y = second as GraphTerm.BranchTerm;
        if (GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Left, y.Left)) return GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Right, y.Right); return false; }
      case 4: {
        GraphTerm.ChainTerm x = first as GraphTerm.ChainTerm; GraphTerm.ChainTerm y = second as GraphTerm.ChainTerm;
        if (GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Left, y.Left)) return GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Right, y.Right); return false; }
      case 5: {
        GraphTerm.BindTerm x = first as GraphTerm.BindTerm; GraphTerm.BindTerm y = second as GraphTerm.BindTerm;
        // BindTerm compares Source before Mapping, and ApplyTerm compares Function before
        // Argument.
        if (GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Source, y.Source)) return GenericEqualityWithComparerIntrinsic<Node>(comparer, x.Mapping, y.Mapping); return false; }
      case 6: {
        GraphTerm.ApplyTerm x = first as GraphTerm.ApplyTerm; GraphTerm.ApplyTerm y = second as GraphTerm.ApplyTerm;
        if (GenericEqualityWithComparerIntrinsic<Node>(comparer, x.Function, y.Function)) return GenericEqualityWithComparerIntrinsic<GraphNode>(comparer, x.Argument, y.Argument); return false; } } }
  /// <summary>
  /// Returns false only when item is in the attributes of both Source and Target. If Source lacks
  /// it, Target is never checked.
  /// </summary>
  internal static bool NotInUnionSets(object item, RelationPair pair) {
    GraphNode node = pair.Source;
    if (node.Attributes().Contains(item)) { node = pair.Target; return !node.Attributes().Contains(item); } return true; }
  /// <summary>
  /// Throws if either endpoint can run Pending. If the parent element can, it is sent an Add
  /// operation for the pair. Then the pair is added to Source's owner.
  /// </summary>
  internal static void RemoveWithEvent(Graph graph, RelationPair pair) {
    if (pair.Source.CanRun(Marker.Pending)) throw new System.InvalidOperationException();
    if (pair.Target.CanRun(Marker.Pending)) throw new System.InvalidOperationException();
    // The operation is applied before the owner changes, so the parent sees it first.
    if (graph.ParentElement.CanRun(Marker.Pending)) graph.ParentElement.Apply(new OperationFactory(RelationOp.Add, pair, false, true));
    pair.Source.Owner().Add(pair); }
  /// <summary>
  /// True when node is the pair's Source; otherwise true only if Source is not a prototype.
  /// </summary>
  internal static bool IsSetOrEmpty(GraphNode node, RelationPair pair) {
    if (GenericEqualityIntrinsic<GraphNode>(pair.Source, node)) return true;
    return !pair.Source.IsPrototype(); }
  /// <summary>
  /// True when node is the pair's Source; otherwise true only if Source's attributes do not contain
  /// item.
  /// </summary>
  internal static bool IsMemberOrAbsent(object item, GraphNode node, RelationPair pair) {
    if (GenericEqualityIntrinsic<GraphNode>(pair.Source, node)) return true;
    GraphNode source = pair.Source;
    return !source.Attributes().Contains(item); }
  /// <summary>
  /// Same rule as NotInUnionSets: false only when both endpoints contain item.
  /// </summary>
  internal static bool NotInEitherSet(object item, RelationPair pair) {
    GraphNode node = pair.Source;
    if (node.Attributes().Contains(item)) { node = pair.Target; return !node.Attributes().Contains(item); } return true; }
  /// <summary>
  /// Same guards and order as RemoveWithEvent, but it sends a Remove operation and removes the pair
  /// from Source's owner.
  /// </summary>
  internal static void RemoveWithSignal(Graph graph, RelationPair pair) {
    if (pair.Source.CanRun(Marker.Pending)) throw new System.InvalidOperationException();
    if (pair.Target.CanRun(Marker.Pending)) throw new System.InvalidOperationException();
    if (graph.ParentElement.CanRun(Marker.Pending)) graph.ParentElement.Apply(new OperationFactory(RelationOp.Remove, pair, false, true));
    pair.Source.Owner().Remove(pair); }
  /// <summary>
  /// Wraps the two lookup functions and both nodes in a RelationMatcher, used as the per-pair
  /// predicate in AllMatch.
  /// </summary>
  internal static FSharpFunc<RelationPair, bool> CreateMatchFilter(FSharpFunc<string, bool> hasKey, FSharpFunc<string, GraphNode> getNode, GraphNode left, GraphNode right) {
    return new GraphSerializerSetup.RelationMatcher(hasKey, getNode, left, right); }
  /// <summary>
  /// Compares the owner counts first, so a size mismatch returns false without calling the matcher.
  /// </summary>
  internal static bool AllMatch(FSharpFunc<string, bool> hasKey, FSharpFunc<string, GraphNode> getNode, GraphNode left, GraphNode right) {
    if (left.Owner().Count() == right.Owner().Count()) { MemberSequence members = right.Owner();
      // Walks right's owner members and stops at the first pair the matcher rejects. With two
      // empty owners the result is true.
      return SeqModule.ForAll<RelationPair>(CreateMatchFilter(hasKey, getNode, left, right), members); }
    return false; }
  /// <summary>
  /// Identical rule to NotInUnionSets.
  /// </summary>
  internal static bool NotInBothSets(object item, RelationPair pair) {
    GraphNode node = pair.Source;
    if (node.Attributes().Contains(item)) { node = pair.Target; return !node.Attributes().Contains(item); } return true; }
  /// <summary>
  /// Identical rule to IsMemberOrAbsent.
  /// </summary>
  internal static bool IsOwnerOrAbsent(object item, GraphNode node, RelationPair pair) {
    if (GenericEqualityIntrinsic<GraphNode>(pair.Source, node)) return true;
    GraphNode source = pair.Source;
    return !source.Attributes().Contains(item); }
  /// <summary>
  /// Identical rule to NotInUnionSets, despite the name.
  /// </summary>
  internal static bool NotInFirstSet(object item, RelationPair pair) {
    GraphNode node = pair.Source;
    if (node.Attributes().Contains(item)) { node = pair.Target; return !node.Attributes().Contains(item); } return true; }
  /// <summary>
  /// The local nodes dictionary is checked before the source's children, so a key present in both
  /// is found from the dictionary.
  /// </summary>
  internal static bool ContainsKeyInSource(IDocumentNode source, Dictionary<string, GraphNode> nodes, string key) {
    if (nodes.ContainsKey(key)) return true;
    return source.Children().ContainsKey(key); }
  /// <summary>
  /// Takes the dictionary entry when present; otherwise unboxes the child stored under key to
  /// GraphNode. It pairs with ContainsKeyInSource in the shape of the hasKey and getNode functions.
  /// </summary>
  internal static GraphNode GetFromSource(IDocumentNode source, Dictionary<string, GraphNode> nodes, string key) {
    if (nodes.ContainsKey(key)) return nodes[key];
    return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<GraphNode>(source.Children()[key]); }
  /// <summary>
  /// Same lookup order as ContainsKeyInSource, but the fallback goes through the provider's
  /// Document children.
  /// </summary>
  internal static bool ContainsKeyInProvider(ToggleOperation provider, Dictionary<string, GraphNode> nodes, string key) {
    ToggleOperation current = provider;
    if (nodes.ContainsKey(key)) return true;
    return current.Document.Children().ContainsKey(key); }
  /// <summary>
  /// Dictionary first, then the unboxed child of provider.Document under key.
  /// </summary>
  internal static GraphNode GetFromProvider(ToggleOperation provider, Dictionary<string, GraphNode> nodes, string key) {
    ToggleOperation current = provider;
    if (nodes.ContainsKey(key)) return nodes[key];
    return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<GraphNode>(current.Document.Children()[key]); }
  /// <summary>
  /// Checks pairs from index up to count and returns true once index reaches count; count must not
  /// exceed the array length. Calling it with index 0 and count 0 returns true.
  /// </summary>
  internal static bool AllPairsEqual(System.Tuple<App.Bases.GraphNode, App.Bases.GraphNode>[] pairs, int count, int index) {
    while (true) {
      if (index >= count) return true;
      System.Tuple<App.Bases.GraphNode, App.Bases.GraphNode> pair = pairs[index];
      // Moves to the next pair only while Item1.CanDetach(Item2) holds; the first failure leaves
      // the loop and returns false.
      if (pair.Item1.CanDetach(pair.Item2)) { index = index + 1; continue; } break; }
    return false; }
  /// <summary>
  /// Same case order and field order as UnionCasesEqual, but it uses the ER form of F# generic
  /// equality and takes no comparer. The caller must again ensure both terms share a tag.
  /// </summary>
  internal static bool UnionCasesEqualStrict(GraphTerm first, GraphTerm second, Unit unit) {
    switch (first.Tag) {
      case 0:
      default: {
        GraphTerm.JoinTerm x = first as GraphTerm.JoinTerm; GraphTerm.JoinTerm y = second as GraphTerm.JoinTerm;
        if (GenericEqualityERIntrinsic<GraphNode>(x.Left, y.Left)) return GenericEqualityERIntrinsic<GraphNode>(x.Right, y.Right); return false; }
      case 1: {
        GraphTerm.LinkTerm x = first as GraphTerm.LinkTerm; GraphTerm.LinkTerm y = second as GraphTerm.LinkTerm;
        if (GenericEqualityERIntrinsic<GraphNode>(x.Left, y.Left)) return GenericEqualityERIntrinsic<GraphNode>(x.Right, y.Right); return false; }
      case 2: {
        GraphTerm.ForkTerm x = first as GraphTerm.ForkTerm; GraphTerm.ForkTerm y = second as GraphTerm.ForkTerm;
        if (GenericEqualityERIntrinsic<GraphNode>(x.Left, y.Left)) return GenericEqualityERIntrinsic<GraphNode>(x.Right, y.Right); return false; }
      case 3: {
        GraphTerm.BranchTerm x = first as GraphTerm.BranchTerm; GraphTerm.BranchTerm y = second as GraphTerm.BranchTerm;
        if (GenericEqualityERIntrinsic<GraphNode>(x.Left, y.Left)) return GenericEqualityERIntrinsic<GraphNode>(x.Right, y.Right); return false; }
      case 4: {
        GraphTerm.ChainTerm x = first as GraphTerm.ChainTerm; GraphTerm.ChainTerm y = second as GraphTerm.ChainTerm;
        if (GenericEqualityERIntrinsic<GraphNode>(x.Left, y.Left)) return GenericEqualityERIntrinsic<GraphNode>(x.Right, y.Right); return false; }
      case 5: {
        GraphTerm.BindTerm x = first as GraphTerm.BindTerm; GraphTerm.BindTerm y = second as GraphTerm.BindTerm;
        if (GenericEqualityERIntrinsic<GraphNode>(x.Source, y.Source)) return GenericEqualityERIntrinsic<Node>(x.Mapping, y.Mapping); return false; }
      case 6: {
        GraphTerm.ApplyTerm x = first as GraphTerm.ApplyTerm; GraphTerm.ApplyTerm y = second as GraphTerm.ApplyTerm;
        if (GenericEqualityERIntrinsic<Node>(x.Function, y.Function)) return GenericEqualityERIntrinsic<GraphNode>(x.Argument, y.Argument); return false; } } } } }
