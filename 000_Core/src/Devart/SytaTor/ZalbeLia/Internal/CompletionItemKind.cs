namespace Devart.SytaTor.ZalbeLia.Internal
{
    public enum CompletionItemKind
    {
        Declaration,
        InteractiveDeclaration,
        JoinSuggestion,
        Keyword
    }
}
