/*
 * Defines a closed set of seven term shapes over graph nodes, marked as an F# sum type through
 * CompilationMapping. Each nested case passes its own tag, 0 through 6, to the base constructor.
 * That same number is the first argument of the Field mappings on the case's properties, and the
 * second argument gives the field's position. JoinTerm, LinkTerm, ForkTerm, BranchTerm and
 * ChainTerm hold two GraphNode values, BindTerm pairs a GraphNode with a Node, and ApplyTerm pairs
 * a Node with a GraphNode. All case constructors are internal, so terms are built only inside this
 * assembly.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace App.Events
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  public abstract partial class GraphTerm : IEquatable<global::App.Events.GraphTerm>, global::System.Collections.IStructuralEquatable
  {
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public partial class JoinTerm : global::App.Events.GraphTerm
    {
      /// <summary>
      /// Tag 0 marks a join. The base constructor receives it, and the two nodes are kept in field
      /// order, left at position 0 and right at position 1, with no checks on either value.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JoinTerm(global::App.Bases.GraphNode left, global::App.Bases.GraphNode right): base(0) {
        this.left = left;
        this.right = right;
      }
      /// <summary>
      /// Mapping (0, 0) means case tag 0, first field. The getter returns the node exactly as the
      /// constructor stored it.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Left {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.left;
        }
      }
      /// <summary>
      /// Mapping (0, 1) puts Right second, so a pattern over a join binds it after Left.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Right {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.right;
        }
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public partial class LinkTerm : global::App.Events.GraphTerm
    {
      /// <summary>
      /// Tag 1 identifies a link. Apart from this tag it stores its two GraphNode values the same
      /// way a join does, so code that tells terms apart must go by case or tag, not by field
      /// types.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LinkTerm(global::App.Bases.GraphNode left, global::App.Bases.GraphNode right): base(1) {
        this.left = left;
        this.right = right;
      }
      /// <summary>
      /// Mapping (1, 0): first field of case 1.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Left {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.left;
        }
      }
      /// <summary>
      /// Mapping (1, 1): second field of case 1.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Right {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.right;
        }
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public partial class ForkTerm : global::App.Events.GraphTerm
    {
      /// <summary>
      /// Tag 2 marks a fork; the left and right nodes are stored unchanged.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ForkTerm(global::App.Bases.GraphNode left, global::App.Bases.GraphNode right): base(2) {
        this.left = left;
        this.right = right;
      }
      /// <summary>
      /// Mapping (2, 0): first field of case 2.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Left {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.left;
        }
      }
      /// <summary>
      /// Mapping (2, 1): second field of case 2.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Right {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.right;
        }
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public partial class BranchTerm : global::App.Events.GraphTerm
    {
      /// <summary>
      /// Tag 3 marks a branch, another two-node case shaped like the join.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BranchTerm(global::App.Bases.GraphNode left, global::App.Bases.GraphNode right): base(3) {
        this.left = left;
        this.right = right;
      }
      /// <summary>
      /// Mapping (3, 0): first field of case 3.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Left {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.left;
        }
      }
      /// <summary>
      /// Mapping (3, 1): second field of case 3.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Right {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.right;
        }
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public partial class ChainTerm : global::App.Events.GraphTerm
    {
      /// <summary>
      /// Tag 4 marks a chain, the last of the five cases that take two GraphNode values.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ChainTerm(global::App.Bases.GraphNode left, global::App.Bases.GraphNode right): base(4) {
        this.left = left;
        this.right = right;
      }
      /// <summary>
      /// Mapping (4, 0): first field of case 4.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Left {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.left;
        }
      }
      /// <summary>
      /// Mapping (4, 1) reads as case 4, field index 1, which is the chain's right node.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Right {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.right;
        }
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public partial class BindTerm : global::App.Events.GraphTerm
    {
      /// <summary>
      /// Tag 5 marks a bind. This is the first case with mixed field types: the source is a
      /// GraphNode, but the mapping is a plain Node.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BindTerm(global::App.Bases.GraphNode source, global::App.Bases.Node mapping): base(5) {
        this.source = source;
        this.mapping = mapping;
      }
      /// <summary>
      /// Mapping (5, 0): the GraphNode source comes first.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Source {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.source;
        }
      }
      /// <summary>
      /// Unlike the second field of cases 0 to 4, this one is typed Node, not GraphNode.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.Node Mapping {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.mapping;
        }
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public partial class ApplyTerm : global::App.Events.GraphTerm
    {
      /// <summary>
      /// Tag 6 marks an apply. Its field order is the reverse of a bind: the Node function comes
      /// first and the GraphNode argument second.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ApplyTerm(global::App.Bases.Node function, global::App.Bases.GraphNode argument): base(6) {
        this.function = function;
        this.argument = argument;
      }
      /// <summary>
      /// Mapping (6, 0): the Node function is field 0.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.Node Function {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.function;
        }
      }
      /// <summary>
      /// Mapping (6, 1): the GraphNode argument is field 1.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public global::App.Bases.GraphNode Argument {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this.argument;
        }
      }
    }
  }
}
