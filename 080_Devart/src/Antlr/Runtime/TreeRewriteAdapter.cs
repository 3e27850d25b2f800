/*
 * Binds a recognizer to a token stream and forwards text rewrites to the base class, tagging each
 * one with the stream's current lookahead token LT(1).
 */
namespace Antlr.Runtime
{
  internal class TreeRewriteAdapter : BaseRecognizer
  {
    protected internal ITokenStream Tree;

    public TreeRewriteAdapter(ITokenStream input) => this.SetTree(input);

    public virtual void RewriteText(string text, int index) => base.RewriteText(text, index, (object) this.Tree.LT(1));

    public virtual void RewriteTokenText(string text, int index) => base.RewriteTokenText(text, index, (object) this.Tree.LT(1));

    public override IIntStream GetRecognizer() => this.Tree;

    public virtual ITokenStream GetTree() => this.Tree;

    public virtual void SetTree(ITokenStream input)
    {
      // Tree is null while Reset runs and is set only after it.
      this.Tree = null;
      this.Reset();
      this.Tree = input;
    }
  }
}
