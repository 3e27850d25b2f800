/*
 * Immutable result of a column picker generation: the generated text, an offset into it, and
 * whether owner names were appended.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
    public class ColumnPickerResult
    {
        public ColumnPickerResult(string text, int offset, bool isOnwersAppended)
        {
            Text = text;
            Offset = offset;
            IsOwnersAppended = isOnwersAppended;
        }

        public string Text { get; }
        public int Offset { get; }

        public bool IsOwnersAppended { get; }
    }
}
