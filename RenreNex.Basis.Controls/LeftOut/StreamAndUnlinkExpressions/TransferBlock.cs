/*
 * Models a step that moves a transact from a source unit to a target unit. An instance holds three
 * contexts: the one it belongs to, the source and the target. GenerateChained must be called with
 * that first context; it records the source and target as dependencies and the target also as a
 * dependent, then returns the same instance. Unchained generation falls back to a terminate block,
 * and the emit hooks add no code. The nested entity type stands for the target unit, supports only
 * rebinding to that target, and throws on direct resolution and on output-entity queries.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

namespace StreamAndUnlinkExpressions
{
	/// <summary>
	/// This extension is used to transfer a transact to another unit.
	/// </summary>
	public partial class TransferBlock : Translation.ComputationBase
	{
		/// <summary>
		/// Unit the transact is moved to. Rebind on the nested entity checks against it.
		/// </summary>
		private global::ExpressionSemantics.EvalContext targetUnit;
		/// <summary>
		/// Unit the transact comes from. It supplies the script lookup name, the block parameter
		/// and the builder.
		/// </summary>
		private global::ExpressionSemantics.EvalContext sourceUnit;
		/// <summary>
		/// Context this block was created in. GenerateChained and ToString rely on it.
		/// </summary>
		private global::ExpressionSemantics.EvalContext unit;
		/// <summary>
		/// Creates a transfer.
		/// </summary>
		public TransferBlock (ExpressionSemantics.EvalContext unit, ExpressionSemantics.EvalContext sourceUnit, ExpressionSemantics.EvalContext targetUnit)
		{
			this.unit = unit;
			this.sourceUnit = sourceUnit;
			this.targetUnit = targetUnit;
		}
		
		public override ExpressionTree.ExpressionNode Generate (ExpressionSemantics.EvalContext unit)
		{
			// Without chaining, the transfer behaves as a termination block generated in the given
			// context.
			return new TerminateBlock ().Generate (unit);
		}
		
		public override ExpressionTree.ExpressionNode GenerateChained (ExpressionSemantics.EvalContext unit)
		{
			// Compares object identity, so an equal but distinct context object still fails the
			// check.
			Trace.Assert (ReferenceEquals (unit, this.unit), "unit == value");

			// Order does not matter here: the source and target are registered as dependencies,
			// and the target is additionally registered as a dependent.
			unit.GetDependencies ().Using (sourceUnit);
			unit.GetDependencies ().Using (targetUnit);
			unit.GetDependents ().Using (targetUnit);
			
			// Returns this instance itself rather than a new bound copy, since the contexts were
			// fixed at construction.
			return this;
		}
		
		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// No operand check is made, so this never reports NotDefined and never throws.
			return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransferBlockEntityExtension);
		}
		
		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.BaseTransferBlockEntityExtension);
		}
		
		/// <summary>
		/// Write a code for the given directive name.
		/// </summary>
		public override string BuildBindScript (string directive)
		{
			// {0} is the directive and {1} is the source unit's name, inserted as is. For
			// directive "m" and name "src", the inner lookup reads
			// m.get_Map().eval().get_Item(src).
			return String.Format ("simulation.Delay(function() {{\n  var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({1}); }});\n  return simulation.Return(TranslationOptionModule.TransferBlock (x));\n}})", directive, sourceUnit.GetName ());
		}
		
		public override CodeExpressions.ValueExpression CreateExpression ()
		{
			// The builder delegates to the builder created by the source unit's parameter.
			return new TransferBlockBuilder (this);
		}
		
		public override CodeExpressions.ValueExpression CreateExpression (CodeExpression [] args)
		{
			return new TransferBlockBuilder (this, args);
		}
		
		/// <summary>
		/// Add some code that should be present at the level of the code outside of all members.
		/// </summary>
		public override void EmitTypeMembers (CodeTypeMemberCollection collection, ExpressionSemantics.GenOptions owner)
		{
		}
		
		/// <summary>
		/// This hook and the emit hooks after it are empty, so the transfer adds no members or
		/// statements to the generated code.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner, int experimentLevel)
		{
		}
		
		public override void EmitDeclarations (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
		}
		
		public override void EmitPostStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
		{
		}
		
		/// <summary>
		/// Return a source code that represents this object.
		/// </summary>
		public override string ToString ()
		{
			// An empty source text falls back to the fixed placeholder. Otherwise the unit's own
			// source is printed.
			if (unit.GetSourceLength () == 0) {
				return "transfer-block..";
			} else {
				return unit.GetSource ();
			}
		}
		
		public override ExpressionTree.Operand ResolveBlock ()
		{
			// The transfer block is built around the source unit's parameter, not the target.
			return new BlockExpressions.BlockTransfer (ExpressionTree.ExpressionNode.Of (sourceUnit.Parameter ()));
		}
		
		/// <summary>
		/// Owner is inherited and holds the source parameter's builder. The cast throws
		/// InvalidCastException if that builder is not a d.CountExpressionBase.
		/// </summary>
		protected class TransferBlockBuilder : d.CountExpressionBase, CodeExpressions.ValueExpression
		{
			public TransferBlockBuilder (TransferBlock ext)
			{
				// The builder is created without arguments in this constructor and with args in
				// the other.
				this.Owner = (d.CountExpressionBase)ext.sourceUnit.Parameter ().CreateBuilder ();
			}
			
			public TransferBlockBuilder (TransferBlock ext, CodeExpression [] args)
			{
				this.Owner = (d.CountExpressionBase)ext.sourceUnit.Parameter ().CreateBuilder (args);
			}
			
			public virtual CodeExpression GetCodeExpression ()
			{
				// Takes the inner builder's code expression and passes it through
				// d.CodeWrapper.Wrap.
				return d.CodeWrapper.Wrap (this.Owner.GetCodeExpression ());
			}
		}
		
		/// <summary>
		/// The entity unit of the transfer block.
		/// </summary>
		public partial class TransferBlockUnitEntity : InvokeBase
		{
			/// <summary>
			/// Back reference to the enclosing block. Rebind reads its targetUnit.
			/// </summary>
			private global::StreamAndUnlinkExpressions.TransferBlock transferBlock;
			public TransferBlockUnitEntity (TransferBlock ext)
			{
				this.transferBlock = ext;
			}
			
			public override ExpressionTree.ExpressionNode Resolve (ExpressionSemantics.EvalContext unit)
			{
				// Direct resolution always throws. Rebind is the method that returns this node.
				throw new InvalidOperationException ();
			}
			
			public override ExpressionTree.ExpressionNode Rebind (ExpressionSemantics.EvalContext unit)
			{
				// Rebinding is expected only in the block's target unit, checked by reference, and
				// the node is returned unchanged.
				Trace.Assert (ReferenceEquals (unit, transferBlock.targetUnit), "unit == transfer.entity");
				return this;
			}
			
			public override ExpressionSemantics.TypeRef GetDependency ()
			{
				// Both dependency methods report the same TransferBlockEntityUnit type.
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.TransferBlockEntityUnit);
			}
			
			public override ExpressionSemantics.TypeRef GetRequiredDependency ()
			{
				return new ExpressionSemantics.TypeRef (ExpressionSemantics.ActionShape.TransferBlockEntityUnit);
			}
			
			/// <summary>
			/// Return a code for the specified directive name.
			/// </summary>
			public override string ToExpression (string directive)
			{
				// Ignores the directive and always yields the script for a None value.
				return "simulation.Return(TranslationOptionModule.None())";
			}
			
			/// <summary>
			/// Add some code that should be present at the level of the code outside of all members.
			/// </summary>
			public override void AddMembers (CodeTypeMemberCollection collection, ExpressionSemantics.GenOptions owner)
			{
			}
			
			public override void AddStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
			{
			}

			public override void AddStatementsAt (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner, int experimentLevel)
			{
			}
			
			public override void AddInitialStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
			{
			}
			
			public override void AddFinalStatements (CodeStatementCollection collection, ExpressionSemantics.GenOptions owner)
			{
			}
			
			/// <summary>
			/// Return a source code that represents this object.
			/// </summary>
			public override string ToString ()
			{
				// A fixed description is returned, because the entity has no source text of its
				// own.
				return "(... the transfer block entity unit ...)";
			}
			
			public override ExpressionTree.Operand GetOutputEntity ()
			{
				// Asking this entity for an output entity always throws NotSupportedException.
				throw new NotSupportedException ();
			}
		}
	}
}
