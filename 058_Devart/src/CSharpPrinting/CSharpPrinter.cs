/*
 * Turns an NRefactory syntax node into C# source text using Allman formatting, adding parentheses
 * for readability. Print always works on a clone, while PrintFormatted with inPlace true edits the
 * caller's node.
 */
using System.IO;
using ICSharpCode.NRefactory.CSharp;
using System.Runtime.CompilerServices;

namespace CSharpPrinting
{
    static class CSharpPrinter
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string Print(AstNode node)
		{
			return PrintFormatted(node, false);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string PrintFormatted(AstNode node, bool inPlace)
		{
			using (StringWriter writer = new StringWriter())
			{
				CSharpFormattingOptions options = FormattingOptionsFactory.CreateAllman();
				CSharpOutputVisitor visitor = new CSharpOutputVisitor(writer, options);
				if (!inPlace)
				{
					// Cloning keeps the parentheses inserted below out of the caller's tree.
					node = node.Clone();
				}
				
				node.AcceptVisitor(new InsertParenthesesVisitor() { InsertParenthesesForReadability = true });
				node.AcceptVisitor(visitor);
				return writer.ToString();
			}
		}
    }
}
