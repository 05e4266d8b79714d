/*
 * Builds a CodeDOM compile unit for one domain. The unit holds a single namespace containing a
 * generated model class and three iterator classes, one for each of the options A, a and B. All
 * four generator calls share one symbol table, and the three iterator calls also share one
 * parameter list built from the domain. Callers that give no name get one from a static counter.
 * The two query methods pass the domain straight to the iterator generator.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
#nullable disable

namespace Core
{
	public class CacheModelFactory
	{
		private static long counter = 0;

		public static CodeCompileUnit CreateModel(App.Expressions.Domain domain, string name)
		{
			var parameters = Model.SimulationModelGenerator.BuildParameterList(domain);
			// Each generator call receives this same instance, so every generated type uses the
			// same symbol table.
			ModelGraph.SimulationCodeTypes symbols = new ModelGraph.SimulationCodeTypes();

			CodeNamespace ns = new CodeNamespace();
			ns.Name = "RenreNex.Lang.Simulations.Auto";
			ns.Types.Add(Model.SimulationModelGenerator.GenerateModel(domain, symbols, name));
			ns.Types.Add(Model.SimulationIteratorGenerator.CreateIteratorClass(domain, symbols, ModelGraph.CodeGenOptions.A, parameters, name));
			ns.Types.Add(Model.SimulationIteratorGenerator.CreateIteratorClass(domain, symbols, ModelGraph.CodeGenOptions.a, parameters, name));
			ns.Types.Add(Model.SimulationIteratorGenerator.CreateIteratorClass(domain, symbols, ModelGraph.CodeGenOptions.B, parameters, name));

			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(ns);

			return unit;
		}

		public static CodeCompileUnit CreateModel(App.Expressions.Domain domain)
		{
			// The pre-increment makes the first automatic name Model1 and the next Model2.
			return CreateModel(domain, "Model" + (++counter).ToString());
		}

		public static System.Collections.Generic.ICollection<string> GetModelNames(App.Expressions.Domain domain)
		{
			return Model.SimulationIteratorGenerator.CollectNamedReferences(domain);
		}

		public static bool HasModel(App.Expressions.Domain domain)
		{
			return Model.SimulationIteratorGenerator.HasUpdatingComponent(domain);
		}
	}
}
