/*
 * Holds the module key for search, built with nameof so it equals "Search".
 */
namespace Devart.SytaTor.Features
{
    public static class Search
    {
        public const string Module = nameof(Search);
    }
}
