/*
 * Holds the product version as string constants, with and without the fourth component.
 */
using System.Runtime.CompilerServices;

namespace Devart.Data.Oracle
{
#region Class VersionInfo

    internal class VersionInfo
    {
        public const string ProductFullVersion = "9.0.17.0";
        public const string ProductVersion = "9.0.17";
    }

#endregion
}
