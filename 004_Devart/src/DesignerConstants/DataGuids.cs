/*
 * Holds seven fixed Guid values as static readonly fields. Each is parsed once from its braced
 * literal during type initialization and shared across the assembly.
 */
using System;

namespace DesignerConstants
{
    internal static class DataGuids
	{
        public static readonly Guid AbortCurrent = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
        public static readonly Guid ObjectCount = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");
        public static readonly Guid ObjectType = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");
        public static readonly Guid Cancellable = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");
        public static readonly Guid SelectAllPort = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
        public static readonly Guid DataGuid1 = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");
        /// <summary>
        /// Guid parsing ignores letter case, so the lowercase hex digits here produce the same
        /// value as uppercase ones would.
        /// </summary>
        public static readonly Guid DataGuid2 = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
    }
}
