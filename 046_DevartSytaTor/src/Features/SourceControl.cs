/*
 * Holds the source control module key, built with nameof so it equals "SourceControl".
 */
namespace Devart.SytaTor.Features
{
    public static class SourceControl
    {
        public const string Module = nameof(SourceControl);
    }
}
