/*
 * Supplies shared editor constants: whitespace and line-break characters, the CR-LF newline
 * string, and a set of colors. The private constructor stops instances from being made, so every
 * member is reached through the type itself. The characters and strings are compile-time
 * constants, while the colors and LineBreakChars are static fields.
 */
using System.Drawing;

namespace VelneNo.Common
{
    /// <summary>
    /// Holds commonly-used characters, strings and colors.
    /// </summary>
    internal class EditorDefaults
	{
		private EditorDefaults () {}	// no-one should be able to instantiate this via "new"

		// individual strings
		public const char Space = ' ';

		public const char CarriageReturn = '\r';
		public const char LineFeed = '\n';
		public const char Tab = '\t';
        public const char LetterX = 'x';

		// string combinations
		public const string NewLine = "\r\n";
		public const string TabText = "\t";

        /// <summary>
        /// The first four colors come from SystemColors; the rest are fixed RGB values.
        /// </summary>
        public static Color WindowBackground = SystemColors.Window;
        public static Color WindowTextColor = SystemColors.WindowText;
        public static Color HotTrackColor = SystemColors.HotTrack;
        public static Color WindowFrameColor = SystemColors.WindowFrame;
        public static Color SelectedBorderColor = Color.FromArgb(152, 181, 226);

        public static Color SelectedFillColor = Color.FromArgb(193, 210, 238);
        public static Color FocusBorderColor = Color.FromArgb(66, 142, 255);
        public static Color DarkBlueColor = Color.FromArgb(33, 93, 198);
        public static Color HoverFillColor = Color.FromArgb(214, 223, 247);

        public static Color CreamColor = Color.FromArgb(246, 246, 236);
        public static Color LightGrayColor = Color.FromArgb(240, 241, 245);

        // string arrays
        public static char[] LineBreakChars = new char[] { CarriageReturn, LineFeed };
    }
}
