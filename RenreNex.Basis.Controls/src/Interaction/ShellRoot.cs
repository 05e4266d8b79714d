/*
 * Holds the single shared workspace descriptor, which is created lazily on first access to
 * Instance and reused afterwards.
 */
using Microsoft.FSharp.Core;

namespace Interaction
{
  public partial class ShellRoot
  {
    internal ParentDescriptor workspace;
    /// <summary>
    /// Starts as null, the F# None, which Instance reads as not yet created.
    /// </summary>
    internal static FSharpRef<FSharpOption<ShellRoot>> instanceRef = new FSharpRef<FSharpOption<ShellRoot>>(null);

    public ParentDescriptor Workspace
    {
      get { return workspace; }
    }

    internal static ShellRoot Create()
    {
      var first = new Documents.Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      var second = new Documents.Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      var third = new Documents.Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      var fourth = new Documents.Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      // There are four separate holders, each over its own list store, and the owner target is
      // bound to the first one.
      var target = new OwnerTarget(first);
      var descriptor = new ParentDescriptor(null, first, second, third, fourth, target);
      var root = new ShellRoot(descriptor);
      // The new descriptor is given a fresh document named buffer before the root is returned.
      descriptor.A(FSharpOption<Documents.Document>.Some(new Documents.Document("buffer")));
      return root;
    }

    public static ShellRoot Instance
    {
      get
      {
        var current = instanceRef.contents;

        if (current != null)
          {
            return current.Value;
          }

        var created = Create();
        instanceRef.contents = FSharpOption<ShellRoot>.Some(created);
        return created;
      }
    }
  }
}
