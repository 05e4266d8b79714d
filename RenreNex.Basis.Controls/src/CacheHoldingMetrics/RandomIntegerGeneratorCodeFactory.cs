using System.CodeDom;

using Model;
using ModelGraph;
using CodeDomAdapters;
using App.Generators;
using CacheMetricExpressions;

using RenreNex.Lang.Simulations.Generators;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Generates the code of a random integer generator held in a field.
	/// </summary>
	public class RandomIntegerGeneratorCodeFactory: CodeGenBase
	{
		/// <summary>
		/// Return the primary value expression of the generator.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static CodeExpression BuildRandomIntegerExpression(SimulationCodeTypes types, DataUnit unit, Expression lowerBound, Expression upperBound)
		{
			// Each builder creates a new NextIntegerExpression from the same unit and bounds. The
			// primary, secondary and tertiary forms differ only in which IndexedFieldGenerator
			// accessor wraps it.
			return IndexedFieldGenerator.GetPrimaryValueExpression(types, unit, new NextIntegerExpression(unit, lowerBound, upperBound));
		}

		/// <summary>
		/// Return the secondary value expression of the generator.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static CodeExpression BuildRandomIntegerLazyExpression(SimulationCodeTypes types, DataUnit unit, Expression lowerBound, Expression upperBound)
		{
			return IndexedFieldGenerator.GetSecondaryValueExpression(types, unit, new NextIntegerExpression(unit, lowerBound, upperBound));
		}

		/// <summary>
		/// Return the tertiary value expression of the generator.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static CodeExpression BuildRandomIntegerStrictExpression(SimulationCodeTypes types, DataUnit unit, Expression lowerBound, Expression upperBound)
		{
			return IndexedFieldGenerator.GetTertiaryValueExpression(types, unit, new NextIntegerExpression(unit, lowerBound, upperBound));
		}

		/// <summary>
		/// Return a reference to the generator field.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildRandomIntegerDefaultExpression(SimulationCodeTypes types, DataUnit unit)
		{
			// No bounds are needed here, because this returns the field itself and not a drawn
			// value.
			return IndexedFieldGenerator.GetIndexlessFieldReference(types, unit);
		}

		/// <summary>
		/// Return a reference to the generator field by the specified arguments.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildRandomIntegerFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, DataUnit unit)
		{
			return IndexedFieldGenerator.GetIndexedFieldReference(types, args, unit);
		}

		/// <summary>
		/// Define a member of the generated class that holds the generator.
		/// </summary>
		/// <param name="members">the members of the generated class</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static void AddRandomIntegerMembers(CodeTypeMemberCollection members,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound)
		{
			IndexedFieldGenerator.AddGeneratedField(members, types, options, unit, new NextIntegerExpression(unit, lowerBound, upperBound));
		}

		/// <summary>
		/// Write the statements that assign the generator field.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static void AddRandomIntegerStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound)
		{
			IndexedFieldGenerator.AddFieldAssignment(statements, types, options, unit, new NextIntegerExpression(unit, lowerBound, upperBound));
		}

		/// <summary>
		/// Write the statements that assign the generator field at the specified index.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="index">the index</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static void AddRandomIntegerIndexedStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			int index,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound)
		{
			// The index is passed through unchanged. IndexedFieldGenerator decides whether a
			// nonzero index writes anything.
			IndexedFieldGenerator.AddFieldAssignmentAtZero(statements, types, options, index, unit, new NextIntegerExpression(unit, lowerBound, upperBound));
		}

		/// <summary>
		/// Write the initialization statements of the generator.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static void AddRandomIntegerInitStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound)
		{
			// Only the unit reaches the helper. The bounds given to this method take no part in
			// the emitted statements.
			IndexedFieldGenerator.AddUnsupportedStatement(statements, types, options, unit);
		}

		/// <summary>
		/// Write the update statements of the generator.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		public static void AddRandomIntegerUpdateStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound)
		{
			// No NextIntegerExpression is built here, so the bounds are not used for update
			// statements.
			IndexedFieldGenerator.AddFieldUpdate(statements, types, options, unit);
		}

		/// <summary>
		/// Describes the field that holds the generator and the next random number it takes.
		/// </summary>
		public class NextIntegerExpression: IndexedFieldGenerator.IndexedFieldSource
		{
			/// <summary>
			/// These are set only in the constructor and only read by BuildValue.
			/// </summary>
			private DataUnit unit;
			private Expression lowerBound;
			private Expression upperBound;

			public NextIntegerExpression(DataUnit unit, Expression lowerBound, Expression upperBound)
			{
				this.unit = unit;
				this.lowerBound = lowerBound;
				this.upperBound = upperBound;
			}

			public override CodeTypeReference GetDeclaredType()
			{
				// The declared field type has to match the object that GetInitialValue creates, or
				// the generated assignment will not compile.
				return new CodeTypeReference(typeof(RandomIntegerGenerator));
			}

			public override CodeExpression GetInitialValue()
			{
				// This refers to a generated-method argument by name, so the enclosing generated
				// method must declare a parameter called run0.
				CodeExpression expr1 = new CodeArgumentReferenceExpression("run0");
				return (new CodeObjectCreateExpression(
					typeof(RandomIntegerGenerator),
					new CodeExpression[]{ expr1 }));
			}

			/// <summary>
			/// The 'next' method takes the next random number.
			/// </summary>
			/// <param name="types">the simulation code types</param>
			public override CodeExpression BuildValue(SimulationCodeTypes types)
			{
				// A null node means the unit has no index context. In that case the plain field
				// and the plain bound expressions are used throughout.
				IExpressionNode node = unit.GetContext().GetLayer();
				// This stays null without a node, and it is only read on the branches guarded by
				// node != null.
				CodeExpression[] parameters = node != null ? node.Parameters() : null;
				// The reference is built by name, for example this.gen7 for unit id 7. It resolves
				// only if the declared field uses the same "gen" + id name.
				CodeExpression fieldRefExpr =
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(),
						"gen" + unit.GetId().ToString());
				if (node != null)
				{
					// The context rewrites the field reference with its own parameters, so the
					// generator is reached through the same arguments as the bounds below.
					fieldRefExpr = node.RenderWithArgs(types, parameters, fieldRefExpr);
				}
				// The cast throws InvalidCastException if the created expression does not
				// implement IRoundOperator. The same parameters as the field keep the bounds and
				// the generator on one index.
				CodeExpression expr3 = node != null
					? ((IRoundOperator)lowerBound.CreateIndexedExpression(types, parameters)).RenderNegated(types)
					: ((IRoundOperator)lowerBound.CreateExpression(types)).RenderNegated(types);
				CodeExpression expr4 = node != null
					? ((IRoundOperator)upperBound.CreateIndexedExpression(types, parameters)).RenderNegated(types)
					: ((IRoundOperator)upperBound.CreateExpression(types)).RenderNegated(types);
				// This emits gen.Next(lower, upper). The lower bound must stay the first argument.
				return new CodeMethodInvokeExpression(
					fieldRefExpr,
					"Next",
					new CodeExpression[]{ expr3, expr4 });
			}
		}
	}
}
