/*
 * Holds eight fixed Guid values, parsed from braced hex strings and exposed as shared read-only
 * identifiers.
 */
using System;
using Devart.Shell.Interfaces;

namespace Identifiers
{
    static class GuidConstants
    {
        /// <summary>
        /// Static readonly because Guid cannot be const; each string is parsed once when the class
        /// initializes.
        /// </summary>
        public static readonly Guid FirstGuid = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
        public static readonly Guid SecondGuid = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");
        public static readonly Guid ThirdGuid = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");

        public static readonly Guid FourthGuid = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");
        public static readonly Guid FifthGuid = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
        public static readonly Guid SixthGuid = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");
        /// <summary>
        /// Hex parsing ignores case, so the lowercase group gives the same value.
        /// </summary>
        public static readonly Guid SeventhGuid = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");

        public static readonly Guid EighthGuid = new Guid("{AFC0791C-B2AD-45DE-834B-E0CA2B6A4C8C}");
    }
}
