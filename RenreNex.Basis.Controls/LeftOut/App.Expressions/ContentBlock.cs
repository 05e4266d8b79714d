using System.CodeDom;
using System.Diagnostics;
using CodeGeneration;
using Expressions;
using Helpers;
using Model;
using Operands;
using Statistics;
using Values;

namespace App.Expressions
{
	/// <summary>
	/// This expression returns the storage content within the transaction computation.
	/// </summary>
	public class ContentBlock : ComputedExpression
	{
		/// <summary>
		/// Get the storage entity.
		/// </summary>
		private Operand StorageEntity { get; }
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="storageEntity">The storage entity.</param>
		public ContentBlock (Operand storageEntity)
		{			
			this.StorageEntity = storageEntity;
		}

		/// <summary>
		/// Compile the expression.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The compiled operand.</returns>
		public override Operand Compile (EvalContext context)
		{
			// Precondition: the space is a transact space, as in the first branch of
			// ContentSelector. Trace.Assert reports the quoted text when it is not.
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// Outside the nested computation the content is given by its initial value, taken here
			// as the storage capacity. So this compiles the capacity expression and does not keep
			// a ContentBlock.
			return new CapacityBlock (this.StorageEntity).Compile (context);
		}

		/// <summary>
		/// Compile the expression within the transaction computation.
		/// </summary>
		/// <param name="context">The computation context.</param>
		/// <returns>The compiled operand.</returns>
		public override Operand CompileNested (EvalContext context)
		{
			Trace.Assert (context.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");

			// Only the nested path keeps a ContentBlock, and its value expression reads the
			// content of the live storage.
			return new ContentBlock (this.StorageEntity.CompileNested (context));
		}

		/// <summary>
		/// Return the output type.
		/// </summary>
		/// <returns>The output type.</returns>
		public override TypeRef OutputType ()
		{
			// Content is typed Int, like capacity. A non-storage entity yields Unknown.
			if (ActionShape.IsStorage (this.StorageEntity.OutputType ().Shape ()))
				return new TypeRef (ActionShape.Int);
			else
				return TypeRef.Unknown;
		}

		/// <summary>
		/// Return the input type.
		/// </summary>
		/// <returns>The input type.</returns>
		public override TypeRef InputType ()
		{
			// A non-storage entity stops compilation here, with the error tied to the entity
			// operand.
			if (ActionShape.IsStorage (this.StorageEntity.InputType ().Shape ()))
				return new TypeRef (ActionShape.Int);
			else
				throw new CompilationError (this.StorageEntity, "Expected the storage entity");
		}

		/// <summary>
		/// Return the script that binds the result.
		/// </summary>
		/// <param name="simulationName">The simulation name.</param>
		/// <returns>The script.</returns>
		public override string ToScript (string simulationName)
		{
			// The script has the same shape as the capacity script but calls
			// StorageContentBlockExpression. Braces are doubled because of string.Format.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageContentBlockExpression (r));\n}})", this.StorageEntity.BindScript (simulationName));
		}

		/// <summary>
		/// Create a value expression.
		/// </summary>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstance ()
		{
			return new ContentExpression (this);
		}

		/// <summary>
		/// Create a value expression with the specified arguments.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value expression.</returns>
		public override ValueExpression CreateInstanceWith (CodeExpression[] arguments)
		{
			return new ContentExpression (this, arguments);
		}
		
		/// <summary>
		/// Return a string representation of this instance.
		/// </summary>
		/// <returns>A string representation of this instance.</returns>
		public override string ToString ()
		{
			return "Storage.content(" + this.StorageEntity + ")";
		}

		/// <summary>
		/// The value expression of the storage content.
		/// </summary>
		protected class ContentExpression : ArgumentExpression, ValueExpression
		{
			public ContentExpression (ContentBlock block)
			{
				// If the entity's instance is not an IBlockStart, this cast throws
				// InvalidCastException.
				this.Source = (IBlockStart) block.StorageEntity.CreateInstance ();
			}

			public ContentExpression (ContentBlock block, CodeExpression[] arguments)
			{
				this.Source = (IBlockStart) block.StorageEntity.CreateInstanceWith (arguments);
			}

			public virtual CodeExpression GetStatementForm ()
			{
				return Moments.ToStatement (this.GetValueExpression ());
			}

			public virtual CodeExpression GetValueExpression ()
			{
				// The content is read through ContentHelpers from the block start, whereas
				// capacity is read by a call on the block start itself.
				return ContentHelpers.GetContent (this.Source);
			}

			public virtual CodeExpression GetExpressionForm ()
			{
				return Moments.ToExpression (this.GetValueExpression ());
			}
		}
	}
}
