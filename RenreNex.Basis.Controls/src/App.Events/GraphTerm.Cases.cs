/*
 * Stores the integer tag that tells the cases of GraphTerm apart and the node fields of its nested
 * case classes. It also gives equality and hashing that check the tag first and hand the field
 * comparison to UnionComparer.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace App.Events
{
  /// <summary>
  /// The tag and fields of the cases, and equality and hashing over them.
  /// </summary>
  public abstract partial class GraphTerm
  {
    /// <summary>
    /// Set once by the constructor. The equality methods compare it before any field, so values of
    /// different cases are never equal.
    /// </summary>
    internal readonly int tag;

    internal GraphTerm(int tag) {
      this.tag = tag;
    }

    public int Tag {
      get {
        return this.tag;
      }
    }

    public partial class JoinTerm {
      internal readonly global::App.Bases.GraphNode left;
      internal readonly global::App.Bases.GraphNode right;
    }

    public partial class LinkTerm {
      internal readonly global::App.Bases.GraphNode left;
      internal readonly global::App.Bases.GraphNode right;
    }

    public partial class ForkTerm {
      internal readonly global::App.Bases.GraphNode left;
      internal readonly global::App.Bases.GraphNode right;
    }

    public partial class BranchTerm {
      internal readonly global::App.Bases.GraphNode left;
      internal readonly global::App.Bases.GraphNode right;
    }

    public partial class ChainTerm {
      internal readonly global::App.Bases.GraphNode left;
      internal readonly global::App.Bases.GraphNode right;
    }

    public partial class BindTerm {
      /// <summary>
      /// BindTerm pairs a graph node with a Node, while the cases above each hold two graph nodes.
      /// </summary>
      internal readonly global::App.Bases.GraphNode source;
      internal readonly global::App.Bases.Node mapping;
    }

    public partial class ApplyTerm {
      internal readonly global::App.Bases.Node function;
      internal readonly global::App.Bases.GraphNode argument;
    }

    public bool Equals(GraphTerm other) {
      if (object.ReferenceEquals(this, other)) {
        return true;
      }
      // A null argument, or one of another case, gives false, so the field comparison only ever
      // runs on two values of the same case.
      if (other == null || other.tag != this.tag) {
        return false;
      }
      return global::XmlParsing.UnionComparer.UnionCasesEqualStrict(this, other, null);
    }

    /// <summary>
    /// This overload has no reference shortcut. A null argument or one that is not a GraphTerm
    /// fails the cast and gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comparer) {
      GraphTerm other = obj as GraphTerm;
      if (other == null || other.tag != this.tag) {
        return false;
      }
      return global::XmlParsing.UnionComparer.UnionCasesEqual(this, other, comparer, null);
    }

    public override bool Equals(object obj) {
      return this.Equals(obj as GraphTerm);
    }

    public int GetHashCode(IEqualityComparer comparer) {
      return global::XmlParsing.UnionComparer.HashUnionCase(comparer, this, null);
    }

    /// <summary>
    /// Hashes with LanguagePrimitives.GenericEqualityComparer, so it matches the comparer-taking
    /// overload when that overload is given the same comparer.
    /// </summary>
    public override int GetHashCode() {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
  }
}
