using System.CodeDom;

using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using Model;

using RenreNex.Lang.Simulations.Generators;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the ErlangGenerator class.
	/// </summary>
	public class ErlangCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateErlangExpression(SimulationCodeTypes rootContext, DataUnit term)
		{
			return VariableFieldGenerator.GetVarReference(rootContext, term);
		}

		/// <summary>
		/// Translate the reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateErlangExpression(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetIndexedVarReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the wrapped reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateErlangValueExpression(SimulationCodeTypes rootContext, DataUnit term)
		{
			return VariableFieldGenerator.GetWrappedVarReference(rootContext, term);
		}

		/// <summary>
		/// Translate the wrapped reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateErlangValueExpression(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetWrappedIndexedVarReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the scaled reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateErlangSeedExpression(SimulationCodeTypes rootContext, DataUnit term)
		{
			return VariableFieldGenerator.GetScaledVarReference(rootContext, term);
		}

		/// <summary>
		/// Translate the scaled reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateErlangSeedExpression(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetScaledIndexedVarReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the reference to the generator.
		/// </summary>
		public static CodeExpression CreateErlangStepExpression(SimulationCodeTypes rootContext, DataUnit term)
		{
			return VariableFieldGenerator.GetGenReference(rootContext, term);
		}

		/// <summary>
		/// Translate the reference to the generator.
		/// </summary>
		public static CodeExpression CreateErlangStepExpression(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetIndexedGenReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the types and member declarations along with other things for the specified constructor call.
		/// </summary>
		public static void AddErlangGeneratorMember(
			CodeTypeMemberCollection dataCodeTypeMembers,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression shape,
			Expression scale,
			Expression extra)
		{
			// Declares both the variable field and its generator field for the term; the builder
			// passed here supplies the declared type, the initial value and the per-step value.
			VariableFieldGenerator.AddVarAndGenFields(
				dataCodeTypeMembers,
				rootContext,
				run,
				term,
				new ErlangNextCodeBuilder(term, shape, scale, extra));
		}

		/// <summary>
		/// Translate the types and statements along with other things for the specified constructor call.
		/// </summary>
		public static void AddErlangGeneratorStatement(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression shape,
			Expression scale,
			Expression extra)
		{
			// Emits the assignments that pair with the fields declared by
			// AddErlangGeneratorMember, so both must be driven by the same term.
			VariableFieldGenerator.AddVarAndGenAssignments(
				dataCodeStatements,
				rootContext,
				run,
				term,
				new ErlangNextCodeBuilder(term, shape, scale, extra));
		}

		/// <summary>
		/// Translate the type-specific statements along with other things for the specified constructor call.
		/// </summary>
		public static void AddErlangGeneratorStatementAt(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			int ports,
			DataUnit term,
			Expression shape,
			Expression scale,
			Expression extra)
		{
			// Variant that takes a port count; the assignments are delegated together with that
			// count rather than for a single port.
			VariableFieldGenerator.AddVarAndGenAssignmentsAtZero(
				dataCodeStatements,
				rootContext,
				run,
				ports,
				term,
				new ErlangNextCodeBuilder(term, shape, scale, extra));
		}

		/// <summary>
		/// Translate the statements for the specified constructor call.
		/// </summary>
		public static void AddErlangStatementPlain(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression shape,
			Expression scale,
			Expression extra)
		{
			// The shape, scale and extra arguments are ignored here; only the term is passed on.
			VariableFieldGenerator.AddUnsupportedVarStatement(
				dataCodeStatements,
				rootContext,
				run,
				term);
		}

		/// <summary>
		/// Translate the update statements for the specified constructor call.
		/// </summary>
		public static void AddErlangStatementAlt(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression shape,
			Expression scale,
			Expression extra)
		{
			// Only the term drives the update, so shape, scale and extra do not affect it.
			VariableFieldGenerator.AddVarUpdate(
				dataCodeStatements,
				rootContext,
				run,
				term);
		}

		/// <summary>
		/// Builds the code that creates and calls the ErlangGenerator instance.
		/// </summary>
		public class ErlangNextCodeBuilder: VariableFieldGenerator.VariableFieldSource
		{
			private DataUnit term;
			private Expression shape;
			private Expression scale;
			private Expression extra;

			public ErlangNextCodeBuilder(DataUnit term, Expression shape, Expression scale, Expression extra)
			{
				this.term = term;
				this.shape = shape;
				this.scale = scale;
				this.extra = extra;
			}

			public override CodeTypeReference GetVarDeclaredType()
			{
				// The declared type must match the object created in GetVarInitialValue, or the
				// generated assignment will not compile.
				return new CodeTypeReference(typeof(ErlangGenerator));
			}

			public override CodeExpression GetVarInitialValue()
			{
				// The generated code must have a parameter named run0 in scope where this
				// initializer is emitted, otherwise it will not compile.
				CodeExpression runExpr = new CodeArgumentReferenceExpression("run0");
				return new CodeObjectCreateExpression(typeof(ErlangGenerator), runExpr);
			}

			public override CodeExpression BuildVarValue(SimulationCodeTypes rootContext)
			{
				// A null index node means the term is not indexed; every later step branches on
				// this same null check.
				IExpressionNode node = term.GetContext().GetLayer();
				CodeExpression[] specialArgs = node != null ? node.Parameters() : null;
				// The generator field name is built from the term id, e.g. id 7 gives this.gen7,
				// so it must match the name used when the field is declared.
				CodeExpression genExpr =
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(),
						"gen" + term.GetId().ToString());
				if (node != null)
				{
					// For an indexed term the field reference is wrapped using the same parameters
					// that are later used for the shape and scale arguments.
					genExpr = node.RenderWithArgs(rootContext, specialArgs, genExpr);
				}
				// The cast fails at generation time with InvalidCastException if the created
				// expression does not implement IRoundOperator.
				CodeExpression shapeExpr =
					node != null
						? ((IRoundOperator)shape.CreateIndexedExpression(rootContext, specialArgs)).Render5(rootContext)
						: ((IRoundOperator)shape.CreateExpression(rootContext)).Render5(rootContext);
				// Scale is rendered with RenderNegated, not Render5 like shape, and the order of
				// the two Next arguments must stay shape then scale.
				CodeExpression scaleExpr =
					node != null
						? ((IRoundOperator)scale.CreateIndexedExpression(rootContext, specialArgs)).RenderNegated(rootContext)
						: ((IRoundOperator)scale.CreateExpression(rootContext)).RenderNegated(rootContext);
				return new CodeMethodInvokeExpression(genExpr, "Next", shapeExpr, scaleExpr);
			}
		}
	}
}
