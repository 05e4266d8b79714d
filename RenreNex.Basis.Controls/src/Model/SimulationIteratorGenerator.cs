/*
 * Builds, with System.CodeDom, the declaration of a generated simulation iterator class for one
 * integration method: Euler, second-order Runge-Kutta or fourth-order Runge-Kutta.
 * CreateIteratorClass is the only entry point. It first adds fields: per-unit members from the
 * domain snapshot, then fixed time, flag and collection fields. It then adds read-only properties
 * over those fields, a constructor, and the Dispose, Initialize, Correct and Iterate methods. The
 * method bodies are assembled from small emitters that name the same generated identifiers (fields
 * t, mint, maxt, dt, limitt, started; locals or arguments run0, point0, ctx, parameters), so each
 * emitter only produces valid code inside a body that declares what it references. Units are
 * reached through GetComponents, split by Status into the formula stages (Value1, Value2) and the
 * iterative stage (Value4), and the SimulationCodeTypes argument maps types, values and
 * assignments throughout.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;

using App.Blocks;
using App.Expressions;
using CacheMetricExpressions;
using ComputeNodes;
using Core;
using ModelGraph;
using ResourceStrings = ModelGraph.ResourceStrings;

namespace Model
{
	/// <summary>
	/// This code emitter generates the simulation iterator class.
	/// </summary>
	public class SimulationIteratorGenerator
	{
		/// <summary>
		/// Creates the simulation iterator class.
		/// </summary>
		public static CodeTypeDeclaration CreateIteratorClass (App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, ParameterBindingList parameters, string name)
		{
			// declare the class
			CodeTypeDeclaration type = new CodeTypeDeclaration ();
			// The class name joins the caller's name with the process suffix, so name "Model" with
			// RungeKutta4 yields "ModelRK4Process". GetProcessName throws ArgumentException for
			// any other option before any member is built.
			type.Name = name + GetProcessName (method);
			// MemberAttributes.Assembly makes the generated class internal to the assembly it is
			// compiled into.
			type.Attributes = MemberAttributes.Assembly;
			type.BaseTypes.Add (new CodeTypeReference (typeof(object)));
			type.BaseTypes.Add (new CodeTypeReference (typeof (RenreNex.Lang.Simulations.SimulationIterator)));

			// generate core members of the iterator type
			EmitTypeMembers (domain, types, method, type.Members);

			// generate properties of the iterator type
			type.Members.Add (EmitSimulationIteratorRunProperty ());
			// Each time property returns the double field of the same meaning declared in
			// EmitTypeMembers, so these field names (mint, maxt, dt, t) must stay in step with the
			// names there; limitt gets no property.
			type.Members.Add (EmitTimeProperty (types, "MinTime", "mint"));
			type.Members.Add (EmitTimeProperty (types, "MaxTime", "maxt"));
			type.Members.Add (EmitTimeProperty (types, "DTime", "dt"));
			type.Members.Add (EmitTimeProperty (types, "Time", "t"));
			type.Members.Add (EmitSimulationConstantProperty ());
			type.Members.Add (EmitSimulationVariableProperty ());
			type.Members.Add (EmitSimulationTableProperty ());
			type.Members.Add (EmitSimulationFunctionProperty ());
			// IsIterated exposes the started field, which Initialize resets to false and Iterate
			// sets to true; Correct refuses to run while it is not true.
			type.Members.Add (EmitSimulationIteratorIsIteratedProperty (types));
			// The Method property is fixed per generated class by the option passed here, and
			// EmitMethodCheck compares it with the run context inside Initialize.
			type.Members.Add (EmitSimulationIteratorMethodProperty (types, method));

			// generate the constructor
			type.Members.Add (EmitSimulationIteratorConstructor ());

			// generate methods of the iterator type
			type.Members.Add (EmitSimulationIteratorDisposeMethod (domain, types, method));
			// Initialize and Correct both receive the parameter bindings, so simple variables
			// bound to run parameters read their values from the generated parameters argument by
			// position.
			type.Members.Add (EmitSimulationIteratorInitializeMethod (domain, types, method, parameters));
			type.Members.Add (EmitSimulationIteratorCorrectMethod (domain, types, method, parameters));
			// Iterate gets no bindings; it only advances the iterative units for the current
			// phase.
			type.Members.Add (EmitSimulationIteratorIterateMethod (domain, types, method));

			return type;
		}

		/// <summary>
		/// Generates the constructor. It just calls the Initialize method.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorConstructor ()
		{
			// The constructor's parameters mirror Initialize's exactly (run0, then parameters), so
			// the call below forwards them unchanged; renaming either side breaks the emitted
			// call.
			var param1 = new CodeParameterDeclarationExpression ();
			var param2 = new CodeParameterDeclarationExpression ();
			param1.Name = "run0";
			param2.Name = "parameters";
			param1.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationRun));
			param2.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationParameterCollection));
			var constructor = new CodeConstructor ();
			constructor.Attributes = MemberAttributes.Public;
			constructor.Parameters.Add (param1);
			constructor.Parameters.Add (param2);
			CodeExpression arg1 = new CodeArgumentReferenceExpression (param1.Name);
			CodeExpression arg2 = new CodeArgumentReferenceExpression (param2.Name);
			CodeExpression initializeMethod =
				new CodeMethodInvokeExpression (
					new CodeThisReferenceExpression (), "Initialize", arg1, arg2);
			// An empty CodeSnippetStatement writes a blank line into the generated source; it is
			// used throughout to separate blocks and has no runtime effect.
			constructor.Statements.Add (new CodeSnippetStatement ());
			// Forwarding to Initialize means a freshly constructed iterator goes through the same
			// method check, field setup and collection creation as one that is initialized again
			// later.
			constructor.Statements.Add (new CodeExpressionStatement (initializeMethod));
			return constructor;
		}

		/// <summary>
		/// Generates the Dispose method.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorDisposeMethod (App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method)
		{
			var type = new CodeMemberMethod ();
			type.Name = "Dispose";
			type.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			// All Dispose statements come from EmitDisposeVariablesStatements; when no unit
			// contributes a prologue statement, the generated method body is empty.
			EmitDisposeVariablesStatements (domain, types, method, type.Statements);
			return type;
		}

		/// <summary>
		/// Generates the Initialize method.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorInitializeMethod (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, ParameterBindingList parameters)
		{
			var param1 = new CodeParameterDeclarationExpression ();
			var param2 = new CodeParameterDeclarationExpression ();
			param1.Name = "run0";
			param2.Name = "parameters";
			param1.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationRun));
			param2.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationParameterCollection));
			var type = new CodeMemberMethod ();
			type.Name = "Initialize";
			type.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			type.Parameters.Add (param1);
			type.Parameters.Add (param2);
			type.Statements.Add (new CodeSnippetStatement ());
			// The first statements declare the locals ctx (from run0.Context) and point0.
			// EmitMethodCheck reads ctx and EmitInitializeRunModel reads point0, so both
			// declarations must stay ahead of them.
			type.Statements.Add (EmitIntegStartTimeCalling ());
			// A local named point0 lets the shared emitters written for the point0 argument of
			// Iterate and Correct also work here, because an argument reference is written out as
			// a plain identifier.
			type.Statements.Add (EmitIntegStartTimePoint ());
			type.Statements.Add (new CodeSnippetStatement ());
			// Declares the local run from run0.Run, with its type mapped through types.
			type.Statements.Add (EmitInitializeContext (types));
			type.Statements.Add (EmitInitializeRunModel (types));
			type.Statements.Add (new CodeSnippetStatement ());
			// The method check runs before any field is assigned, so an iterator whose Method
			// differs from ctx.Method throws InvalidMethodException without changing its state.
			type.Statements.Add (EmitMethodCheck ());
			// Appends three groups in order: simple variables; the special fields run0, mint,
			// maxt, dt, t, limitt and started with the dt check; and the iterative variables.
			EmitInitializeVariablesStatements (domain, types, method, parameters, type.Statements);
			type.Statements.Add (new CodeSnippetStatement ());
			// The four collections are built after all variable statements in the emitted body,
			// constants first. EmitInitializeConstantSpecials in Correct later indexes into the
			// constants collection created here.
			type.Statements.Add (EmitInitializeConstants (domain, types));
			type.Statements.Add (new CodeSnippetStatement ());
			type.Statements.Add (EmitInitializeVariables (domain, types));
			type.Statements.Add (new CodeSnippetStatement ());
			type.Statements.Add (EmitInitializeTables (domain, types));
			type.Statements.Add (new CodeSnippetStatement ());
			type.Statements.Add (EmitInitializeFunctions (domain, types));
			return type;
		}

		/// <summary>
		/// Generates the Iterate method.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorIterateMethod (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method)
		{
			// The single argument is named point0 to match the identifier used by
			// EmitInitializeRunModel and by the phase conditions built in
			// EmitVariableDefinitionStatements.
			var param = new CodeParameterDeclarationExpression ();
			param.Name = "point0";
			param.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationPoint));
			var type = new CodeMemberMethod ();
			type.Name = "Iterate";
			type.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			type.Parameters.Add (param);
			type.Statements.Add (new CodeSnippetStatement ());
			type.Statements.Add (EmitInitializeRunModel (types));
			type.Statements.Add (new CodeSnippetStatement ());
			// The started flag is assigned before any phase statement executes, so IsIterated
			// already reports true while the first phase runs.
			type.Statements.Add (EmitSetIsIterated (types));
			type.Statements.Add (new CodeSnippetStatement ());
			// The nested phase dispatch is produced as one statement collection and appended after
			// the flag assignment.
			type.Statements.AddRange (EmitVariableDefinitionStatements (domain, types, method));
			return type;
		}

		/// <summary>
		/// Generates the Correct method.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorCorrectMethod (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, ParameterBindingList parameters)
		{
			// Correct takes its arguments in the order parameters, point0, unlike Initialize's
			// run0, parameters pair; the names still match what the shared emitters reference.
			var param1 = new CodeParameterDeclarationExpression ();
			var param2 = new CodeParameterDeclarationExpression ();
			param1.Name = "parameters";
			param1.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationParameterCollection));
			param2.Name = "point0";
			param2.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationPoint));
			var type = new CodeMemberMethod ();
			type.Name = "Correct";
			type.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			type.Parameters.Add (param1);
			type.Parameters.Add (param2);
			type.Statements.Add (new CodeSnippetStatement ());
			type.Statements.Add (EmitInitializeRunModel (types));
			type.Statements.Add (new CodeSnippetStatement ());
			// The started check precedes every correction, so Correct throws NotIteratedException
			// on an iterator that has not been iterated since its last Initialize.
			type.Statements.Add (EmitIsIteratedCheck (types));
			// Appends, in order: simple variable correction, the start time guard, corrected stop
			// time, time step and limit, the dt check, and iterative variable correction.
			EmitCorrectVariablesStatements (domain, types, method, parameters, type.Statements);
			type.Statements.Add (new CodeSnippetStatement ());
			// Constants are rebuilt last, keeping each constant's InitNumber from the collection
			// Initialize created.
			type.Statements.Add (EmitInitializeConstantSpecials (domain, types));
			return type;
		}

		/// <summary>
		/// Emits a time property of the double type.
		/// </summary>
		private static CodeTypeMember EmitTimeProperty (
			SimulationCodeTypes types, string name, string fieldName)
		{
			// Time properties use the mapped overload, so their declared type and returned value
			// follow the representation types chooses for the double fields.
			return EmitProperty (types, typeof(double), name, fieldName);
		}

		/// <summary>
		/// Emits the simulation constants property.
		/// </summary>
		private static CodeTypeMember EmitSimulationConstantProperty ()
		{
			return
				EmitProperty (
					typeof(RenreNex.Lang.Simulations.SimulationConstantCollection),
					"Constants", "constants");
		}

		/// <summary>
		/// Emits the simulation variables property.
		/// </summary>
		private static CodeTypeMember EmitSimulationVariableProperty ()
		{
			return
				EmitProperty (
					typeof(RenreNex.Lang.Simulations.SimulationVariableCollection),
					"Variables", "variables");
		}

		/// <summary>
		/// Emits the simulation tables property.
		/// </summary>
		private static CodeTypeMember EmitSimulationTableProperty ()
		{
			return
				EmitProperty (
					typeof(RenreNex.Lang.Simulations.SimulationTableCollection),
					"Tables", "tables");
		}

		/// <summary>
		/// Emits the simulation functions property.
		/// </summary>
		private static CodeTypeMember EmitSimulationFunctionProperty ()
		{
			return
				EmitProperty (
					typeof(RenreNex.Lang.Simulations.SimulationFunctionCollection),
					"Functions", "functions");
		}

		/// <summary>
		/// Emits a property.
		/// </summary>
		private static CodeTypeMember EmitProperty (
			Type propertyType, string name, string fieldName)
		{
			// This overload returns this.<fieldName> with the given CLR type unchanged. It serves
			// the four collection properties, whose fields are declared with plain CLR types.
			CodeExpression returnValue =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), fieldName);
			var memberProperty = new CodeMemberProperty ();
			memberProperty.Name = name;
			memberProperty.Type = new CodeTypeReference (propertyType);
			memberProperty.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			memberProperty.GetStatements.Add (new CodeMethodReturnStatement (returnValue));
			return memberProperty;
		}

		/// <summary>
		/// Emits a property.
		/// </summary>
		private static CodeTypeMember EmitProperty (
			SimulationCodeTypes types, Type returnType, string name, string fieldName)
		{
			// Unlike the other overload, both the declared type and the returned field value pass
			// through types. This matches fields declared through types.MapTypeArgument.
			CodeExpression returnValue =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), fieldName);
			var memberProperty = new CodeMemberProperty ();
			memberProperty.Name = name;
			memberProperty.Type = types.MapBaseType (new CodeTypeReference (returnType));
			memberProperty.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			memberProperty.GetStatements.Add (
				new CodeMethodReturnStatement (
					types.MapExpressionValue (returnValue)));
			return memberProperty;
		}

		/// <summary>
		/// Emits the simulation method property.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorMethodProperty (
			SimulationCodeTypes types, CodeGenOptions method)
		{
			// Reads a static member of SimulationMethod named by EmitMethodName, e.g.
			// SimulationMethod.RungeKutta4 for the fourth-order option; an unsupported option
			// throws ArgumentException during generation.
			CodeExpression returnValue =
				new CodeFieldReferenceExpression (
					new CodeTypeReferenceExpression (
						typeof(RenreNex.Lang.Simulations.SimulationMethod)), 
					EmitMethodName (method));
			var memberProperty = new CodeMemberProperty ();
			memberProperty.Name = "Method";
			memberProperty.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationMethod));
			memberProperty.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			memberProperty.GetStatements.Add (new CodeMethodReturnStatement (returnValue));
			return memberProperty;
		}

		/// <summary>
		/// Emits the IsIterated property.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorIsIteratedProperty (SimulationCodeTypes types)
		{
			// IsIterated reads started through the same type and value mapping as the time
			// properties, since started is also declared through types.MapTypeArgument.
			CodeExpression returnValue =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "started");
			var memberProperty = new CodeMemberProperty ();
			memberProperty.Name = "IsIterated";
			memberProperty.Type = types.MapBaseType (new CodeTypeReference (typeof(bool)));
			memberProperty.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			memberProperty.GetStatements.Add (
				new CodeMethodReturnStatement (
					types.MapExpressionValue (returnValue)));
			return memberProperty;
		}

		/// <summary>
		/// Emits the Run property.
		/// </summary>
		private static CodeTypeMember EmitSimulationIteratorRunProperty ()
		{
			// Run returns the run0 field that EmitInitializeRun assigns inside Initialize.
			CodeExpression returnValue =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "run0");
			var memberProperty = new CodeMemberProperty ();
			memberProperty.Name = "Run";
			memberProperty.Type = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationRun));
			memberProperty.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			memberProperty.GetStatements.Add (new CodeMethodReturnStatement (returnValue));
			return memberProperty;
		}

		/// <summary>
		/// Emits the statement that marks the iterator as started.
		/// </summary>
		private static CodeStatement EmitSetIsIterated (SimulationCodeTypes types)
		{
			// Produces started = true with types.CreateAssignmentValue, while Initialize resets
			// the flag with types.CreateAssignment.
			CodeExpression fieldExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "started");
			return
				types.CreateAssignmentValue (
					fieldExpr, new CodePrimitiveExpression (true));
		}

		/// <summary>
		/// Emits the variable definition statements.
		/// </summary>
		private static CodeStatementCollection EmitVariableDefinitionStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method)
		{
			// Wraps the dispatch in a fresh collection so Iterate can append it in one AddRange
			// call.
			var statements = new CodeStatementCollection ();
			EmitVariableDefinitionStatements (domain, types, method, statements);
			return statements;
		}

		/// <summary>
		/// Emits the variable definition statements.
		/// </summary>
		private static void EmitVariableDefinitionStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, CodeStatementCollection statements)
		{
			// Chooses the first phase tested: Euler starts the chain at 0, and both Runge-Kutta
			// options start at 1. The overload below nests the remaining phases in else branches.
			switch (method) {
			case CodeGenOptions.Euler:
				EmitVariableDefinitionStatements (
					domain, types, method, 0, statements);
				break;
			case CodeGenOptions.RungeKutta2:
				EmitVariableDefinitionStatements (
					domain, types, method, 1, statements);
				break;
			case CodeGenOptions.RungeKutta4:
				EmitVariableDefinitionStatements (
					domain, types, method, 1, statements);
				break;
			default:
				// An unsupported option throws ArgumentException before any statement is added.
				throw new ArgumentException ();
			}
		}

		/// <summary>
		/// Emits the variable definition statements.
		/// </summary>
		private static void EmitVariableDefinitionStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, int ph, CodeStatementCollection statements)
		{
			// Every emitted condition compares point0.Point.Phase with the literal ph using
			// identity equality.
			CodePropertyReferenceExpression fieldExpr =
				new CodePropertyReferenceExpression (
					new CodePropertyReferenceExpression (
						new CodeArgumentReferenceExpression ("point0"), "Point"), "Phase");
			CodeExpression varExpr = new CodePrimitiveExpression (ph);
			CodeExpression conditionExpr =
				new CodeBinaryOperatorExpression (
					fieldExpr, CodeBinaryOperatorType.IdentityEquality, varExpr);

			switch (method) {
			case CodeGenOptions.Euler:
				// Euler has only phase 0: the output is one if without else, which updates t from
				// the point time and then advances the variables.
				if (ph == 0) {
					var conditionStatement = new CodeConditionStatement ();
					conditionStatement.Condition = conditionExpr;
					EmitSimulationTimeStatements (types, conditionStatement.TrueStatements);
					EmitVariableIterationStatements (
						domain, types, method, 0, conditionStatement.TrueStatements);
					statements.Add (conditionStatement);
				}
				break;
			case CodeGenOptions.RungeKutta2:
				// For second-order Runge-Kutta the output is if (Phase == 1) { update t; phase 1 }
				// else if (Phase == 0) { phase 0 }. The else branch is filled by recursing with ph
				// 0, and t is updated only in phase 1.
				if (ph == 1) {
					// 1
					var conditionStatement = new CodeConditionStatement ();
					conditionStatement.Condition = conditionExpr;
					EmitSimulationTimeStatements (types, conditionStatement.TrueStatements);
					EmitVariableIterationStatements (
						domain, types, method, 1, conditionStatement.TrueStatements);
					EmitVariableDefinitionStatements (
						domain, types, method, 0, conditionStatement.FalseStatements);
					statements.Add (conditionStatement);
				} else {
					// 0
					var conditionStatement = new CodeConditionStatement ();
					// Phase 0 is the last test, so its condition gets no else branch.
					conditionStatement.Condition = conditionExpr;
					EmitVariableIterationStatements (
						domain, types, method, 0, conditionStatement.TrueStatements);
					statements.Add (conditionStatement);
				}
				break;
			case CodeGenOptions.RungeKutta4:
				// For fourth-order Runge-Kutta each level recurses into its else branch with the
				// next phase, giving the chain 1, 2, 3, 0: if (Phase == 1) {...} else if (Phase ==
				// 2) {...} else if (Phase == 3) {...} else if (Phase == 0) {...}. t is copied from
				// the point in phases 1 and 3 only.
				if (ph == 1) {
					// 1
					var conditionStatement = new CodeConditionStatement ();
					conditionStatement.Condition = conditionExpr;
					EmitSimulationTimeStatements (types, conditionStatement.TrueStatements);
					EmitVariableIterationStatements (
						domain, types, method, 1, conditionStatement.TrueStatements);
					EmitVariableDefinitionStatements (
						domain, types, method, 2, conditionStatement.FalseStatements);
					statements.Add (conditionStatement);
				} else if (ph == 2) {
					// 2
					var conditionStatement = new CodeConditionStatement ();
					conditionStatement.Condition = conditionExpr;
					// Phase 2 advances the variables without touching t, so they see the value set
					// in phase 1.
					EmitVariableIterationStatements (
						domain, types, method, 2, conditionStatement.TrueStatements);
					EmitVariableDefinitionStatements (
						domain, types, method, 3, conditionStatement.FalseStatements);
					statements.Add (conditionStatement);
				} else if (ph == 3) {
					// 3
					var conditionStatement = new CodeConditionStatement ();
					conditionStatement.Condition = conditionExpr;
					// Phase 3 copies the point time into t again before advancing.
					EmitSimulationTimeStatements (types, conditionStatement.TrueStatements);
					EmitVariableIterationStatements (
						domain, types, method, 3, conditionStatement.TrueStatements);
					EmitVariableDefinitionStatements (
						domain, types, method, 0, conditionStatement.FalseStatements);
					statements.Add (conditionStatement);
				} else if (ph == 0) {
					// 0
					var conditionStatement = new CodeConditionStatement ();
					conditionStatement.Condition = conditionExpr;
					// Phase 0 ends the chain; a phase outside 0 to 3 matches no branch, and the
					// generated Iterate then only declares point and sets started.
					EmitVariableIterationStatements (
						domain, types, method, 0, conditionStatement.TrueStatements);
					statements.Add (conditionStatement);
				}
				break;
			default:
				throw new ArgumentException ();
			}
		}

		/// <summary>
		/// Emits the source code that computes all variables in the specified phase.
		/// </summary>
		private static void EmitVariableIterationStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, int ph, CodeStatementCollection statements)
		{
			// The comment text lands in the generated source, e.g. "iterate the variables with
			// help of the RungeKutta4 method in phase 2" for RungeKutta4 and ph 2.
			string comment =
				"iterate the variables with help of the " +
				method.ToString () + " method in phase " + ph.ToString ();
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement (comment));
			// Only iterative-stage (Status.Value4) components contribute, and each unit's value
			// emits its own statements for the given method and phase.
			foreach (ComponentBase component in GetComponents (domain, Status.Value4)) {
				foreach (DataUnit unit in component.Owner ()) {
					unit.GetValue ().EmitStatementsAt (statements, types, method, ph);
				}
			}
		}

		/// <summary>
		/// Emits the statements that update the time parameter.
		/// </summary>
		private static void EmitSimulationTimeStatements (SimulationCodeTypes types, CodeStatementCollection statements)
		{
			// Assigns this.t from point0.Point.Time, so the generated time always follows the
			// point supplied by the caller; nothing here adds dt to it.
			CodeExpression fieldExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "t");
			CodeExpression varExpr =
				new CodePropertyReferenceExpression (
					new CodePropertyReferenceExpression (
						new CodeArgumentReferenceExpression ("point0"), "Point"), "Time");
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement ("update the time parameter"));
			statements.Add (types.CreateAssignmentValue (fieldExpr, varExpr));
		}

		/// <summary>
		/// Emits the hidden fields.
		/// </summary>
		private static void EmitTypeMembers (App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, CodeTypeMemberCollection members)
		{
			// Units in the domain snapshot that pass DataUnit.IsKeyed declare their own members
			// first, ahead of the fixed fields below.
			foreach (DataUnit unit in domain.GetSnapshot ()) {
				if (DataUnit.IsKeyed (unit)) {
					unit.GetValue ().EmitMember (members, types, method);
				}
			}

			// run0 keeps its plain CLR type, while the double and bool fields below are typed
			// through types.MapTypeArgument, which the mapped properties then read.
			members.Add (
				new CodeMemberField (
					typeof(RenreNex.Lang.Simulations.SimulationRun), "run0"));
			members.Add (
				new CodeMemberField (
					types.MapTypeArgument (
						new CodeTypeReference (typeof(double))), "mint"));
			members.Add (
				new CodeMemberField (
					types.MapTypeArgument (
						new CodeTypeReference (typeof(double))), "maxt"));
			// limitt is only ever assigned, by the limit emitters used in Initialize and Correct.
			members.Add (
				new CodeMemberField (
					types.MapTypeArgument (
						new CodeTypeReference (typeof(double))), "limitt"));
			members.Add (
				new CodeMemberField (
					types.MapTypeArgument (
						new CodeTypeReference (typeof(double))), "t"));
			members.Add (
				new CodeMemberField (
					types.MapTypeArgument (
						new CodeTypeReference (typeof(double))), "dt"));
			// nextt is declared only for the fourth-order option.
			if (method == CodeGenOptions.RungeKutta4) {
				members.Add (
					new CodeMemberField (
						types.MapTypeArgument (
							new CodeTypeReference (typeof(double))), "nextt"));
			}
			// started backs IsIterated and gates Correct.
			members.Add (
				new CodeMemberField (
					types.MapTypeArgument (
						new CodeTypeReference (typeof(bool))), "started"));
			// The four collection fields are replaced as a whole by the Initialize collection
			// emitters and, for constants, again by Correct.
			members.Add (
				new CodeMemberField (
					typeof(RenreNex.Lang.Simulations.SimulationConstantCollection), "constants"));
			members.Add (
				new CodeMemberField (
					typeof(RenreNex.Lang.Simulations.SimulationVariableCollection), "variables"));
			members.Add (
				new CodeMemberField (
					typeof(RenreNex.Lang.Simulations.SimulationTableCollection), "tables"));
			members.Add (
				new CodeMemberField (
					typeof(RenreNex.Lang.Simulations.SimulationFunctionCollection), "functions"));
		}

		/// <summary>
		/// Emits the statements that initialize the variables.
		/// </summary>
		private static void EmitInitializeVariablesStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, ParameterBindingList parameters, CodeStatementCollection statements)
		{
			// The output gets three blocks in a fixed order (simple, special, iterative
			// variables), each preceded by a blank line and a heading comment.
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement ("initialization of simple variables"));
			EmitSimpleInitializeVariablesStatements (domain, types, method, parameters, statements);
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement ("initialization of special variables"));
			// Order matters among the specials. run0 and mint are assigned before t = mint, and
			// maxt and dt before limitt is computed from them, so reordering these lines would
			// read fields not yet set.
			statements.Add (EmitInitializeRun ());
			statements.Add (EmitInitializeStartTime (domain, types));
			statements.Add (EmitInitializeStopTime (domain, types));
			statements.Add (EmitInitializeTimeStep (domain, types));
			statements.Add (EmitInitializeSimulationTime (types));
			statements.Add (EmitInitializeSimulationTimeStep (types));
			statements.Add (EmitInitializeActuality (types));
			statements.Add (new CodeSnippetStatement ());
			// The dt check follows the time step assignment, so a non-positive step throws
			// InvalidDTimeException before any iterative variable is initialized.
			statements.Add (EmitTimeStepCheck (types));
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement ("initialization of iterative variables"));
			foreach (ComponentBase component in GetComponents (domain, Status.Value4)) {
				foreach (DataUnit unit in component.Owner ()) {
					// Iterative units emit their initialization through EmitStatements, without a
					// phase, unlike the phase-specific EmitStatementsAt used by Iterate.
					unit.GetValue ().EmitStatements (statements, types, method);
				}
			}
		}

		/// <summary>
		/// Emits the statements that correct the variables.
		/// </summary>
		private static void EmitCorrectVariablesStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, ParameterBindingList parameters, CodeStatementCollection statements)
		{
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement ("correction of simple variables"));
			// Simple variables are corrected first, while the parameter expressions are
			// registered, and only then are the special fields touched.
			EmitSimpleCorrectVariablesStatements (
				domain, types, method, parameters, statements);
			statements.Add (new CodeSnippetStatement ());
			// The guard compares the stored mint with the start time expression rendered again
			// now. Correct never reassigns mint or t, so a changed start time throws
			// ModifiedStartTimeException instead.
			statements.Add (EmitStartTimeModifiedCheck (domain, types));
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement ("correction of special variables"));
			// Stop time, time step and limit reuse the Initialize emitters with initFlag false, so
			// they are written with CreateAssignmentValue rather than CreateAssignment.
			statements.Add (EmitCorrectStopTime (domain, types));
			statements.Add (EmitCorrectTimeStep (domain, types));
			statements.Add (EmitCorrectSimulationTimeStep (types));
			statements.Add (new CodeSnippetStatement ());
			// dt is validated again after its correction, with the same non-positive test as in
			// Initialize.
			statements.Add (EmitTimeStepCheck (types));
			statements.Add (new CodeSnippetStatement ());
			statements.Add (new CodeCommentStatement ("correction of iterative variables"));
			foreach (ComponentBase component in GetComponents (domain, Status.Value4)) {
				foreach (DataUnit unit in component.Owner ()) {
					// Lookup components are finalized and then initialized again; every other
					// iterative unit is only finalized.
					if (unit.GetValue () is LookupComponent) {
						unit.GetValue ().EmitFinalization (statements, types, method);
						unit.GetValue ().EmitInitialization (statements, types, method);
					} else {
						unit.GetValue ().EmitFinalization (statements, types, method);
					}
				}
			}
		}

		/// <summary>
		/// Emits the statements that initialize the simple variables.
		/// </summary>
		private static void EmitSimpleInitializeVariablesStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, ParameterBindingList parameters, CodeStatementCollection statements)
		{
			// A fresh object is the key for this pass, so the entries it registers on the units'
			// Properties cannot be confused with entries under any other key.
			object key = new object ();
			// The finally block unregisters the entries even when emission throws, so no unit
			// keeps a parameter expression after this method returns.
			try {
				// register the initial values taken from the parameters
				EmitSimpleInitDeclaration (parameters, key);
				// initialize the simple variables
				foreach (ComponentBase component in GetSimulationFormulas (domain)) {
					DataUnit mainUnit = component.Root ();
					foreach (DataUnit unit in component.Owner ()) {
						CodeExpression initLoc;
						// Only the component's root unit, or the root's init owner, can take a
						// value from a parameter; all other units emit their normal statements.
						initLoc = ((unit == mainUnit || unit == mainUnit.GetInitOwner ()) ? GetSimpleInitExpression (unit, key) : null);
						// A registered parameter expression replaces the unit's own initialization
						// with a value assignment from ((...)parameters[i]).Number; a null result
						// means the unit has no binding.
						if (initLoc != null) {
							((IExpressionEmitter)unit.GetValue ()).AddValueAssignment (statements, types, initLoc);
						} else {
							unit.GetValue ().EmitStatements (statements, types, method);
						}
					}
				}
			} finally {
				// unregister the initial values
				EmitSimpleInitUnDeclaration (parameters, key);
			}
		}

		/// <summary>
		/// Emits the statements that correct the simple variables.
		/// </summary>
		private static void EmitSimpleCorrectVariablesStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, ParameterBindingList parameters, CodeStatementCollection statements)
		{
			// Uses the same fresh-key registration and finally cleanup as the initialization pass.
			object key = new object ();
			try {
				// register the initial values taken from the parameters
				EmitSimpleInitDeclaration (parameters, key);
				// correct the simple variables
				foreach (ComponentBase component in GetSimulationFormulas (domain)) {
					DataUnit mainUnit = component.Root ();
					foreach (DataUnit unit in component.Owner ()) {
						// Init units are skipped entirely during correction.
						if (!unit.IsInitUnit ()) {
							CodeExpression initLoc;
							initLoc = ((unit == mainUnit || unit == mainUnit.GetInitOwner ()) ? GetSimpleInitExpression (unit, key) : null);
							// A bound unit has its old value finalized and the parameter value
							// stored; an unbound unit is finalized and then initialized again.
							if (initLoc != null) {
								unit.GetValue ().EmitFinalization (statements, types, method);
								((IExpressionEmitter)unit.GetValue ()).AddStoreAssignment (statements, types, initLoc);
							} else {
								unit.GetValue ().EmitFinalization (statements, types, method);
								unit.GetValue ().EmitInitialization (statements, types, method);
							}
						}
					}
				}
			} finally {
				// unregister the initial values
				EmitSimpleInitUnDeclaration (parameters, key);
			}
		}

		/// <summary>
		/// Emits the statements that dispose the variables in reverse order.
		/// </summary>
		private static void EmitDisposeVariablesStatements (
			App.Expressions.Domain domain, SimulationCodeTypes types, CodeGenOptions method, CodeStatementCollection statements)
		{
			// Prologue statements from all three stages are gathered into a temporary collection
			// first, so they can be written out in reverse.
			var temp = new CodeStatementCollection ();
			foreach (ComponentBase component in GetAllSimulationFormulas (domain)) {
				foreach (DataUnit unit in component.Owner ()) {
					unit.GetValue ().EmitPrologue (temp, types, method);
				}
			}
			// The heading comment is emitted only when at least one statement exists.
			if (temp.Count > 0) {
				statements.Add (new CodeSnippetStatement ());
				statements.Add (new CodeCommentStatement ("disposing the variables"));
			}
			// Walking from the last index down reverses the order. If units A, B and C each
			// contribute one statement, Dispose runs C, then B, then A; several statements from
			// one unit are reversed too.
			for (int i = temp.Count - 1; i >= 0; i--) {
				statements.Add (temp [i]);
			}
		}

		/// <summary>
		/// Emits the source code that initializes the simulation constants.
		/// </summary>
		private static CodeStatement EmitInitializeConstants (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			// Builds this.constants = new SimulationConstantCollection(new SimulationConstant[] {
			// ... }) with one element per accepted unit; when none is accepted, the array
			// initializer is empty.
			var outerExpr1 = new CodeArrayCreateExpression ();
			var innerExpr1 = new CodeObjectCreateExpression ();
			outerExpr1.CreateType = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationConstant));
			foreach (ComponentBase component in GetSimulationFormulas (domain)) {
				foreach (DataUnit unit in component.Owner ()) {
					// CheckCondition1 selects the units, and each element gets the unit id, its
					// label and its rendered value expression.
					if (CheckCondition1 (unit)) {
						CodeExpression item1 =
							new CodePrimitiveExpression (unit.GetId ());
						CodeExpression item2 =
							new CodePrimitiveExpression (unit.Label ());
						// The unit's expression is cast to IRoundOperator and rendered with
						// Render5; an expression not implementing that interface fails with
						// InvalidCastException during generation.
						CodeExpression item3 = ((IRoundOperator)unit.GetValue ().CreateExpression (types)).Render5 (types);
						CodeExpression initExpr =
							new CodeObjectCreateExpression (
								typeof(RenreNex.Lang.Simulations.SimulationConstant), 
								item1, 
								item2, 
								item3);
						outerExpr1.Initializers.Add (initExpr);
					}
				}
			}
			innerExpr1.CreateType =
				new CodeTypeReference (
					typeof(RenreNex.Lang.Simulations.SimulationConstantCollection));
			innerExpr1.Parameters.Add (outerExpr1);
			return
				new CodeAssignStatement (
					new CodeFieldReferenceExpression (
						new CodeThisReferenceExpression (), "constants"), innerExpr1);
		}

		/// <summary>
		/// Emits the source code that initializes the simulation variables.
		/// </summary>
		private static CodeStatement EmitInitializeVariables (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			// index counts only accepted units, so indices are dense in emission order. If the
			// first, third and fourth units pass CheckCondition1, they get 0, 1 and 2.
			int index = 0;
			var outerExpr1 = new CodeArrayCreateExpression ();
			var innerExpr1 = new CodeObjectCreateExpression ();
			outerExpr1.CreateType = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationVariable));
			// Variables come from the iterative stage (Status.Value4), while constants, tables and
			// functions come from the two formula stages.
			foreach (ComponentBase component in GetComponents (domain, Status.Value4)) {
				foreach (DataUnit unit in component.Owner ()) {
					if (CheckCondition1 (unit)) {
						CodeExpression exprName =
							new CodePrimitiveExpression (unit.GetId ());
						CodeExpression exprTitle =
							new CodePrimitiveExpression (unit.Label ());
						CodeExpression exprIndex =
							new CodePrimitiveExpression (index++);
						CodeExpression exprValue =
							((IRoundOperator)unit.GetValue ().CreateExpression (types)).Render5 (types);
						CodeExpression exprNew =
							new CodeObjectCreateExpression (
								typeof(RenreNex.Lang.Simulations.SimulationVariable), 
								exprName, 
								exprTitle, 
								exprIndex, 
								exprValue);
						outerExpr1.Initializers.Add (exprNew);
					}
				}
			}
			innerExpr1.CreateType =
				new CodeTypeReference (
					typeof(RenreNex.Lang.Simulations.SimulationVariableCollection));
			innerExpr1.Parameters.Add (outerExpr1);
			return
				new CodeAssignStatement (
					new CodeFieldReferenceExpression (
						new CodeThisReferenceExpression (), "variables"), innerExpr1);
		}

		/// <summary>
		/// Emits the source code that initializes the simulation tables.
		/// </summary>
		private static CodeStatement EmitInitializeTables (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			var outerExpr1 = new CodeArrayCreateExpression ();
			var innerExpr1 = new CodeObjectCreateExpression ();
			outerExpr1.CreateType = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationTable));
			foreach (ComponentBase component in GetSimulationFormulas (domain)) {
				foreach (DataUnit unit in component.Owner ()) {
					// Tables take units passing CheckCondition3 and carry only id and label, with
					// no value expression.
					if (CheckCondition3 (unit)) {
						CodeExpression item1 =
							new CodePrimitiveExpression (unit.GetId ());
						CodeExpression item2 =
							new CodePrimitiveExpression (unit.Label ());
						CodeExpression initExpr =
							new CodeObjectCreateExpression (
								typeof(RenreNex.Lang.Simulations.SimulationTable), 
								item1, 
								item2);
						outerExpr1.Initializers.Add (initExpr);
					}
				}
			}
			innerExpr1.CreateType =
				new CodeTypeReference (
					typeof(RenreNex.Lang.Simulations.SimulationTableCollection));
			innerExpr1.Parameters.Add (outerExpr1);
			return
				new CodeAssignStatement (
					new CodeFieldReferenceExpression (
						new CodeThisReferenceExpression (), "tables"), innerExpr1);
		}

		/// <summary>
		/// Emits the source code that initializes the simulation functions.
		/// </summary>
		private static CodeStatement EmitInitializeFunctions (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			var outerExpr1 = new CodeArrayCreateExpression ();
			var innerExpr1 = new CodeObjectCreateExpression ();
			outerExpr1.CreateType = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationFunction));
			foreach (ComponentBase component in GetSimulationFormulas (domain)) {
				foreach (DataUnit unit in component.Owner ()) {
					// Functions take units passing CheckCondition4. That check rejects styles
					// reporting IsOption7, which CheckCondition3 requires, so no unit appears in
					// both tables and functions.
					if (CheckCondition4 (unit)) {
						CodeExpression item1 =
							new CodePrimitiveExpression (unit.GetId ());
						CodeExpression item2 =
							new CodePrimitiveExpression (unit.Label ());
						CodeExpression initExpr =
							new CodeObjectCreateExpression (
								typeof(RenreNex.Lang.Simulations.SimulationFunction), 
								item1, 
								item2);
						outerExpr1.Initializers.Add (initExpr);
					}
				}
			}
			innerExpr1.CreateType =
				new CodeTypeReference (
					typeof(RenreNex.Lang.Simulations.SimulationFunctionCollection));
			innerExpr1.Parameters.Add (outerExpr1);
			return
				new CodeAssignStatement (
					new CodeFieldReferenceExpression (
						new CodeThisReferenceExpression (), "functions"), innerExpr1);
		}

		/// <summary>
		/// Emits the source code that recreates the simulation constants with their initial numbers.
		/// </summary>
		private static CodeStatement EmitInitializeConstantSpecials (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			var outerExpr1 = new CodeArrayCreateExpression ();
			var innerExpr1 = new CodeObjectCreateExpression ();
			outerExpr1.CreateType = new CodeTypeReference (typeof(RenreNex.Lang.Simulations.SimulationConstant));
			var constantsExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "constants");
			// index must advance exactly as in EmitInitializeConstants. Both walk
			// GetSimulationFormulas with CheckCondition1, so element k built here pairs with
			// element k of the existing constants collection.
			int index = 0;
			foreach (ComponentBase component in GetSimulationFormulas (domain)) {
				foreach (DataUnit unit in component.Owner ()) {
					if (CheckCondition1 (unit)) {
						CodeExpression item1 =
							new CodePrimitiveExpression (unit.GetId ());
						CodeExpression item2 =
							new CodePrimitiveExpression (unit.Label ());
						CodeExpression item3 = ((IRoundOperator)unit.GetValue ().CreateExpression (types)).Render5 (types);
						CodeExpression indexExpr = new CodePrimitiveExpression (index++);
						// Reads constants[index].InitNumber from the collection still held in the
						// field. The right side is fully evaluated before the assignment replaces
						// the field, so each new constant keeps its old InitNumber; e.g. the
						// second accepted unit reads constants[1].InitNumber.
						CodeExpression item4 =
							new CodePropertyReferenceExpression (
								new CodeArrayIndexerExpression (constantsExpr, indexExpr), 
								"InitNumber");
						CodeExpression initExpr =
							new CodeObjectCreateExpression (
								typeof(RenreNex.Lang.Simulations.SimulationConstant), 
								item1, 
								item2, 
								item3, 
								item4);
						outerExpr1.Initializers.Add (initExpr);
					}
				}
			}
			innerExpr1.CreateType =
				new CodeTypeReference (
					typeof(RenreNex.Lang.Simulations.SimulationConstantCollection));
			innerExpr1.Parameters.Add (outerExpr1);
			return
				new CodeAssignStatement (
					constantsExpr, innerExpr1);
		}

		/// <summary>
		/// Gets the components of the first two stages.
		/// </summary>
		private static IEnumerable<ComponentBase> GetSimulationFormulas (App.Expressions.Domain domain)
		{
			// Yields Status.Value1 components before Status.Value2 ones; the paired constant
			// passes above depend on this order staying the same between calls.
			foreach (ComponentBase component in GetComponents (domain, Status.Value1)) {
				yield return component;
			}
			foreach (ComponentBase component in GetComponents (domain, Status.Value2)) {
				yield return component;
			}
		}

		/// <summary>
		/// Gets the components of all three stages.
		/// </summary>
		private static IEnumerable<ComponentBase> GetAllSimulationFormulas (App.Expressions.Domain domain)
		{
			foreach (ComponentBase component in GetComponents (domain, Status.Value1)) {
				yield return component;
			}
			foreach (ComponentBase component in GetComponents (domain, Status.Value2)) {
				yield return component;
			}
			// The iterative stage comes last, after both formula stages.
			foreach (ComponentBase component in GetComponents (domain, Status.Value4)) {
				yield return component;
			}
		}

		/// <summary>
		/// Gets the started components with the specified status.
		/// </summary>
		private static IEnumerable<ComponentBase> GetComponents (App.Expressions.Domain domain, Status status)
		{
			// The cursor walks the domain's started view, restricted to the given status.
			ICursor cursor = domain.GetStartedView ().GetComponent (status).GetCursor ();
			// The finally block runs when enumeration finishes or when a caller leaves its foreach
			// early, as HasUpdatingComponent does on its first match, so an IDisposable cursor is
			// disposed in both cases.
			try {
				while (cursor.MoveNext ()) {
					yield return cursor.NextNode ();
				}
			} finally {
				var disposable = cursor as IDisposable;
				if (disposable != null) {
					disposable.Dispose ();
				}
			}
		}

		/// <summary>
		/// Registers the initial value expressions taken from the parameters.
		/// </summary>
		private static void EmitSimpleInitDeclaration (ParameterBindingList parameters, object key)
		{
			// Registers the read expression for binding i on its first unit and, when different,
			// on its second unit too; a unit at both ends is registered once.
			for (int i = 0; i < parameters.Count; i++) {
				// The expression indexes the generated parameters argument by the binding's
				// position i, so the binding list and the runtime parameter collection must share
				// the same order.
				CodeExpression expr = GetParameterExpression (parameters, i);
				if (parameters.GetBinding (i).GetFirstUnit () == parameters.GetBinding (i).GetSecondUnit ()) {
					parameters.GetBinding (i).GetFirstUnit ().Properties .Add (key, expr);
				} else {
					parameters.GetBinding (i).GetFirstUnit ().Properties .Add (key, expr);
					parameters.GetBinding (i).GetSecondUnit ().Properties .Add (key, expr);
				}
			}
		}

		/// <summary>
		/// Unregisters the initial value expressions.
		/// </summary>
		private static void EmitSimpleInitUnDeclaration (ParameterBindingList parameters, object key)
		{
			// Removes the entries EmitSimpleInitDeclaration added, using the same first/second
			// unit test.
			for (int i = 0; i < parameters.Count; i++) {
				if (parameters.GetBinding (i).GetFirstUnit () == parameters.GetBinding (i).GetSecondUnit ()) {
					parameters.GetBinding (i).GetFirstUnit ().Properties .Remove (key);
				} else {
					parameters.GetBinding (i).GetFirstUnit ().Properties .Remove (key);
					parameters.GetBinding (i).GetSecondUnit ().Properties .Remove (key);
				}
			}
		}

		/// <summary>
		/// Gets the registered initial value expression.
		/// </summary>
		private static CodeExpression GetSimpleInitExpression (DataUnit unit, object key)
		{
			// Callers treat a null result as no registered parameter expression for this unit.
			return (CodeExpression)unit.Properties  [key];
		}

		/// <summary>
		/// Gets the expression that reads the parameter at the specified index.
		/// </summary>
		private static CodeExpression GetParameterExpression (ParameterBindingList parameters, int index)
		{
			// The second unit's style decides the parameter kind, tested in the order IsOption4,
			// IsOption3, IsOption2; a style matching none throws InvalidOperationException.
			Marker marker = parameters.GetBinding (index).GetSecondUnit ().GetStyle ();
			if (marker.IsOption4 ()) {
				return EmitBooleanParameter (index);
			}
			if (marker.IsOption3 ()) {
				return EmitIntegerParameter (index);
			}
			if (marker.IsOption2 ()) {
				return EmitDoubleParameter (index);
			}
			throw new InvalidOperationException ();
		}

		/// <summary>
		/// Emits the expression that reads a boolean parameter.
		/// </summary>
		private static CodeExpression EmitBooleanParameter (int index)
		{
			// Emits ((BooleanParameter)parameters[index]).Number; the integer and double variants
			// differ only in the cast type.
			var parametersExpr = new CodeArgumentReferenceExpression ("parameters");
			CodeExpression indexExpr = new CodePrimitiveExpression (index);
			CodeExpression itemExpr = new CodeArrayIndexerExpression (parametersExpr, indexExpr);
			return
				new CodePropertyReferenceExpression (
					new CodeCastExpression (
						typeof(RenreNex.Lang.Simulations.Parameters.BooleanParameter), itemExpr), "Number");
		}

		/// <summary>
		/// Emits the expression that reads an integer parameter.
		/// </summary>
		private static CodeExpression EmitIntegerParameter (int index)
		{
			var parametersExpr = new CodeArgumentReferenceExpression ("parameters");
			CodeExpression indexExpr = new CodePrimitiveExpression (index);
			CodeExpression itemExpr = new CodeArrayIndexerExpression (parametersExpr, indexExpr);
			return
				new CodePropertyReferenceExpression (
					new CodeCastExpression (
						typeof(RenreNex.Lang.Simulations.Parameters.IntegerParameter), itemExpr), "Number");
		}

		/// <summary>
		/// Emits the expression that reads a double parameter.
		/// </summary>
		private static CodeExpression EmitDoubleParameter (int index)
		{
			var parametersExpr = new CodeArgumentReferenceExpression ("parameters");
			CodeExpression indexExpr = new CodePrimitiveExpression (index);
			CodeExpression itemExpr = new CodeArrayIndexerExpression (parametersExpr, indexExpr);
			return
				new CodePropertyReferenceExpression (
					new CodeCastExpression (
						typeof(RenreNex.Lang.Simulations.Parameters.DoubleParameter), itemExpr), "Number");
		}

		/// <summary>
		/// Emits the source code that stores the run in the field.
		/// </summary>
		private static CodeStatement EmitInitializeRun ()
		{
			CodeThisReferenceExpression thisExpr =
				new CodeThisReferenceExpression ();
			CodeExpression varExpr =
				new CodeArgumentReferenceExpression ("run0");
			return
				new CodeAssignStatement (
					new CodeFieldReferenceExpression (thisExpr, "run0"), varExpr);
		}

		/// <summary>
		/// Emits the source code that initializes the start time.
		/// </summary>
		private static CodeStatement EmitInitializeStartTime (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			// The start time unit is found under ResourceStrings.FirstString, and its rendered
			// expression is assigned to mint.
			DataUnit unit = FindUnit (domain, ResourceStrings.FirstString);
			CodeExpression fieldExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "mint");
			CodeExpression valueExpr =
				((IRoundOperator)unit.GetValue ().CreateExpression (types)).Render5 (types);
			return types.CreateAssignment (fieldExpr, valueExpr);
		}

		/// <summary>
		/// Emits the source code that initializes the stop time.
		/// </summary>
		private static CodeStatement EmitInitializeStopTime (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			return EmitStopTime (domain, types, true);
		}

		/// <summary>
		/// Emits the source code that initializes or corrects the stop time.
		/// </summary>
		private static CodeStatement EmitStopTime (App.Expressions.Domain domain, SimulationCodeTypes types, bool initFlag)
		{
			// The stop time unit comes from ResourceStrings.SecondString and is written to maxt.
			DataUnit unit = FindUnit (domain, ResourceStrings.SecondString);
			CodeExpression fieldExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "maxt");
			CodeExpression valueExpr =
				((IRoundOperator)unit.GetValue ().CreateExpression (types)).Render5 (types);
			// initFlag selects types.CreateAssignment for Initialize and
			// types.CreateAssignmentValue for Correct.
			if (initFlag) {
				return types.CreateAssignment (fieldExpr, valueExpr);
			} else {
				return types.CreateAssignmentValue (fieldExpr, valueExpr);
			}
		}

		/// <summary>
		/// Emits the source code that initializes the integration time step.
		/// </summary>
		private static CodeStatement EmitInitializeTimeStep (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			return EmitTimeStep (domain, types, true);
		}

		/// <summary>
		/// Emits the source code that initializes or corrects the integration time step.
		/// </summary>
		private static CodeStatement EmitTimeStep (App.Expressions.Domain domain, SimulationCodeTypes types, bool initFlag)
		{
			// The time step follows the same pattern, reading the unit found under
			// ResourceStrings.FourthString and writing dt.
			DataUnit unit = FindUnit (domain, ResourceStrings.FourthString);
			CodeExpression fieldExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "dt");
			CodeExpression valueExpr =
				((IRoundOperator)unit.GetValue ().CreateExpression (types)).Render5 (types);
			if (initFlag) {
				return types.CreateAssignment (fieldExpr, valueExpr);
			} else {
				return types.CreateAssignmentValue (fieldExpr, valueExpr);
			}
		}

		/// <summary>
		/// Finds the unit with the specified name as seen from the domain.
		/// </summary>
		private static DataUnit FindUnit (App.Expressions.Domain domain, string name)
		{
			// The name is looked up among the children of the closed view of the owner's opened
			// view.
			App.Expressions.Domain root = domain.Owner ().GetOpenedView ();
			DataUnit unit = root.GetClosedView ().Children ().Find (name);
			// When the requested domain is not that root, the unit's activation for the domain is
			// returned; otherwise the root's unit itself.
			if (domain != root) {
				return unit.GetActivations ().Lookup (domain);
			}
			return unit;
		}

		/// <summary>
		/// Emits the source code that declares the simulation context.
		/// </summary>
		private static CodeStatement EmitIntegStartTimeCalling ()
		{
			// Declares SimulationContext ctx = run0.Context; EmitMethodCheck reads ctx, so this
			// must be emitted before it.
			CodeExpression expr =
				new CodePropertyReferenceExpression (
					new CodeArgumentReferenceExpression ("run0"), "Context");
			return
				new CodeVariableDeclarationStatement (
					typeof(RenreNex.Lang.Simulations.SimulationContext), "ctx", expr);
		}

		/// <summary>
		/// Emits the source code that declares the integration start point.
		/// </summary>
		private static CodeStatement EmitIntegStartTimePoint ()
		{
			CodeExpression expr1 =
				new CodePropertyReferenceExpression (
					new CodeArgumentReferenceExpression ("run0"), "Run");
			CodeExpression expr2 =
				new CodePropertyReferenceExpression (
					expr1, "IntegStartPoint");
			// point0 starts at the run's IntegStartPoint, wrapped in a new SimulationPoint.
			CodeExpression expr3 =
				new CodeObjectCreateExpression (
					typeof(RenreNex.Lang.Simulations.SimulationPoint), expr2);
			return
				new CodeVariableDeclarationStatement (
					typeof(RenreNex.Lang.Simulations.SimulationPoint), "point0", expr3);
		}

		/// <summary>
		/// Emits the source code that declares the run.
		/// </summary>
		private static CodeStatement EmitInitializeContext (SimulationCodeTypes types)
		{
			// Declares the local run = run0.Run with its type mapped through types; only the
			// Initialize body emits this declaration.
			CodeExpression expr =
				new CodePropertyReferenceExpression (
					new CodeArgumentReferenceExpression ("run0"), "Run");
			return
				new CodeVariableDeclarationStatement (
					types.MapTypeReference (new CodeTypeReference (typeof(Simulation.Qualeto.Run))), "run", expr);
		}

		/// <summary>
		/// Emits the source code that declares the point.
		/// </summary>
		private static CodeStatement EmitInitializeRunModel (SimulationCodeTypes types)
		{
			// Declares the local point = point0.Point. Initialize, Iterate and Correct each emit
			// this right after their opening blank line.
			CodeExpression expr =
				new CodePropertyReferenceExpression (
					new CodeArgumentReferenceExpression ("point0"), "Point");
			return
				new CodeVariableDeclarationStatement (
					types.MapTypeReference (new CodeTypeReference (typeof(Simulation.Qualeto.Point))), "point", expr);
		}

		/// <summary>
		/// Emits the source code that initializes the time parameter.
		/// </summary>
		private static CodeStatement EmitInitializeSimulationTime (SimulationCodeTypes types)
		{
			return EmitInitializeSimulationTime (types, true);
		}

		/// <summary>
		/// Emits the source code that initializes or corrects the time parameter.
		/// </summary>
		private static CodeStatement EmitInitializeSimulationTime (SimulationCodeTypes types, bool initFlag)
		{
			CodeThisReferenceExpression thisExpr =
				new CodeThisReferenceExpression ();
			CodeExpression fieldExpr =
				new CodeFieldReferenceExpression (thisExpr, "t");
			// t starts at mint, with the field read through types.MapExpression.
			CodeExpression varExpr =
				new CodeFieldReferenceExpression (thisExpr, "mint");
			if (initFlag) {
				return
					types.CreateAssignment (fieldExpr, types.MapExpression (varExpr));
			} else {
				return
					types.CreateAssignmentValue (fieldExpr, types.MapExpression (varExpr));
			}
		}

		/// <summary>
		/// Emits the source code that initializes the time limit.
		/// </summary>
		private static CodeStatement EmitInitializeSimulationTimeStep (SimulationCodeTypes types)
		{
			return EmitInitializeSimulationTimeStep (types, true);
		}

		/// <summary>
		/// Emits the source code that initializes or corrects the time limit.
		/// </summary>
		private static CodeStatement EmitInitializeSimulationTimeStep (SimulationCodeTypes types, bool initFlag)
		{
			CodeThisReferenceExpression thisExpr =
				new CodeThisReferenceExpression ();
			CodeExpression fieldExpr1 =
				new CodeFieldReferenceExpression (thisExpr, "limitt");
			CodeExpression fieldExpr2 =
				new CodeFieldReferenceExpression (thisExpr, "maxt");
			CodeExpression fieldExpr3 =
				new CodeFieldReferenceExpression (thisExpr, "dt");
			CodeExpression constExpr =
				new CodePrimitiveExpression (0.75);
			// The emitted value is limitt = maxt - dt * 0.75; e.g. maxt 10 and dt 0.2 give 10 -
			// 0.15 = 9.85.
			CodeExpression limitTimeExpr =
				new CodeBinaryOperatorExpression (
					types.MapExpression (fieldExpr3),
					CodeBinaryOperatorType.Multiply, constExpr);
			CodeExpression integFinishTimeExpr =
				new CodeBinaryOperatorExpression (
					types.MapExpression (fieldExpr2),
					CodeBinaryOperatorType.Subtract, limitTimeExpr);
			if (initFlag) {
				return
					types.CreateAssignment (
						fieldExpr1, integFinishTimeExpr);
			} else {
				return
					types.CreateAssignmentValue (
						fieldExpr1, integFinishTimeExpr);
			}
		}

		/// <summary>
		/// Emits the source code that resets the started flag.
		/// </summary>
		private static CodeStatement EmitInitializeActuality (SimulationCodeTypes types)
		{
			// started is reset to false in Initialize, so Correct throws until the next Iterate
			// call.
			CodeExpression fieldExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "started");
			CodeExpression valueExpr =
				new CodePrimitiveExpression (false);
			return
				types.CreateAssignment (fieldExpr, valueExpr);
		}

		/// <summary>
		/// Emits the source code that checks whether the start time is modified.
		/// </summary>
		private static CodeStatement EmitStartTimeModifiedCheck (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			DataUnit unit = FindUnit (domain, ResourceStrings.FirstString);
			CodeExpression timeExpr =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "mint");
			CodeExpression startTimeExpr =
				((IRoundOperator)unit.GetValue ().CreateExpression (types)).Render5 (types);
			// Uses IdentityInequality between the mapped mint and the freshly rendered start time
			// expression.
			CodeExpression conditionExpr =
				new CodeBinaryOperatorExpression (
					types.MapExpression (timeExpr),
					CodeBinaryOperatorType.IdentityInequality, startTimeExpr);
			CodeExpression newExceptionExpr =
				new CodeObjectCreateExpression (
					typeof(RenreNex.Lang.Simulations.Exceptions.ModifiedStartTimeException));
			return
				new CodeConditionStatement {
					Condition = conditionExpr,
					TrueStatements = { new CodeThrowExceptionStatement (newExceptionExpr) }
				};
		}

		/// <summary>
		/// Emits the source code that corrects the stop time.
		/// </summary>
		private static CodeStatement EmitCorrectStopTime (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			return EmitStopTime (domain, types, false);
		}

		/// <summary>
		/// Emits the source code that corrects the integration time step.
		/// </summary>
		private static CodeStatement EmitCorrectTimeStep (App.Expressions.Domain domain, SimulationCodeTypes types)
		{
			return EmitTimeStep (domain, types, false);
		}

		/// <summary>
		/// Emits the source code that corrects the time limit.
		/// </summary>
		private static CodeStatement EmitCorrectSimulationTimeStep (SimulationCodeTypes types)
		{
			return EmitInitializeSimulationTimeStep (types, false);
		}

		/// <summary>
		/// Emits the source code that checks whether the integration time step is positive.
		/// </summary>
		private static CodeStatement EmitTimeStepCheck (SimulationCodeTypes types)
		{
			CodeExpression fieldExpr1 =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (), "dt");
			CodeExpression fieldExpr2 =
				new CodePrimitiveExpression (0.0);
			// The test is dt <= 0, so a zero step throws InvalidDTimeException just like a
			// negative one.
			CodeExpression conditionExpr =
				new CodeBinaryOperatorExpression (
					types.MapExpression (fieldExpr1), CodeBinaryOperatorType.LessThanOrEqual, fieldExpr2);
			CodeExpression newExpr =
				new CodeObjectCreateExpression (
					typeof(RenreNex.Lang.Simulations.Exceptions.InvalidDTimeException), new CodeExpression[] {});
			return
				new CodeConditionStatement {
					Condition = conditionExpr,
					TrueStatements = { new CodeThrowExceptionStatement (newExpr) }
				};
		}

		/// <summary>
		/// Emits the source code that checks whether the context uses the same method.
		/// </summary>
		private static CodeStatement EmitMethodCheck ()
		{
			CodeExpression expr1 =
				new CodePropertyReferenceExpression (
					new CodeThisReferenceExpression (), "Method");
			CodeExpression expr2 =
				new CodePropertyReferenceExpression (
					new CodeVariableReferenceExpression ("ctx"), "Method");
			// Compares this.Method with ctx.Method and throws InvalidMethodException on a
			// mismatch.
			CodeExpression expr3 =
				new CodeBinaryOperatorExpression (expr1, CodeBinaryOperatorType.IdentityInequality, expr2);
			CodeExpression expr4 =
				new CodeObjectCreateExpression (
					typeof(RenreNex.Lang.Simulations.Exceptions.InvalidMethodException), new CodeExpression[] {});
			var conditionStatement = new CodeConditionStatement ();
			conditionStatement.Condition = expr3;
			conditionStatement.TrueStatements.Add (
				new CodeThrowExceptionStatement (expr4));
			return conditionStatement;
		}

		/// <summary>
		/// Emits the source code that checks whether the iterator was started.
		/// </summary>
		private static CodeStatement EmitIsIteratedCheck (SimulationCodeTypes types)
		{
			CodePropertyReferenceExpression fieldExpr =
				new CodePropertyReferenceExpression (
					new CodeThisReferenceExpression (), "started");
			CodeExpression varExpr =
				new CodePrimitiveExpression (true);
			// Throws NotIteratedException unless started equals true.
			CodeExpression conditionExpr =
				new CodeBinaryOperatorExpression (
					types.MapExpression (fieldExpr),
					CodeBinaryOperatorType.IdentityInequality, varExpr);
			CodeExpression newExpr =
				new CodeObjectCreateExpression (
					typeof(RenreNex.Lang.Simulations.Exceptions.NotIteratedException), new CodeExpression[] {});
			return
				new CodeConditionStatement {
					Condition = conditionExpr,
					TrueStatements = { new CodeThrowExceptionStatement (newExpr) }
				};
		}

		/// <summary>
		/// Method identifier.
		/// </summary>
		public static string GetProcessName (CodeGenOptions method)
		{
			// These suffixes become part of the generated class name in CreateIteratorClass, so
			// changing one renames the generated type.
			switch (method) {
			case CodeGenOptions.Euler:
				return "EulerProcess";
			case CodeGenOptions.RungeKutta2:
				return "RK2Process";
			case CodeGenOptions.RungeKutta4:
				return "RK4Process";
			default:
				throw new ArgumentException ();
			}
		}

		/// <summary>
		/// Method name.
		/// </summary>
		private static string EmitMethodName (CodeGenOptions method)
		{
			// Each returned string must name a member of SimulationMethod, because the Method
			// property emits a static field reference with it.
			switch (method) {
			case CodeGenOptions.Euler:
				return "Euler";
			case CodeGenOptions.RungeKutta2:
				return "RungeKutta2";
			case CodeGenOptions.RungeKutta4:
				return "RungeKutta4";
			default:
				throw new ArgumentException ();
			}
		}

		/// <summary>
		/// Checks whether the unit is a constant which value can be displayed.
		/// </summary>
		private static bool CheckCondition1 (DataUnit unit)
		{
			// Follows the own-activation chain to a unit with no own activation, then accepts it
			// only when its priority is non-zero and its style reports IsOption2; zero priority
			// always rejects.
			if (unit.GetOwnActivation () == null) {
				if (unit.GetPriority () != 0)
					return unit.GetStyle ().IsOption2 ();
				else
					return false;
			} else {
				return CheckCondition1 (unit.GetOwnActivation ());
			}
		}

		/// <summary>
		/// Checks whether the unit is a table which values can be displayed.
		/// </summary>
		private static bool CheckCondition3 (DataUnit unit)
		{
			// Same chain and priority rule as CheckCondition1, but it requires IsOption7.
			if (unit.GetOwnActivation () == null) {
				if (unit.GetPriority () != 0)
					return unit.GetStyle ().IsOption7 ();
				else
					return false;
			} else {
				return CheckCondition3 (unit.GetOwnActivation ());
			}
		}

		/// <summary>
		/// Checks whether the unit is a function which behavior can be displayed.
		/// </summary>
		private static bool CheckCondition4 (DataUnit unit)
		{
			if (unit.GetOwnActivation () == null) {
				// Accepts IsOption6 styles that do not also report IsOption7; everything else
				// falls through to false.
				if (unit.GetPriority () != 0) {
					if (unit.GetStyle ().IsOption6 ()) {
						return !unit.GetStyle ().IsOption7 ();
					}
				}
				return false;
			} else {
				return CheckCondition4 (unit.GetOwnActivation ());
			}
		}

		/// <summary>
		/// Collects the names of all slices referenced by the lookup components.
		/// </summary>
		public static ICollection<string> CollectNamedReferences (App.Expressions.Domain domain)
		{
			// The dictionary acts as a set keyed by slice name, so a slice named by several lookup
			// components appears once in the result.
			IDictionary<string, string> dict = new Dictionary<string, string> ();
			foreach (ComponentBase component in GetAllSimulationFormulas (domain)) {
				foreach (DataUnit unit in component.Owner ()) {
					LookupComponent lookup = unit.GetValue () as LookupComponent;
					if (lookup != null) {
						// Lookup components whose slice collection is null are skipped.
						SimulationModelSlicesCollection slices = lookup.GetModelSlices ();
						if (slices != null) {
							foreach (string slice in slices.GetSlices ().GetNames ()) {
								dict [slice] = slice;
							}
						}
					}
				}
			}
			return dict.Values;
		}

		/// <summary>
		/// Checks whether any component is updating.
		/// </summary>
		public static bool HasUpdatingComponent (App.Expressions.Domain domain)
		{
			// Returns true at the first unit, across all three stages, whose value reports
			// ShouldEmit; a domain with no such unit gives false.
			foreach (ComponentBase component in GetAllSimulationFormulas (domain)) {
				foreach (DataUnit unit in component.Owner ()) {
					if (unit.GetValue ().ShouldEmit ()) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
