/*
 * Carries graph edits in three forms. Operation writers apply an edit to a document and serialize
 * it as XML. Patch steps execute and undo an edit against a stored document. Operation sources
 * build those writers and steps, or serialize nodes and graphs to XML strings. Each edit unboxes
 * the document's Children() entry under a key to a Node, then changes its inputs, dependencies,
 * items, markers, name or title. Writers guard KindName and Reader reads on initState, and their
 * static constructors first touch GraphSerializerSetup.InitStage.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;

namespace App.Model
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class NodeOperation : global::App.Bases.PatchStepBase
  {
    /// <summary>
    /// Undo is the inverse of Execute for the same mode tag. Tag 0 adds inputs back, 1 removes
    /// inputs, 2 adds dependencies, 3 removes them, 4 adds items and 5 removes them. Any tag above
    /// 5 takes the default branch and is undone like tag 0.
    /// </summary>
    public override void Undo(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      // Undo resolves node keys with NodeByKindLookup, while Execute uses NodeByKindLookupAlt, so
      // the two directions do not share one lookup object.
      var builder = new global::XmlParsing.GraphSerializerSetup.NodeByKindLookup(this);
      var from = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(this.document.Children()[this.graphKey]);
      // ListModule.OfSeq forces the lazy Map, so every key in nodeKeys is resolved, in order,
      // before the node is changed.
      var to = Microsoft.FSharp.Collections.ListModule.OfSeq<global::App.Bases.GraphNode>(Microsoft.FSharp.Collections.SeqModule.Map<string, global::App.Bases.GraphNode>(builder, this.nodeKeys));
      var relation = to;
      switch (this.mode.Tag) {
      case 1: from.RemoveInputs(relation); break;
      case 2: from.AddDependencies(relation); break;
      case 3: from.RemoveDependencies(relation); break;
      case 4: from.AddItems(relation); break;
      case 5: from.RemoveItems(relation); break;
      // Tag 0 and any tag outside 1 to 5 share this branch.
      case 0: default: from.AddInputs(relation); break;
      }
    }

    /// <summary>
    /// For a given tag, Execute does the opposite of Undo. For example, tag 3 adds the listed
    /// dependencies here and removes them in Undo, and tag 0 or an unknown tag removes inputs here.
    /// </summary>
    public override void Execute(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      var builder = new global::XmlParsing.GraphSerializerSetup.NodeByKindLookupAlt(this);
      var from = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(this.document.Children()[this.graphKey]);
      var to = Microsoft.FSharp.Collections.ListModule.OfSeq<global::App.Bases.GraphNode>(Microsoft.FSharp.Collections.SeqModule.Map<string, global::App.Bases.GraphNode>(builder, this.nodeKeys));
      var relation = to;
      switch (this.mode.Tag) {
      case 1: from.AddInputs(relation); break;
      case 2: from.RemoveDependencies(relation); break;
      case 3: from.AddDependencies(relation); break;
      case 4: from.RemoveItems(relation); break;
      case 5: from.AddItems(relation); break;
      case 0: default: from.RemoveInputs(relation); break;
      }
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class RawGraphOperation : global::App.Bases.OperationWriterBase
  {
    /// <summary>
    /// Emits an op element with name and graph-guid attributes, followed by rawXml as stored.
    /// WriteRaw does not escape, so rawXml must already be well-formed markup for the output to
    /// stay valid.
    /// </summary>
    public override void WriteXml(global::System.Xml.XmlWriter sink)
    {
      sink.WriteStartElement("op");
      // KindName may only be read once initState has reached 2; below that, FailStaticInit throws.
      // By then the op start tag has already been written.
      if (global::System.Threading.Volatile.Read(ref initState) < 2) {
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
      }
      sink.WriteAttributeString("name", KindName);
      sink.WriteAttributeString("graph-guid", this.graphKey);
      sink.WriteRaw(this.rawXml);
      sink.WriteEndElement();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::App.Contracts.IOperationReader OperationKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        // Reader needs a later stage than KindName: initState must be at least 3.
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    /// <summary>
    /// DefaultKind returns the same Reader as the instance OperationKind, under the same stage
    /// check, so the reader is available without an instance.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    public static global::App.Contracts.IOperationReader DefaultKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    /// <summary>
    /// Assigning and then reading GraphSerializerSetup.InitStage makes that type's static setup run
    /// before this class's static members are used. The value read is not kept.
    /// </summary>
    static RawGraphOperation()
    {
      global::XmlParsing.GraphSerializerSetup.InitStage = 0;
      var unused = global::XmlParsing.GraphSerializerSetup.InitStage;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class NodeListOperation : global::App.Bases.OperationWriterBase
  {
    /// <summary>
    /// Uses the same tag-to-method mapping as NodeOperation.Undo for tags 1 to 5. Tag 0 and any
    /// other tag fail with the message Invalid call, and the node is left unchanged.
    /// </summary>
    public override void Execute(global::App.Contracts.IDocumentNode parser, global::App.Contracts.Marker expr)
    {
      // InvalidCallLookup gets both this operation and the parser, and turns each key below into a
      // GraphNode.
      var builder = new global::XmlParsing.GraphSerializerSetup.InvalidCallLookup(this, parser);
      var parent = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(parser.Children()[this.graphKey]);
      // The whole key list is resolved before the switch, so the lookups run even when the tag is
      // then rejected.
      var listNodes = Microsoft.FSharp.Collections.ListModule.OfSeq<global::App.Bases.GraphNode>(Microsoft.FSharp.Collections.SeqModule.Map<string, global::App.Bases.GraphNode>(builder, this.nodeKeys));
      var relation = listNodes;
      switch (this.mode.Tag) {
      case 1: parent.RemoveInputs(relation); break;
      case 2: parent.AddDependencies(relation); break;
      case 3: parent.RemoveDependencies(relation); break;
      case 4: parent.AddItems(relation); break;
      case 5: parent.RemoveItems(relation); break;
      default: global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit, string, global::Microsoft.FSharp.Core.Unit>("Invalid call")); break;
      }
    }

    /// <summary>
    /// Produces an op element with name, op and graph-guid attributes, wrapping a node-guids
    /// element. The op attribute is the mode's name from NodeRangeOpNames.ToName, so the mode is
    /// carried in the XML.
    /// </summary>
    public override void WriteXml(global::System.Xml.XmlWriter sink)
    {
      sink.WriteStartElement("op");
      // This writer needs initState at 3 before reading KindName, one stage later than
      // RawGraphOperation.
      if (global::System.Threading.Volatile.Read(ref initState) < 3) {
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
      }
      sink.WriteAttributeString("name", KindName);
      sink.WriteAttributeString("op", global::App.Events.NodeRangeOpNames.ToName(this.mode));
      sink.WriteAttributeString("graph-guid", this.graphKey);
      sink.WriteStartElement("node-guids");
      var keys = this.nodeKeys;
      // GuidElementWriter writes one entry per key, in nodeKeys order. With no keys, node-guids is
      // written empty.
      global::Microsoft.FSharp.Collections.SeqModule.Iterate<string>(new global::XmlParsing.GraphSerializerSetup.GuidElementWriter(sink), keys);
      sink.WriteEndElement();
      sink.WriteEndElement();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::App.Contracts.IOperationReader OperationKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        // For this type both OperationKind and DefaultKind need stage 4.
        if (global::System.Threading.Volatile.Read(ref initState) < 4) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public static global::App.Contracts.IOperationReader DefaultKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        if (global::System.Threading.Volatile.Read(ref initState) < 4) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    /// <summary>
    /// Same InitStage access as the other operation types, so that setup has run first.
    /// </summary>
    static NodeListOperation()
    {
      global::XmlParsing.GraphSerializerSetup.InitStage = 0;
      var unused = global::XmlParsing.GraphSerializerSetup.InitStage;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class NodeListSerializer : global::App.Bases.OperationSourceBase
  {
    /// <summary>
    /// Reports ready and not complete, the reverse of GraphSerializer.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsReady
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return true;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsComplete
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return false;
      }
    }

    /// <summary>
    /// Returns a nodes fragment with each node written by NodeWriterAlt in sequence order. An empty
    /// sequence yields just an empty nodes element.
    /// </summary>
    internal string SerializeNodes()
    {
      var settings = new global::System.Xml.XmlWriterSettings();
      // Without the XML declaration, the returned string can be used as a fragment inside other
      // XML.
      settings.OmitXmlDeclaration = true;
      var stringBuilder = new global::System.Text.StringBuilder();
      var writer = global::System.Xml.XmlWriter.Create(stringBuilder, settings);
      writer.WriteStartElement("nodes");
      global::Microsoft.FSharp.Collections.SeqModule.Iterate<global::App.Bases.GraphNode>(new global::XmlParsing.GraphSerializerSetup.NodeWriterAlt(writer), this.nodes);
      writer.WriteEndElement();
      // Close flushes the writer into stringBuilder. Reading the builder before this could miss
      // buffered output.
      writer.Close();
      return stringBuilder.ToString();
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class FilteredNodeOperation : global::App.Bases.OperationWriterBase
  {
    /// <summary>
    /// Attaches markers to the graph's network, but only for listed keys that pass
    /// ChildKeyPredicate. The other keys are dropped before lookup.
    /// </summary>
    public override void Execute(global::App.Contracts.IDocumentNode parser, global::App.Contracts.Marker expr)
    {
      var ifType = new global::XmlParsing.GraphSerializerSetup.ChildKeyPredicate(parser);
      var toNode = new global::XmlParsing.GraphSerializerSetup.DictionaryLookupAlt(parser);
      // If graphKey is not among the parser's children, the method returns without a change and
      // without failing.
      if (parser.Children().ContainsKey(this.graphKey)) {
        var nodeType = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(parser.Children()[this.graphKey]);
        // Filter runs ahead of Map for each key, so DictionaryLookupAlt only sees keys that passed
        // the predicate, and OfSeq forces the whole chain. For example, keys a, b and c where only
        // b passes yield a one-node list.
        var to = Microsoft.FSharp.Collections.ListModule.OfSeq<global::App.Bases.GraphNode>(Microsoft.FSharp.Collections.SeqModule.Map<string, global::App.Bases.GraphNode>(toNode, Microsoft.FSharp.Collections.SeqModule.Filter<string>(ifType, this.nodeKeys)));
        nodeType.Network().AttachMarkers(to);
      }
    }

    /// <summary>
    /// Same shape as NodeListOperation's XML, but with no op attribute, and keys are written
    /// through GuidElementWriter2. KindName here needs initState at 2.
    /// </summary>
    public override void WriteXml(global::System.Xml.XmlWriter sink)
    {
      sink.WriteStartElement("op");
      if (global::System.Threading.Volatile.Read(ref initState) < 2) {
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
      }
      sink.WriteAttributeString("name", KindName);
      sink.WriteAttributeString("graph-guid", this.graphKey);
      sink.WriteStartElement("node-guids");
      var keys = this.nodeKeys;
      global::Microsoft.FSharp.Collections.SeqModule.Iterate<string>(new global::XmlParsing.GraphSerializerSetup.GuidElementWriter2(sink), keys);
      sink.WriteEndElement();
      sink.WriteEndElement();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::App.Contracts.IOperationReader OperationKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        // Reader needs stage 3 for this type.
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public static global::App.Contracts.IOperationReader DefaultKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    /// <summary>
    /// Runs the same InitStage access as the other operation types.
    /// </summary>
    static FilteredNodeOperation()
    {
      global::XmlParsing.GraphSerializerSetup.InitStage = 0;
      var unused = global::XmlParsing.GraphSerializerSetup.InitStage;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class RawDescriptionOperation : global::App.Bases.OperationWriterBase
  {
    /// <summary>
    /// Writes only the name attribute and the raw content, with no graph-guid. This writer needs
    /// the lowest stage, 1, before reading KindName.
    /// </summary>
    public override void WriteXml(global::System.Xml.XmlWriter sink)
    {
      sink.WriteStartElement("op");
      if (global::System.Threading.Volatile.Read(ref initState) < 1) {
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
      }
      sink.WriteAttributeString("name", KindName);
      sink.WriteRaw(this.rawXml);
      sink.WriteEndElement();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::App.Contracts.IOperationReader OperationKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        // Reader is guarded at stage 2 here.
        if (global::System.Threading.Volatile.Read(ref initState) < 2) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public static global::App.Contracts.IOperationReader DefaultKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        if (global::System.Threading.Volatile.Read(ref initState) < 2) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    /// <summary>
    /// The same InitStage access as the other static constructors.
    /// </summary>
    static RawDescriptionOperation()
    {
      global::XmlParsing.GraphSerializerSetup.InitStage = 0;
      var unused = global::XmlParsing.GraphSerializerSetup.InitStage;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class ToggleOperation : global::App.Bases.PatchStepBase
  {
    /// <summary>
    /// Undo and Execute mirror each other. With tag 1, Execute invalidates and Undo validates. With
    /// any other tag, Execute validates and Undo invalidates.
    /// </summary>
    public override void Undo(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      if (this.mode.Tag == 1) {
        this.Validate();
      } else {
        this.Invalidate();
      }
    }

    public override void Execute(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      if (this.mode.Tag == 1) {
        this.Invalidate();
      } else {
        this.Validate();
      }
    }

    /// <summary>
    /// Unlike the other patch steps here, this one overrides Weight, returning the stored weight.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    public override int Weight
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return this.weight;
      }
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class GraphSerializer : global::App.Bases.OperationSourceBase
  {
    /// <summary>
    /// Opposite flags to NodeListSerializer: not ready, but complete.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsReady
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return false;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsComplete
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return true;
      }
    }

    /// <summary>
    /// Builds a graph element whose guid comes from the graph's label. It holds nodes, then
    /// relations, always in that order. With both sequences empty, the result holds an empty nodes
    /// element and an empty relations element.
    /// </summary>
    internal string SerializeGraph()
    {
      var settings = new global::System.Xml.XmlWriterSettings();
      settings.OmitXmlDeclaration = true;
      var stringBuilder = new global::System.Text.StringBuilder();
      var writer = global::System.Xml.XmlWriter.Create(stringBuilder, settings);
      writer.WriteStartElement("graph");
      writer.WriteAttributeString("guid", this.graph.GetLabel());
      writer.WriteStartElement("nodes");
      // NodeWriterSecond writes each node in sequence order inside nodes.
      global::Microsoft.FSharp.Collections.SeqModule.Iterate<global::App.Bases.GraphNode>(new global::XmlParsing.GraphSerializerSetup.NodeWriterSecond(writer), this.nodes);
      writer.WriteEndElement();
      writer.WriteStartElement("relations");
      // RelationWriteAction writes each RelationPair in sequence order inside relations.
      global::Microsoft.FSharp.Collections.SeqModule.Iterate<global::App.Events.RelationPair>(new global::XmlParsing.GraphSerializerSetup.RelationWriteAction(writer), this.relations);
      writer.WriteEndElement();
      writer.WriteEndElement();
      // Close flushes into stringBuilder before it is read.
      writer.Close();
      return stringBuilder.ToString();
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class GraphNameOperation : global::App.Bases.OperationWriterBase
  {
    /// <summary>
    /// Renames the node stored under graphKey by calling Apply with graphName.
    /// </summary>
    public override void Execute(global::App.Contracts.IDocumentNode parser, global::App.Contracts.Marker expr)
    {
      global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(parser.Children()[this.graphKey]).Apply(this.graphName);
    }

    /// <summary>
    /// Writes a graph-name element with graphKey as guid and graphName as text, which WriteString
    /// escapes, unlike the raw writers. No KindName is read, and there is no initState check here.
    /// </summary>
    public override void WriteXml(global::System.Xml.XmlWriter sink)
    {
      sink.WriteStartElement("graph-name");
      sink.WriteAttributeString("guid", this.graphKey);
      sink.WriteString(this.graphName);
      sink.WriteEndElement();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::App.Contracts.IOperationReader OperationKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        // Reader needs stage 3 for this type.
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public static global::App.Contracts.IOperationReader DefaultKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    /// <summary>
    /// The same InitStage access as the other static constructors.
    /// </summary>
    static GraphNameOperation()
    {
      global::XmlParsing.GraphSerializerSetup.InitStage = 0;
      var unused = global::XmlParsing.GraphSerializerSetup.InitStage;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class ActivatableOperation : global::App.Bases.PatchStepBase
  {
    /// <summary>
    /// Undo restores oldName and Execute applies newName, both by calling Apply on the node under
    /// key.
    /// </summary>
    public override void Undo(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(this.document.Children()[this.key]).Apply(this.oldName);
    }

    public override void Execute(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(this.document.Children()[this.key]).Apply(this.newName);
    }

    /// <summary>
    /// Removes the document attribute under key before the base handles the flag.
    /// GraphCreationOperation.CreateFor adds an attribute under the node's label and passes that
    /// label to this step.
    /// </summary>
    public override void SetDirty(bool value)
    {
      this.document.RemoveAttribute(this.key);
      base.SetDirty(value);
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class GraphCreationOperation : global::App.Bases.OperationSourceBase
  {
    /// <summary>
    /// Ready and not complete, like NodeListSerializer.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsReady
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return true;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsComplete
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return false;
      }
    }

    /// <summary>
    /// Create gives the serializable writer, carrying only the label and newName. The step from
    /// CreateFor also keeps oldName, so its Undo can put the old name back.
    /// </summary>
    public override global::App.Contracts.IOperationWriter Create()
    {
      return new global::App.Model.GraphNameOperation(this.node.GetLabel(), this.newName);
    }

    public override global::App.Contracts.IPatchStep CreateFor(global::App.Contracts.IDocumentNode parser)
    {
      // The node is registered on the parser under its label before the step is built, and the
      // step gets that same label.
      parser.AddAttribute(this.node.GetLabel(), this.node);
      return new global::App.Model.ActivatableOperation(parser, this.node.GetLabel(), this.oldName, this.newName);
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class GraphDescriptionOperation : global::App.Bases.OperationWriterBase
  {
    /// <summary>
    /// Sets the title of the node under graphKey to description.
    /// </summary>
    public override void Execute(global::App.Contracts.IDocumentNode parser, global::App.Contracts.Marker expr)
    {
      global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(parser.Children()[this.graphKey]).SetTitle(this.description);
    }

    /// <summary>
    /// Like graph-name, but for descriptions: a graph-description element with graphKey as guid and
    /// escaped description text.
    /// </summary>
    public override void WriteXml(global::System.Xml.XmlWriter sink)
    {
      sink.WriteStartElement("graph-description");
      sink.WriteAttributeString("guid", this.graphKey);
      sink.WriteString(this.description);
      sink.WriteEndElement();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::App.Contracts.IOperationReader OperationKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public static global::App.Contracts.IOperationReader DefaultKind
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        if (global::System.Threading.Volatile.Read(ref initState) < 3) {
          global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return Reader;
      }
    }

    /// <summary>
    /// The same InitStage access as the other static constructors.
    /// </summary>
    static GraphDescriptionOperation()
    {
      global::XmlParsing.GraphSerializerSetup.InitStage = 0;
      var unused = global::XmlParsing.GraphSerializerSetup.InitStage;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class ActivatableNodeOperation : global::App.Bases.PatchStepBase
  {
    /// <summary>
    /// Undo sets oldDescription as the node's title; Execute sets newDescription.
    /// </summary>
    public override void Undo(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(this.document.Children()[this.key]).SetTitle(this.oldDescription);
    }

    public override void Execute(global::App.Contracts.Marker sink, global::App.Contracts.ElementMode time)
    {
      global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<global::App.Bases.Node>(this.document.Children()[this.key]).SetTitle(this.newDescription);
    }

    /// <summary>
    /// Removes the attribute under key first, then lets the base SetDirty handle the flag.
    /// </summary>
    public override void SetDirty(bool value)
    {
      this.document.RemoveAttribute(this.key);
      base.SetDirty(value);
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [Serializable]
  public partial class NodeCreationOperation : global::App.Bases.OperationSourceBase
  {
    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsReady
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return true;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override bool IsComplete
    {
      [global::System.Runtime.CompilerServices.SpecialName]
      get {
        return false;
      }
    }

    /// <summary>
    /// Create returns a GraphDescriptionOperation built from the label and newDescription.
    /// </summary>
    public override global::App.Contracts.IOperationWriter Create()
    {
      return new global::App.Model.GraphDescriptionOperation(this.node.GetLabel(), this.newDescription);
    }

    public override global::App.Contracts.IPatchStep CreateFor(global::App.Contracts.IDocumentNode parser)
    {
      // Registers the node under its label, then returns a step holding both descriptions, so Undo
      // can restore oldDescription.
      parser.AddAttribute(this.node.GetLabel(), this.node);
      return new global::App.Model.ActivatableNodeOperation(parser, this.node.GetLabel(), this.oldDescription, this.newDescription);
    }
  }
}
