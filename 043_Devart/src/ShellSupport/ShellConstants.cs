/*
 * Holds shared module and shell identifiers, plus the characters that may not appear in file
 * names.
 */
using System;

namespace ShellSupport {
    static class ShellConstants {
        public static readonly Guid ModuleIdShell = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");
        public static readonly Guid ShellIdSecondary = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");

        /// <summary>
        /// The array is readonly, but its elements can still be changed.
        /// </summary>
        public static readonly char[] InvalidFileNameChars = new char[]		{'\\', '|', '/', ':', '*', '?', '\"', '<', '>'};
    }
}
