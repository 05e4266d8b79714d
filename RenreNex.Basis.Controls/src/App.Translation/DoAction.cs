/*
 * Builds a node that runs an action expression and, unlike the empty nodes, owns a field in the
 * generated class. The field is named "var" plus the unit id and typed as the F# Unit type.
 * EmitMember declares the field, and resolves its type through the context's layer when there is
 * one. EmitStatements renders the operand, passes it to run0.AddAction and then sets the field to
 * null. With a layer, those statements go into a block from the layer's Declare, use indexed
 * storage and bindings, and EmitFinalization adds the layer's Assign statements. The Emit methods
 * dereference space, so they need a node bound through Append or Prepend.
 */
using System;
using System.CodeDom;

using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation
{
	public class DoAction : ComputeNodeBase
	{
		/// <summary>
		/// The data unit bound through Append or Prepend. It is null from the public constructor,
		/// and every Emit method reads it.
		/// </summary>
		private DataUnit space;
		private Expression operand;

		protected DoAction (DataUnit m, Expression v)
		{
			space = m;
			operand = v;
		}

		public DoAction (Expression v)
		{
			space = null;
			operand = v;
		}

		public override CodeGenerator Append (DataUnit p)
		{
			// Append takes the operand's Derivative, while Prepend takes its Gradient.
			return new DoAction (p, operand.Derivative (p));
		}

		public override CodeGenerator Prepend (DataUnit p)
		{
			return new DoAction (p, operand.Gradient (p));
		}

		/// <summary>
		/// Lenient check: a keyed operand gives Signed, anything else gives CounterDefaults.Empty.
		/// </summary>
		private TypeMask ToAction (TypeMask a)
		{
			if (TypeMask.IsKeyed (a))
			{
				return TypeMask.Signed;
			}
			return CounterDefaults.Empty;
		}

		/// <summary>
		/// Strict check: the same keyed case gives Signed, otherwise it throws with the operand as
		/// the offending term.
		/// </summary>
		private TypeMask ToProperAction (TypeMask a)
		{
			if (TypeMask.IsKeyed (a))
			{
				return TypeMask.Signed;
			}
			throw new InvalidTermException (operand, "Expected the action computation");
		}

		public override Marker ToDescriptor ()
		{
			return new Marker (
				ToAction (operand.Simplify ().Options ()));
		}

		public override Marker ToReference ()
		{
			return new Marker (
				ToProperAction (operand.Normalize ().Options ()));
		}

		public override string Translate (string p)
		{
			// The operand's result is bound to m and wrapped by MemoAction before DoAction
			// receives it.
			return String.Format (
				@"simulation.Bind({0}, function(m) {{
  return simulation.Return (TranslationOptionModule.DoAction (TranslationOptionModule.MemoAction (m)));
}})", 
				operand.Describe (p));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new DoActionBinding (this, p);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new DoActionBinding (this, p, p_params);
		}

		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			// The layer may replace the plain Unit type with its own resolved form, for example an
			// indexed container.
			CodeTypeReference t = makeActionType ();

			if (space.GetContext ().GetLayer () != null)
				t = space.GetContext ().GetLayer ().ResolveType (t);

			CodeMemberField store = new CodeMemberField ();
			store.Name = "var" + space.GetId ();
			store.Type = t;
			s.Add (store);
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			// With no layer, the statements use the plain field this.var{id} and the unindexed
			// binding.
			if (space.GetContext ().GetLayer () == null)
			{
				CodeExpression left = makeStorageReference (p); // var{0}
				CodeExpression right = makeActionInvoke (
					p, (IAddOperator) CreateExpression (p));
				// Refers to a parameter named run0 of the generated method.
				CodeExpression argument = new CodeArgumentReferenceExpression ("run0"); // run0
				CodeExpression add = new CodeMethodInvokeExpression (
					argument, "AddAction",
					new CodeExpression [] { right });
				CodeExpression nullExpr = new CodePrimitiveExpression (null);
				// Order matters here: the action is queued through AddAction first, and only then
				// is the field set to null.
				s.Add (new CodeExpressionStatement (add));
				s.Add (new CodeAssignStatement (left, nullExpr));
			}
			else
			{
				// Declare gets the plain field reference and the action type. The expressions of
				// the block it returns become the index arguments for both the storage reference
				// and the binding.
				StatementBlock t =
					space.GetContext ().GetLayer ().Declare (p,
						makeStorageReference (p),
						makeActionType ()
					);

				CodeExpression[] args = t.Expressions ();

				CodeExpression left = makeStorageReference (p, args); // var{0}
				CodeExpression right = makeActionInvoke (
					p, (IAddOperator) CreateIndexedExpression (p, args));
				CodeExpression argument = new CodeArgumentReferenceExpression ("run0"); // run0
				CodeExpression add = new CodeMethodInvokeExpression (
					argument, "AddAction", new CodeExpression [] { right });
				CodeExpression nullExpr = new CodePrimitiveExpression (null);

				t.StatementCollection ().Add (new CodeExpressionStatement (add));
				t.StatementCollection ().Add (new CodeAssignStatement (left, nullExpr));
				// The statements are built inside the layer's block and then copied into s as a
				// unit.
				s.AddRange (t.Statements ());
			}
		}

		public override void EmitStatementsAt (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L, int k)
		{
		}

		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			// Only layered nodes finalize. The layer's Assign statements receive the plain field
			// reference.
			if (space.GetContext ().GetLayer () != null)
			{
				s.AddRange (
					space.GetContext ().GetLayer ().Assign (p, makeStorageReference (p)));
			}
		}

		/// <summary>
		/// Render forwards to the operand's binding, while Render2 always gives a null literal.
		/// </summary>
		protected class DoActionBinding : IMaxOperator,
			ICodeGenerator, IAddOperator
		{
			private IAddOperator fAction;

			public DoActionBinding (DoAction p, SimulationCodeTypes v)
			{
				fAction = (IAddOperator)p.operand.CreateExpression (v);
			}

			public DoActionBinding (DoAction p, SimulationCodeTypes v, CodeExpression[] y)
			{
				fAction = (IAddOperator)p.operand.CreateIndexedExpression (v, y);
			}

			public virtual CodeExpression Render (SimulationCodeTypes p)
			{
				return fAction.Render (p);
			}

			public virtual CodeExpression Render2 (SimulationCodeTypes v)
			{
				return new CodePrimitiveExpression (null);
			}
		}

		private CodeExpression makeStorageReference (SimulationCodeTypes p)
		{
			return new CodeFieldReferenceExpression (
				new CodeThisReferenceExpression(),
				"var" + space.GetId ());
		}

		/// <summary>
		/// Needs a non-null layer. The layer's RenderWithArgs turns the field reference into its
		/// indexed form using pars.
		/// </summary>
		private CodeExpression makeStorageReference (SimulationCodeTypes p, CodeExpression[] pars)
		{
			CodeExpression variable =
				new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (),
					"var" + space.GetId ());
			return space.GetContext ().GetLayer ().RenderWithArgs (
				p, pars, variable);
		}

		/// <summary>
		/// Renders only when the unit's style reports IsOption19, and throws
		/// InvalidOperationException otherwise. The callers in EmitStatements cast to IAddOperator,
		/// so they reach this overload.
		/// </summary>
		private CodeExpression makeActionInvoke (
			SimulationCodeTypes p, IAddOperator e)
		{
			if (space.GetStyle ().IsOption19 ())
			{
				return e.Render (p);
			}
			throw new InvalidOperationException ();
		}

		/// <summary>
		/// Same style rule, but it renders through Render2, which in DoActionBinding is a null
		/// literal.
		/// </summary>
		private CodeExpression makeActionInvoke (
			SimulationCodeTypes p, IMaxOperator e)
		{
			if (space.GetStyle ().IsOption19 ())
			{
				return e.Render2 (p);
			}
			throw new InvalidOperationException ();
		}

		private CodeTypeReference makeActionType ()
		{
			return new CodeTypeReference (
				typeof (Microsoft.FSharp.Core.Unit));
		}

		public override Expression GetStatements ()
		{
			// Outside an init unit the operand is evaluated directly. Inside one it is wrapped in
			// ConstantTerm and the whole action in InitWrapper.
			if (space == null || !space.IsInitUnit ())
			{
				return new App.Evaluation.DoAction (operand);
			}
			return new InitWrapper (new App.Evaluation.DoAction (new ConstantTerm (operand)));
		}

		public override string ToString ()
		{
			return "do! " + operand;
		}
	}
}
