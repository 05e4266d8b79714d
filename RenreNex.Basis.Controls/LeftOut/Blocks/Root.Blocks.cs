using System;
using Modules;
using Translation.Expressions;

namespace Blocks
{
	/// <summary>
	/// Represents the block that gathers the values of the specified input.
	/// </summary>
	public class GatherBlock : Block
	{
		/// <summary>
		/// Creates an instance of the gather block by the specified input parameter.
		/// </summary>
		/// <param name="input">The input parameter.</param>
		public GatherBlock(Expression input) : base()
		{
			this.inputValue = input;
		}
		
		/// <summary>
		/// Translates the block in the forward direction as the identity block.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			// Forward translation ignores the gathered input and behaves exactly as a fresh
			// identity block, so it also advances the identity counter.
			return new IdentityBlock().Forward(curr);
		}
		
		/// <summary>
		/// Translates the block in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			Environment mb = curr.GetEnvironment();
			// The counter is static and shared by all gather blocks, so each backward translation
			// gets a distinct name such as "(gather-block-1)", then "(gather-block-2)"; it is not
			// thread-safe.
			string blockName = "(gather-block-" + defchunkNumber++ + ")";
			CodeContext blockDef;
			blockDef = new BlockBuilder(mb, blockName).GetFactory().Define("(value)");
			// The definition is bound into the current context before its body is appended, so the
			// context holds the same object that receives the call.
			curr.GetBindings().Add(blockDef);
			blockDef.Append((CodeVisitor)new GatherCall(inputValue));
			return new Handle(blockDef);
		}
		
		public override string ToString()
		{
			return "Block.gather(" + inputValue + ")";
		}
		
		readonly Expression inputValue;
		private static long defchunkNumber = 1;
	}
	
	/// <summary>
	/// The abstract generator block.
	/// </summary>
	public abstract class GeneratorBlock : Block
	{
		/// <summary>
		/// Creates the generator block.
		/// </summary>
		protected GeneratorBlock() : base()
		{
		}
		
		/// <summary>
		/// Translates the block in the forward direction.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			// Generator blocks can only be translated inside a generator source; any other
			// environment throws InvalidOperationException.
			ExpressionSource source = curr.GetEnvironment() as GeneratorSource;
			if (source != null) {
				BlockFactory mb = source.GetFactory();
				string blockName = "(generator-block-" + defchunkNumber++ + ")";
				CodeContext blockDef;
				blockDef = mb.Define(blockName);
				curr.GetBindings().Add(blockDef);
				// Forward assigns the generator call to the lifted definition, while the backward
				// path below defers the raw generator instead.
				blockDef.Append((CodeVisitor)new Assignment(blockDef.Lift(), (CodeVisitor)new ExpressionCall(GetGenerator())));
				return new Handle(blockDef);
			} else {
				throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Translates the block in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			ExpressionSource source = curr.GetEnvironment() as GeneratorSource;
			if (source != null) {
				BlockFactory mb = source.GetFactory();
				string blockName = "(generator-block-" + defchunkNumber++ + ")";
				CodeContext blockDef;
				blockDef = mb.Define(blockName);
				curr.GetBindings().Add(blockDef);
				// The deferred marker must be appended before the generator so the body is treated
				// as deferred.
				blockDef.Append(CodeMarker.Deferred);
				blockDef.Append(GetGenerator());
				return new Handle(blockDef);
			} else {
				throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// One counter is shared by every subclass of the generator block, so names stay unique
		/// across all generator kinds.
		/// </summary>
		private static long defchunkNumber = 1;
		static GeneratorBlock()
		{
			defchunkNumber = 1;
		}
	}
	
	/// <summary>
	/// The abstract block that wraps another expression.
	/// </summary>
	public abstract class WrapperBlock : Block
	{
		/// <summary>
		/// Creates the wrapper block.
		/// </summary>
		protected WrapperBlock() : base()
		{
		}
		
		/// <summary>
		/// Translates the block in the forward direction.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			// Both directions delegate entirely to the wrapped expression; the wrapper adds no
			// definition of its own.
			return BlockDispatch.Forward(curr, GetWrapped());
		}
		
		/// <summary>
		/// Translates the block in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			return BlockDispatch.Backward(curr, GetWrapped());
		}
	}
	
	/// <summary>
	/// The abstract chained block.
	/// </summary>
	public abstract class ChainedBlock : Block
	{
		/// <summary>
		/// Creates the chained block.
		/// </summary>
		protected ChainedBlock() : base()
		{
			this.inputParam = null;
		}
		
		/// <summary>
		/// Creates the chained block.
		/// </summary>
		protected ChainedBlock(Expression inputParam) : base()
		{
			this.inputParam = inputParam;
		}
		
		/// <summary>
		/// Translates the block in the forward direction.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			// The chained input parameter is not used here; only the function from the subclass
			// drives translation.
			return OperationFactory.Create(curr, new ExpressionCall(GetFunction()));
		}
		
		/// <summary>
		/// Translates the block in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			return ApplyHelper.Apply(curr, GetFunction());
		}
		
		protected readonly Expression inputParam;
	}
	
	/// <summary>
	/// Represents the identity block.
	/// </summary>
	public class IdentityBlock : Block
	{
		/// <summary>
		/// Creates the identity block.
		/// </summary>
		public IdentityBlock() : base()
		{
		}
		
		/// <summary>
		/// Translates the block in the forward direction.
		/// </summary>
		public override Expression Forward(CodeContext curr)
		{
			Environment mb = curr.GetEnvironment();
			string blockName = "(identity-block-" + defchunkNumber++ + ")";
			CodeContext blockDef;
			// Built with a component builder, unlike the gather block's block builder, and always
			// defines a single "(value)" slot.
			blockDef = new ComponentBuilder(mb, blockName).GetFactory().Define("(value)");
			curr.GetBindings().Add(blockDef);
			blockDef.Append((CodeVisitor)new Assignment(blockDef.Lift(), (CodeVisitor)new IdentityCall()));
			return new Handle(blockDef);
		}
		
		/// <summary>
		/// Translates the block in the backward direction.
		/// </summary>
		public override Expression Backward(CodeContext curr)
		{
			Environment mb = curr.GetEnvironment();
			string blockName = "(identity-block-" + defchunkNumber++ + ")";
			CodeContext blockDef;
			blockDef = new ComponentBuilder(mb, blockName).GetFactory().Define("(value)");
			curr.GetBindings().Add(blockDef);
			// As in the generator block, the deferred marker precedes the call in the backward
			// direction.
			blockDef.Append(CodeMarker.Deferred);
			blockDef.Append((CodeVisitor)new IdentityCall());
			return new Handle(blockDef);
		}
		
		public override string ToString()
		{
			return "Block.identity";
		}
		
		private static long defchunkNumber = 1;
		static IdentityBlock()
		{
			defchunkNumber = 1;
		}
	}
}
