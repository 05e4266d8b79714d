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
	/// Generates the code of a random integer generator held in a variable field.
	/// </summary>
	public class RandomIntegerWithBoundsCodeFactory: CodeGenBase
	{
		/// <summary>
		/// Return a reference to the variable.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerExpression(SimulationCodeTypes types, DataUnit unit)
		{
			// Each reference kind comes as a pair. The plain form is for units without arguments,
			// and the FromArgs form takes the caller's argument expressions.
			return VariableFieldGenerator.GetVarReference(types, unit);
		}

		/// <summary>
		/// Return a reference to the variable by the specified arguments.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetIndexedVarReference(types, args, unit);
		}

		/// <summary>
		/// Return a wrapped reference to the variable.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerLazyExpression(SimulationCodeTypes types, DataUnit unit)
		{
			// The wrapped, scaled and generator references all delegate to VariableFieldGenerator.
			// Nothing about the bounds is involved in any of them.
			return VariableFieldGenerator.GetWrappedVarReference(types, unit);
		}

		/// <summary>
		/// Return a wrapped reference to the variable by the specified arguments.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerLazyFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetWrappedIndexedVarReference(types, args, unit);
		}

		/// <summary>
		/// Return a scaled reference to the variable.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerStrictExpression(SimulationCodeTypes types, DataUnit unit)
		{
			return VariableFieldGenerator.GetScaledVarReference(types, unit);
		}

		/// <summary>
		/// Return a scaled reference to the variable by the specified arguments.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerStrictFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetScaledIndexedVarReference(types, args, unit);
		}

		/// <summary>
		/// Return a reference to the generator.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerAltExpression(SimulationCodeTypes types, DataUnit unit)
		{
			// The Alt forms point at the generator field, while the other forms point at the
			// variable.
			return VariableFieldGenerator.GetGenReference(types, unit);
		}

		/// <summary>
		/// Return a reference to the generator by the specified arguments.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="unit">the data unit</param>
		public static CodeExpression BuildBoundedIntegerAltFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetIndexedGenReference(types, args, unit);
		}

		/// <summary>
		/// Define the members of the generated class that hold the variable and the generator.
		/// </summary>
		/// <param name="members">the members of the generated class</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		/// <param name="auxiliary">the third expression</param>
		public static void AddBoundedIntegerMembers(CodeTypeMemberCollection members,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound,
			Expression auxiliary)
		{
			// One source object supplies both the variable field and the generator field, so they
			// share the unit and bounds.
			VariableFieldGenerator.AddVarAndGenFields(members, types, options, unit, new NextBoundedIntegerExpression(unit, lowerBound, upperBound, auxiliary));
		}

		/// <summary>
		/// Write the statements that assign the variable and the generator.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		/// <param name="auxiliary">the third expression</param>
		public static void AddBoundedIntegerStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound,
			Expression auxiliary)
		{
			VariableFieldGenerator.AddVarAndGenAssignments(statements, types, options, unit, new NextBoundedIntegerExpression(unit, lowerBound, upperBound, auxiliary));
		}

		/// <summary>
		/// Write the statements that assign the variable and the generator at the specified index.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="index">the index</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		/// <param name="auxiliary">the third expression</param>
		public static void AddBoundedIntegerIndexedStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			int index,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound,
			Expression auxiliary)
		{
			// The index is passed through unchanged. VariableFieldGenerator decides whether a
			// nonzero index writes anything.
			VariableFieldGenerator.AddVarAndGenAssignmentsAtZero(statements, types, options, index, unit, new NextBoundedIntegerExpression(unit, lowerBound, upperBound, auxiliary));
		}

		/// <summary>
		/// Write the initialization statements of the variable.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		/// <param name="auxiliary">the third expression</param>
		public static void AddBoundedIntegerInitStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound,
			Expression auxiliary)
		{
			// Only the unit reaches the helper, so the bounds and the third expression play no
			// part in initialization.
			VariableFieldGenerator.AddUnsupportedVarStatement(statements, types, options, unit);
		}

		/// <summary>
		/// Write the update statements of the variable.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="unit">the data unit</param>
		/// <param name="lowerBound">the expression that defines the lower generator bound</param>
		/// <param name="upperBound">the expression that defines the upper generator bound</param>
		/// <param name="auxiliary">the third expression</param>
		public static void AddBoundedIntegerUpdateStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			DataUnit unit,
			Expression lowerBound,
			Expression upperBound,
			Expression auxiliary)
		{
			// Update statements are built from the unit alone, and no NextBoundedIntegerExpression
			// is created.
			VariableFieldGenerator.AddVarUpdate(statements, types, options, unit);
		}

		/// <summary>
		/// Describes the generator and the next random number it takes.
		/// </summary>
		public class NextBoundedIntegerExpression: VariableFieldGenerator.VariableFieldSource
		{
			/// <summary>
			/// These are set only in the constructor.
			/// </summary>
			private DataUnit unit;
			private Expression lowerBound;
			private Expression upperBound;
			private Expression auxiliary;

			public NextBoundedIntegerExpression(DataUnit unit, Expression lowerBound, Expression upperBound, Expression auxiliary)
			{
				this.unit = unit;
				this.lowerBound = lowerBound;
				this.upperBound = upperBound;
				this.auxiliary = auxiliary;
			}

			public override CodeTypeReference GetVarDeclaredType()
			{
				// The variable is declared with the generator type, and this must match the object
				// created in GetVarInitialValue.
				return new CodeTypeReference(typeof(RandomIntegerGenerator));
			}

			public override CodeExpression GetVarInitialValue()
			{
				// The enclosing generated method must declare a parameter named run0 for this
				// argument reference to compile.
				CodeExpression expr1 = new CodeArgumentReferenceExpression("run0");
				return (new CodeObjectCreateExpression(
					typeof(RandomIntegerGenerator),
					new CodeExpression[]{ expr1 }));
			}

			/// <summary>
			/// The 'next' method takes the next random number.
			/// </summary>
			/// <param name="types">the simulation code types</param>
			public override CodeExpression BuildVarValue(SimulationCodeTypes types)
			{
				// A null node means there is no index context. The field and the bounds are then
				// emitted without arguments.
				IExpressionNode node = unit.GetContext().GetLayer();
				// This is null without a node, and it is only read where node != null.
				CodeExpression[] parameters = node != null ? node.Parameters() : null;
				// The name is "gen" followed by the unit id, so unit 12 gives this.gen12. The
				// declared field must carry the same name.
				CodeExpression fieldRefExpr =
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(),
						"gen" + unit.GetId().ToString());
				if (node != null)
				{
					// The context renders the reference with its parameters, matching the indexed
					// bound expressions below.
					fieldRefExpr = node.RenderWithArgs(types, parameters, fieldRefExpr);
				}
				// The cast throws InvalidCastException if the created bound expression is not an
				// IRoundOperator.
				CodeExpression expr3 = node != null
					? ((IRoundOperator)lowerBound.CreateIndexedExpression(types, parameters)).RenderNegated(types)
					: ((IRoundOperator)lowerBound.CreateExpression(types)).RenderNegated(types);
				CodeExpression expr4 = node != null
					? ((IRoundOperator)upperBound.CreateIndexedExpression(types, parameters)).RenderNegated(types)
					: ((IRoundOperator)upperBound.CreateExpression(types)).RenderNegated(types);
				// This emits gen.Next(lower, upper) with the bounds in that order.
				return new CodeMethodInvokeExpression(
					fieldRefExpr,
					"Next",
					new CodeExpression[]{ expr3, expr4 });
			}
		}
	}
}
