/*
 * Represents Block.unlink of a link chain, with its transacts transferred to a target block.
 * Derivative gives the identity block's result. Gradient builds a small tree of nodes under one
 * numbered name, wires four named units into an UnlinkBlock, and returns a reference to its value
 * unit.
 */
namespace App.Evaluation
{
	/// <summary>
	/// The block that unlinks the transacts of a link chain and transfers them to the specified
	/// block: <c>Block.unlink</c>.
	/// </summary>
	public class BlockUnlink : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly CodeDomAdapters.Expression chain;
		private readonly CodeDomAdapters.Expression target;

		public BlockUnlink(CodeDomAdapters.Expression chain, CodeDomAdapters.Expression target)
		{
			this.chain = chain;
			this.target = target;
		}

		public override CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
		{
			global::ModelGraph.ChangeArgs context = unit.GetContext();
			// One id is taken per call and shared by every node name below, so the first call
			// names the body "(unlink-block-1)" and nests its children under that path.
			long id = counter++;
			CodeDomAdapters.ChangeNotice bodyActivity = new Models.TimerNode(context, "(unlink-block-" + id.ToString() + ")");
			// The delay node sits under the body, and the transact and calc-transact nodes sit
			// under the delay; each name extends its parent's FullPath.
			CodeDomAdapters.ChangeNotice subactivity = new Models.ResultNode(unit.GetContext(), bodyActivity.FullPath() + ".(delay)");
			CodeDomAdapters.ChangeNotice delayActivity = new App.Expressions.TransactScope(subactivity, subactivity.FullPath() + ".(transact)");
			Models.ExprNode eventActivity = new Models.ExprNode(subactivity, subactivity.FullPath() + ".(calc-transact)");
			global::ModelGraph.DataUnit valueArg = bodyActivity.Value().Lookup("(value)");
			global::ModelGraph.DataUnit chainArg = delayActivity.Value().Lookup("(link-chain)");
			global::ModelGraph.DataUnit blockArg = eventActivity.Value().Lookup("(block)");
			global::ModelGraph.DataUnit entityArg = bodyActivity.Value().Lookup("(entity)");
			// Only the value unit joins the caller's inputs; the UnlinkBlock receives the chain,
			// block and entity units through its constructor.
			unit.GetInputs().Add(valueArg);
			ComputeNodes.UnlinkBlock inputValue = new ComputeNodes.UnlinkBlock(valueArg, chainArg, blockArg, entityArg);
			chainArg.SetValue((CodeDomAdapters.CodeGenerator)chain);
			blockArg.SetValue((CodeDomAdapters.CodeGenerator)new global::Expressions.BlockInvoker(target));
			entityArg.SetValue(new ComputeNodes.UnlinkBlock.UnitUnlinkBlock(inputValue));
			valueArg.SetValue(inputValue);
			return new global::Expressions.MapReference(valueArg);
		}

		public override string ToString()
		{
			return "Block.unlink(" + chain?.ToString() + ", transfer(" + target?.ToString() + "))";
		}
	}
}
