/*
 * Adapts CompletionResolver: a node also counts as partial when a92() returns null, and the root
 * from ff().bbr() maps to the other file's root.
 */
using VelneNo.Common;

namespace VelneNo.Syntax.Parsers
{
	internal class NodeScanner: CompletionResolver
	{
		public NodeScanner(bool flag,SourceFile file): base(flag,file)		{
		}
		protected override bool			IsPartial(SyntaxNode2 node)
		{
			if(!base.IsPartial(node))
				return node.a92() == null;
			return true;
		}
		protected override SyntaxNode2			FindPartialCounterpart(SourceFile file,SyntaxNode2 node)
		{
			if(ff().bbr() == node)
				return file.bbr();
			return base.FindPartialCounterpart(file,node);
		}
		protected override void			AddScopedMembers(CompletionSink sink,SyntaxNode2 node,string name,LookupFlags flags)
		{
			base.AddScopedMembers(sink,node,name,flags);
			// Public2 nodes are also added as symbol entries, and the children of a Call node are
			// searched recursively.
			if((node.bar() & NodeFlags.Public2) != 0)
				this.AddSymbolEntry(sink,node,name,flags);
			if(node.bad() == (short)LogicalNodeType.Call && node.bao())
			{
				foreach(SyntaxNode2 child in node.bal())
					AddScopedMembers(sink,child,name,flags);
			}
		}
	}
}
