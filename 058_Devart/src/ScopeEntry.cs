/*
 * Groups a name, a Cecil type reference, a syntax node and a flag.
 */
using Mono.Cecil;
using ICSharpCode.NRefactory.CSharp;

internal sealed class ScopeEntry
{
    internal string Name;
    internal TypeReference Type;
    internal AstNode Node;
    internal bool Marked;
}
