/*
 * Supplies small F# function objects, nested in GraphSerializerSetup, that plug into XML parser
 * combinators, sequence filters and XmlWriter output for a graph of nodes. Node headers are read
 * as a chain of closures: GuidReader reads "guid", TextReader reads "text", PresentableReader
 * reads "presentable" and DescriptionReader reads "description". DescriptionResultReader then
 * normalises the kind and the flag and hands over to GraphReaders.NodesAndRelations and
 * SettingsBuilder, with each step carrying the earlier values in its fields.
 * NodesAndRelationsReader and its Alt create one dictionary and one list per parse, share them
 * between the readers of the "nodes" and "relations" elements, and return both through a result
 * closure. Other readers resolve a node by guid, by generated id or by registered name and then
 * run that node's own reader. The accessors map ElementSource slots onto GraphNode links, and many
 * of the remaining adapters are fieldless singletons exposed through a static Instance.
 */
namespace XmlParsing {
  internal static partial class GraphSerializerSetup {
/// <summary>
/// Adapts a GraphNode to the ElementSource contract of two node-valued slots (First, Second) and
/// one Unit-valued sibling slot, each with a getter and a setter. The getter and setter of a slot
/// call differently named GraphNode members: GetFirst reads GetParentOption while SetFirst calls
/// SetBinding, and GetSecond reads GetChildList while SetSecond calls SetLastChild. A value written
/// through a setter is therefore not read back by the same slot's getter unless GraphNode links
/// those members.
/// </summary>
[global::System.Serializable]
internal sealed class ParentLinkAccessor : global::App.Contracts.ElementSource<global::App.Bases.GraphNode>  {
  /// <summary>
  /// GetFirst maps to the parent option.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetFirst(global::App.Bases.GraphNode me) {
    // The option is returned as GetParentOption produced it, with no wrapping; an F# None reaches
    // the caller as null.
    return me.GetParentOption();
  }
  /// <summary>
  /// GetSecond maps to GetChildList.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetSecond(global::App.Bases.GraphNode me) {
    // Passed through unchanged, so the caller sees exactly the option GetChildList builds.
    return me.GetChildList();
  }
  /// <summary>
  /// The sibling slot maps to GetChildOption.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> GetSiblingLink(global::App.Bases.GraphNode me) {
    // The sibling slot only signals presence: Some(()) or None, with no node attached, so callers
    // cannot follow it to another node.
    return me.GetChildOption();
  }
  public override void SetFirst(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // The option, including None, is handed on as is. SetSiblingLink also calls SetBinding, but
    // with a Unit option, so the two calls pass different argument types.
    me.SetBinding(value);
  }
  public override void SetSecond(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // Second-slot write; it goes to SetLastChild, which is not the member GetSecond reads.
    me.SetLastChild(value);
  }
  public override void SetSiblingLink(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> value) {
    // Sibling-slot write with a Unit option; no node reference is stored through this slot.
    me.SetBinding(value);
  }
}

/// <summary>
/// A second ElementSource mapping, over sibling and child links. The getters read next sibling,
/// first child and previous sibling, while the setters write next sibling, previous sibling and
/// last sibling. Only slot First reads and writes a matching pair of links (GetNextSibling and
/// SetNextSibling).
/// </summary>
[global::System.Serializable]
internal sealed class ChildLinkAccessor : global::App.Contracts.ElementSource<global::App.Bases.GraphNode>  {
  /// <summary>
  /// GetFirst and GetSecond map to the next sibling and first child. The sibling slot maps to the
  /// previous sibling.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetFirst(global::App.Bases.GraphNode me) {
    // Passed through unchanged from GetNextSibling.
    return me.GetNextSibling();
  }
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetSecond(global::App.Bases.GraphNode me) {
    // Slot Second reads the first child, while SetSecond writes the previous-sibling link.
    return me.GetFirstChild();
  }
  public override global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> GetSiblingLink(global::App.Bases.GraphNode me) {
    // A Unit option again: it reports only whether GetPreviousSibling finds something.
    return me.GetPreviousSibling();
  }
  public override void SetFirst(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // Matches GetFirst, so a value written here is the one GetNextSibling reads back, assuming
    // GraphNode pairs those members.
    me.SetNextSibling(value);
  }
  public override void SetSecond(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // The option is forwarded without change; None is passed on rather than skipped.
    me.SetPreviousSibling(value);
  }
  public override void SetSiblingLink(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> value) {
    // Sibling-slot write through SetLastSibling, with a Unit option.
    me.SetLastSibling(value);
  }
}

/// <summary>
/// A third ElementSource mapping. Getters read last child, left child and first sibling; setters go
/// to SetChildList, SetChildListTail and SetChildListEnd.
/// </summary>
[global::System.Serializable]
internal sealed class SiblingLinkAccessor : global::App.Contracts.ElementSource<global::App.Bases.GraphNode>  {
  /// <summary>
  /// GetFirst and GetSecond map to the last child and left child. The sibling slot maps to the
  /// first sibling.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetFirst(global::App.Bases.GraphNode me) {
    // Slot First of this accessor is the last child, not the first.
    return me.GetLastChild();
  }
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetSecond(global::App.Bases.GraphNode me) {
    // Slot Second reads the left child.
    return me.GetLeftChild();
  }
  public override global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> GetSiblingLink(global::App.Bases.GraphNode me) {
    // Unit option from GetFirstSibling: presence only.
    return me.GetFirstSibling();
  }
  public override void SetFirst(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // SetFirst writes through SetChildList, while GetFirst reads GetLastChild.
    me.SetChildList(value);
  }
  public override void SetSecond(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // SetSecond writes through SetChildListTail, while GetSecond reads GetLeftChild.
    me.SetChildListTail(value);
  }
  public override void SetSiblingLink(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> value) {
    // The sibling slot is written through SetChildListEnd and read through GetFirstSibling.
    me.SetChildListEnd(value);
  }
}

/// <summary>
/// A fourth ElementSource mapping, over left and right links. Getters read left end, right child
/// and right end; setters write left child, right child and right end.
/// </summary>
[global::System.Serializable]
internal sealed class DocumentLinkAccessor : global::App.Contracts.ElementSource<global::App.Bases.GraphNode>  {
  /// <summary>
  /// GetFirst and GetSecond map to the left end and right child. The sibling slot maps to the right
  /// end.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetFirst(global::App.Bases.GraphNode me) {
    // Slot First reads the left end, while SetFirst writes the left child.
    return me.GetLeftEnd();
  }
  public override global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> GetSecond(global::App.Bases.GraphNode me) {
    // Reads the right child; SetSecond writes the same named link, so this slot pairs up.
    return me.GetRightChild();
  }
  public override global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> GetSiblingLink(global::App.Bases.GraphNode me) {
    // Unit option: only whether a right end is present.
    return me.GetRightEnd();
  }
  public override void SetFirst(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // Writes the left child, not the left end that GetFirst reads.
    me.SetLeftChild(value);
  }
  public override void SetSecond(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode> value) {
    // Matches GetSecond: both use the right-child link.
    me.SetRightChild(value);
  }
  public override void SetSiblingLink(global::App.Bases.GraphNode me, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.Unit> value) {
    // Matches GetSiblingLink: both use the right-end link with a Unit option.
    me.SetRightEnd(value);
  }
}

/// <summary>
/// A boolean node filter packaged as an FSharpFunc so it can be passed to F# sequence functions. It
/// holds no fields, so a single shared instance serves every caller.
/// </summary>
[global::System.Serializable]
internal sealed class IsFolderPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  /// <summary>
  /// Stateless singleton shared by every caller; it is created once in the static constructor.
  /// </summary>
  internal static readonly IsFolderPredicate Instance;
  /// <summary>
  /// Internal and parameterless; callers are expected to use Instance rather than create copies.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsFolderPredicate() {
  }
  public override bool Invoke(global::App.Bases.GraphNode me) {
    // A node counts as a folder exactly when IsExpanded() is true.
    return me.IsExpanded();
  }
  /// <summary>
  /// The CLR runs a static constructor once, before Instance is first read, so Instance is never
  /// observed as null from outside the class.
  /// </summary>
  static IsFolderPredicate() {
    Instance = new GraphSerializerSetup.IsFolderPredicate ();
  }
}

/// <summary>
/// A type-test filter: it passes nodes whose runtime type is App.Events.Variant or derives from it.
/// The class holds no fields, and Instance is its single shared copy.
/// </summary>
[global::System.Serializable]
internal sealed class IsVariantPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly IsVariantPredicate Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsVariantPredicate() {
  }
  public override bool Invoke(global::App.Bases.GraphNode me) {
    // GraphNode is a reference type, so this assignment is only an upcast to object; no boxing or
    // copying takes place.
    object elm_obj = me;
    // A type test only. Any subclass of Variant also matches, and a null node gives false.
    global::App.Events.Variant elm = elm_obj as global::App.Events.Variant;
    // The if and else return exactly the result of the null test, so Invoke is equivalent to
    // testing "elm != null".
    if (elm != null) {
      return true;
    }
    else {
      return false;
    }
  }
  /// <summary>
  /// Runs once, before the first use of Instance.
  /// </summary>
  static IsVariantPredicate() {
    Instance = new GraphSerializerSetup.IsVariantPredicate ();
  }
}

/// <summary>
/// Gives the same answer as IsFolderPredicate for every node; it is a separate singleton of a
/// separate type.
/// </summary>
[global::System.Serializable]
internal sealed class IsFolderPredicateAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly IsFolderPredicateAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsFolderPredicateAlt() {
  }
  public override bool Invoke(global::App.Bases.GraphNode me) {
    // Folder test, reading IsExpanded on the node.
    return me.IsExpanded();
  }
  static IsFolderPredicateAlt() {
    Instance = new GraphSerializerSetup.IsFolderPredicateAlt ();
  }
}

/// <summary>
/// Same behaviour as IsVariantPredicate, exposed as its own singleton.
/// </summary>
[global::System.Serializable]
internal sealed class IsVariantPredicateAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly IsVariantPredicateAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsVariantPredicateAlt() {
  }
  public override bool Invoke(global::App.Bases.GraphNode me) {
    object elm_obj = me;
    // Same type test as IsVariantPredicate.
    global::App.Events.Variant elm = elm_obj as global::App.Events.Variant;
    // Yields true for any Variant or subclass, and false otherwise.
    if (elm != null) {
      return true;
    }
    else {
      return false;
    }
  }
  static IsVariantPredicateAlt() {
    Instance = new GraphSerializerSetup.IsVariantPredicateAlt ();
  }
}

/// <summary>
/// Another IsExpanded-based folder test, identical in result to IsFolderPredicate.
/// </summary>
[global::System.Serializable]
internal sealed class IsFolderPredicateSecond : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly IsFolderPredicateSecond Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsFolderPredicateSecond() {
  }
  public override bool Invoke(global::App.Bases.GraphNode me) {
    return me.IsExpanded();
  }
  static IsFolderPredicateSecond() {
    Instance = new GraphSerializerSetup.IsFolderPredicateSecond ();
  }
}

/// <summary>
/// Another IsExpanded-based folder test, identical in result to IsFolderPredicate.
/// </summary>
[global::System.Serializable]
internal sealed class IsFolderPredicateThird : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly IsFolderPredicateThird Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsFolderPredicateThird() {
  }
  public override bool Invoke(global::App.Bases.GraphNode me) {
    return me.IsExpanded();
  }
  static IsFolderPredicateThird() {
    Instance = new GraphSerializerSetup.IsFolderPredicateThird ();
  }
}

/// <summary>
/// Builds, on each Invoke, the parser for a block made of a "nodes" element followed by a
/// "relations" element. Delay wraps NodesReader and RelationsReader, so their bodies are built only
/// when the parse runs. The combined result is produced by NodesAndRelationsResult over the same
/// collections.
/// </summary>
[global::System.Serializable]
internal sealed class NodesAndRelationsReader : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>>>  {
  /// <summary>
  /// Stateless; each Invoke creates its own map and list, so the single Instance can be shared
  /// between parses.
  /// </summary>
  internal static readonly NodesAndRelationsReader Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodesAndRelationsReader() {
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // This dictionary instance is handed to NodesReader, RelationsReader and
    // NodesAndRelationsResult. All three see one map, which is how names gathered in the first
    // element become visible to the second and to the returned result.
    global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2 = new global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode>();
    // The relation list is shared with RelationsReader and with NodesAndRelationsResult, which
    // returns this same list object.
    global::System.Collections.Generic.List<global::App.Events.RelationPair> relations = new global::System.Collections.Generic.List<global::App.Events.RelationPair>();
    // Order matters here: the "nodes" element is parsed before "relations", and both readers share
    // the same nodeMap2. Names registered while the nodes are read can then be looked up when
    // relations are resolved. A new dictionary and list are made on every Invoke, so two parses
    // never share state. The result is built only after both elements have been consumed.
    return global::XmlParsing.XmlDefaults.Default.Bind<global::Microsoft.FSharp.Core.Unit, global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>(global::XmlParsing.XmlParser.Contents(global::XmlParsing.XmlCombinators.op_PlusPlusPlus<global::Microsoft.FSharp.Core.Unit>(global::XmlParsing.XmlParser.Element<global::Microsoft.FSharp.Core.Unit>("nodes", global::XmlParsing.XmlParser.Contents(global::XmlParsing.XmlDefaults.Default.Delay<global::Microsoft.FSharp.Core.Unit>(new GraphSerializerSetup.NodesReader(nodeMap2)))), global::XmlParsing.XmlParser.Element<global::Microsoft.FSharp.Core.Unit>("relations", global::XmlParsing.XmlParser.Contents(global::XmlParsing.XmlDefaults.Default.Delay<global::Microsoft.FSharp.Core.Unit>(new GraphSerializerSetup.RelationsReader(nodeMap2, relations)))))), new GraphSerializerSetup.NodesAndRelationsResult(nodeMap2, relations));
  }
  /// <summary>
  /// The singleton is fieldless; everything per-parse lives in the closures built by Invoke.
  /// </summary>
  static NodesAndRelationsReader() {
    Instance = new GraphSerializerSetup.NodesAndRelationsReader ();
  }
}

/// <summary>
/// A curried step: given a node, it registers the node in the captured map by name and returns a
/// parser step that yields unit. Registration happens as soon as Invoke is called with the node,
/// before the returned parser runs.
/// </summary>
[global::System.Serializable]
internal sealed class NodeRegistrar : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>>>  {
  /// <summary>
  /// The map belongs to whoever created this registrar; entries added here are visible to every
  /// holder of the same dictionary instance.
  /// </summary>
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeRegistrar(global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap) {
    this.nodeMap = nodeMap;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>> Invoke(global::App.Bases.GraphNode obj) {
    // Nodes are keyed by GetName(). Dictionary.Add throws ArgumentException when two nodes share a
    // name, and ArgumentNullException when the name is null. The parse stops there rather than
    // silently dropping a node.
    nodeMap.Add(obj.GetName(), obj);
    // Zero yields an empty successful result, so registering a node consumes no XML.
    return global::XmlParsing.XmlDefaults.Default.Zero ();
  }
}

/// <summary>
/// The final step of NodesAndRelationsReader. It reads from XML nothing itself; it packages the
/// captured map values and relation list into a tuple and returns it through Return.
/// </summary>
[global::System.Serializable]
internal sealed class NodesAndRelationsResult : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>>>  {
  /// <summary>
  /// The same dictionary instance the readers filled during the parse.
  /// </summary>
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap;
  /// <summary>
  /// The same list instance RelationsReader received, returned without copying.
  /// </summary>
  internal readonly global::System.Collections.Generic.List<global::App.Events.RelationPair> relations;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodesAndRelationsResult(global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap, global::System.Collections.Generic.List<global::App.Events.RelationPair> relations) {
    this.nodeMap = nodeMap;
    this.relations = relations;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar1) {
    // Dictionary.Values is a live view of nodeMap, not a snapshot. A node added to the map after
    // this point still shows up when the sequence is enumerated. Dictionary does not promise any
    // enumeration order, so callers must not rely on the document order of nodes.
    global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode> nodes = this.nodeMap.Values;
    // The list is handed out as is, so relations keep the order in which they were read.
    global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair> relations2 = this.relations;
    // Return wraps the tuple as the parser's result; the tuple holds references to the live
    // collections, not snapshots of them.
    return global::XmlParsing.XmlDefaults.Default.Return<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>(new global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>(nodes, relations2));
  }
}

/// <summary>
/// Same structure as NodesAndRelationsReader, but the "nodes" element is read by
/// NodeRelationsReader and the "relations" element by GraphRelationsReader, with the result built
/// by NodesAndRelationsResultAlt.
/// </summary>
[global::System.Serializable]
internal sealed class NodesAndRelationsReaderAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>>>  {
  internal static readonly NodesAndRelationsReaderAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodesAndRelationsReaderAlt() {
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // New per Invoke, shared by the two inner readers and the result closure, exactly as in
    // NodesAndRelationsReader.
    global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2 = new global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode>();
    // New per Invoke; the same list is later returned by NodesAndRelationsResultAlt.
    global::System.Collections.Generic.List<global::App.Events.RelationPair> relations = new global::System.Collections.Generic.List<global::App.Events.RelationPair>();
    // Same two-element layout as NodesAndRelationsReader, with different inner readers. "nodes"
    // must still come first so the relation reader sees every registered node in nodeMap2.
    return global::XmlParsing.XmlDefaults.Default.Bind<global::Microsoft.FSharp.Core.Unit, global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>(global::XmlParsing.XmlParser.Contents(global::XmlParsing.XmlCombinators.op_PlusPlusPlus<global::Microsoft.FSharp.Core.Unit>(global::XmlParsing.XmlParser.Element<global::Microsoft.FSharp.Core.Unit>("nodes", global::XmlParsing.XmlParser.Contents(global::XmlParsing.XmlDefaults.Default.Delay<global::Microsoft.FSharp.Core.Unit>(new GraphSerializerSetup.NodeRelationsReader(nodeMap2)))), global::XmlParsing.XmlParser.Element<global::Microsoft.FSharp.Core.Unit>("relations", global::XmlParsing.XmlParser.Contents(global::XmlParsing.XmlDefaults.Default.Delay<global::Microsoft.FSharp.Core.Unit>(new GraphSerializerSetup.GraphRelationsReader(nodeMap2, relations)))))), new GraphSerializerSetup.NodesAndRelationsResultAlt(nodeMap2, relations));
  }
  /// <summary>
  /// Fieldless singleton created once.
  /// </summary>
  static NodesAndRelationsReaderAlt() {
    Instance = new GraphSerializerSetup.NodesAndRelationsReaderAlt ();
  }
}

/// <summary>
/// Same shape as NodeRegistrar: register, then return an empty parser step that yields unit. Only
/// the key source differs.
/// </summary>
[global::System.Serializable]
internal sealed class NodeRegistrarAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>>>  {
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeRegistrarAlt(global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap) {
    this.nodeMap = nodeMap;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>> Invoke(global::App.Bases.GraphNode obj) {
    // This variant keys the map by GetText(), not by name. Relations resolved through this map
    // must refer to nodes by their text. A duplicate or null text throws just as a duplicate name
    // does in NodeRegistrar.
    nodeMap.Add(obj.GetText(), obj);
    // Zero consumes nothing; the registration above is the whole effect.
    return global::XmlParsing.XmlDefaults.Default.Zero ();
  }
}

/// <summary>
/// The result closure for NodesAndRelationsReaderAlt. It has the same code as
/// NodesAndRelationsResult and returns the captured map values and list in a tuple.
/// </summary>
[global::System.Serializable]
internal sealed class NodesAndRelationsResultAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>>>  {
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap;
  internal readonly global::System.Collections.Generic.List<global::App.Events.RelationPair> relations;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodesAndRelationsResultAlt(global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap, global::System.Collections.Generic.List<global::App.Events.RelationPair> relations) {
    this.nodeMap = nodeMap;
    this.relations = relations;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar1) {
    // Live view of the map, exactly as in NodesAndRelationsResult; order is not guaranteed.
    global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode> nodes = this.nodeMap.Values;
    // The list object itself, not a copy, is placed in the tuple.
    global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair> relations2 = this.relations;
    // Return packages the tuple without consuming XML.
    return global::XmlParsing.XmlDefaults.Default.Return<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>>(new global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>(nodes, relations2));
  }
}

/// <summary>
/// The second link of the header chain that GuidReader starts. It receives the guid value, reads
/// "text" and hands both on to PresentableReader.
/// </summary>
[global::System.Serializable]
internal sealed class TextReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>>>  {
  /// <summary>
  /// Stateless; per-node values travel in the closures it builds, not in this instance.
  /// </summary>
  internal static readonly TextReader Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal TextReader() {
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>> Invoke(string guid) {
    // The first step of the node header chain. Attributes are read in the order guid, text,
    // presentable, then the description element. Each step captures the earlier values in the next
    // closure.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.Node>(global::XmlParsing.XmlParser.Attribute ("text"), new GraphSerializerSetup.PresentableReader(guid));
  }
  /// <summary>
  /// Created once; the chain always reuses this instance from GuidReader.
  /// </summary>
  static TextReader() {
    Instance = new GraphSerializerSetup.TextReader ();
  }
}

/// <summary>
/// The third link: it holds the guid, receives the text, reads "presentable" and passes guid and
/// text on to DescriptionReader.
/// </summary>
[global::System.Serializable]
internal sealed class PresentableReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>>>  {
  /// <summary>
  /// Captured from GuidReader's attribute; it is never changed along the chain.
  /// </summary>
  internal readonly string guid;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal PresentableReader(string guid) {
    this.guid = guid;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>> Invoke(string text) {
    // The text value is carried forward unchanged; it is normalised only in
    // DescriptionResultReader.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.Node>(global::XmlParsing.XmlParser.Attribute ("presentable"), new GraphSerializerSetup.DescriptionReader(guid, text));
  }
}

/// <summary>
/// The fourth link: it holds guid and text, receives presentable and reads "description".
/// </summary>
[global::System.Serializable]
internal sealed class DescriptionReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>>>  {
  /// <summary>
  /// Guid as read; it reaches SettingsBuilder unchanged.
  /// </summary>
  internal readonly string guid;
  /// <summary>
  /// Raw text attribute, possibly null or empty; DescriptionResultReader decides the fallback.
  /// </summary>
  internal readonly string text;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal DescriptionReader(string guid, string text) {
    this.guid = guid;
    this.text = text;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>> Invoke(string presentable) {
    // "description" is the last attribute read before the nested nodes and relations.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.Node>(global::XmlParsing.XmlParser.Attribute ("description"), new GraphSerializerSetup.DescriptionResultReader(guid, text, presentable));
  }
}

/// <summary>
/// The last header link. It turns the raw text and presentable strings into a kind and a bool, then
/// parses the nested nodes and relations and hands everything to SettingsBuilder.
/// </summary>
[global::System.Serializable]
internal sealed class DescriptionResultReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>>>  {
  /// <summary>
  /// Guid as read from the header.
  /// </summary>
  internal readonly string guid;
  /// <summary>
  /// Raw text attribute; only used to derive the kind.
  /// </summary>
  internal readonly string text;
  /// <summary>
  /// Raw presentable string; only used to derive the bool.
  /// </summary>
  internal readonly string presentable;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal DescriptionResultReader(string guid, string text, string presentable) {
    this.guid = guid;
    this.text = text;
    this.presentable = presentable;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>> Invoke(string description) {
    // The kind is always assigned by the if/else below, so it is never left unset.
    string kind2;
    // A null or empty "text" attribute falls back to the kind "Module". For example, text="" gives
    // "Module", and text="Block" gives "Block".
    if (string.IsNullOrEmpty(this.text)) {
      // Fallback kind when "text" is absent or empty.
      kind2 = "Module";
    }
    else {
      // Non-empty text is used verbatim, with no trimming or case change, so text=" " gives the
      // kind " ".
      kind2 = this.text;
    }
    // Derived flag; every value other than the exact string "true" gives false.
    bool presentable2;
    // An ordinal, case-sensitive comparison. Only the exact value "true" sets the flag, so "True",
    // "1" or a missing attribute all give false.
    if (string.Equals(this.presentable, "true")) {
      // Reached only for the exact value "true".
      presentable2 = true;
    }
    else {
      // Also covers a null presentable, since string.Equals(null, "true") is false rather than
      // throwing.
      presentable2 = false;
    }
    // Only after guid, text, presentable and description have been read are the nested nodes and
    // relations parsed. SettingsBuilder receives all four values plus the parsed tuple.
    return global::XmlParsing.XmlDefaults.Default.Bind<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>, global::App.Bases.Node>(global::App.Contracts.GraphReaders.NodesAndRelations, new GraphSerializerSetup.SettingsBuilder(guid, description, kind2, presentable2));
  }
}

/// <summary>
/// Entry of the node header chain. It is fieldless, so the singleton can start any number of header
/// parses.
/// </summary>
[global::System.Serializable]
internal sealed class GuidReader : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>>>  {
  internal static readonly GuidReader Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal GuidReader() {
  }
  /// <summary>
  /// Only the first attribute is read here; every later step is built lazily as each value becomes
  /// available.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // The entry point of the node header chain. It starts with the "guid" attribute and continues
    // with TextReader.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.Node>(global::XmlParsing.XmlParser.Attribute ("guid"), GraphSerializerSetup.TextReader.Instance);
  }
  /// <summary>
  /// Created once, before Instance is first read.
  /// </summary>
  static GuidReader() {
    Instance = new GraphSerializerSetup.GuidReader ();
  }
}

[global::System.Serializable]
internal sealed partial class SettingsBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.Node>>>  {
  /// <summary>
  /// Header guid, unchanged from the "guid" attribute.
  /// </summary>
  internal readonly string guid;
  /// <summary>
  /// Description attribute as read; it is not normalised.
  /// </summary>
  internal readonly string description;
  /// <summary>
  /// When built by DescriptionResultReader, this is never null or empty: it is the text attribute
  /// or "Module".
  /// </summary>
  internal readonly string kind;
  /// <summary>
  /// True only when the presentable attribute was exactly "true".
  /// </summary>
  internal readonly bool presentable;
  /// <summary>
  /// The constructor only stores the four values; it performs no checks or parsing.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal SettingsBuilder(string guid, string description, string kind, bool presentable) {
    this.guid = guid;
    this.description = description;
    this.kind = kind;
    this.presentable = presentable;
  }
}

[global::System.Serializable]
internal sealed partial class ReferenceBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>>>  {
  /// <summary>
  /// Node, message and kind captured for later use when the node-and-relation tuple arrives; the
  /// constructor stores them without checks.
  /// </summary>
  internal readonly global::App.Bases.Node node;
  internal readonly string msg;
  internal readonly string kind;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ReferenceBinder(global::App.Bases.Node node, string msg, string kind) {
    this.node = node;
    this.msg = msg;
    this.kind = kind;
  }
}

[global::System.Serializable]
internal sealed partial class ReferenceBinderAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>>>  {
  /// <summary>
  /// The same captured fields as ReferenceBinder, stored without checks.
  /// </summary>
  internal readonly global::App.Bases.Node node;
  internal readonly string msg;
  internal readonly string kind;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ReferenceBinderAlt(global::App.Bases.Node node, string msg, string kind) {
    this.node = node;
    this.msg = msg;
    this.kind = kind;
  }
}

/// <summary>
/// The generic parameter is constrained to GraphNode, so one instance can be typed for a sequence
/// of a derived node type without casts; the value reaches NodeXmlWriter.Write as a GraphNode.
/// </summary>
[global::System.Serializable]
internal sealed class NodeWriter<T0> : global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.Unit> where T0 : global::App.Bases.GraphNode {
  /// <summary>
  /// The caller owns this XmlWriter; this class neither flushes nor disposes it, so output order
  /// follows the order of Invoke calls.
  /// </summary>
  internal readonly global::System.Xml.XmlWriter writer;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeWriter(global::System.Xml.XmlWriter writer) {
    this.writer = writer;
  }
  public override global::Microsoft.FSharp.Core.Unit Invoke(T0 node) {
    // Writes the node to the captured writer. Every node passed through the same instance goes to
    // the same XmlWriter, in call order.
    global::App.Events.NodeXmlWriter.Write(this.writer, node);
    // Null is the F# unit value; the writer is used only for its side effect.
    return null;
  }
}

/// <summary>
/// Maps a GraphElementHolder to an IDisposable scope, as a fieldless singleton suitable for use in
/// F# "use" bindings.
/// </summary>
[global::System.Serializable]
internal sealed class DisposableFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Model.GraphElementHolder, global::System.IDisposable>  {
  internal static readonly DisposableFactory Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal DisposableFactory() {
  }
  /// <summary>
  /// No caching: two calls with the same holder give two separate scopes.
  /// </summary>
  public override global::System.IDisposable Invoke(global::App.Model.GraphElementHolder x) {
    // Each call creates a new IDisposable scope for the given holder. The caller owns it and must
    // dispose it.
    return global::App.Contracts.HolderScope.Create(x);
  }
  /// <summary>
  /// Created once before first use.
  /// </summary>
  static DisposableFactory() {
    Instance = new GraphSerializerSetup.DisposableFactory ();
  }
}

/// <summary>
/// Filters nodes on Parent2(): only nodes whose Parent2() is not null pass. The class is fieldless
/// and shared through Instance.
/// </summary>
[global::System.Serializable]
internal sealed class HasValuePredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly HasValuePredicate Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal HasValuePredicate() {
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    // A node passes only when Parent2() returns a non-null value.
    return node.Parent2() != null;
  }
  static HasValuePredicate() {
    Instance = new GraphSerializerSetup.HasValuePredicate ();
  }
}

/// <summary>
/// Turns each node into a lazily filtered sequence of relations drawn from its Owner() sequence,
/// for use with flattening sequence functions.
/// </summary>
[global::System.Serializable]
internal sealed class ChildrenSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>  {
  internal static readonly ChildrenSelector Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ChildrenSelector() {
  }
  public override global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair> Invoke(global::App.Bases.GraphNode node) {
    // The sequence is passed straight to SeqModule.Filter, which is lazy: the SetOrEmptyFilter
    // predicate runs only when the result is enumerated, and again on every new enumeration.
    global::App.Events.MemberSequence div = node.Owner();
    // Keeps only those relations from the node's Owner() sequence that RelationOwnerFilter accepts
    // for this node.
    return global::Microsoft.FSharp.Collections.SeqModule.Filter<global::App.Events.RelationPair>(new GraphSerializerSetup.SetOrEmptyFilter(node), div);
  }
  static ChildrenSelector() {
    Instance = new GraphSerializerSetup.ChildrenSelector ();
  }
}

/// <summary>
/// Node filter bound to one Graph instance, captured at construction.
/// </summary>
[global::System.Serializable]
internal sealed class FilterPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  /// <summary>
  /// The graph whose MatchesTag decides every Invoke; it is fixed for the life of this object.
  /// </summary>
  internal readonly global::App.Events.Graph graph;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal FilterPredicate(global::App.Events.Graph graph) {
    this.graph = graph;
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    // Delegates to the graph's MatchesTag for the captured graph.
    return this.graph.MatchesTag(node);
  }
}

/// <summary>
/// Keeps nodes whose Attributes() collection contains the captured object.
/// </summary>
[global::System.Serializable]
internal sealed class ContainsPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  /// <summary>
  /// Typed as object, so any value can be tested for membership, not only nodes.
  /// </summary>
  internal readonly object node;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ContainsPredicate(object node) {
    this.node = node;
  }
  public override bool Invoke(global::App.Bases.GraphNode it) {
    // Membership uses the equality of the Attributes() collection, so the comparison is against
    // the captured object, not a copy.
    return it.Attributes().Contains(this.node);
  }
}

/// <summary>
/// Like ChildrenSelector, but the filter is built per element from both the captured object and the
/// element itself, using MemberOrAbsentFilter.
/// </summary>
[global::System.Serializable]
internal sealed class ChildrenSelectorAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>  {
  internal readonly object node;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ChildrenSelectorAlt(object node) {
    this.node = node;
  }
  public override global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair> Invoke(global::App.Bases.GraphNode it) {
    // Owner() is called once per Invoke; the filtering stays lazy as in ChildrenSelector.
    global::App.Events.MemberSequence div = it.Owner();
    // Filters the Owner() sequence of each element against the captured node through
    // RelationValueFilter.
    return global::Microsoft.FSharp.Collections.SeqModule.Filter<global::App.Events.RelationPair>(new GraphSerializerSetup.MemberOrAbsentFilter(this.node, it), div);
  }
}

/// <summary>
/// Resolves a key to a node through the Children() collection of a captured IDocumentNode.
/// </summary>
[global::System.Serializable]
internal sealed class NodeLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::App.Bases.GraphNode>  {
  /// <summary>
  /// The document node whose Children() is indexed on every call; Children() is called afresh each
  /// time, not cached.
  /// </summary>
  internal readonly global::App.Contracts.IDocumentNode it2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeLookup(global::App.Contracts.IDocumentNode it2) {
    this.it2 = it2;
  }
  public override global::App.Bases.GraphNode Invoke(string key) {
    // The cast throws InvalidCastException if the entry is not a GraphNode. What happens on a
    // missing key depends on the Children() collection.
    return (global::App.Bases.GraphNode) this.it2.Children()[key];
  }
}

/// <summary>
/// Resolves names against the map filled during the "nodes" pass.
/// </summary>
[global::System.Serializable]
internal sealed class DictionaryLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::App.Bases.GraphNode>  {
  /// <summary>
  /// Shared with the registrars and readers of the same parse, so lookups see every name added
  /// before they run.
  /// </summary>
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal DictionaryLookup(global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2) {
    this.nodeMap2 = nodeMap2;
  }
  public override global::App.Bases.GraphNode Invoke(string key) {
    // A missing key throws KeyNotFoundException. The name must have been registered during the
    // "nodes" pass.
    return this.nodeMap2[key];
  }
}

/// <summary>
/// The complement of the IsExpanded folder test, as a fieldless singleton.
/// </summary>
[global::System.Serializable]
internal sealed class NotFolderPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly NotFolderPredicate Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NotFolderPredicate() {
  }
  /// <summary>
  /// For any node, exactly one of this and IsFolderPredicate returns true.
  /// </summary>
  public override bool Invoke(global::App.Bases.GraphNode elem) {
    // The negation of the IsExpanded-based folder predicates.
    return !elem.IsExpanded();
  }
  static NotFolderPredicate() {
    Instance = new GraphSerializerSetup.NotFolderPredicate ();
  }
}

/// <summary>
/// Fieldless singleton that lets every node through.
/// </summary>
[global::System.Serializable]
internal sealed class AlwaysTruePredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly AlwaysTruePredicate Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal AlwaysTruePredicate() {
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    // Accepts every node; used where no filtering is wanted.
    return true;
  }
  static AlwaysTruePredicate() {
    Instance = new GraphSerializerSetup.AlwaysTruePredicate ();
  }
}

/// <summary>
/// Like FilterPredicate, but bound to a PendingGraph and its MatchesPendingTag.
/// </summary>
[global::System.Serializable]
internal sealed class FilterPredicateAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  /// <summary>
  /// Fixed at construction; every Invoke asks the same pending graph.
  /// </summary>
  internal readonly global::App.Events.PendingGraph graph;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal FilterPredicateAlt(global::App.Events.PendingGraph graph) {
    this.graph = graph;
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    // Delegates to MatchesPendingTag on the captured pending graph.
    return this.graph.MatchesPendingTag(node);
  }
}

/// <summary>
/// One more IsExpanded-based folder test, identical in result to IsFolderPredicate.
/// </summary>
[global::System.Serializable]
internal sealed class IsFolderPredicateFourth : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly IsFolderPredicateFourth Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsFolderPredicateFourth() {
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    return node.IsExpanded();
  }
  static IsFolderPredicateFourth() {
    Instance = new GraphSerializerSetup.IsFolderPredicateFourth ();
  }
}

/// <summary>
/// Like FilterPredicate, but bound to a TaskGraph and its MatchesTaskTag.
/// </summary>
[global::System.Serializable]
internal sealed class FilterPredicateSecond : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  /// <summary>
  /// Fixed at construction; every Invoke asks the same task graph.
  /// </summary>
  internal readonly global::App.Events.TaskGraph graph;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal FilterPredicateSecond(global::App.Events.TaskGraph graph) {
    this.graph = graph;
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    // Delegates to MatchesTaskTag on the captured task graph.
    return this.graph.MatchesTaskTag(node);
  }
}

/// <summary>
/// Same membership test as ContainsPredicate against a separately captured object.
/// </summary>
[global::System.Serializable]
internal sealed class ContainsPredicateAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  /// <summary>
  /// Typed as object; membership is decided by the Attributes() collection.
  /// </summary>
  internal readonly object node2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ContainsPredicateAlt(object node2) {
    this.node2 = node2;
  }
  public override bool Invoke(global::App.Bases.GraphNode it) {
    // Same check as ContainsPredicate, against node2.
    return it.Attributes().Contains(this.node2);
  }
}

/// <summary>
/// Per element, lazily filters Owner() with an OwnerOrAbsentFilter built from node2 and the
/// element.
/// </summary>
[global::System.Serializable]
internal sealed class ChildrenSelectorSecond : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>  {
  internal readonly object node2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ChildrenSelectorSecond(object node2) {
    this.node2 = node2;
  }
  public override global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair> Invoke(global::App.Bases.GraphNode it) {
    // Owner() is read once per element; filtering happens during enumeration.
    global::App.Events.MemberSequence div = it.Owner();
    // Same as ChildrenSelectorAlt, but with RelationValueFilterAlt.
    return global::Microsoft.FSharp.Collections.SeqModule.Filter<global::App.Events.RelationPair>(new GraphSerializerSetup.OwnerOrAbsentFilter(this.node2, it), div);
  }
}

/// <summary>
/// Complement of the IsExpanded folder test, same result as NotFolderPredicate.
/// </summary>
[global::System.Serializable]
internal sealed class NotFolderPredicateAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly NotFolderPredicateAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NotFolderPredicateAlt() {
  }
  public override bool Invoke(global::App.Bases.GraphNode elem) {
    return !elem.IsExpanded();
  }
  static NotFolderPredicateAlt() {
    Instance = new GraphSerializerSetup.NotFolderPredicateAlt ();
  }
}

/// <summary>
/// Accept-all node filter, same as AlwaysTruePredicate.
/// </summary>
[global::System.Serializable]
internal sealed class AlwaysTruePredicateAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly AlwaysTruePredicateAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal AlwaysTruePredicateAlt() {
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    return true;
  }
  static AlwaysTruePredicateAlt() {
    Instance = new GraphSerializerSetup.AlwaysTruePredicateAlt ();
  }
}

/// <summary>
/// Like FilterPredicate, but bound to a CompletedGraph and its MatchesCompletedTag.
/// </summary>
[global::System.Serializable]
internal sealed class FilterPredicateThird : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  /// <summary>
  /// Fixed at construction; every Invoke asks the same completed graph.
  /// </summary>
  internal readonly global::App.Events.CompletedGraph graph;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal FilterPredicateThird(global::App.Events.CompletedGraph graph) {
    this.graph = graph;
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    // Delegates to MatchesCompletedTag on the captured completed graph.
    return this.graph.MatchesCompletedTag(node);
  }
}

/// <summary>
/// One more IsExpanded-based folder test, identical in result to IsFolderPredicate.
/// </summary>
[global::System.Serializable]
internal sealed class IsFolderPredicateFifth : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly IsFolderPredicateFifth Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IsFolderPredicateFifth() {
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    return node.IsExpanded();
  }
  static IsFolderPredicateFifth() {
    Instance = new GraphSerializerSetup.IsFolderPredicateFifth ();
  }
}

/// <summary>
/// Second step of the chain GuidIdReader starts. It holds the container, receives the guid and
/// reads the "name" attribute next.
/// </summary>
[global::System.Serializable]
internal sealed class NameReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  /// <summary>
  /// The container that later resolves the guid to a node through GetNode.
  /// </summary>
  internal readonly global::App.Events.NodeContainer parent;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NameReader(global::App.Events.NodeContainer parent) {
    this.parent = parent;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(string guid) {
    // NameResultReader takes the name as its argument but looks the node up by guid only, so the
    // "name" attribute is consumed without affecting which node is chosen.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.GraphNode>(global::XmlParsing.XmlParser.Attribute ("name"), new GraphSerializerSetup.NameResultReader(this.parent, guid));
  }
}

/// <summary>
/// Final step of the guid-based chain. It resolves the node in the container and then lets the node
/// parse its own content.
/// </summary>
[global::System.Serializable]
internal sealed class NameResultReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal readonly global::App.Events.NodeContainer parent;
  internal readonly string guid;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NameResultReader(global::App.Events.NodeContainer parent, string guid) {
    this.parent = parent;
    this.guid = guid;
  }
  /// <summary>
  /// The parameter "name" is not used in this method.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(string name) {
    // The node is resolved by the guid attribute. Its own ReaderFunction then parses the rest of
    // the element, and NodeResultReader returns that same instance.
    global::App.Bases.GraphNode div2 = this.parent.GetNode(this.guid);
    // ReaderFunction yields a unit parser; once it has consumed the node's content,
    // NodeResultReader ignores the unit and returns the node.
    return global::XmlParsing.XmlDefaults.Default.Bind<global::Microsoft.FSharp.Core.Unit, global::App.Bases.GraphNode>(div2.ReaderFunction(), new GraphSerializerSetup.NodeResultReader(div2));
  }
}

/// <summary>
/// Entry of a chain that reads "guid" then "name" and returns the matching node from the container,
/// after that node has parsed its own content.
/// </summary>
[global::System.Serializable]
internal sealed class GuidIdReader : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  /// <summary>
  /// Passed unchanged along the chain to NameResultReader.
  /// </summary>
  internal readonly global::App.Events.NodeContainer parent;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal GuidIdReader(global::App.Events.NodeContainer parent) {
    this.parent = parent;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // Reads "guid" and then "name", in that order, before resolving the node in parent.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.GraphNode>(global::XmlParsing.XmlParser.Attribute ("guid"), new GraphSerializerSetup.NameReader(parent));
  }
}

/// <summary>
/// Returns the captured node as the parse result without consuming any XML.
/// </summary>
[global::System.Serializable]
internal sealed class NodeResultReader : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal readonly global::App.Bases.GraphNode div;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeResultReader(global::App.Bases.GraphNode div) {
    this.div = div;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // The node returned is the same instance whose ReaderFunction just ran, so any state that
    // reader set is visible to the caller.
    return global::XmlParsing.XmlDefaults.Default.Return<global::App.Bases.GraphNode>(this.div);
  }
}

/// <summary>
/// Entry of an id-based chain. Unlike GuidIdReader, the lookup key is produced here rather than
/// read from the document.
/// </summary>
[global::System.Serializable]
internal sealed class IdReader : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal readonly global::App.Events.NodeContainer parent;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IdReader(global::App.Events.NodeContainer parent) {
    this.parent = parent;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar1) {
    string id2;
    // A fresh GUID is made on every Invoke, in the default 36-character hyphenated form,
    // lowercased. So the node is looked up under a new key each time, not under any value read
    // from the XML.
    global::System.Guid guid = global::System.Guid.NewGuid();
    // Guid.ToString() uses the hyphenated "D" format, 32 hex digits in 8-4-4-4-12 groups, so the
    // key is always 36 characters long. The key is generated when this Invoke runs, before the
    // "id" attribute is read.
    id2 = guid.ToString().ToLower();
    // The "id" attribute read here is not used as the lookup key. It is stored on the node later
    // through SetText.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.GraphNode>(global::XmlParsing.XmlParser.Attribute ("id"), new GraphSerializerSetup.IdResultReader(parent, id2));
  }
}

/// <summary>
/// Carries the generated key, receives the document's "id" value and reads "name" next.
/// </summary>
[global::System.Serializable]
internal sealed class IdResultReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal readonly global::App.Events.NodeContainer parent;
  /// <summary>
  /// The generated key, unrelated to any attribute value.
  /// </summary>
  internal readonly string id2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal IdResultReader(global::App.Events.NodeContainer parent, string id2) {
    this.parent = parent;
    this.id2 = id2;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(string id) {
    // The document id is passed on to NameIdReader, where it ends up on the node's text.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.GraphNode>(global::XmlParsing.XmlParser.Attribute ("name"), new GraphSerializerSetup.NameIdReader(parent, id2, id));
  }
}

/// <summary>
/// Last step of the id-based chain. It receives the name but does not use it; the node is fetched
/// by the generated key.
/// </summary>
[global::System.Serializable]
internal sealed class NameIdReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal readonly global::App.Events.NodeContainer parent;
  internal readonly string id2;
  /// <summary>
  /// The "id" attribute value from the XML, written to the node through SetText.
  /// </summary>
  internal readonly string id;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NameIdReader(global::App.Events.NodeContainer parent, string id2, string id) {
    this.parent = parent;
    this.id2 = id2;
    this.id = id;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(string name) {
    // The node is fetched with the generated id2, and then the "id" attribute from the XML is
    // written into its text. A later lookup by text therefore sees the document's id, not the
    // generated one.
    global::App.Bases.GraphNode div2 = this.parent.GetNode(id2);
    // SetText runs before ReaderFunction, so the node's own reader already sees the document id as
    // its text.
    div2.SetText(this.id);
    // The node's own ReaderFunction runs next, consuming its contents. The same node instance is
    // then returned through NodeResultReaderAlt.
    return global::XmlParsing.XmlDefaults.Default.Bind<global::Microsoft.FSharp.Core.Unit, global::App.Bases.GraphNode>(div2.ReaderFunction(), new GraphSerializerSetup.NodeResultReaderAlt(div2));
  }
}

/// <summary>
/// Returns the captured node without consuming XML, as NodeResultReader does.
/// </summary>
[global::System.Serializable]
internal sealed class NodeResultReaderAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal readonly global::App.Bases.GraphNode div;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeResultReaderAlt(global::App.Bases.GraphNode div) {
    this.div = div;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // Same instance that NameIdReader updated and whose reader ran.
    return global::XmlParsing.XmlDefaults.Default.Return<global::App.Bases.GraphNode>(this.div);
  }
}

/// <summary>
/// Given a registered node name, it checks the registry and then defers to that node's GetReader,
/// as a fieldless singleton.
/// </summary>
[global::System.Serializable]
internal sealed class NodeNameReader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal static readonly NodeNameReader Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeNameReader() {
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(string name) {
    // The default builder, typed as ElementReader, on which Combine is called.
    global::App.Contracts.ElementReader reader = global::XmlParsing.XmlDefaults.Default;
    // The registry is checked before anything is consumed, so an unknown name fails at once with
    // XmlException("Not found node " + name) instead of a KeyNotFoundException. The indexer in
    // NodeByNameReader runs later, inside Delay, and assumes the name is still registered then.
    if (!global::App.Events.NodeRegistry.Nodes().ContainsKey(name)) {
      // For example, name "Foo" gives the message "Not found node Foo".
      throw new global::System.Xml.XmlException(string.Concat("Not found node ", name));
    }
    // Zero is combined with the delayed reader so that the registry's reader is fetched only when
    // this step actually runs, not when the parser is built.
    return reader.Combine<global::App.Bases.GraphNode>(global::XmlParsing.XmlDefaults.Default.Zero(), global::XmlParsing.XmlDefaults.Default.Delay<global::App.Bases.GraphNode>(new GraphSerializerSetup.NodeByNameReader(name)));
  }
  /// <summary>
  /// Created once before first use.
  /// </summary>
  static NodeNameReader() {
    Instance = new GraphSerializerSetup.NodeNameReader ();
  }
}

/// <summary>
/// Entry that reads the "name" attribute and resolves it through the global registry rather than a
/// per-parse map.
/// </summary>
[global::System.Serializable]
internal sealed class NodeNameReaderAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal static readonly NodeNameReaderAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeNameReaderAlt() {
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // Reads the "name" attribute and hands it to the shared NodeNameReader singleton.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.GraphNode>(global::XmlParsing.XmlParser.Attribute ("name"), GraphSerializerSetup.NodeNameReader.Instance);
  }
  /// <summary>
  /// Created once before first use.
  /// </summary>
  static NodeNameReaderAlt() {
    Instance = new GraphSerializerSetup.NodeNameReaderAlt ();
  }
}

/// <summary>
/// Deferred body created by NodeNameReader for one name.
/// </summary>
[global::System.Serializable]
internal sealed class NodeByNameReader : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  /// <summary>
  /// The name that NodeNameReader checked; it is kept so the registry can be indexed when the
  /// delayed step runs.
  /// </summary>
  internal readonly string name;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeByNameReader(string name) {
    this.name = name;
  }
  /// <summary>
  /// Nodes() is called afresh here rather than reusing the earlier ContainsKey result, so the
  /// reader comes from whatever node the registry holds at run time.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // Uses GetReader on the registered node, unlike NodeByNameLookup, which uses GetCopyReader.
    return global::App.Events.NodeRegistry.Nodes()[this.name].GetReader();
  }
}

/// <summary>
/// Same guard and deferral as NodeNameReader, but it defers to NodeByNameLookup and so to the
/// registered node's GetCopyReader.
/// </summary>
[global::System.Serializable]
internal sealed class NodeNameLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal static readonly NodeNameLookup Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeNameLookup() {
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(string name) {
    global::App.Contracts.ElementReader reader = global::XmlParsing.XmlDefaults.Default;
    // Same guard as NodeNameReader. A missing name throws XmlException before any content is read.
    if (!global::App.Events.NodeRegistry.Nodes().ContainsKey(name)) {
      throw new global::System.Xml.XmlException(string.Concat("Not found node ", name));
    }
    return reader.Combine<global::App.Bases.GraphNode>(global::XmlParsing.XmlDefaults.Default.Zero(), global::XmlParsing.XmlDefaults.Default.Delay<global::App.Bases.GraphNode>(new GraphSerializerSetup.NodeByNameLookup(name)));
  }
  /// <summary>
  /// Created once before first use.
  /// </summary>
  static NodeNameLookup() {
    Instance = new GraphSerializerSetup.NodeNameLookup ();
  }
}

/// <summary>
/// Entry that reads "name" and resolves it through NodeNameLookup.
/// </summary>
[global::System.Serializable]
internal sealed class NodeNameLookupAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  internal static readonly NodeNameLookupAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeNameLookupAlt() {
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // Reads the "name" attribute and hands it to the shared NodeNameLookup singleton.
    return global::XmlParsing.XmlDefaults.Default.Bind<string, global::App.Bases.GraphNode>(global::XmlParsing.XmlParser.Attribute ("name"), GraphSerializerSetup.NodeNameLookup.Instance);
  }
  /// <summary>
  /// Created once before first use.
  /// </summary>
  static NodeNameLookupAlt() {
    Instance = new GraphSerializerSetup.NodeNameLookupAlt ();
  }
}

/// <summary>
/// Deferred body created by NodeNameLookup for one name.
/// </summary>
[global::System.Serializable]
internal sealed class NodeByNameLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>>>  {
  /// <summary>
  /// The name checked by NodeNameLookup, used again as the registry key.
  /// </summary>
  internal readonly string name;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeByNameLookup(string name) {
    this.name = name;
  }
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Bases.GraphNode>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar1) {
    // Uses GetCopyReader on the registered node, unlike NodeByNameReader, which uses GetReader.
    return global::App.Events.NodeRegistry.Nodes()[this.name].GetCopyReader();
  }
}

/// <summary>
/// Resolves a key by the union tag of the captured operation's Kind. For example, a kind with Tag 3
/// indexes Document.Children(), and a kind with Tag 0 indexes Document.Attributes().
/// </summary>
[global::System.Serializable]
internal sealed class NodeByKindLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::App.Bases.GraphNode>  {
  /// <summary>
  /// The operation whose Kind tag picks the collection and whose Document supplies it; both are
  /// read on each call.
  /// </summary>
  internal readonly global::App.Model.NodeOperation me;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeByKindLookup(global::App.Model.NodeOperation me) {
    this.me = me;
  }
  /// <summary>
  /// The tag is read on every call, so a change to the operation's Kind between calls changes the
  /// collection used.
  /// </summary>
  public override global::App.Bases.GraphNode Invoke(string key) {
    // Tags 1 to 5 resolve through Document.Children(). Tag 0 and any other tag resolve through
    // Document.Attributes(). The cast throws InvalidCastException if the entry is not a GraphNode.
    switch (this.me.Kind.Tag) {
      case 1:
      case 2:
      case 3:
      case 4:
      case 5:
        return (global::App.Bases.GraphNode) this.me.Document.Children()[key];
      default:
        return (global::App.Bases.GraphNode) this.me.Document.Attributes()[key];
    }
  }
}

/// <summary>
/// Same shape as NodeByKindLookup with tags 0 and 1 routed the other way. For example, Tag 0
/// indexes Children(), and Tag 1 or any tag above 5 indexes Attributes().
/// </summary>
[global::System.Serializable]
internal sealed class NodeByKindLookupAlt : global::Microsoft.FSharp.Core.FSharpFunc<string, global::App.Bases.GraphNode>  {
  /// <summary>
  /// Read on every call for both the tag and the document.
  /// </summary>
  internal readonly global::App.Model.NodeOperation me;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeByKindLookupAlt(global::App.Model.NodeOperation me) {
    this.me = me;
  }
  public override global::App.Bases.GraphNode Invoke(string key) {
    // Unlike NodeByKindLookup, tag 0 goes to Children() and tag 1 goes to Attributes(). Tags 2 to
    // 5 go to Children() in both classes.
    switch (this.me.Kind.Tag) {
      case 0:
      case 2:
      case 3:
      case 4:
      case 5:
        return (global::App.Bases.GraphNode) this.me.Document.Children()[key];
      default:
        return (global::App.Bases.GraphNode) this.me.Document.Attributes()[key];
    }
  }
}

/// <summary>
/// Resolves a key only for kinds with tags 1 to 5. The kind is read from y, but the lookup goes to
/// the separately captured it2.
/// </summary>
[global::System.Serializable]
internal sealed class InvalidCallLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::App.Bases.GraphNode>  {
  /// <summary>
  /// Supplies only the Kind tag; its own document is not consulted.
  /// </summary>
  internal readonly global::App.Model.NodeListOperation y;
  /// <summary>
  /// The document node whose Children() collection is indexed.
  /// </summary>
  internal readonly global::App.Contracts.IDocumentNode it2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal InvalidCallLookup(global::App.Model.NodeListOperation y, global::App.Contracts.IDocumentNode it2) {
    this.y = y;
    this.it2 = it2;
  }
  public override global::App.Bases.GraphNode Invoke(string key) {
    // Only tags 1 to 5 are accepted. Any other kind throws "Invalid call" instead of falling back
    // to Attributes().
    switch (this.y.Kind.Tag) {
      case 1:
      case 2:
      case 3:
      case 4:
      case 5:
        return (global::App.Bases.GraphNode) this.it2.Children()[key];
      default:
        // Thrown as the base System.Exception type, so only a handler for Exception itself catches
        // it.
        throw new global::System.Exception("Invalid call");
    }
  }
}

/// <summary>
/// Non-generic writer over the captured XmlWriter; nodes are written in the order Invoke is called.
/// </summary>
[global::System.Serializable]
internal sealed class NodeWriterAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::Microsoft.FSharp.Core.Unit>  {
  /// <summary>
  /// Owned by the caller; this class neither flushes nor disposes it.
  /// </summary>
  internal readonly global::System.Xml.XmlWriter writer;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeWriterAlt(global::System.Xml.XmlWriter writer) {
    this.writer = writer;
  }
  public override global::Microsoft.FSharp.Core.Unit Invoke(global::App.Bases.GraphNode node) {
    // Same as NodeWriter, but for the non-generic GraphNode.
    global::App.Events.NodeXmlWriter.Write(this.writer, node);
    // F# unit is represented as null.
    return null;
  }
}

/// <summary>
/// Resolves a key through the captured IDocumentNode's Children(), not through a Dictionary field.
/// </summary>
[global::System.Serializable]
internal sealed class DictionaryLookupAlt : global::Microsoft.FSharp.Core.FSharpFunc<string, global::App.Bases.GraphNode>  {
  /// <summary>
  /// Children() is read on every call, so later changes to that collection are seen.
  /// </summary>
  internal readonly global::App.Contracts.IDocumentNode it2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal DictionaryLookupAlt(global::App.Contracts.IDocumentNode it2) {
    this.it2 = it2;
  }
  public override global::App.Bases.GraphNode Invoke(string key) {
    // Same lookup as NodeLookup: Children() indexed by key and cast to GraphNode.
    return (global::App.Bases.GraphNode) this.it2.Children()[key];
  }
}

/// <summary>
/// Registers every node passed in under one key fixed at construction, then returns an empty parser
/// step.
/// </summary>
[global::System.Serializable]
internal sealed class NodeRegistrarSecond : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>>>  {
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2;
  /// <summary>
  /// A fixed key: only the first Invoke on a given map can succeed, because a second Add with the
  /// same key throws.
  /// </summary>
  internal readonly string key;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeRegistrarSecond(global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2, string key) {
    this.nodeMap2 = nodeMap2;
    this.key = key;
  }
  /// <summary>
  /// The Add happens when Invoke is called with the node, before the returned Zero parser runs.
  /// </summary>
  public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>> Invoke(global::App.Bases.GraphNode node) {
    // The key is fixed at construction, not taken from the node. A second Add with the same key on
    // the same map throws ArgumentException.
    this.nodeMap2.Add(this.key, node);
    return global::XmlParsing.XmlDefaults.Default.Zero ();
  }
}

/// <summary>
/// Name-keyed registration that returns unit rather than a parser, so the Add happens directly when
/// it is called and not inside a parse.
/// </summary>
[global::System.Serializable]
internal sealed class NodeRegistrarThird : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::Microsoft.FSharp.Core.Unit>  {
  /// <summary>
  /// Filled in place; the caller that passed the map sees each added node.
  /// </summary>
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeRegistrarThird(global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2) {
    this.nodeMap2 = nodeMap2;
  }
  public override global::Microsoft.FSharp.Core.Unit Invoke(global::App.Bases.GraphNode obj) {
    // Keyed by GetName(). Duplicate or null names throw, as in NodeRegistrar.
    this.nodeMap2.Add(obj.GetName(), obj);
    // F# unit as null; the effect is the Add above.
    return null;
  }
}

/// <summary>
/// Maps a (name1, name2, functor) triple to (functor, Some(source), None), resolving only the first
/// name.
/// </summary>
[global::System.Serializable]
internal sealed class RelationMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, global::App.Events.RelationFunctor>, global::System.Tuple<global::App.Events.RelationFunctor, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>>>  {
  /// <summary>
  /// Passed with the map to UnionComparer.GetFromProvider, which chooses how a name becomes a node.
  /// </summary>
  internal readonly global::App.Model.ToggleOperation operation;
  /// <summary>
  /// The name map of the current parse, used by GetFromProvider.
  /// </summary>
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal RelationMapper(global::App.Model.ToggleOperation operation, global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2) {
    this.operation = operation;
    this.nodeMap2 = nodeMap2;
  }
  /// <summary>
  /// For example, ("a", "b", f) becomes (f, Some(node resolved from "a"), None); "b" is never
  /// looked at.
  /// </summary>
  public override global::System.Tuple<global::App.Events.RelationFunctor, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>> Invoke(global::System.Tuple<string, string, global::App.Events.RelationFunctor> names) {
    string name1 = names.Item1;
    global::App.Events.RelationFunctor link = names.Item3;
    // Only the first name (Item1) is resolved; Item2 is ignored. The null third element is the F#
    // representation of None, so the result carries a source but no target.
    return new global::System.Tuple<global::App.Events.RelationFunctor, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>>(link, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>.Some(global::XmlParsing.UnionComparer.GetFromProvider(this.operation, this.nodeMap2, name1)), null);
  }
}

/// <summary>
/// Mirror of RelationMapper: it resolves the second name only and yields (functor, None,
/// Some(target)).
/// </summary>
[global::System.Serializable]
internal sealed class RelationMapperAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, global::App.Events.RelationFunctor>, global::System.Tuple<global::App.Events.RelationFunctor, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>>>  {
  /// <summary>
  /// Passed with the map to GetFromProvider, as in RelationMapper.
  /// </summary>
  internal readonly global::App.Model.ToggleOperation operation;
  internal readonly global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal RelationMapperAlt(global::App.Model.ToggleOperation operation, global::System.Collections.Generic.Dictionary<string, global::App.Bases.GraphNode> nodeMap2) {
    this.operation = operation;
    this.nodeMap2 = nodeMap2;
  }
  public override global::System.Tuple<global::App.Events.RelationFunctor, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>> Invoke(global::System.Tuple<string, string, global::App.Events.RelationFunctor> names) {
    // For example, ("a", "b", f) becomes (f, None, Some(node resolved from "b")); "a" is ignored.
    string name2 = names.Item2;
    global::App.Events.RelationFunctor link = names.Item3;
    // The mirror image of RelationMapper. Only Item2 is resolved into the third slot, and the
    // second slot is None (null).
    return new global::System.Tuple<global::App.Events.RelationFunctor, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>>(link, null, global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.GraphNode>.Some(global::XmlParsing.UnionComparer.GetFromProvider(this.operation, this.nodeMap2, name2)));
  }
}

/// <summary>
/// Node writer bound to writer2, which is owned by the caller and not disposed here.
/// </summary>
[global::System.Serializable]
internal sealed class NodeWriterSecond : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, global::Microsoft.FSharp.Core.Unit>  {
  internal readonly global::System.Xml.XmlWriter writer2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeWriterSecond(global::System.Xml.XmlWriter writer2) {
    this.writer2 = writer2;
  }
  public override global::Microsoft.FSharp.Core.Unit Invoke(global::App.Bases.GraphNode node) {
    // Same as NodeWriter, with writer2.
    global::App.Events.NodeXmlWriter.Write(this.writer2, node);
    // F# unit as null.
    return null;
  }
}

/// <summary>
/// Fieldless singleton projecting a relation to its Source node.
/// </summary>
[global::System.Serializable]
internal sealed class NodeValueSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Events.RelationPair, global::App.Bases.GraphNode>  {
  internal static readonly NodeValueSelector Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeValueSelector() {
  }
  public override global::App.Bases.GraphNode Invoke(global::App.Events.RelationPair elm) {
    // Projects a relation onto its Source end.
    return elm.Source;
  }
  static NodeValueSelector() {
    Instance = new GraphSerializerSetup.NodeValueSelector ();
  }
}

/// <summary>
/// Accept-all node filter, same as AlwaysTruePredicate.
/// </summary>
[global::System.Serializable]
internal sealed class AlwaysTruePredicateSecond : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly AlwaysTruePredicateSecond Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal AlwaysTruePredicateSecond() {
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    return true;
  }
  static AlwaysTruePredicateSecond() {
    Instance = new GraphSerializerSetup.AlwaysTruePredicateSecond ();
  }
}

/// <summary>
/// Fieldless singleton projecting a relation to its Target node.
/// </summary>
[global::System.Serializable]
internal sealed class NodeValueSelectorAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Events.RelationPair, global::App.Bases.GraphNode>  {
  internal static readonly NodeValueSelectorAlt Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeValueSelectorAlt() {
  }
  public override global::App.Bases.GraphNode Invoke(global::App.Events.RelationPair elm) {
    // Projects a relation onto its Target end.
    return elm.Target;
  }
  static NodeValueSelectorAlt() {
    Instance = new GraphSerializerSetup.NodeValueSelectorAlt ();
  }
}

/// <summary>
/// Accept-all node filter, same as AlwaysTruePredicate.
/// </summary>
[global::System.Serializable]
internal sealed class AlwaysTruePredicateThird : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Bases.GraphNode, bool>  {
  internal static readonly AlwaysTruePredicateThird Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal AlwaysTruePredicateThird() {
  }
  public override bool Invoke(global::App.Bases.GraphNode node) {
    return true;
  }
  static AlwaysTruePredicateThird() {
    Instance = new GraphSerializerSetup.AlwaysTruePredicateThird ();
  }
}

/// <summary>
/// Source projection, same result as NodeValueSelector.
/// </summary>
[global::System.Serializable]
internal sealed class NodeValueSelectorSecond : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Events.RelationPair, global::App.Bases.GraphNode>  {
  internal static readonly NodeValueSelectorSecond Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeValueSelectorSecond() {
  }
  public override global::App.Bases.GraphNode Invoke(global::App.Events.RelationPair elm) {
    // Projects onto Source, as NodeValueSelector does.
    return elm.Source;
  }
  static NodeValueSelectorSecond() {
    Instance = new GraphSerializerSetup.NodeValueSelectorSecond ();
  }
}

/// <summary>
/// Target projection, same result as NodeValueSelectorAlt.
/// </summary>
[global::System.Serializable]
internal sealed class NodeValueSelectorThird : global::Microsoft.FSharp.Core.FSharpFunc<global::App.Events.RelationPair, global::App.Bases.GraphNode>  {
  internal static readonly NodeValueSelectorThird Instance;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal NodeValueSelectorThird() {
  }
  public override global::App.Bases.GraphNode Invoke(global::App.Events.RelationPair elm) {
    // Projects onto Target, as NodeValueSelectorAlt does.
    return elm.Target;
  }
  static NodeValueSelectorThird() {
    Instance = new GraphSerializerSetup.NodeValueSelectorThird ();
  }
}

/// <summary>
/// A relation evaluator that reports each node it is given to an IScopeListener; the context
/// argument is not used.
/// </summary>
[global::System.Serializable]
internal sealed class RelationFormatter : global::App.Abstractions.RelationEvaluator  {
  /// <summary>
  /// The node is entered on the listener before true is returned, so the listener's side effect
  /// happens whenever this rule is evaluated.
  /// </summary>
  public override bool Evaluate(global::App.Events.IScopeListener drawer, global::App.Events.RelationPredicate context, global::App.Bases.GraphNode node) {
    // Enters the node on the listener and always returns true, so evaluation never stops at this
    // rule.
    drawer.EnterNode(node);
    return true;
  }
}

/// <summary>
/// A directional evaluator that sends each node, wrapped in a NodeBatchItem, to the batch listener;
/// the context is not used.
/// </summary>
[global::System.Serializable]
internal sealed class RuleWriterAlt : global::App.Abstractions.DirectionalRelationEvaluator  {
  /// <summary>
  /// A new NodeBatchItem is created on every call, so the listener never receives a reused wrapper.
  /// </summary>
  public override bool EvaluateDirectional(global::App.Events.IBatchListener writer, global::App.Events.RelationPredicate context, global::App.Bases.GraphNode node) {
    // Pops a batch item wrapping the node and always returns true.
    writer.Pop(new GraphSerializerSetup.NodeBatchItem(node));
    return true;
  }
}

/// <summary>
/// Produces GraphElementHolders that read their model context from a shared ref cell, so holders
/// can exist before the context is assigned.
/// </summary>
[global::System.Serializable]
internal sealed class ContextFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::App.Model.GraphElementHolder>  {
  /// <summary>
  /// A mutable ref cell shared with each ContextProvider, so later assignments to it are visible to
  /// them.
  /// </summary>
  internal readonly global::Microsoft.FSharp.Core.FSharpRef<global::App.Model.ModelContext> xRef;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ContextFactory(global::Microsoft.FSharp.Core.FSharpRef<global::App.Model.ModelContext> xRef) {
    this.xRef = xRef;
  }
  /// <summary>
  /// No caching: every call returns a new ContextProvider, though all of them read the same cell.
  /// </summary>
  public override global::App.Model.GraphElementHolder Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) {
    // Each call makes a new holder, but all of them share the same xRef cell.
    return new GraphSerializerSetup.ContextProvider (this.xRef);
  }
}

/// <summary>
/// A GraphElementHolder whose context lives in a ref cell rather than in a field of its own.
/// </summary>
[global::System.Serializable]
internal sealed class ContextProvider : global::App.Model.GraphElementHolder  {
  /// <summary>
  /// The same ref cell the factory holds; this class only reads it.
  /// </summary>
  internal readonly global::Microsoft.FSharp.Core.FSharpRef<global::App.Model.ModelContext> xRef;
  internal ContextProvider(global::Microsoft.FSharp.Core.FSharpRef<global::App.Model.ModelContext> xRef) {
    this.xRef = xRef;
  }
  public override global::App.Model.ModelContext GetContext() {
    // Reads xRef.contents on every call, so a context assigned to the ref after this holder was
    // created is still seen. CheckThis throws if contents is still null, that is, if the context
    // is used before it has been initialised.
    return global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::App.Model.ModelContext>(this.xRef.contents);
  }
}

[global::System.Serializable]
internal sealed partial class ReferenceBinderThird : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<global::App.Events.RelationPair>>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::Microsoft.FSharp.Core.Unit>>>  {
  /// <summary>
  /// The model context captured directly, unlike ContextProvider, which reads one from a ref cell.
  /// </summary>
  internal readonly global::App.Model.ModelContext model;
  internal readonly string msg;
  internal readonly string kind;
  internal readonly string hostPortName;
  /// <summary>
  /// A flag captured at construction and stored unchanged.
  /// </summary>
  internal readonly bool topmost;
  /// <summary>
  /// The constructor only stores the five values and performs no validation.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  internal ReferenceBinderThird(global::App.Model.ModelContext model, string msg, string kind, string hostPortName, bool topmost) {
    this.model = model;
    this.msg = msg;
    this.kind = kind;
    this.hostPortName = hostPortName;
    this.topmost = topmost;
  }
}
  }
}
