/*
 * Renders a syntax node as C# text in Allman brace style, after a visitor adds parentheses for
 * readability. Print works on a clone, so the caller's tree stays unchanged; PrintNode with
 * inPlace set to true adds the parentheses to the given node itself.
 */
using ICSharpCode.NRefactory.CSharp;
using System.IO;
using System.Runtime.CompilerServices;

namespace CodeRendering
{
	internal static class AstPrinter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string Print(this AstNode node)
		{
			return node.PrintNode(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string PrintNode(this AstNode node, bool inPlace)
		{
			using (var writer = new StringWriter())
			{
				var options = FormattingOptionsFactory.CreateAllman();
				var outputVisitor = new CSharpOutputVisitor(writer, options);
				if (!inPlace)
				{
					node = node.Clone();
				}
				var parenthesesVisitor = new InsertParenthesesVisitor();
				parenthesesVisitor.InsertParenthesesForReadability = true;
				node.AcceptVisitor(parenthesesVisitor);
				node.AcceptVisitor(outputVisitor);
				return writer.ToString();
			}
		}
	}
}
