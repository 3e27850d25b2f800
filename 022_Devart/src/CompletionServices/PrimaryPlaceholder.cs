/*
 * Declares an empty internal class with only a public parameterless constructor.
 */
namespace CompletionServices
{
    internal class PrimaryPlaceholder
    {
        public PrimaryPlaceholder()
        {
        }
    }
}
