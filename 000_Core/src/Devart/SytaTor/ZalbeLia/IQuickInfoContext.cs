namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>The syntax context of a quick info: what the tip shows, the name part under the caret, and whether the name may be a function.</summary>
    public interface IQuickInfoContext : ISyntaxContext
    {
        QuickInfoPromptType Type { get; }

        int ActiveNamePartIndex { get; }

        bool PossibleFunction { get; }
    }
}
