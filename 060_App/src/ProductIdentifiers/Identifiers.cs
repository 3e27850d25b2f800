/*
 * Holds two Guids, parsed once from the string table when the class is first used.
 */
using System;

namespace ProductIdentifiers
{
    internal static class Identifiers
    {
        public static readonly Guid PackageId;
        public static readonly Guid ServiceId;

        static Identifiers()
        {
            PackageId = new Guid(StringTable.StringResources.NgAuVJw4r2(8094));
            ServiceId = new Guid(StringTable.StringResources.NgAuVJw4r2(8170));
        }
    }
}
