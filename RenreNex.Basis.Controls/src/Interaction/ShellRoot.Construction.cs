/*
 * Builds a shell root that keeps the workspace descriptor it is given.
 */
namespace Interaction
{
  public partial class ShellRoot
  {
    internal static int initState;

    internal ShellRoot(ParentDescriptor workspace)
    {
      this.workspace = workspace;
    }
  }
}
