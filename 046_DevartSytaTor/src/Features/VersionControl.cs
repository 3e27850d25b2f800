/*
 * Holds the version control module key, built with nameof so it equals "VersionControl".
 */
namespace Devart.SytaTor.Features
{
    public static class VersionControl
    {
        public const string Module = nameof(VersionControl);
    }
}
