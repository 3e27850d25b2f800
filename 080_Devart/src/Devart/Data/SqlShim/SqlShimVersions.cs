/*
 * Holds the product and assembly version strings as compile-time constants.
 */
namespace Devart.Data.SqlShim
{
    internal class SqlShimVersions
    {
        public const string ProductVersion = "1.0.0";
        public const string AssemblyVersion = "1.0.0.0";
    }
}
