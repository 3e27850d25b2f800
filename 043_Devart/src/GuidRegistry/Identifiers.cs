/*
 * Holds a fixed set of Guid values, each parsed once from a string literal when the class is first
 * used and shared afterwards as a read-only static field.
 */
using System;
using System.Security;
using System.Windows.Forms;

#region И
namespace GuidRegistry
{
    internal static class Identifiers
    {
        /// <summary>
        /// Parsing runs in the static initializer, so a malformed literal would surface as a
        /// TypeInitializationException on first access to any field.
        /// </summary>
        public static readonly Guid ProviderGuid = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
        public static readonly Guid EventSinkGuid = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");
        public static readonly Guid FactoryGuid = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");
        public static readonly Guid TypeLibraryGuid = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");
        public static readonly Guid ClassGuid = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
        public static readonly Guid PropertyPageGuid = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");
        /// <summary>
        /// Guid parsing ignores hex case, so the lowercase "4b19" here yields the same value as
        /// "4B19".
        /// </summary>
        public static readonly Guid PackageGuid = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
        public static readonly Guid ToolWindowGuid = new Guid("{AFC0791C-B2AD-45DE-834B-E0CA2B6A4C8C}");
    }
}

#endregion И
