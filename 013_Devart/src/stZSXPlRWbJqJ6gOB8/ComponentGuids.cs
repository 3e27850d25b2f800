/*
 * Exposes one fixed, read-only GUID as a static field for use as an identifier.
 */
using System;

namespace stZSXPlRWbJqJ6gOB8
{
    internal static class ComponentGuids
    {
        public static readonly Guid ComponentGuid = new Guid("0A7C82A1-6407-4DDB-8F5C-CF70985BCB1E");
    }
}
