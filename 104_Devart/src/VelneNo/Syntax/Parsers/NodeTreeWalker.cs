/*
 * Customizes the base visitor: childless nodes are terminal, this walker's root maps to the
 * supplied context's root, and visits also descend into nested nodes and alternative items.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class NodeTreeWalker : SyntaxVisitorBase
	{
		public NodeTreeWalker(bool enabled, ParseContext context) : base(enabled, context)
		{
		}

		protected override bool IsTerminal(SyntaxNode node)
		{
			if (!base.IsTerminal(node))
			{
				// Only a null child list counts here.
				return node.GetChildren() == null;
			}
			return true;
		}

		protected override SyntaxNode ResolveSubstitute(ParseContext context, SyntaxNode node)
		{
			// Reference check: only the root object itself is swapped.
			if (ReferenceEquals(node, GetContext().GetRoot()))
			{
				return context.GetRoot();
			}
			return base.ResolveSubstitute(context, node);
		}

		protected override void VisitNode(Emitter emitter, SyntaxNode node, string text, Annotation annotation)
		{
			base.VisitNode(emitter, node, text, annotation);
			if ((node.GetFlags() & NodeFlags.Nested) != 0)
			{
				VisitNested(emitter, node, text, annotation);
			}
			if (node.GetKind() == 8 && node.HasAlternatives())
			{
				foreach (SyntaxNode item in node.GetItems())
				{
					// Calls this override, so items get the same extra handling.
					VisitNode(emitter, item, text, annotation);
				}
			}
		}
	}
}
