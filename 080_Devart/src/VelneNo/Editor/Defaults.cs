/*
 * Holds the editor's shared default values: layout sizes, flag combinations, colors, font styles,
 * character sets, text placeholders, timing values and a key list, all as public members of one
 * class. Other editor classes read them directly. For example, RulerOptions takes its pen colors,
 * column width and tab stop from here, and EditorOptionsProxy takes its tab size and separator
 * string. Only the first five members are const; the rest are static fields that any code in the
 * assembly may reassign. Their initializers run once, in text order, no later than the first read
 * of a static field.
 */
namespace VelneNo.Editor
{
	internal class Defaults
	{
		/// <summary>
		/// Compile-time constants are copied into each place that reads them. Reading one therefore
		/// does not run the static initializers below, and a change to one reaches the reading code
		/// only when that code is rebuilt.
		/// </summary>
		public const int LineHeight = 24;
		public const int TabWidth = 8;
		public const int SmallGap = 4;
		public const VelneNo.Common.StandardStyles DefaultViewMode = VelneNo.Common.StandardStyles.b;
		public const int DefaultWidth = 120;
		/// <summary>
		/// Each flag default below is a bitwise OR of members of a flags enum. Because these are
		/// static fields rather than constants, code can replace any of them at run time.
		/// </summary>
		public static VelneNo.Editor.LineStyle2 DefaultSyntaxFlags = VelneNo.Editor.LineStyle2.c | VelneNo.Editor.LineStyle2.d | VelneNo.Editor.LineStyle2.e;
		public static VelneNo.Editor.GutterOptions DefaultMarkFlags = VelneNo.Editor.GutterOptions.PaintBookMarks | VelneNo.Editor.GutterOptions.PaintLineModificators;
		public static VelneNo.Editor.PopupOptions DefaultTokenKinds = VelneNo.Editor.PopupOptions.b | VelneNo.Editor.PopupOptions.c | VelneNo.Editor.PopupOptions.d | VelneNo.Editor.PopupOptions.e | VelneNo.Editor.PopupOptions.g | VelneNo.Editor.PopupOptions.h | VelneNo.Editor.PopupOptions.j | VelneNo.Editor.PopupOptions.k;
		public static VelneNo.Editor.PrintOptions DefaultViewFlags = VelneNo.Editor.PrintOptions.b | VelneNo.Editor.PrintOptions.c | VelneNo.Editor.PrintOptions.d | VelneNo.Editor.PrintOptions.f | VelneNo.Editor.PrintOptions.g | VelneNo.Editor.PrintOptions.h | VelneNo.Editor.PrintOptions.i | VelneNo.Editor.PrintOptions.j;
		public static VelneNo.Editor.DisplayKind DefaultPrintFlags = VelneNo.Editor.DisplayKind.j | VelneNo.Editor.DisplayKind.k | VelneNo.Editor.DisplayKind.s;
		public static VelneNo.Editor.TextAppearance DefaultWrapFlags = VelneNo.Editor.TextAppearance.d | VelneNo.Editor.TextAppearance.e;
		public static VelneNo.Editor.TextAlignment DefaultBorderFlags = VelneNo.Editor.TextAlignment.b | VelneNo.Editor.TextAlignment.c;
		public static VelneNo.Editor.FontChoice DefaultPaintFlags = VelneNo.Editor.FontChoice.b | VelneNo.Editor.FontChoice.c | VelneNo.Editor.FontChoice.e;
		public static VelneNo.Editor.LineEndingKind DefaultLineFlags = VelneNo.Editor.LineEndingKind.i | VelneNo.Editor.LineEndingKind.k | VelneNo.Editor.LineEndingKind.l;
		public static VelneNo.Editor.DecorationFlags DefaultSelectionMode = VelneNo.Editor.DecorationFlags.c;
		public static VelneNo.Editor.ControlSplit DefaultFillFlags = VelneNo.Editor.ControlSplit.Resize | VelneNo.Editor.ControlSplit.Update | VelneNo.Editor.ControlSplit.Approach;
		public static VelneNo.Editor.cb DefaultCaretFlags = VelneNo.Editor.cb.b | VelneNo.Editor.cb.c;
		public static VelneNo.Editor.cn DefaultScrollFlags = VelneNo.Editor.cn.b | VelneNo.Editor.cn.d | VelneNo.Editor.cn.e;

		/// <summary>
		/// Colors taken from SystemColors follow the current Windows color scheme, while named
		/// colors such as Black and Red are fixed values.
		/// </summary>
		public static System.Drawing.Color TextColor = System.Drawing.Color.Black;
		/// <summary>
		/// Color.Empty is not a real color: it compares unequal to every named and ARGB color, and
		/// StyledTextPrinter.ApplyFormat treats an empty color as no change.
		/// </summary>
		public static System.Drawing.Color NoColor = System.Drawing.Color.Empty;
		public static System.Drawing.Color GuideColor = System.Drawing.Color.Silver;
		public static System.Drawing.Color BorderColor = System.Drawing.Color.Black;
		public static System.Drawing.Color ErrorColor = System.Drawing.Color.Red;
		public static System.Drawing.Color LinkColor = System.Drawing.Color.Teal;
		public static System.Drawing.Color PanelBackColor = System.Drawing.SystemColors.Window;
		public static System.Drawing.Color PanelTextColor = System.Drawing.SystemColors.WindowText;
		public static System.Drawing.Color EditBackColor = System.Drawing.SystemColors.Window;
		public static System.Drawing.Color HeaderTextColor = System.Drawing.Color.Black;
		public static System.Drawing.Color KeywordColor = System.Drawing.Color.Fuchsia;
		public static System.Drawing.Color NumberColor = System.Drawing.Color.Blue;
		public static System.Drawing.Color ControlFaceColor = System.Drawing.SystemColors.Control;
		public static System.Drawing.Color DimColor = System.Drawing.Color.Gray;
		public static System.Drawing.Color DisabledTextColor = System.Drawing.SystemColors.GrayText;
		public static System.Drawing.Color TooltipColor = System.Drawing.SystemColors.Info;
		public static System.Drawing.Color ScrollBarColor = System.Drawing.SystemColors.ScrollBar;
		public static System.Drawing.Color ControlTextColor = System.Drawing.SystemColors.ControlText;
		public static System.Drawing.Color MarginColor = System.Drawing.Color.Gray;
		public static System.Drawing.Color SelectedTextColor = System.Drawing.SystemColors.HighlightText;
		public static System.Drawing.Color SelectionColor = System.Drawing.SystemColors.Highlight;
		public static System.Drawing.Color InactiveTitleTextColor = System.Drawing.SystemColors.InactiveCaptionText;
		public static System.Drawing.Color InactiveTitleColor = System.Drawing.SystemColors.InactiveCaption;
		public static System.Drawing.Color InactiveTitleFillColor = System.Drawing.SystemColors.InactiveCaption;
		public static System.Drawing.Color StringColor = System.Drawing.Color.Chocolate;
		public static System.Drawing.Color RulerColor = System.Drawing.Color.Gray;
		public static System.Drawing.Color RulerDotColor = System.Drawing.Color.LightGray;
		public static System.Drawing.Color LightFaceColor = System.Drawing.SystemColors.ControlLight;
		public static System.Drawing.Color ShadowColor = System.Drawing.Color.DarkGray;
		public static System.Drawing.Color MarkerColor = System.Drawing.Color.Red;
		public static System.Drawing.Color LightLineColor = System.Drawing.Color.LightGray;
		/// <summary>
		/// FromArgb with three arguments gives a fully opaque color, with alpha 255.
		/// </summary>
		public static System.Drawing.Color PaleBlueColor = System.Drawing.Color.FromArgb(216, 231, 252);
		public static System.Drawing.Color BlueTintColor = System.Drawing.Color.FromArgb(158, 190, 245);
		public static System.Drawing.Color HighlightBackColor = System.Drawing.Color.Yellow;
		public static System.Drawing.Color OkColor = System.Drawing.Color.Lime;
		public static System.Drawing.Color WarnColor = System.Drawing.Color.Red;
		public static System.Drawing.Color SteelTintColor = System.Drawing.Color.LightSteelBlue;
		public static System.Drawing.Color DarkFaceColor = System.Drawing.SystemColors.ControlDark;
		public static System.Drawing.Color FrameColor = System.Drawing.SystemColors.WindowFrame;
		public static System.Drawing.Color CanvasColor = System.Drawing.SystemColors.Window;
		public static System.Drawing.Color CanvasTextColor = System.Drawing.SystemColors.ControlText;
		public static System.Drawing.Color LinkBlueColor = System.Drawing.Color.Blue;
		public static System.Drawing.Color CommandColor = System.Drawing.Color.Green;
		public static System.Drawing.Color TagColor = System.Drawing.Color.Maroon;
		public static System.Drawing.Color CommentGreenColor = System.Drawing.Color.DarkGreen;
		public static System.Drawing.Color GutterColor = System.Drawing.Color.Gray;
		public static System.Drawing.Color AttributeColor = System.Drawing.Color.Maroon;
		public static System.Drawing.Color DeclarationColor = System.Drawing.Color.Blue;
		public static System.Drawing.Color TypeColor = System.Drawing.Color.Teal;
		public static System.Drawing.Color PlainColor = System.Drawing.Color.Black;
		public static System.Drawing.Color MintColor = System.Drawing.Color.FromArgb(180, 228, 180);

		public static System.Drawing.FontStyle BoldStyle = System.Drawing.FontStyle.Bold;
		public static System.Drawing.FontStyle RegularStyle = System.Drawing.FontStyle.Regular;
		public static System.Drawing.FontStyle UnderlineStyle = System.Drawing.FontStyle.Underline;
		public static System.Drawing.FontStyle ItalicStyle = System.Drawing.FontStyle.Italic;

		/// <summary>
		/// OpenBrackets and CloseBrackets are index-aligned pairs, so '[' at index 1 of one pairs
		/// with ']' at index 1 of the other. Both arrays are single shared instances, so changing
		/// an element is seen by every reader.
		/// </summary>
		public static char[] OpenBrackets = { '(', '[', '{' };
		public static char[] CloseBrackets = { ')', ']', '}' };
		public static char PipeChar = '|';

		public static string EllipsisText = "...";
		public static string PipeText = "|";
		/// <summary>
		/// PunctuationChars is also EditorOptionsProxy's default separator string. The escaped
		/// quote and the escaped backslash each stand for one character.
		/// </summary>
		public static string PunctuationChars = ";.,:'\"{}[]()?!@#$%^&*-+=|\\/<>";
		public static string UrlChars = "_.:/@-?=~&;%+";
		/// <summary>
		/// WordBreakChars refers to the same string as PunctuationChars. It must stay below that
		/// field, because static initializers run in text order and a field read before its own
		/// initializer still holds null.
		/// </summary>
		public static string WordBreakChars = PunctuationChars;
		/// <summary>
		/// Space, period, comma, semicolon and colon, followed by a carriage return (0xD) and a tab
		/// (0x9) appended through char casts, giving a seven-character string.
		/// </summary>
		public static string SeparatorChars = " .,;:" + (char) 0xD + (char) 0x9;
		/// <summary>
		/// The scheme prefixes are stored in upper case, so a case-sensitive comparison against
		/// them matches only upper-case text.
		/// </summary>
		public static string MailtoPrefix = "MAILTO:";
		public static string WwwPrefix = "WWW.";
		public static string HttpPrefix = "HTTP://";
		public static string FtpPrefix = "FTP://";
		public static string GopherPrefix = "GOPHER://";
		public static string FilePrefix = "FILE://";

		/// <summary>
		/// Verbatim strings keep the backslash, so each placeholder is a backslash followed by the
		/// bracketed name; for example, \[page] is seven characters.
		/// </summary>
		public static string PagePlaceholder = @"\[page]";
		public static string PagesPlaceholder = @"\[pages]";
		public static string DatePlaceholder = @"\[date]";
		public static string TimePlaceholder = @"\[time]";
		public static string UserNamePlaceholder = @"\[username]";
		public static string DefaultFontPrefix = "Times New";

		public static int MinPageWidth = 64;
		public static int RowHeight = 24;
		public static int MaxZoomPercent = 100;
		public static int ToolbarHeight = 24;

		/// <summary>
		/// CharCountFormat embeds the same text as CharsPlaceholder, so replacing \[chars] in it
		/// with 120 yields "120 chars".
		/// </summary>
		public static string CharCountFormat = @"\[chars] chars";
		public static string LinePlaceholder = @"\[line]";
		public static string CharsPlaceholder = @"\[chars]";

		public static char ArrowChar = '→';
		public static char MiddleDotChar = '·';
		public static char ParagraphChar = '¶';
		public static char UnderscoreChar = '_';
		public static char EllipsisChar = '…';
		public static string ShortEllipsisText = "...";

		public static string CallOpenToken = ".(";
		/// <summary>
		/// A regular expression for an identifier: a letter or underscore followed by any number of
		/// letters, digits or underscores. It has no anchors, so a match can be found inside a
		/// longer string.
		/// </summary>
		public static string IdentifierPattern = "[a-zA-Z_][a-zA-Z0-9_]*";
		public static string SelectedKeyword = "selected";
		public static string EndKeyword = "end";

		public static int IndentWidth = 8;
		public static int LineSpacing = 10;
		public static int MinSplitterWidth = 50;
		public static int MinPanelWidth = 50;
		/// <summary>
		/// Computed once, when the static initializers run, as two thirds of the primary screen's
		/// width in pixels. Multiplying before dividing keeps integer precision: 1920 * 2 / 3 gives
		/// 1280. Later changes to the screen resolution are not reflected.
		/// </summary>
		public static int HalfScreenWidth = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width*2/3);
		public static int MarginWidth = 20;
		public static int PaddingWidth = 8;
		public static int CellPadding = 4;
		public static int BorderWidth = 4;

		public static float BaseFontSize = 8.5f;
		public static string UiFontName = "Tahoma";
		public static int TitleHeight = 28;
		public static int LineThickness = 2;
		/// <summary>
		/// RulerOptions.IsOnEdge uses this as its pixel tolerance on each side of the column edge.
		/// </summary>
		public static int HitTolerance = 4;
		public static int SidebarWidth = 40;
		public static VelneNo.Editor.ValueSplit DefaultPrintMode = VelneNo.Editor.ValueSplit.Standard;
		public static string PrintFontName = "Arial";
		public static float SmallFontSize = 7f;
		public static int DoubleBorderWidth = 2;

		/// <summary>
		/// 255 is the largest value a byte holds, and CarriageReturnCode 13 below is the character
		/// code of '\r'.
		/// </summary>
		public static int MaxByteValue = 255;
		public static int SmallIconSize = 16;
		public static int DefaultColumns = 80;
		/// <summary>
		/// DefaultRulerWidth and DefaultTabStop are the ruler's starting column width and single
		/// tab stop. RulerOptions compares against them to decide whether a value counts as
		/// customized, and RulerState starts from DefaultRulerWidth.
		/// </summary>
		public static int DefaultRulerWidth = 80;
		public static int DefaultTabStop = 16;
		public static int SpaceCount = 4;
		/// <summary>
		/// DefaultTabSize, not DefaultTabStop, seeds the tab stops of EditorOptionsProxy.
		/// </summary>
		public static int DefaultTabSize = 4;
		public static int BufferSize = 128;
		public static int LargeBufferSize = 1024;
		public static int HalfDigitCount = 4;
		public static int SixDotCount = 6;
		public static int FiveCount = 5;
		public static int PercentScale = 100;
		public static int KilobyteSize = 1024;
		public static int ByteCharSize = 32;
		public static int ShortDelayMs = 500;
		public static int DelayMs = 1000;
		public static int LongDelayMs = 2000;
		public static int VeryLongDelayMs = 2500;
		public static int HistoryLimit = 128;
		public static int ScrollStep = 8;
		public static int PairCount = 2;
		public static int SecondaryPairCount = 2;
		public static int OneCount = 1;
		public static int TwoCount = 2;
		public static int SingleStep = 1;
		public static int DigitLimit = 10;
		public static int CarriageReturnCode = 13;
		/// <summary>
		/// The list uses the WinForms names Prior and Next for Page Up and Page Down. It is one
		/// shared array, so editing it changes the list for every reader.
		/// </summary>
		public static System.Windows.Forms.Keys[] NavigationKeys = new System.Windows.Forms.Keys[]
		{
			System.Windows.Forms.Keys.Left,
			System.Windows.Forms.Keys.Right,
			System.Windows.Forms.Keys.Up,
			System.Windows.Forms.Keys.Down,
			System.Windows.Forms.Keys.Prior,
			System.Windows.Forms.Keys.Next,
			System.Windows.Forms.Keys.End,
			System.Windows.Forms.Keys.Home,
			System.Windows.Forms.Keys.Tab
		};
	}
}
