/*
 * Describes an unlink-n operation over four data units besides its own: a link chain, a block, n
 * and an entity. Prepend wires the node's own unit into the graph, adding block and entity as
 * children and linkChain, n and entity as inputs. Type masks come from the style options of
 * linkChain and n. ToDescriptor falls back to a default mask when they don't match, while
 * ToReference throws InvalidUnitException. Code comes from CodeEmitter, which builds generators
 * for the three input values and passes them to UnlinkNBuilder.BuildUnlinkN; Translate writes
 * script text, and GetStatements builds an UnlinkBlockCount. The emit methods add nothing.
 * NoOpUnlinkBlock is the node for the entity unit.
 */
using System;
using System.Linq;
using System.CodeDom;
using System.Diagnostics;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using ModelExpressions;
using App.Blocks;
using App.CodeGeneration;
using CacheHoldingMetrics;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

#nullable enable

namespace ComputeNodes
{
	public class UnlinkBlockN : ComputeNodeBase
	{
		/// <summary>
		/// Prepend must be called with exactly this unit, and ToString reads its priority.
		/// </summary>
		private readonly DataUnit unit;
		private readonly DataUnit linkChain;
		private readonly DataUnit block;
		private readonly DataUnit n;
		private readonly DataUnit entity;

		public UnlinkBlockN (DataUnit unit, DataUnit linkChain, DataUnit block, DataUnit n, DataUnit entity)
		{
			this.unit = unit;
			this.linkChain = linkChain;
			this.block = block;
			this.n = n;
			this.entity = entity;
		}

		public override CodeGenerator Append (DataUnit unit)
		{
			// Uses none of this node's fields; the work goes to a fresh ExpressionBuilder.
			return new App.Blocks.ExpressionBuilder().Append (unit);
		}

		public override CodeGenerator Prepend (DataUnit unit)
		{
			// The assert reports a mismatch through the trace listeners, and the graph is then
			// wired onto whichever unit was passed.
			Trace.Assert (unit == this.unit, "unit == value");
			// The entity ends up in both the children and the inputs of the unit.
			unit.GetChildren ().Add (this.block);
			unit.GetChildren ().Add (this.entity);
			unit.GetInputs ().Add (this.linkChain);
			unit.GetInputs ().Add (this.n);
			unit.GetInputs ().Add (this.entity);
			return this;
		}

		/// <summary>
		/// Follows the same tests as InferMask but returns CounterDefaults.DefaultMask wherever
		/// InferMask throws. For example, a cached link-chain mask with a Full qualifier and a
		/// sized n mask gives TaggedOptional, and an uncached link-chain mask gives DefaultMask.
		/// </summary>
		private TypeMask TryInferMask (TypeMask linkChainMask, TypeMask countMask)
		{
			if (TypeMask.IsCached (linkChainMask))
			{
				if (Qualifier.IsFull (linkChainMask.GetQualifier ()) || Qualifier.IsOptional (linkChainMask.GetQualifier ()))
				{
					if (TypeMask.IsSized (countMask))
					{
						return TypeMask.TaggedOptional;
					}
					return CounterDefaults.DefaultMask;
				}
			}
			return CounterDefaults.DefaultMask;
		}

		/// <summary>
		/// When the link-chain mask passes but the n mask is not sized, the error names n; every
		/// other mismatch names linkChain.
		/// </summary>
		private TypeMask InferMask (TypeMask linkChainMask, TypeMask countMask)
		{
			if (TypeMask.IsCached (linkChainMask))
			{
				if (Qualifier.IsFull (linkChainMask.GetQualifier ()) || Qualifier.IsOptional (linkChainMask.GetQualifier ()))
				{
					if (TypeMask.IsSized (countMask))
					{
						return TypeMask.TaggedOptional;
					}
					throw new InvalidUnitException (this.n, "Expected the third argument to be an integer expression");
				}
			}
			throw new InvalidUnitException (this.linkChain, "Expected the LinkChain entity");
		}

		public override Marker ToDescriptor ()
		{
			return new Marker (this.TryInferMask (this.linkChain.GetStyle ().Options (), this.n.GetStyle ().Options ()));
		}

		public override Marker ToReference ()
		{
			// Unlike ToDescriptor, this can throw InvalidUnitException when the input masks don't
			// fit.
			return new Marker (this.InferMask (this.linkChain.GetStyle ().Options (), this.n.GetStyle ().Options ()));
		}

		public override string Translate (string p)
		{
			// {0} is p, {1} the linkChain id, {2} the block id and {3} the n id, and doubled
			// braces come out as single braces. linkChain and n are bound in turn, while the block
			// lookup is wrapped in Delay so it is read only when used.
			const string format = "simulation.Bind({0}.get_Map().eval().get_Item({1}), function(c) {{\n" +
				"  return simulation.Bind({0}.get_Map().eval().get_Item({3}), function(n) {{\n" +
				"    var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({2}); }});\n" +
				"    return simulation.Return(TranslationOptionModule.UnlinkBlockN (c, x, n));\n" +
				"  }});\n" +
				"}})";
			return string.Format (format, p, this.linkChain.GetId (), this.block.GetId (), this.n.GetId ());
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes c)
		{
			return new CodeEmitter (this, c);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes c, CodeExpression[] args)
		{
			return new CodeEmitter (this, c, args);
		}

		/// <summary>
		/// This and the other four emit methods add no members or statements, so code for this node
		/// comes only through CreateExpression and GetStatements.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection ctor, SimulationCodeTypes context, CodeGenOptions member)
		{
		}

		public override void EmitStatements (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member, int index)
		{
		}

		public override void EmitInitialization (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
		{
		}

		public override void EmitFinalization (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
		{
		}

		public override string ToString ()
		{
			// Priority 0 gives fixed text; any other priority gives the unit's own description.
			if (this.unit.GetPriority () == 0)
			{
				return "unlink-block-n..";
			}
			return this.unit.Describe ();
		}

		public override Expression GetStatements ()
		{
			// Only linkChain, block and n are unwrapped and passed in; the entity and the node's
			// own unit are not.
			return new UnlinkBlockCount (CodeGenerator.Unwrap (this.linkChain.GetValue ()), CodeGenerator.Unwrap (this.block.GetValue ()), CodeGenerator.Unwrap (this.n.GetValue ()));
		}

		protected class CodeEmitter : ISubtractOperator, ICodeGenerator
		{
			private readonly ILogOperator linkChain;
			private readonly ISubtractOperator block;
			private readonly IRoundOperator n;

			public CodeEmitter (UnlinkBlockN parent, SimulationCodeTypes c)
			{
				// Each input value's generator must implement the interface it is cast to, or the
				// constructor throws InvalidCastException.
				this.linkChain = (ILogOperator)parent.linkChain.GetValue ().CreateExpression (c);
				this.block = (ISubtractOperator)parent.block.GetValue ().CreateExpression (c);
				this.n = (IRoundOperator)parent.n.GetValue ().CreateExpression (c);
			}

			public CodeEmitter (UnlinkBlockN parent, SimulationCodeTypes c, CodeExpression[] args)
			{
				// The same args array is passed to all three inputs.
				this.linkChain = (ILogOperator)parent.linkChain.GetValue ().CreateIndexedExpression (c, args);
				this.block = (ISubtractOperator)parent.block.GetValue ().CreateIndexedExpression (c, args);
				this.n = (IRoundOperator)parent.n.GetValue ().CreateIndexedExpression (c, args);
			}

			public virtual CodeExpression Render (SimulationCodeTypes context)
			{
				return UnlinkNBuilder.BuildUnlinkN (context, this.linkChain, this.block, this.n);
			}
		}

		/// <summary>
		/// Node for the unlink's entity unit: Prepend accepts only the owner's entity, both masks
		/// are Volatile, the script returns None, and Append and GetStatements throw.
		/// </summary>
		public class NoOpUnlinkBlock : UnsupportedComputeNode
		{
			private readonly UnlinkBlockN owner;

			public NoOpUnlinkBlock (UnlinkBlockN parent)
			{
				this.owner = parent;
			}

			public override CodeGenerator Append (DataUnit unit)
			{
				throw new InvalidOperationException ();
			}

			public override CodeGenerator Prepend (DataUnit unit)
			{
				// Reports a mismatch through the trace listeners when the unit is not the owner's
				// entity, and returns this node either way.
				Trace.Assert (unit == this.owner.entity, "unit == unlink.entity");
				return this;
			}

			public override Marker ToDescriptor ()
			{
				return new Marker (TypeMask.Volatile);
			}

			public override Marker ToReference ()
			{
				return new Marker (TypeMask.Volatile);
			}

			public override string Translate (string p)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMember (CodeTypeMemberCollection ctor, SimulationCodeTypes context, CodeGenOptions member)
			{
			}

			public override void EmitStatements (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
			{
			}

			public override void EmitStatementsAt (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member, int index)
			{
			}

			public override void EmitInitialization (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
			{
			}

			public override void EmitFinalization (CodeStatementCollection body, SimulationCodeTypes context, CodeGenOptions member)
			{
			}

			public override string ToString ()
			{
				// Fixed text that does not depend on the owner or its units.
				return "(... the unlink-n block entity unit ...)";
			}

			public override Expression GetStatements ()
			{
				throw new NotSupportedException ();
			}
		}
	}
}
