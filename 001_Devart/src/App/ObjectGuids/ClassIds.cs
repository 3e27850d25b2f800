/*
 * Holds thirteen fixed identifiers as static readonly Guid fields, so code that refers to ClassIds
 * shares one value per name instead of repeating literals.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.ObjectGuids
{
    /// <summary>
    /// Each field is parsed once when the class is first initialized. Reading a field yields a copy
    /// of the Guid struct, so callers cannot change the stored value.
    /// </summary>
    internal static class ClassIds
    {
        public static readonly Guid IdentifierGuid1 = new Guid("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}");
        public static readonly Guid IdentifierGuid2 = new Guid("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}");
        /// <summary>
        /// Guid parsing ignores letter case, so the lowercase hex groups here and further down
        /// compare equal to uppercase spellings of the same value.
        /// </summary>
        public static readonly Guid IdentifierGuid3 = new Guid("{355558BD-8824-40ef-BFF8-4F7D4808DD9A}");
        public static readonly Guid IdentifierGuid4 = new Guid("{EC8D7C31-CC69-40D8-B86A-B00448D02C21}");
        public static readonly Guid IdentifierGuid5 = new Guid("{0C8DED90-C623-49FE-A90F-E68677F263AE}");
        public static readonly Guid IdentifierGuid6 = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
        public static readonly Guid IdentifierGuid7 = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");
        public static readonly Guid IdentifierGuid8 = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");
        public static readonly Guid IdentifierGuid9 = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");
        public static readonly Guid IdentifierGuid10 = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
        public static readonly Guid IdentifierGuid11 = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");
        public static readonly Guid IdentifierGuid12 = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
        public static readonly Guid IdentifierGuid13 = new Guid("{AFC0791C-B2AD-45DE-834B-E0CA2B6A4C8C}");
    }
}
