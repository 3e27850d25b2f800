namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>The syntax context of a member list: the word after the caret, and whether an item may be committed by typing.</summary>
    public interface IMemberListContext : ISyntaxContext
    {
        string NextWord { get; }

        bool IsStartQuoteTyped { get; }

        bool CanAutoCommit { get; }
    }
}
