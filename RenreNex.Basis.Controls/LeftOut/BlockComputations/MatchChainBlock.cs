/*
 * Wraps a target operand in a match-chain computation block. ResolveTargetEntity and
 * ResolveSourceEntity reduce the target's types to the match-chain shape, and BuildBindScript
 * produces a bind script around the target's text. ResolveBlock picks a replacement operand based
 * on the parent context. A parent is only present on copies made by GenerateChained; the public
 * constructor leaves it null.
 */
namespace BlockComputations
{
  using System.CodeDom;

  using App.Queueing;
  using Blocks;
  using Translation;

  public class MatchChainBlock :
    ComputationBase
  {
    /// <summary>
    /// Null for blocks built with the public constructor, which makes ResolveBlock always return a
    /// DefaultBlock for them.
    /// </summary>
    private readonly EvalContext __parent;

    private readonly Operand __target;

    protected MatchChainBlock(EvalContext parent, Operand target)
    {
      this.__parent = parent;
      this.__target = target;
    }
        
    public MatchChainBlock(Operand target)
    {
      this.__parent = null;
      this.__target = target;
    }
        
    public override ExpressionNode Generate(EvalContext parent)
    {
      // None of this block's fields are passed on; the result depends only on the new builder and
      // the given parent.
      ForwardBuilder builder = new ForwardBuilder();
      return builder.Generate(parent);
    }
        
    public override ExpressionNode GenerateChained(EvalContext parent)
    {
      // The copy stores the parent and a target already translated against it, so its ResolveBlock
      // can consult that parent.
      MatchChainBlock block = new MatchChainBlock(parent, this.__target.TranslateDirect(parent));
      return block;
    }
        
    /// <summary>
    /// Lenient form used for the target type: a shape that is not a match chain becomes
    /// ComputationNothing.Shape instead of failing.
    /// </summary>
    private ActionShape VisitMatchChain(ActionShape shape)
    {
      if (ActionShape.IsMatchChain(shape))
      {
        return ActionShape.MatchChain;
      }
      else
      {
        return ComputationNothing.Shape;
      }
    }
        
    /// <summary>
    /// Strict form used for the source type: any other shape raises a CompilationError tied to the
    /// target.
    /// </summary>
    private ActionShape __Visit(ActionShape shape)
    {
      if (ActionShape.IsMatchChain(shape))
      {
        return ActionShape.MatchChain;
      }
      else
      {
        throw new CompilationError(this.__target, "Expected the match chain entity");
      }
    }
        
    public override TypeRef ResolveTargetEntity()
    {
      return new TypeRef(this.VisitMatchChain(this.__target.TargetType().Shape()));
    }
        
    public override TypeRef ResolveSourceEntity()
    {
      return new TypeRef(this.__Visit(this.__target.SourceType().Shape()));
    }
        
    public override string BuildBindScript(string exp)
    {
      // Doubled braces survive string.Format as literal braces, and {0} takes the target's text
      // for exp.
      return string.Format(
        "simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.MatchChainBlock(r));\n}})",
        this.__target.ToString(exp));
    }
        
    public override ValueExpression CreateExpression()
    {
      return new MatchChainBlock.WrappedExpression(this);
    }
        
    public override ValueExpression CreateExpression(System.CodeDom.CodeExpression[] args)
    {
      return new MatchChainBlock.WrappedExpression(this, args);
    }
        
    public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions srcIdent)
    {
      // there is nothing to emit
    }
        
    public override void EmitStatements(CodeStatementCollection statements, GenOptions srcIdent)
    {
      // there is nothing to emit
    }
        
    public override void EmitStatementsAt(CodeStatementCollection statements, GenOptions srcIdent, int num)
    {
      // there is nothing to emit
    }
        
    public override void EmitDeclarations(CodeStatementCollection statements, GenOptions srcIdent)
    {
      // there is nothing to emit
    }
        
    public override void EmitPostStatements(CodeStatementCollection statements, GenOptions srcIdent)
    {
      // there is nothing to emit
    }
        
    public override Operand ResolveBlock()
    {
      // The null check comes first, so HasResultVisitor is never called on a missing parent.
      if (this.__parent == null || !this.__parent.HasResultVisitor())
      {
        return new DefaultBlock(this.__target);
      }
      else
      {
        return new IdentityBlock();
      }
    }
        
    public override string ToString()
    {
      // With a null target this yields "Block.matchChain()".
      return "Block.matchChain(" + this.__target?.ToString() + ")";
    }
        
    /// <summary>
    /// Both constructors build the target's expression, with or without the args, and
    /// ToCodeExpression passes it to CodeExpressionFactory.
    /// </summary>
    protected class WrappedExpression :
      CountExpressionBase,
      ValueExpression
    {
      public WrappedExpression(MatchChainBlock visitor)
      {
        this.__expression = visitor.__target.CreateExpression();
      }
            
      public WrappedExpression(MatchChainBlock visitor, System.CodeDom.CodeExpression[] args)
      {
        this.__expression = visitor.__target.CreateExpression(args);
      }
            
      public virtual System.CodeDom.CodeExpression ToCodeExpression()
      {
        return CodeExpressionFactory.Create(this.__expression);
      }
    }
  }
}
