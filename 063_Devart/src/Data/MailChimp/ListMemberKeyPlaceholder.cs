/*
 * Placeholder for one part of a compound id: one constructor binds a parameter index with no
 * value, and the other binds a fixed value with index -1.
 */
namespace Devart.Data.MailChimp
{
    /// <summary>
    /// Represents a placeholder used for querying compound ids.
    /// </summary>
    internal class ListMemberKeyPlaceholder : Rest.Query.Placeholder
    {
        public ListMemberKeyPlaceholder(int index, int part)
            : base(index, null, null)
        {
            Part = part;
        }

        public ListMemberKeyPlaceholder(object value, int part)
            : base(-1, null, value)
        {
            Part = part;
        }

        public int Part { get; private set; }
    }
}
