/*
 * Turns a verified model source into a runnable simulation model. The model becomes a CodeDOM
 * unit, which is printed as C# text and compiled in memory with Roslyn against runtime, F#,
 * simulation and project-relative external assemblies. The emitted library is loaded into its own
 * collectible load context. The returned object wraps the instance created there and forwards
 * parameter and simulation calls to it, so callers see an ordinary model. Disposing it unloads
 * that context, which lets the runtime reclaim the generated and external assemblies once nothing
 * else refers to them.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using RenreNex.Lang.Simulations;

using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

namespace ModelHosting
{
    /// <summary>
    /// Represents a simulation model compiler.
    /// </summary>
    public class ModelCompiler
    {
        /// <summary>
        /// Represents the simulation model that can be unloaded from memory.
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        private class SubModel : SimulationModel, IDisposable
        {
            /// <summary>
            /// Context that owns the generated assembly and the external assemblies loaded with it;
            /// each compiled model gets its own.
            /// </summary>
            AssemblyLoadContext ctx;
            SimulationModel inner;
            /// <summary>
            /// Set by the first Dispose so later calls do nothing.
            /// </summary>
            bool disposed = false;

            public SubModel(Stream stream, String typeName, String projectFilePath, ICollection<String> externalAssemblyFileNames)
            {
                // The second argument makes the context collectible, which the Unload call in
                // Dispose requires.
                ctx = new AssemblyLoadContext("Simulator", true);
                var asm = ctx.LoadFromStream(stream);
                // External assemblies are loaded into the same context, so the generated code can
                // find them there and they unload together with it.
                foreach (String fileName in externalAssemblyFileNames)
                {
                    ctx.LoadFromAssemblyPath(ModelCompiler.GetFullPath(fileName, projectFilePath));
                }
                // typeName is namespace-qualified; if no such type exists, CreateInstance returns
                // null and inner stays null.
                inner = (SimulationModel)asm.CreateInstance(typeName);
            }

            public override void Dispose()
            {
                if (!disposed)
                {
                    // Unload only starts collection; the assemblies are released once every
                    // reference to inner and its types is gone.
                    ctx.Unload();
                    disposed = true;
                }
            }

            public override SimulationParameterCollection Parameters
            {
                get
                {
                    return inner.Parameters;
                }
            }

            public override SimulationIterator Simulate(SimulationRun run)
            {
                return inner.Simulate(run);
            }

            public override SimulationIterator Simulate(SimulationRun run, SimulationParameterCollection parameters)
            {
                return inner.Simulate(run, parameters);
            }
        }

        /// <summary>
        /// Compile the simulation model from the model source and return it as an unloadable model.
        /// </summary>
        public static SimulationModel Compile(ModelSource doc, String projectFilePath)
        {
            // Generation assumes a verified model, so an unresolved one stops here, with its
            // undefined names, type errors and cycles, before any code is produced.
            if (!((IModelValidator)doc).Verify())
            {
                // A failed verification with no recorded errors is reported as a model with
                // nothing to simulate.
                IList<String> errors = doc.Errors;
                throw new SimulationModelException(errors.Count == 0
                    ? "The model has nothing to simulate."
                    : "The model is not resolved: \r\n\r\n" + String.Join("\r\n", errors) + "\r\n");
            }
            CodeCompileUnit unit = ModelSourceParser.GenerateCodeFromModel(doc);
            // Only the first namespace and its first type are used; their names form the full type
            // name that SubModel instantiates from the compiled assembly.
            CodeNamespace ns = unit.Namespaces[0];
            CodeTypeDeclaration decl = ns.Types[0];
            var codeProvider = new Microsoft.CSharp.CSharpCodeProvider();
            MemoryStream srcStream = new MemoryStream();
            TextWriter tw = new IndentedTextWriter(new StreamWriter(srcStream), "\t");
            codeProvider.GenerateCodeFromCompileUnit(unit, tw, new CodeGeneratorOptions());
            tw.Flush();
            // Length is captured before Close, because a closed MemoryStream throws on Length.
            int srcLength = (int)srcStream.Length;
            tw.Close();
            // GetBuffer returns the whole internal array, which is often longer than the text
            // written. srcLength limits the reader to the written bytes, so 1000 bytes in a
            // 1024-byte buffer reads just 1000.
            srcStream = new MemoryStream(srcStream.GetBuffer(), 0, srcLength);
            StreamReader tr = new StreamReader(srcStream);
            String srcText = tr.ReadToEnd();
            tr.Close();
            // The same collection feeds both the compile references and the later loading into the
            // model's context, so both use the same files.
            ICollection<String> externalAssemblyFileNames = ModelSourceParser.CollectExternalAssemblies(doc);
            List<MetadataReference> metadataRefs = GetMetadataReferences(doc, projectFilePath, externalAssemblyFileNames);
            var syntaxRoot = SyntaxFactory.ParseSyntaxTree(srcText);
            // The output is a release-optimized library with no entry point, because SubModel only
            // loads it and creates the model type.
            var compilation = CSharpCompilation.Create("Simulator.cs")
                .WithOptions(new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release))
                .WithReferences(metadataRefs)
                .AddSyntaxTrees(syntaxRoot);
            using (Stream dllStream = new MemoryStream())
            {
                var result = compilation.Emit(dllStream);
                if (!result.Success)
                {
                    StringBuilder msg = new StringBuilder("Fatal error compiling the model: \r\n\r\n");
                    // Every diagnostic is listed, warnings included, each ending in CR LF.
                    foreach (Diagnostic diagnosticsItem in result.Diagnostics)
                    {
                        msg.Append(diagnosticsItem.ToString()).Append('\r').Append('\n');
                    }
                    throw new SimulationModelException(msg.ToString());
                }
                else
                {
                    // The bytes are copied into a new stream positioned at zero. Loading therefore
                    // reads from the start and no longer depends on dllStream, which the using
                    // block disposes.
                    srcLength = (int)dllStream.Length;
                    return new SubModel(new MemoryStream(((MemoryStream)dllStream).ToArray(), 0, srcLength), ns.Name + "." + decl.Name, projectFilePath, externalAssemblyFileNames);
                }
            }
        }

        /// <summary>
        /// Get metadata references for the specified model source.
        /// </summary>
        private static List<MetadataReference> GetMetadataReferences(ModelSource doc, String projectFilePath, ICollection<String> externalAssemblyFileNames)
        {
            List<MetadataReference> metadataRefs = new List<MetadataReference>();
            // The runtime directory is taken from the assembly that defines object, so the core
            // files below come from the running framework.
            String runtimeDirectory = Path.GetDirectoryName(typeof(object).Assembly.Location) + Path.DirectorySeparatorChar;
            // Return values are ignored: a missing file only drops that reference, and any
            // resulting problem shows up as a compile diagnostic.
            TryAddFileReference(runtimeDirectory + "System.Private.CoreLib.dll", metadataRefs);
            TryAddFileReference(runtimeDirectory + "System.Runtime.dll", metadataRefs);
            TryAddFileReference(runtimeDirectory + "System.Console.dll", metadataRefs);
            TryAddFileReference(runtimeDirectory + "netstandard.dll", metadataRefs);
            // Each of these references the file of the assembly that defines the type, covering
            // CodeDOM, F# core and the simulation libraries the generated code uses.
            TryAddTypeReference(typeof(CodeExpression), metadataRefs);
            TryAddTypeReference(typeof(Microsoft.FSharp.Core.Unit), metadataRefs);
            TryAddTypeReference(typeof(Microsoft.FSharp.Collections.FSharpMap<String, Object>), metadataRefs);
            TryAddTypeReference(typeof(RenreNex.Lang.Simulations.SimulationContext), metadataRefs);
            TryAddTypeReference(typeof(Simulation.Qualeto.Point), metadataRefs);
            TryAddTypeReference(typeof(Simulation.Qualeto.Blocks.TransactId), metadataRefs);
            foreach (String fileName in externalAssemblyFileNames)
            {
                TryAddFileReference(ModelCompiler.GetFullPath(fileName, projectFilePath), metadataRefs);
            }
            return metadataRefs;
        }

        /// <summary>
        /// Try to add a reference to the specified assembly.
        /// </summary>
        public static Boolean TryAddFileReference(String path, List<MetadataReference> metadataRefs)
        {
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }
            // A relative path is first resolved against the current directory. Otherwise the
            // runtime directory is tried; Path.Combine returns an absolute path unchanged, so a
            // missing absolute file fails.
            String fullPath = Path.GetFullPath(path);
            if (!File.Exists(fullPath))
            {
                var dir = Path.GetDirectoryName(typeof(object).Assembly.Location);
                fullPath = Path.Combine(dir, path);
                if (!File.Exists(fullPath))
                {
                    return false;
                }
            }
            // Any exception from CreateFromFile, such as an unreadable file, becomes false and
            // adds nothing.
            try
            {
                var reference = MetadataReference.CreateFromFile(fullPath);
                metadataRefs.Add(reference);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Try to add a reference to the assembly of the specified type.
        /// </summary>
        public static Boolean TryAddTypeReference(Type type, List<MetadataReference> metadataRefs)
        {
            try
            {
                // An assembly loaded from bytes has an empty Location, which makes CreateFromFile
                // throw and the method return false.
                var reference = MetadataReference.CreateFromFile(type.Assembly.Location);
                metadataRefs.Add(reference);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return a full file name for a value specified relative to the project file.
        /// </summary>
        private static String GetFullPath(String fileName, String projectFilePath)
        {
            // Relative names are resolved against the project file's folder, and absolute names
            // are only normalized. For a project in folder P, "lib/a.dll" becomes P/lib/a.dll. The
            // project folder must be fully qualified.
            return Path.GetFullPath(fileName, Path.GetDirectoryName(projectFilePath));
        }
    }
}
