/*
 * Extends the base visitor so that nodes whose j() is null are skipped, one node is resolved from
 * the context instead, and some nodes have their p() children visited.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class SyntaxTreeWalker : SyntaxVisitorBase
	{
		public SyntaxTreeWalker(bool flag, SymbolContext context) : base(flag, context)
		{
		}

		protected override bool IsSkipped(SyntaxNode node)
		{
			return base.IsSkipped(node) || node.j() == null;
		}

		protected override SyntaxNode ResolveNode(SymbolContext context, SyntaxNode node)
		{
			// The comparison is by reference, so only that exact instance is replaced.
			if ((object)node == this.p().c())
			{
				return context.c();
			}
			return base.ResolveNode(context, node);
		}

		protected override void Visit(DuplicateHandling handling, SyntaxNode node, string name, VisitState state)
		{
			base.Visit(handling, node, name, state);
			if ((node.l() & NodeFlags.f) != 0)
			{
				this.c(handling, node, name, state);
			}
			if (node.i() == 8 && node.s())
			{
				foreach (SyntaxNode child in node.p())
				{
					// Children get the same handling, name and state.
					this.Visit(handling, child, name, state);
				}
			}
		}
	}
}
