/*
 * Exposes the shared context from Helpers as an auto-opened value; every read of Default returns
 * that same instance.
 */
using System.Runtime.CompilerServices;
using System.Reflection;
using Microsoft.FSharp.Core;

using Microsoft.FSharp.Core.CompilerServices;

using Interaction;
namespace Interaction{
[AutoOpen]
[CompilationMapping(SourceConstructFlags.Module)]
public static class GlobalAccess{
public static SharedContext Default{
  [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  get{

  return Helpers.SharedState;}
}
}
}
