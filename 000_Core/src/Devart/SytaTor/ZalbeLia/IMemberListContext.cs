namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>The syntax context of a member list: the word after the caret, and whether an item may be committed by typing.</summary>
    public interface IMemberListContext : ISyntaxContext
    {
        string NextWord { get; }

        bool IsStartQuoteTyped { get; }

        /// <summary>Whether the name's closing quote, the same as its opening one, is typed.</summary>
        bool IsEndQuoteTyped { get; }

        QuoteKind StartQuote { get; }

        QuoteKind EndQuote { get; }

        bool CanAutoCommit { get; }
    }
}
