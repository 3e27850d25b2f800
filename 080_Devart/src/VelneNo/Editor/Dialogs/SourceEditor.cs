/*
 * Builds the table of default highlighting styles. It has 27 entries, each pairing a resource name
 * and description with colors, a font style and a read-only flag. DefaultStyles is filled once
 * when StyleDefinitions is first used. ResetDefaults replaces it with a freshly built array, which
 * drops any edits made to the elements. Because DefaultStyle is a struct, code that changes an
 * element through the array changes that array in place. Code that still holds the old array keeps
 * seeing its old values.
 */
using System;
using System.Drawing.Design;
using System.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Syntax;
using VelneNo.Common;

namespace VelneNo.Editor.Dialogs
{
    /// <summary>
    /// A plain value record for one style entry. All its fields are public and can be written
    /// directly.
    /// </summary>
    internal struct DefaultStyle
    {
        public String Name;
        public String Description;
        public Color ForeColor;
        public Color BackColor;
        public FontStyle FontStyle;
        /// <summary>
        /// True for entries 9, 10 and 12 of the default table, and false for all others.
        /// </summary>
        public Boolean IsReadOnly;

        /// <summary>
        /// Every shorter constructor chains here. An omitted background becomes Color.Empty, an
        /// omitted font style becomes FontStyle.Regular, and read-only becomes false.
        /// </summary>
        public DefaultStyle(string name, string description, Color foreground, Color background, FontStyle style, Boolean readOnly)
        {
            Name = name;
            Description = description;
            ForeColor = foreground;
            BackColor = background;
            FontStyle = style;
            IsReadOnly = readOnly;
        }
        public DefaultStyle(String name, String description, Color foreground)
            : this(name, description, foreground, Color.Empty, FontStyle.Regular, false)
        {

        }
        /// <summary>
        /// The foreground falls back to Palette.WindowTextColor. For example, entry 0 gets the
        /// Normal name, WindowTextColor, an empty background, Regular style, and is not read-only.
        /// </summary>
        public DefaultStyle(String name, String description)
            : this(name, description, Palette.WindowTextColor, Color.Empty, FontStyle.Regular, false)
        {

        }
        public DefaultStyle(String name, String description, Color foreground, Color background)
            : this(name, description, foreground, background, FontStyle.Regular, false)
        {

        }
    }


    internal class StyleDefinitions
    {
        #region Fields

        /// <summary>
        /// A public static field that can be reassigned. ResetDefaults does exactly that.
        /// </summary>
        public static DefaultStyle[] DefaultStyles = CreateDefaults();

        #endregion

        #region Builder

        /// <summary>
        /// Each call returns a new array, so callers never share elements with DefaultStyles. The
        /// array size is fixed at 27, so a new entry needs a larger size as well as its own slot.
        /// </summary>
        public static DefaultStyle[] CreateDefaults()
        {
            DefaultStyle[] samples = new DefaultStyle[27];
            samples[0] = new DefaultStyle(CommonResources.Normal, CommonResources.NormalDescription);
            samples[1] = new DefaultStyle(CommonResources.Symbols, CommonResources.SymbolsDescription);
            samples[2] = new DefaultStyle(CommonResources.Numbers, CommonResources.NumbersDescription);
            samples[3] = new DefaultStyle(CommonResources.Dates, CommonResources.DatesDescription);
            samples[4] = new DefaultStyle(CommonResources.Times, CommonResources.TimesDescription);
            samples[5] = new DefaultStyle(CommonResources.Hex, CommonResources.HexDescription);
            samples[6] = new DefaultStyle(CommonResources.String, CommonResources.StringDescription);
            samples[7] = new DefaultStyle(CommonResources.DQString, CommonResources.DQStringDescription);
            samples[8] = new DefaultStyle(CommonResources.Comment, CommonResources.CommentDescription, Defaults.LinkBlueColor);
            samples[9] = new DefaultStyle(CommonResources.LineComment, CommonResources.LineCommentDescription, Defaults.CommandColor, Color.Empty, FontStyle.Regular, true);
            samples[10] = new DefaultStyle(CommonResources.DoubleLineComment, CommonResources.DoubleLineCommentDescription, Defaults.TagColor, Color.Empty, FontStyle.Regular, true);
            samples[11] = new DefaultStyle(CommonResources.HTMLComment, CommonResources.HTMLCommentDescription, Defaults.CommentGreenColor);
            samples[12] = new DefaultStyle(CommonResources.NestedComment, CommonResources.NestedCommentDescription, Defaults.GutterColor, Color.Empty, FontStyle.Regular, true);
            samples[13] = new DefaultStyle(CommonResources.CDCollate, CommonResources.CDCollateDescription, Defaults.AttributeColor);
            samples[14] = new DefaultStyle(CommonResources.Variables, CommonResources.VariablesDescription);
            samples[15] = new DefaultStyle(CommonResources.VariablesSymbol, CommonResources.VariablesSymbolDescription, Defaults.LinkColor);
            // This is the only entry whose font style comes from Defaults.UnderlineStyle rather
            // than Regular.
            samples[16] = new DefaultStyle(CommonResources.Declarations, CommonResources.DeclarationsDescription, Defaults.DeclarationColor, Color.Empty, Defaults.UnderlineStyle, false);
            samples[17] = new DefaultStyle(CommonResources.CurrentLine, CommonResources.CurrentLineDescription, Defaults.MarkerColor);
            // The foreground is left empty, so only the background is set here.
            samples[18] = new DefaultStyle(CommonResources.SelectedText, CommonResources.SelectedTextDescription, Color.Empty, Palette.HighlightColor);
            samples[19] = new DefaultStyle(CommonResources.Brackets, CommonResources.BracketsDescription, Defaults.TextColor, Defaults.NoColor);
            samples[20] = new DefaultStyle(CommonResources.BraceBrackets, CommonResources.BraceBracketsDescription, Defaults.DimColor, Defaults.ControlFaceColor);
            samples[21] = new DefaultStyle(CommonResources.Parentheses, CommonResources.ParenthesesDescription, Defaults.HighlightBackColor, Color.Empty);
            samples[22] = new DefaultStyle(CommonResources.BracketsViolation, CommonResources.BracketsViolationDescription, Defaults.OkColor, Color.Empty);
            samples[23] = new DefaultStyle(CommonResources.BraceBracketsViolation, CommonResources.BraceBracketsViolationDescription, Defaults.ControlTextColor, Color.Empty);
            samples[24] = new DefaultStyle(CommonResources.LineError, CommonResources.LineErrorDescription, Defaults.ShadowColor, Color.Empty);
            samples[25] = new DefaultStyle(CommonResources.Reswords, CommonResources.ReswordsDescription, Defaults.SelectedTextColor, Defaults.SelectionColor);
            samples[26] = new DefaultStyle(CommonResources.Operators, CommonResources.OperatorsDescription, Defaults.InactiveTitleTextColor, Defaults.InactiveTitleColor);

            return samples;
        }

        /// <summary>
        /// Anything that still holds a reference to the previous array keeps its old contents.
        /// </summary>
        public static void ResetDefaults()
        {
            DefaultStyles = CreateDefaults();
        }

        #endregion

    }
}
