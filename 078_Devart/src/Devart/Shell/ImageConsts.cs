/*
 * Integer indices of shell images, grouped into strips. General images run from 1 to 83. The
 * project strip starts at 100, the text editor strip at 200 and the property browser strip at 400,
 * and each strip member is written as its base plus an offset. The ranges do not overlap: 83 <
 * 100, 109 < 200 and 220 < 400. Empty, -1, stands for no image.
 */
using System.Drawing;

namespace Devart.Shell {
	internal static class ImageConsts {

		/// <summary>
		/// Negative, so it lies outside every range below, all of which are positive.
		/// </summary>
		public const int Empty = -1;

		// Standard
		public const int Open = 1;
		public const int Save = 2;
		public const int SaveAll = 3;
		public const int PageSetup = 4;
		public const int Print = 5;
		public const int Cut = 6;
		public const int Copy = 7;
		public const int Paste = 8;
		public const int Delete = 9;
		public const int Undo = 10;
		public const int Redo = 11;
		public const int Find = 12;
		public const int Replace = 13;
		public const int FindInFiles = 14;
		public const int ReplaceInFiles = 15;
		public const int StopFind = 16;
		public const int HorzGroup = 17;
		public const int VertGroup = 18;
		public const int CloseAll = 19;
		public const int Options = 20;
		public const int Properties = 21;
		public const int Error = 22;
		public const int Warning = 23;
		public const int Information = 24;
		public const int StartPage = 25;
		public const int PropWindow = 26;
		public const int Output = 27;
		public const int ErrorList = 28;
		public const int FindReplace = 29;
		public const int FindResults = 30;
		public const int FindResults2 = 31;
		public const int DocumentOutline = 32;
		public const int DynamicHelp = 33;
		public const int CurrentItem = 34;
		public const int Swap = 35;
		public const int Image = 36;
		public const int SmallIcons = 37;
		public const int LargeIcons = 38;
		public const int Folder = 39;
		public const int OpenFolder = 40;
		public const int NewFolder = 41;
		public const int File = 42;
		public const int NewFile = 43;
		public const int TextFile = 44;
		public const int XmlFile = 45;
		public const int OutputGeneral = 46;
		public const int Devart = 47;
		public const int HomePage = 48;
		public const int TechSupport = 49;
		public const int Forum = 50;
		public const int HelpDocument = 51;
		public const int Pin = 52;
		public const int Refresh = 53;
		public const int StopRefresh = 54;
		public const int Compile = 55;
		public const int CompileDebug = 56;
		/// <summary>
		/// Overlay images share the general numbering with ordinary images; no separate range is
		/// set aside for them.
		/// </summary>
		public const int OverlayInvalid = 57;
		public const int OverlayBlackLink = 58;
		public const int OverlayGreenLink = 59;
		public const int GotoCurrentResult = 60;
		public const int GotoPrevResult = 61;
		public const int GotoNextResult = 62;
		public const int ClearAll = 63;
		public const int LeftArrow = 64;
		public const int RightArrow = 65;
		public const int DownArrow = 66;
		public const int UpArrow = 67;
		public const int DoubleLeftArrow = 68;
		public const int DoubleRightArrow = 69;
		public const int GoRightArrow = 70;
		public const int FolderLevelUp = 71;
		public const int WarningLowLevel = 72;
		public const int WarningHighLevel = 73;
		public const int CopySpecial = 74;
		public const int PasteSpecial = 75;
		public const int CutSpecial = 76;
		public const int FilterCommon = 77;
		public const int Collapse = 78;
		public const int Expand = 79;
		public const int ChangeMainView = 80;
		public const int NormalLayout = 81;
		public const int SplittedLayout = 82;
		/// <summary>
		/// Last general index; new general images taking 84 onward must stay below 100, where the
		/// project strip begins.
		/// </summary>
		public const int AutoRefresh = 83;

		// -------------- BEGIN TEXT EDITOR IMAGE STRIP --------------------
		private const int StripIdTextEditor = 200;

		/// <summary>
		/// Offsets count up from the base: ToggleBookmark is 200 + 0 = 200, and FormatCurrent at
		/// the end is 200 + 20 = 220. Moving the whole strip needs a change to StripIdTextEditor
		/// only.
		/// </summary>
		public const int ToggleBookmark = StripIdTextEditor + 0;
		public const int PrevBookmark = StripIdTextEditor + 1;
		public const int NextBookmark = StripIdTextEditor + 2;
		public const int ClearBookmarks = StripIdTextEditor + 3;
		public const int MemberList = StripIdTextEditor + 4;
		public const int ParameterInfo = StripIdTextEditor + 5;
		public const int QuickInfo = StripIdTextEditor + 6;
		public const int CompleteWord = StripIdTextEditor + 7;
		public const int DecreaseIndent = StripIdTextEditor + 8;
		public const int IncreaseIndent = StripIdTextEditor + 9;
		public const int CommentSelection = StripIdTextEditor + 10;
		public const int UncommentSelection = StripIdTextEditor + 11;
		public const int WordWrap = StripIdTextEditor + 12;
		public const int ViewSpaces = StripIdTextEditor + 13;
		public const int FormatDocument = StripIdTextEditor + 14;
		public const int FormatSelection = StripIdTextEditor + 15;
		public const int GotoDefinition = StripIdTextEditor + 16;
		public const int GotoDeclaration = StripIdTextEditor + 17;
		public const int RenameSymbol = StripIdTextEditor + 18;
		public const int LineNumbers = StripIdTextEditor + 19;
		/// <summary>
		/// Further text editor images can use offsets up to 199 before they collide with the
		/// property browser base of 400.
		/// </summary>
		public const int FormatCurrent = StripIdTextEditor + 20;
		// -------------- End TEXT EDITOR IMAGE STRIP --------------------

		// -------------- BEGIN PROPERTY BROWSER IMAGE STRIP --------------
		private const int StripIdPropertyBrowser = 400;

		/// <summary>
		/// Three entries, 400 to 402; no strip in this class has a higher base.
		/// </summary>
		public const int SortAlphabetical = StripIdPropertyBrowser + 0;
		public const int SortCategorized = StripIdPropertyBrowser + 1;
		public const int ShowDescription = StripIdPropertyBrowser + 2;
		// -------------- End PROPERTY BROWSER IMAGE STRIP ----------------

		// -------------- BEGIN PROJECT IMAGE STRIP ----------------
		private const int StripIdProject = 100;

		/// <summary>
		/// Declared after the other strips but numbered between them: ProjectManager is 100 and
		/// CancelDeploy is 100 + 9 = 109. That leaves offsets up to 99 before the text editor base
		/// of 200.
		/// </summary>
		public const int ProjectManager = StripIdProject + 0;
		public const int ObjectViewWindow = StripIdProject + 1;
		public const int Project = StripIdProject + 2;
		public const int NewProject = StripIdProject + 3;
		public const int ProjectWizard = StripIdProject + 4;
		public const int OpenProject = StripIdProject + 5;
		public const int BuildProject = StripIdProject + 6;
		public const int CancelBuild = StripIdProject + 7;
		public const int DeployProject = StripIdProject + 8;
		public const int CancelDeploy = StripIdProject + 9;

		// -------------- END PROJECT IMAGE STRIP ----------------
	}
}
