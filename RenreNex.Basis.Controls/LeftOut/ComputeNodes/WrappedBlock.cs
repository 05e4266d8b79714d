/*
 * Wraps a block expression, and an optional data unit, as a compute node that can be rendered as
 * source code and as script text. Append and Prepend never change this node; each returns a new
 * node bound to the given unit, over the expression's Derivative or Gradient for that unit. The
 * emit methods pass the unit and the expression straight to ExpressionGenerator. CreateExpression
 * and CreateIndexedExpression return an emitter that renders a reference to the unit's variable.
 * When that emitter is given more arguments, it places any arguments it already holds first and
 * hands the combined list to a nested emitter.
 */
using System;
using System.CodeDom;

using Core;
using ModelGraph;
using Model;
using CodeDomAdapters;
using CacheMetricExpressions;
using ModelExpressions;
using App.CodeGeneration;
using App.Expressions;
using App.Facility;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

#nullable enable

namespace ComputeNodes
{
	public class WrappedBlock : ComputeNodeBase
	{
		/// <summary>
		/// Null for nodes built with the public constructor, and it is passed to
		/// ExpressionGenerator as it is; Append and Prepend set it through the protected
		/// constructor.
		/// </summary>
		private readonly DataUnit? unit;
		private readonly BlockExpression expression;

		protected WrappedBlock (DataUnit? unit, BlockExpression expression)
		{
			this.unit = unit;
			this.expression = expression;
		}

		public WrappedBlock (BlockExpression expression) : this (null, expression)
		{
		}

		/// <summary>
		/// The result of Derivative is cast to BlockExpression, so any other Expression type
		/// returned here throws InvalidCastException.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			return new WrappedBlock (unit, (BlockExpression)this.expression.Derivative (unit));
		}

		/// <summary>
		/// Same as Append, but over Gradient; the cast carries the same requirement.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new WrappedBlock (unit, (BlockExpression)this.expression.Gradient (unit));
		}

		public override Marker ToDescriptor ()
		{
			return this.expression.Simplify ();
		}

		public override Marker ToReference ()
		{
			return this.expression.Normalize ();
		}

		public override string Translate (string p)
		{
			// The cast makes the call go through the Describe of the Expression type, with p
			// passed unchanged.
			return ((Expression)this.expression).Describe (p);
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes c)
		{
			return new WrappedBlockEmitter (this, c);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes c, CodeExpression[] args)
		{
			return new WrappedBlockEmitter (this, c, args);
		}

		public override void EmitMember (CodeTypeMemberCollection ctor, SimulationCodeTypes context, CodeGenOptions member)
		{
			// Only the unit is passed, since the expression is not needed to declare the field.
			ExpressionGenerator.AddVariableField (ctor, context, member, this.unit);
		}

		public override void EmitStatements (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
		{
			ExpressionGenerator.AddVariableStatements (body, context, member, this.unit, this.expression);
		}

		public override void EmitStatementsAt (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member, int index)
		{
			ExpressionGenerator.AddVariableStatementsFrom (body, context, member, index, this.unit, this.expression);
		}

		public override void EmitInitialization (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
		{
			ExpressionGenerator.AddInitialStatements (body, context, member, this.unit, this.expression);
		}

		public override void EmitFinalization (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
		{
			ExpressionGenerator.AddInitializerStatements (body, context, member, this.unit, this.expression);
		}

		public override Expression GetStatements ()
		{
			// A node with no unit, or with a unit that is not an init unit, yields
			// expression.One(); only an init unit gets the expression set to output Value1 and
			// wrapped in InitWrapper.
			if (this.unit == null || !this.unit.IsInitUnit ())
			{
				return this.expression.One ();
			}
			return new InitWrapper (this.expression.WithOutput (OutputChoice.Value1));
		}

		public override string ToString ()
		{
			return this.expression.ToString ();
		}

		protected class WrappedBlockEmitter : IMinOperator, ICodeGenerator, IIndexBinder
		{
			private readonly WrappedBlock owner;
			/// <summary>
			/// Null when the emitter was built by CreateExpression; holds the arguments given to
			/// CreateIndexedExpression.
			/// </summary>
			private readonly CodeExpression[]? boundArgs;

			public WrappedBlockEmitter (WrappedBlock owner, SimulationCodeTypes types)
				: this (owner, types, null)
			{
			}

			public WrappedBlockEmitter (WrappedBlock owner, SimulationCodeTypes types, CodeExpression[]? args)
			{
				this.owner = owner;
				this.boundArgs = args;
			}

			public CodeExpression Render (SimulationCodeTypes context)
			{
				// Uses neither context nor boundArgs; the output depends only on the owner's unit.
				return ExpressionGenerator.VariableReference (this.owner.unit);
			}

			public ICodeGenerator BindArguments (SimulationCodeTypes context, CodeExpression[] args)
			{
				return new ArgumentsEmitter (this.owner, context, this.CombineArguments (args));
			}

			private CodeExpression[] CombineArguments (CodeExpression[] args)
			{
				// With no bound arguments, the caller's array is returned as it is, not copied.
				if (this.boundArgs == null)
				{
					return args;
				}
				// Bound arguments come first: bound [a, b] plus args [c] gives [a, b, c], with
				// length 2 + 1 = 3.
				CodeExpression[] array = new CodeExpression[this.boundArgs.Length + args.Length];
				Array.Copy (this.boundArgs, 0, array, 0, this.boundArgs.Length);
				Array.Copy (args, 0, array, this.boundArgs.Length, args.Length);
				return array;
			}

			private class ArgumentsEmitter : IRoundOperator, ICodeGenerator
			{
				private readonly WrappedBlock owner;
				private readonly CodeExpression[] args;

				public ArgumentsEmitter (WrappedBlock parent, SimulationCodeTypes types, CodeExpression[] args)
				{
					this.owner = parent;
					this.args = args;
				}

				/// <summary>
				/// The three render methods differ only in the generator they call (general, int or
				/// bool), and each gets the combined arguments and the owner's unit.
				/// </summary>
				public CodeExpression Render5 (SimulationCodeTypes context)
				{
					return ExpressionGenerator.GenerateExpression (context, this.args, this.owner.unit);
				}

				public CodeExpression RenderNegated (SimulationCodeTypes context)
				{
					return ExpressionGenerator.GenerateIntExpression (context, this.args, this.owner.unit);
				}

				public CodeExpression RenderAlt (SimulationCodeTypes context)
				{
					return ExpressionGenerator.GenerateBoolExpression (context, this.args, this.owner.unit);
				}
			}
		}
	}
}
