/*
 * Holds four compute-node classes of the same shape that differ only in how many operands they
 * store and how many their combinator takes. Each wraps a DataUnit: Append and Prepend register
 * units in the caller's scope, and the markers, JavaScript and code-generation bindings all come
 * from the unit's GetValue(). The Emit hooks are empty. The combinator and operands are read only
 * by GetStatements, which packs them into an invoke expression of matching arity.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using ComputeNodes;
using Expressions;
using Simulation.Expressions;
using App.Facility;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace Invocations
{
	/// <summary>
	/// Handles the one-operand case; the members of the other three classes match these one for
	/// one.
	/// </summary>
	public class InvokeOneBinding: UnsupportedComputeNode
	{
		/// <summary>
		/// Append, Prepend and the forwarding members read this unit.
		/// </summary>
		private DataUnit innerExpression;
		/// <summary>
		/// Stored for GetStatements alone; no other member calls the combinator.
		/// </summary>
		private Func <Expression, Expression> combinator;
		private Expression operandOne;

		public InvokeOneBinding (DataUnit scope,
			Func <Expression, Expression> obj,
			Expression arg1)
		{
			this.innerExpression = scope;
			this.combinator = obj;
			this.operandOne = arg1;
		}

		public override CodeGenerator Append (DataUnit scope)
		{
			// This changes the caller's scope by adding the inner unit's init unit to its inputs
			// before the wrapper is built. Calling Append twice with the same scope adds it twice
			// unless the inputs collection rejects duplicates.
			scope.GetInputs ().Add (innerExpression.GetInitUnit ());
			// The wrapper reaches the init unit through a MapReference rather than holding the
			// unit directly.
			return new BindingWrapper (scope, new MapReference (innerExpression.GetInitUnit ()));
		}

		public override CodeGenerator Prepend (DataUnit scope)
		{
			// Unlike Append, this registers the inner unit itself rather than its init unit, and
			// it returns this node unchanged instead of a wrapper.
			scope.GetInputs ().Add (innerExpression);
			return this;
		}

		public override Marker ToDescriptor ()
		{
			// Everything from here through CreateIndexedExpression is answered by
			// innerExpression.GetValue(), so the node reports whatever that value reports and its
			// own operands play no part.
			return innerExpression.GetValue ().ToDescriptor ();
		}

		public override Marker ToReference ()
		{
			return innerExpression.GetValue ().ToReference ();
		}

		public override string Translate (string identStack)
		{
			return innerExpression.GetValue ().Translate (identStack);
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes transLang)
		{
			return innerExpression.GetValue ().CreateExpression (transLang);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
		{
			return innerExpression.GetValue ().CreateIndexedExpression (transLang, connectedArgs);
		}

		/// <summary>
		/// All five Emit hooks are empty, so code generation gets nothing from this node beyond
		/// what its forwarded bindings produce.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatements (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope, int index)
		{
		}

		public override void EmitInitialization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{	
		}

		public override void EmitFinalization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override string ToString ()
		{
			// Returns a fixed label without the operands; only the trailing digit tells the
			// classes apart.
			return "invoke..";
		}

		public override Expression GetStatements ()
		{
			// Packs the combinator and the single operand into an InvokeOneExpression, leaving the
			// DataUnit out.
			return new InvokeOneExpression (combinator, operandOne);
		}
	}

	/// <summary>
	/// Handles the two-operand case; the scope handling and forwarding match InvokeOneBinding.
	/// </summary>
	public class InvokeTwoBinding: UnsupportedComputeNode
	{
		private DataUnit innerExpression;
		private Func <Expression, Expression, Expression> combinator;
		private Expression operandOne;
		private Expression operandTwo;

		public InvokeTwoBinding (DataUnit scope,
			Func <Expression, Expression, Expression> obj,
			Expression arg1,
			Expression arg2)
		{
			this.innerExpression = scope;
			this.combinator = obj;
			this.operandOne = arg1;
			this.operandTwo = arg2;
		}

		public override CodeGenerator Append (DataUnit scope)
		{
			// Adds the init unit to the caller's inputs before wrapping it, as in
			// InvokeOneBinding.Append.
			scope.GetInputs ().Add (innerExpression.GetInitUnit ());
			return new BindingWrapper (scope, new MapReference (innerExpression.GetInitUnit ()));
		}

		public override CodeGenerator Prepend (DataUnit scope)
		{
			// Registers the inner unit and returns this node, leaving the operands untouched.
			scope.GetInputs ().Add (innerExpression);
			return this;
		}

		public override Marker ToDescriptor ()
		{
			// The marker comes from the inner unit's value, not from operandOne or operandTwo.
			return innerExpression.GetValue ().ToDescriptor ();
		}

		public override Marker ToReference ()
		{
			return innerExpression.GetValue ().ToReference ();
		}

		public override string Translate (string identStack)
		{
			return innerExpression.GetValue ().Translate (identStack);
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes transLang)
		{
			return innerExpression.GetValue ().CreateExpression (transLang);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
		{
			return innerExpression.GetValue ().CreateIndexedExpression (transLang, connectedArgs);
		}

		public override void EmitMember (CodeTypeMemberCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatements (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope, int index)
		{
		}

		public override void EmitInitialization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{	
		}

		public override void EmitFinalization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override string ToString ()
		{
			return "invoke2..";
		}

		public override Expression GetStatements ()
		{
			// Passes the operands in stored order, so swapping arg1 and arg2 in the constructor
			// swaps them in the expression.
			return new InvokeTwoExpression (combinator, operandOne, operandTwo);
		}
	}

	/// <summary>
	/// Handles the three-operand case, with the same scope handling as the classes above.
	/// </summary>
	public class InvokeThreeBinding: UnsupportedComputeNode
	{
		private DataUnit innerExpression;
		private Func <Expression, Expression, Expression, Expression> combinator;
		private Expression operandOne;
		private Expression operandTwo;
		private Expression operandThree;

		public InvokeThreeBinding (
			DataUnit scope,
			Func <Expression, Expression, Expression, Expression> obj,
			Expression arg1,
			Expression arg2,
			Expression arg3)
		{
			this.innerExpression = scope;
			this.combinator = obj;
			this.operandOne = arg1;
			this.operandTwo = arg2;
			this.operandThree = arg3;
		}

		public override CodeGenerator Append (DataUnit scope)
		{
			// Adds the init unit to the caller's inputs before wrapping it.
			scope.GetInputs ().Add (innerExpression.GetInitUnit ());
			return new BindingWrapper (scope, new MapReference (innerExpression.GetInitUnit ()));
		}

		public override CodeGenerator Prepend (DataUnit scope)
		{
			scope.GetInputs ().Add (innerExpression);
			return this;
		}

		public override Marker ToDescriptor ()
		{
			return innerExpression.GetValue ().ToDescriptor ();
		}

		public override Marker ToReference ()
		{
			return innerExpression.GetValue ().ToReference ();
		}

		public override string Translate (string identStack)
		{
			return innerExpression.GetValue ().Translate (identStack);
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes transLang)
		{
			return innerExpression.GetValue ().CreateExpression (transLang);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
		{
			return innerExpression.GetValue ().CreateIndexedExpression (transLang, connectedArgs);
		}

		public override void EmitMember (CodeTypeMemberCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatements (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope, int index)
		{
		}

		public override void EmitInitialization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{	
		}

		public override void EmitFinalization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override string ToString ()
		{
			return "invoke3..";
		}

		public override Expression GetStatements ()
		{
			// The three operands keep their constructor order in the resulting node.
			return new Invoke3Node (combinator, operandOne, operandTwo, operandThree);
		}
	}

	/// <summary>
	/// Handles the four-operand case, with the same scope handling and forwarding as the classes
	/// above.
	/// </summary>
	public class InvokeFourBinding: UnsupportedComputeNode
	{
		private DataUnit innerExpression;
		private Func <Expression, Expression, Expression, Expression, Expression> combinator;
		private Expression operandOne;
		private Expression operandTwo;
		private Expression operandThree;
		private Expression operandFour;

		public InvokeFourBinding (
			DataUnit scope,
			Func <Expression, Expression, Expression, Expression, Expression> obj,
			Expression arg1,
			Expression arg2,
			Expression arg3,
			Expression arg4)
		{
			this.innerExpression = scope;
			this.combinator = obj;
			this.operandOne = arg1;
			this.operandTwo = arg2;
			this.operandThree = arg3;
			this.operandFour = arg4;
		}

		public override CodeGenerator Append (DataUnit scope)
		{
			// Adds the init unit to the caller's inputs before wrapping it.
			scope.GetInputs ().Add (innerExpression.GetInitUnit ());
			return new BindingWrapper (scope, new MapReference (innerExpression.GetInitUnit ()));
		}

		public override CodeGenerator Prepend (DataUnit scope)
		{
			scope.GetInputs ().Add (innerExpression);
			return this;
		}

		public override Marker ToDescriptor ()
		{
			return innerExpression.GetValue ().ToDescriptor ();
		}

		public override Marker ToReference ()
		{
			return innerExpression.GetValue ().ToReference ();
		}

		public override string Translate (string identStack)
		{
			return innerExpression.GetValue ().Translate (identStack);
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes transLang)
		{
			return innerExpression.GetValue ().CreateExpression (transLang);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
		{
			return innerExpression.GetValue ().CreateIndexedExpression (transLang, connectedArgs);
		}

		public override void EmitMember (CodeTypeMemberCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatements (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope, int index)
		{
		}

		public override void EmitInitialization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{	
		}

		public override void EmitFinalization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override string ToString ()
		{
			return "invoke4..";
		}

		public override Expression GetStatements ()
		{
			// All four operands go to the expression in constructor order, together with the
			// combinator.
			return new InvokeFourExpression (combinator, operandOne, operandTwo, operandThree, operandFour);
		}
	}
}
