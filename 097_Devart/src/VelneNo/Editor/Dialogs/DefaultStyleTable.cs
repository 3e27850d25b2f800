/*
 * Builds the table of 27 default editor styles, each a name and description from the shared labels
 * plus optional colors, font style and a required flag. The table is built once, when the type is
 * first used, and kept in a public static array. ResetDefaultStyles swaps in a freshly built
 * array, so code that kept the old array reference keeps the old entries.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor.Dialogs
{
	internal class DefaultStyleTable
	{
		/// <summary>
		/// Because StyleEntry is a struct, assigning to a field such as DefaultStyles[3].ForeColor
		/// changes the shared array element in place, and such edits last until ResetDefaultStyles
		/// runs.
		/// </summary>
		public static StyleEntry[] DefaultStyles = CreateDefaultStyles();

		public DefaultStyleTable()
		{
		}

		public static StyleEntry[] CreateDefaultStyles()
		{
			// The array length is fixed at 27 and each slot index matches the number in its label
			// names, for example slot 8 uses Style8Name and Style8ForeColor.
			StyleEntry[] styles = new StyleEntry[27];
			// Two-argument entries get the editor's window text color as foreground, no
			// background, a regular font, and are not required.
			styles[0] = new StyleEntry(CommonLabels.Style0Name, CommonLabels.Style0Description);
			styles[1] = new StyleEntry(CommonLabels.Style1Name, CommonLabels.Style1Description);
			styles[2] = new StyleEntry(CommonLabels.Style2Name, CommonLabels.Style2Description);
			styles[3] = new StyleEntry(CommonLabels.Style3Name, CommonLabels.Style3Description);
			styles[4] = new StyleEntry(CommonLabels.Style4Name, CommonLabels.Style4Description);
			styles[5] = new StyleEntry(CommonLabels.Style5Name, CommonLabels.Style5Description);
			styles[6] = new StyleEntry(CommonLabels.Style6Name, CommonLabels.Style6Description);
			styles[7] = new StyleEntry(CommonLabels.Style7Name, CommonLabels.Style7Description);
			styles[8] = new StyleEntry(CommonLabels.Style8Name, CommonLabels.Style8Description, DialogStrings.Style8ForeColor);
			// Only slots 9, 10 and 12 are marked required.
			styles[9] = new StyleEntry(CommonLabels.Style9Name, CommonLabels.Style9Description, DialogStrings.Style9ForeColor, Color.Empty, FontStyle.Regular, true);
			styles[10] = new StyleEntry(CommonLabels.Style10Name, CommonLabels.Style10Description, DialogStrings.Style10ForeColor, Color.Empty, FontStyle.Regular, true);
			styles[11] = new StyleEntry(CommonLabels.Style11Name, CommonLabels.Style11Description, DialogStrings.Style11ForeColor);
			styles[12] = new StyleEntry(CommonLabels.Style12Name, CommonLabels.Style12Description, DialogStrings.Style12ForeColor, Color.Empty, FontStyle.Regular, true);
			styles[13] = new StyleEntry(CommonLabels.Style13Name, CommonLabels.Style13Description, DialogStrings.Style13ForeColor);
			styles[14] = new StyleEntry(CommonLabels.Style14Name, CommonLabels.Style14Description);
			styles[15] = new StyleEntry(CommonLabels.Style15Name, CommonLabels.Style15Description, DialogStrings.Style15ForeColor);
			// Slot 16 is the only entry whose font style comes from a configured value instead of
			// Regular.
			styles[16] = new StyleEntry(CommonLabels.Style16Name, CommonLabels.Style16Description, DialogStrings.Style16ForeColor, Color.Empty, DialogStrings.Style16FontStyle, false);
			styles[17] = new StyleEntry(CommonLabels.Style17Name, CommonLabels.Style17Description, DialogStrings.Style17ForeColor);
			// Slot 18 leaves the foreground empty and uses the editor window background as its
			// back color.
			styles[18] = new StyleEntry(CommonLabels.Style18Name, CommonLabels.Style18Description, Color.Empty, EditorDefaults.WindowBackground);
			styles[19] = new StyleEntry(CommonLabels.Style19Name, CommonLabels.Style19Description, DialogStrings.Style19ForeColor, DialogStrings.Style19BackColor);
			styles[20] = new StyleEntry(CommonLabels.Style20Name, CommonLabels.Style20Description, DialogStrings.Style20ForeColor, DialogStrings.Style20BackColor);
			styles[21] = new StyleEntry(CommonLabels.Style21Name, CommonLabels.Style21Description, DialogStrings.Style21ForeColor, Color.Empty);
			styles[22] = new StyleEntry(CommonLabels.Style22Name, CommonLabels.Style22Description, DialogStrings.Style22ForeColor, Color.Empty);
			styles[23] = new StyleEntry(CommonLabels.Style23Name, CommonLabels.Style23Description, DialogStrings.Style23ForeColor, Color.Empty);
			styles[24] = new StyleEntry(CommonLabels.Style24Name, CommonLabels.Style24Description, DialogStrings.Style24ForeColor, Color.Empty);
			styles[25] = new StyleEntry(CommonLabels.Style25Name, CommonLabels.Style25Description, DialogStrings.Style25ForeColor, DialogStrings.Style25BackColor);
			styles[26] = new StyleEntry(CommonLabels.Style26Name, CommonLabels.Style26Description, DialogStrings.Style26ForeColor, DialogStrings.Style26BackColor);
			return styles;
		}

		public static void ResetDefaultStyles()
		{
			DefaultStyles = CreateDefaultStyles();
		}
	}
}
