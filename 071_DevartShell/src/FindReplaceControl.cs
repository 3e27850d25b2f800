/*
 * Implements the dockable find/replace tool window: a toolbar switches between Find, Find in
 * Files, Replace and Replace in Files, and a form below edits the pattern, replacement text,
 * look-in place, options and file masks. The control mirrors an IFindReplaceParameters object in
 * both directions. Parameters.Changed triggers LoadParameters, which rebuilds every control from
 * the parameters. SaveParameters writes the controls back while suppressParametersChanges is set,
 * so that write does not echo back as a reload. Action buttons and the Enter key save with
 * recent-item updates and raise ActionPerformed with the button's FindReplaceAction tag. The
 * searchable target for the current look-in place decides which buttons are enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Wintellect.PowerCollections;

using static Devart.Shell.Commands;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace Devart.Shell
{
    internal class FindReplaceControl : ToolWindowControl
    {
        /// <summary>
        /// Entry of the Look in combo. It holds either a fixed LookInPlace or, for Folders, a
        /// FolderSet. ToString supplies the text the combo shows.
        /// </summary>
        private class LookInPlaceItem
        {
            public LookInPlaceItem(LookInPlace place)
            {
                // Folder entries must carry a FolderSet, so the plain place constructor refuses
                // Folders and points callers to the other constructors.
                if (place == LookInPlace.Folders)
                    throw new ArgumentException("Use .ctor with System.String parameter to create folder item.");

                Place = place;
            }

            /// <summary>
            /// Wraps typed folder text in an unnamed FolderSet; SaveParameters uses this when the
            /// combo text matches no list item.
            /// </summary>
            public LookInPlaceItem(string folders)
                : this(new FolderSet(null, folders))
            {
            }

            public LookInPlaceItem(FolderSet folders)
            {
                Place = LookInPlace.Folders;
                Folders = folders;
            }

            public LookInPlace Place { get; private set; }
            public FolderSet Folders { get; set; }

            public override string ToString()
            {
                if (Place == LookInPlace.Folders)
                    return Folders.ToString();
                return FindReplaceParameters.GetLookInPlaceText(Place);
            }
        }

        /// <summary>
        /// Entry of the Use combo, wrapping a FindReplacePattern so the combo shows its display
        /// text while callers read PatternType back.
        /// </summary>
        private class PatternTypeItem
        {
            public PatternTypeItem(FindReplacePattern patternType)
            {
                PatternType = patternType;
            }

            public FindReplacePattern PatternType { get; private set; }

            public override string ToString()
            {
                return FindReplaceParameters.GetPatternTypeText(PatternType);
            }
        }

        /// <summary>
        /// Toolbar button with a drop-down arrow. CanDown is forced to true so UpdateToolBar can
        /// show the active mode by setting Down.
        /// </summary>
        private class BarDropDownItem : BarButtonItem
        {
            public BarDropDownItem()
            {
                ButtonStyle = BarButtonStyle.DropDown;
                PaintStyle = BarItemPaintStyle.CaptionGlyph;
            }

            public override bool CanDown
            {
                get { return true; }
            }
        }

        #region Fields

        private BarManager barManager;
        private Bar searchTools;
        private StyledBarAndDockingController barAndDockingController;
        private BarDockControl barDockControlTop;
        private BarDropDownItem biSwitchFind;
        private PopupMenu findPopup;
        private BarButtonItem biFind;
        private BarButtonItem biFindInFiles;
        private BarDropDownItem biSwitchReplace;
        private PopupMenu replacePopup;
        private BarButtonItem biReplace;
        private BarButtonItem biReplaceInFiles;
        private LabelControl lbFind;
        private FindReplaceMRUEdit cbFind;
        private TransparentButton btnPatternListFind;
        private LabelControl lbReplace;
        private FindReplaceMRUEdit cbReplace;
        private TransparentButton btnPatternListReplace;
        private LabelControl lbLookIn;
        private ComboBoxEdit cbLookIn;
        private TransparentButton btnChooseFolder;
        private CheckEdit chkIncludeSubFolders;

        private ExpandableControl exFindOptions;
        private CheckEdit chkCase;
        private CheckEdit chkWord;
        private CheckEdit chkSearchUp;
        private CheckEdit chkSearchHidden;
        private CheckEdit chkUse;
        private ComboBoxEdit cbUse;
        private LabelControl lbFileTypes;
        private MRUEdit cbFileTypes;

        private ExpandableControl exResultOptions;
        private CheckEdit chkFileNamesOnly;
        private CheckEdit chkKeepOpen;

        private FlowLayoutPanel pnButtons;
        private SimpleButton btnFind;
        private SimpleButton btnFindAll;
        private SimpleButton btnReplace;
        private SimpleButton btnReplaceAll;
        private SimpleButton btnMark;

        private PopupMenu regexPopup;
        private BarButtonItem biRegex_AnySingleCharacter;
        private BarButtonItem biRegex_ZeroOrMore;
        private BarButtonItem biRegex_OneOrMore;
        private BarButtonItem biRegex_BeginningOfLine;
        private BarButtonItem biRegex_EndOfLine;
        private BarButtonItem biRegex_BeginningOfWord;
        private BarButtonItem biRegex_EndOfWord;
        private BarButtonItem biRegex_LineBreak;
        private BarButtonItem biRegex_AnyOneCharacterInTheSet;
        private BarButtonItem biRegex_AnyOneCharacterNotInTheSet;
        private BarButtonItem biRegex_Or;
        private BarButtonItem biRegex_ESC;
        private BarButtonItem biRegex_TagExpression;
        private BarButtonItem biRegex_Identifier;
        private BarButtonItem biRegex_QuotedString;
        private BarButtonItem biRegex_SpaceOrTab;
        private BarButtonItem biRegex_Integer;
        private PopupMenu wildcardPopup;
        private BarButtonItem biWC_AnyCharacter;
        private BarButtonItem biWC_AnySingleCharacter;
        private BarButtonItem biWC_AnySingleDigit;
        private BarButtonItem biWC_AnyOneCharacterInTheSet;
        private BarButtonItem biWC_AnyOneCharacterNotInTheSet;
        private BarButtonItem biWC_ESC;
        private BarButtonItem biRegexReplace_FindWhat;
        private PopupMenu replaceRegexPopup;
        private BarButtonItem biRegexReplace_TE1;
        private BarButtonItem biRegexReplace_TE2;
        private BarButtonItem biRegexReplace_TE3;
        private BarButtonItem biRegexReplace_TE4;
        private BarButtonItem biRegexReplace_TE5;
        private BarButtonItem biRegexReplace_TE6;
        private BarButtonItem biRegexReplace_TE7;
        private BarButtonItem biRegexReplace_TE8;
        private BarButtonItem biRegexReplace_TE9;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Find text typed by the user, or null when the box is empty. UpdateFindReplaceControls
        /// prefers it over Parameters.Pattern, so typed text survives a reload until the window is
        /// deactivated.
        /// </summary>
        private string userPattern;
        /// <summary>
        /// Same as userPattern, for the replace box and Parameters.ReplacePattern.
        /// </summary>
        private string userReplacePattern;
        /// <summary>
        /// True while this control itself writes to Parameters. Parameters_Changed then skips
        /// LoadParameters, so the control's own write does not rebuild the controls and overwrite
        /// what the user is editing.
        /// </summary>
        private bool suppressParametersChanges;

        #endregion

        #region Layout Fields

        private TableLayoutPanel pnMain;
        private TableLayoutPanel pnFindOptions;
        private TableLayoutPanel pnResultOptions;

        #endregion Layout Fields

        #region Component Designer generated code

        /// <summary>
        /// Builds the toolbar, the three pattern popups and the table layouts. The two option
        /// panels are added directly to the control here; the constructor moves them into their
        /// expandable sections. Captions and texts set here are replaced by InitializeStrings, and
        /// the pattern item tags by InitializeContextMenuItemsInfo.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            barManager = new BarManager(components);
            searchTools = new Bar();
            biSwitchFind = new BarDropDownItem();
            findPopup = new PopupMenu(components);
            biFind = new BarButtonItem();
            biFindInFiles = new BarButtonItem();
            biSwitchReplace = new BarDropDownItem();
            replacePopup = new PopupMenu(components);
            biReplace = new BarButtonItem();
            biReplaceInFiles = new BarButtonItem();
            barAndDockingController = new StyledBarAndDockingController(components);
            barDockControlTop = new BarDockControl();
            biRegex_AnySingleCharacter = new BarButtonItem();
            biRegex_ZeroOrMore = new BarButtonItem();
            biRegex_OneOrMore = new BarButtonItem();
            biRegex_BeginningOfLine = new BarButtonItem();
            biRegex_EndOfLine = new BarButtonItem();
            biRegex_BeginningOfWord = new BarButtonItem();
            biRegex_EndOfWord = new BarButtonItem();
            biRegex_LineBreak = new BarButtonItem();
            biRegex_AnyOneCharacterInTheSet = new BarButtonItem();
            biRegex_AnyOneCharacterNotInTheSet = new BarButtonItem();
            biRegex_Or = new BarButtonItem();
            biRegex_ESC = new BarButtonItem();
            biRegex_TagExpression = new BarButtonItem();
            biRegex_Identifier = new BarButtonItem();
            biRegex_QuotedString = new BarButtonItem();
            biRegex_SpaceOrTab = new BarButtonItem();
            biRegex_Integer = new BarButtonItem();
            biWC_AnyCharacter = new BarButtonItem();
            biWC_AnySingleCharacter = new BarButtonItem();
            biWC_AnySingleDigit = new BarButtonItem();
            biWC_AnyOneCharacterInTheSet = new BarButtonItem();
            biWC_AnyOneCharacterNotInTheSet = new BarButtonItem();
            biWC_ESC = new BarButtonItem();
            biRegexReplace_FindWhat = new BarButtonItem();
            biRegexReplace_TE1 = new BarButtonItem();
            biRegexReplace_TE2 = new BarButtonItem();
            biRegexReplace_TE3 = new BarButtonItem();
            biRegexReplace_TE4 = new BarButtonItem();
            biRegexReplace_TE5 = new BarButtonItem();
            biRegexReplace_TE6 = new BarButtonItem();
            biRegexReplace_TE7 = new BarButtonItem();
            biRegexReplace_TE8 = new BarButtonItem();
            biRegexReplace_TE9 = new BarButtonItem();
            pnMain = new TableLayoutPanel();
            lbFind = new LabelControl();
            cbFind = new FindReplaceMRUEdit();
            btnPatternListFind = new TransparentButton();
            lbReplace = new LabelControl();
            cbReplace = new FindReplaceMRUEdit();
            btnPatternListReplace = new TransparentButton();
            lbLookIn = new LabelControl();
            pnButtons = new FlowLayoutPanel();
            btnFindAll = new SimpleButton();
            btnFind = new SimpleButton();
            btnMark = new SimpleButton();
            btnReplaceAll = new SimpleButton();
            btnReplace = new SimpleButton();
            cbLookIn = new ComboBoxEdit();
            btnChooseFolder = new TransparentButton();
            chkIncludeSubFolders = new CheckEdit();
            exFindOptions = new ExpandableControl();
            exResultOptions = new ExpandableControl();
            pnFindOptions = new TableLayoutPanel();
            chkCase = new CheckEdit();
            chkWord = new CheckEdit();
            chkSearchUp = new CheckEdit();
            chkSearchHidden = new CheckEdit();
            chkUse = new CheckEdit();
            cbUse = new ComboBoxEdit();
            lbFileTypes = new LabelControl();
            cbFileTypes = new MRUEdit();
            pnResultOptions = new TableLayoutPanel();
            chkFileNamesOnly = new CheckEdit();
            chkKeepOpen = new CheckEdit();
            regexPopup = new PopupMenu(components);
            wildcardPopup = new PopupMenu(components);
            replaceRegexPopup = new PopupMenu(components);
            ((ISupportInitialize)barManager).BeginInit();
            ((ISupportInitialize)findPopup).BeginInit();
            ((ISupportInitialize)replacePopup).BeginInit();
            ((ISupportInitialize)barAndDockingController).BeginInit();
            pnMain.SuspendLayout();
            ((ISupportInitialize)cbFind).BeginInit();
            ((ISupportInitialize)cbFind.Properties).BeginInit();
            ((ISupportInitialize)cbReplace).BeginInit();
            ((ISupportInitialize)cbReplace.Properties).BeginInit();
            pnButtons.SuspendLayout();
            ((ISupportInitialize)cbLookIn).BeginInit();
            ((ISupportInitialize)cbLookIn.Properties).BeginInit();
            ((ISupportInitialize)chkIncludeSubFolders).BeginInit();
            ((ISupportInitialize)chkIncludeSubFolders.Properties).BeginInit();
            ((ISupportInitialize)exFindOptions).BeginInit();
            ((ISupportInitialize)exResultOptions).BeginInit();
            pnFindOptions.SuspendLayout();
            ((ISupportInitialize)chkCase).BeginInit();
            ((ISupportInitialize)chkCase.Properties).BeginInit();
            ((ISupportInitialize)chkWord).BeginInit();
            ((ISupportInitialize)chkWord.Properties).BeginInit();
            ((ISupportInitialize)chkSearchUp).BeginInit();
            ((ISupportInitialize)chkSearchUp.Properties).BeginInit();
            ((ISupportInitialize)chkSearchHidden).BeginInit();
            ((ISupportInitialize)chkSearchHidden.Properties).BeginInit();
            ((ISupportInitialize)chkUse).BeginInit();
            ((ISupportInitialize)chkUse.Properties).BeginInit();
            ((ISupportInitialize)cbUse).BeginInit();
            ((ISupportInitialize)cbUse.Properties).BeginInit();
            ((ISupportInitialize)cbFileTypes).BeginInit();
            ((ISupportInitialize)cbFileTypes.Properties).BeginInit();
            pnResultOptions.SuspendLayout();
            ((ISupportInitialize)chkFileNamesOnly).BeginInit();
            ((ISupportInitialize)chkFileNamesOnly.Properties).BeginInit();
            ((ISupportInitialize)chkKeepOpen).BeginInit();
            ((ISupportInitialize)chkKeepOpen.Properties).BeginInit();
            ((ISupportInitialize)regexPopup).BeginInit();
            ((ISupportInitialize)wildcardPopup).BeginInit();
            ((ISupportInitialize)replaceRegexPopup).BeginInit();
            SuspendLayout();
            // 
            // barManager
            // 
            barManager.AllowCustomization = false;
            barManager.AllowMoveBarOnToolbar = false;
            barManager.AllowQuickCustomization = false;
            barManager.AllowShowToolbarsPopup = false;
            barManager.Bars.AddRange(new Bar[] { searchTools });
            barManager.Controller = barAndDockingController;
            barManager.DockControls.Add(barDockControlTop);
            barManager.Form = this;
            barManager.Items.AddRange(new BarItem[] {
                biSwitchFind, biFind, biFindInFiles, biSwitchReplace, biReplace, biReplaceInFiles,
                biRegex_AnySingleCharacter, biRegex_ZeroOrMore, biRegex_OneOrMore, biRegex_BeginningOfLine,
                biRegex_EndOfLine, biRegex_BeginningOfWord, biRegex_EndOfWord, biRegex_LineBreak,
                biRegex_AnyOneCharacterInTheSet, biRegex_AnyOneCharacterNotInTheSet, biRegex_Or, biRegex_ESC,
                biRegex_TagExpression, biRegex_Identifier, biRegex_QuotedString, biRegex_SpaceOrTab, biRegex_Integer,
                biWC_AnyCharacter, biWC_AnySingleCharacter, biWC_AnySingleDigit, biWC_AnyOneCharacterInTheSet,
                biWC_AnyOneCharacterNotInTheSet, biWC_ESC, biRegexReplace_FindWhat,
                biRegexReplace_TE1, biRegexReplace_TE2, biRegexReplace_TE3, biRegexReplace_TE4, biRegexReplace_TE5,
                biRegexReplace_TE6, biRegexReplace_TE7, biRegexReplace_TE8, biRegexReplace_TE9 });
            barManager.MaxItemId = 41;
            // 
            // searchTools
            // 
            searchTools.BarName = "searchTools";
            searchTools.CanDockStyle = BarCanDockStyle.Top;
            searchTools.DockCol = 0;
            searchTools.DockRow = 0;
            searchTools.DockStyle = BarDockStyle.Top;
            searchTools.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(biSwitchFind),
                new LinkPersistInfo(biSwitchReplace, true) });
            searchTools.OptionsBar.AllowQuickCustomization = false;
            searchTools.OptionsBar.DisableClose = true;
            searchTools.OptionsBar.DrawDragBorder = false;
            searchTools.OptionsBar.RotateWhenVertical = false;
            searchTools.OptionsBar.UseWholeRow = true;
            // 
            // biSwitchFind
            // 
            biSwitchFind.ButtonStyle = BarButtonStyle.DropDown;
            biSwitchFind.Caption = "Find";
            biSwitchFind.Down = true;
            biSwitchFind.DropDownControl = findPopup;
            biSwitchFind.Id = 0;
            biSwitchFind.Name = "biSwitchFind";
            biSwitchFind.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            biSwitchFind.Tag = FindReplaceMode.Find;
            biSwitchFind.ItemClick += new ItemClickEventHandler(biFindReplaceMode_ItemClick);
            // 
            // findPopup
            // 
            findPopup.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(biFind),
                new LinkPersistInfo(biFindInFiles) });
            findPopup.Manager = barManager;
            findPopup.Name = "findPopup";
            // 
            // biFind
            // 
            biFind.Caption = "Find";
            biFind.Description = "Switch to Find";
            biFind.Id = 1;
            biFind.Name = "biFind";
            biFind.Tag = FindReplaceMode.Find;
            biFind.ItemClick += new ItemClickEventHandler(biFindReplaceMode_ItemClick);
            // 
            // biFindInFiles
            // 
            biFindInFiles.Caption = "Find in Files";
            biFindInFiles.Description = "Switch to Find in Files";
            biFindInFiles.Id = 2;
            biFindInFiles.Name = "biFindInFiles";
            biFindInFiles.Tag = FindReplaceMode.FindInFiles;
            biFindInFiles.ItemClick += new ItemClickEventHandler(biFindReplaceMode_ItemClick);
            // 
            // biSwitchReplace
            // 
            biSwitchReplace.ButtonStyle = BarButtonStyle.DropDown;
            biSwitchReplace.Caption = "Replace";
            biSwitchReplace.DropDownControl = replacePopup;
            biSwitchReplace.Id = 3;
            biSwitchReplace.Name = "biSwitchReplace";
            biSwitchReplace.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            biSwitchReplace.Tag = FindReplaceMode.Replace;
            biSwitchReplace.ItemClick += new ItemClickEventHandler(biFindReplaceMode_ItemClick);
            // 
            // replacePopup
            // 
            replacePopup.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(biReplace),
                new LinkPersistInfo(biReplaceInFiles) });
            replacePopup.Manager = barManager;
            replacePopup.Name = "replacePopup";
            // 
            // biReplace
            // 
            biReplace.Caption = "Replace";
            biReplace.Description = "Switch to Replace";
            biReplace.Id = 4;
            biReplace.Name = "biReplace";
            biReplace.Tag = FindReplaceMode.Replace;
            biReplace.ItemClick += new ItemClickEventHandler(biFindReplaceMode_ItemClick);
            // 
            // biReplaceInFiles
            // 
            biReplaceInFiles.Caption = "Replace in Files";
            biReplaceInFiles.Description = "Switch to Replace in Files";
            biReplaceInFiles.Id = 5;
            biReplaceInFiles.Name = "biReplaceInFiles";
            biReplaceInFiles.Tag = FindReplaceMode.ReplaceInFiles;
            biReplaceInFiles.ItemClick += new ItemClickEventHandler(biFindReplaceMode_ItemClick);
            // 
            // barAndDockingController
            // 
            barAndDockingController.PropertiesBar.AllowLinkLighting = false;
            barAndDockingController.PropertiesBar.DefaultGlyphSize = new Size(16, 16);
            barAndDockingController.PropertiesBar.DefaultLargeGlyphSize = new Size(32, 32);
            barAndDockingController.PropertiesBar.MenuAnimationType = DevExpress.XtraBars.AnimationType.None;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = DockStyle.Top;
            barDockControlTop.Location = new Point(0, 0);
            barDockControlTop.Size = new Size(471, 0);
            // 
            // biRegex_AnySingleCharacter
            // 
            biRegex_AnySingleCharacter.Caption = ".  Any single character";
            biRegex_AnySingleCharacter.Id = 7;
            biRegex_AnySingleCharacter.Name = "biRegex_AnySingleCharacter";
            biRegex_AnySingleCharacter.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_ZeroOrMore
            // 
            biRegex_ZeroOrMore.Caption = "*  Zero or more";
            biRegex_ZeroOrMore.Id = 6;
            biRegex_ZeroOrMore.Name = "biRegex_ZeroOrMore";
            biRegex_ZeroOrMore.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_OneOrMore
            // 
            biRegex_OneOrMore.Caption = "+  One or more";
            biRegex_OneOrMore.Id = 23;
            biRegex_OneOrMore.Name = "biRegex_OneOrMore";
            biRegex_OneOrMore.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_BeginningOfLine
            // 
            biRegex_BeginningOfLine.Caption = "^  Beginning of line";
            biRegex_BeginningOfLine.Id = 8;
            biRegex_BeginningOfLine.Name = "biRegex_BeginningOfLine";
            biRegex_BeginningOfLine.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_EndOfLine
            // 
            biRegex_EndOfLine.Caption = "$  End of line";
            biRegex_EndOfLine.Id = 9;
            biRegex_EndOfLine.Name = "biRegex_EndOfLine";
            biRegex_EndOfLine.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_BeginningOfWord
            // 
            biRegex_BeginningOfWord.Caption = "<  Beginning of word";
            biRegex_BeginningOfWord.Id = 10;
            biRegex_BeginningOfWord.Name = "biRegex_BeginningOfWord";
            biRegex_BeginningOfWord.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_EndOfWord
            // 
            biRegex_EndOfWord.Caption = ">  End of word";
            biRegex_EndOfWord.Id = 11;
            biRegex_EndOfWord.Name = "biRegex_EndOfWord";
            biRegex_EndOfWord.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_LineBreak
            // 
            biRegex_LineBreak.Visibility = BarItemVisibility.Never;
            biRegex_LineBreak.Caption = "\\n Line break";
            biRegex_LineBreak.Id = 12;
            biRegex_LineBreak.Name = "biRegex_LineBreak";
            biRegex_LineBreak.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_AnyOneCharacterInTheSet
            // 
            biRegex_AnyOneCharacterInTheSet.Caption = "[ ]  Any one character in the set";
            biRegex_AnyOneCharacterInTheSet.Id = 13;
            biRegex_AnyOneCharacterInTheSet.Name = "biRegex_AnyOneCharacterInTheSet";
            biRegex_AnyOneCharacterInTheSet.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_AnyOneCharacterNotInTheSet
            // 
            biRegex_AnyOneCharacterNotInTheSet.Caption = "[^ ]  Any one character not in the set";
            biRegex_AnyOneCharacterNotInTheSet.Id = 14;
            biRegex_AnyOneCharacterNotInTheSet.Name = "biRegex_AnyOneCharacterNotInTheSet";
            biRegex_AnyOneCharacterNotInTheSet.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_Or
            // 
            biRegex_Or.Caption = "|  Or";
            biRegex_Or.Id = 16;
            biRegex_Or.Name = "biRegex_Or";
            biRegex_Or.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_ESC
            // 
            biRegex_ESC.Caption = "\\  Escape Special Character";
            biRegex_ESC.Id = 17;
            biRegex_ESC.Name = "biRegex_ESC";
            biRegex_ESC.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_TagExpression
            // 
            biRegex_TagExpression.Caption = "{ }  Tag Expression";
            biRegex_TagExpression.Id = 18;
            biRegex_TagExpression.Name = "biRegex_TagExpression";
            biRegex_TagExpression.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_Identifier
            // 
            biRegex_Identifier.Caption = ":i  SQL identifier";
            biRegex_Identifier.Id = 19;
            biRegex_Identifier.Name = "biRegex_Identifier";
            biRegex_Identifier.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_QuotedString
            // 
            biRegex_QuotedString.Caption = ":q  Quoted string";
            biRegex_QuotedString.Id = 20;
            biRegex_QuotedString.Name = "biRegex_QuotedString";
            biRegex_QuotedString.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_SpaceOrTab
            // 
            biRegex_SpaceOrTab.Caption = ":b  Space or Tab";
            biRegex_SpaceOrTab.Id = 21;
            biRegex_SpaceOrTab.Name = "biRegex_SpaceOrTab";
            biRegex_SpaceOrTab.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegex_Integer
            // 
            biRegex_Integer.Caption = ":z  Integer";
            biRegex_Integer.Id = 22;
            biRegex_Integer.Name = "biRegex_Integer";
            biRegex_Integer.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biWC_AnyCharacter
            // 
            biWC_AnyCharacter.Caption = "*  Zero or more of any character";
            biWC_AnyCharacter.Id = 24;
            biWC_AnyCharacter.Name = "biWC_AnyCharacter";
            biWC_AnyCharacter.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biWC_AnySingleCharacter
            // 
            biWC_AnySingleCharacter.Caption = "?  Any single character";
            biWC_AnySingleCharacter.Id = 25;
            biWC_AnySingleCharacter.Name = "biWC_AnySingleCharacter";
            biWC_AnySingleCharacter.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biWC_AnySingleDigit
            // 
            biWC_AnySingleDigit.Caption = "#  Any single digit";
            biWC_AnySingleDigit.Id = 26;
            biWC_AnySingleDigit.Name = "biWC_AnySingleDigit";
            biWC_AnySingleDigit.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biWC_AnyOneCharacterInTheSet
            // 
            biWC_AnyOneCharacterInTheSet.Caption = "[ ]  Any one character in the set";
            biWC_AnyOneCharacterInTheSet.Id = 27;
            biWC_AnyOneCharacterInTheSet.Name = "biWC_AnyOneCharacterInTheSet";
            biWC_AnyOneCharacterInTheSet.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biWC_AnyOneCharacterNotInTheSet
            // 
            biWC_AnyOneCharacterNotInTheSet.Caption = "[! ]  Any one character not in the set";
            biWC_AnyOneCharacterNotInTheSet.Id = 28;
            biWC_AnyOneCharacterNotInTheSet.Name = "biWC_AnyOneCharacterNotInTheSet";
            biWC_AnyOneCharacterNotInTheSet.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biWC_ESC
            // 
            biWC_ESC.Caption = "\\  Escape Special Character";
            biWC_ESC.Id = 29;
            biWC_ESC.Name = "biWC_ESC";
            biWC_ESC.ItemClick += new ItemClickEventHandler(biPatternListFindItem_Clicked);
            // 
            // biRegexReplace_FindWhat
            // 
            biRegexReplace_FindWhat.Caption = "'Find What' Text";
            biRegexReplace_FindWhat.Id = 30;
            biRegexReplace_FindWhat.Name = "biRegexReplace_FindWhat";
            biRegexReplace_FindWhat.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE1
            // 
            biRegexReplace_TE1.Caption = "Tagged Expression 1";
            biRegexReplace_TE1.Id = 31;
            biRegexReplace_TE1.Name = "biRegexReplace_TE1";
            biRegexReplace_TE1.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE2
            // 
            biRegexReplace_TE2.Caption = "Tagged Expression 2";
            biRegexReplace_TE2.Id = 32;
            biRegexReplace_TE2.Name = "biRegexReplace_TE2";
            biRegexReplace_TE2.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE3
            // 
            biRegexReplace_TE3.Caption = "Tagged Expression 3";
            biRegexReplace_TE3.Id = 33;
            biRegexReplace_TE3.Name = "biRegexReplace_TE3";
            biRegexReplace_TE3.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE4
            // 
            biRegexReplace_TE4.Caption = "Tagged Expression 4";
            biRegexReplace_TE4.Id = 35;
            biRegexReplace_TE4.Name = "biRegexReplace_TE4";
            biRegexReplace_TE4.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE5
            // 
            biRegexReplace_TE5.Caption = "Tagged Expression 5";
            biRegexReplace_TE5.Id = 36;
            biRegexReplace_TE5.Name = "biRegexReplace_TE5";
            biRegexReplace_TE5.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE6
            // 
            biRegexReplace_TE6.Caption = "Tagged Expression 6";
            biRegexReplace_TE6.Id = 37;
            biRegexReplace_TE6.Name = "biRegexReplace_TE6";
            biRegexReplace_TE6.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE7
            // 
            biRegexReplace_TE7.Caption = "Tagged Expression 7";
            biRegexReplace_TE7.Id = 38;
            biRegexReplace_TE7.Name = "biRegexReplace_TE7";
            biRegexReplace_TE7.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE8
            // 
            biRegexReplace_TE8.Caption = "Tagged Expression 8";
            biRegexReplace_TE8.Id = 39;
            biRegexReplace_TE8.Name = "biRegexReplace_TE8";
            biRegexReplace_TE8.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // biRegexReplace_TE9
            // 
            biRegexReplace_TE9.Caption = "Tagged Expression 9";
            biRegexReplace_TE9.Id = 40;
            biRegexReplace_TE9.Name = "biRegexReplace_TE9";
            biRegexReplace_TE9.ItemClick += new ItemClickEventHandler(biPatternListReplaceItem_Clicked);
            // 
            // pnMain
            // 
            pnMain.AutoSize = true;
            pnMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 100F));
            pnMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnMain.Controls.Add(lbFind, 0, 0);
            pnMain.Controls.Add(cbFind, 0, 1);
            pnMain.Controls.Add(btnPatternListFind, 1, 1);
            pnMain.Controls.Add(lbReplace, 0, 2);
            pnMain.Controls.Add(cbReplace, 0, 3);
            pnMain.Controls.Add(btnPatternListReplace, 1, 3);
            pnMain.Controls.Add(lbLookIn, 0, 4);
            pnMain.Controls.Add(pnButtons, 0, 9);
            pnMain.Controls.Add(cbLookIn, 0, 5);
            pnMain.Controls.Add(btnChooseFolder, 1, 5);
            pnMain.Controls.Add(chkIncludeSubFolders, 0, 6);
            pnMain.Controls.Add(exFindOptions, 0, 7);
            pnMain.Controls.Add(exResultOptions, 0, 8);
            pnMain.Dock = DockStyle.Top;
            pnMain.Location = new Point(0, 0);
            pnMain.Margin = new Padding(0);
            pnMain.Name = "pnMain";
            pnMain.Padding = new Padding(4, 4, 4, 8);
            pnMain.RowCount = 10;
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnMain.Size = new Size(471, 253);
            pnMain.TabIndex = 0;
            pnMain.SizeChanged += new EventHandler(pnMain_SizeChanged);
            // 
            // lbFind
            // 
            pnMain.SetColumnSpan(lbFind, 2);
            lbFind.Location = new Point(4, 4);
            lbFind.Margin = new Padding(0, 0, 0, 4);
            lbFind.Name = "lbFind";
            lbFind.Padding = new Padding(3, 0, 0, 0);
            lbFind.Size = new Size(54, 13);
            lbFind.TabIndex = 0;
            lbFind.Text = "Fi&nd what:";
            // 
            // cbFind
            // 
            cbFind.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbFind.Location = new Point(4, 21);
            cbFind.Margin = new Padding(0, 0, 0, 8);
            cbFind.Name = "cbFind";
            cbFind.Properties.AllowRemoveMRUItems = false;
            cbFind.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbFind.Properties.CaseSensitiveSearch = true;
            cbFind.Properties.ImmediatePopup = false;
            cbFind.Properties.MaxItemCount = 20;
            cbFind.Properties.CloseUp += new CloseUpEventHandler(comboBox_ResetPopupSize);
            cbFind.Properties.EditValueChanged += new EventHandler(cbFind_EditValueChanged);
            cbFind.Size = new Size(439, 20);
            cbFind.TabIndex = 1;
            // 
            // btnPatternListFind
            // 
            btnPatternListFind.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnPatternListFind.Appearance.Options.UseFont = true;
            btnPatternListFind.ImageLocation = ImageLocation.MiddleCenter;
            btnPatternListFind.Kind = ButtonPredefines.DropDown;
            btnPatternListFind.Location = new Point(447, 21);
            btnPatternListFind.Margin = new Padding(4, 0, 0, 8);
            btnPatternListFind.Name = "btnPatternListFind";
            btnPatternListFind.Size = new Size(20, 20);
            btnPatternListFind.TabIndex = 14;
            btnPatternListFind.ToolTip = "Expression Builder";
            btnPatternListFind.Transparent = false;
            btnPatternListFind.Click += new EventHandler(btnPatternListFind_Clicked);
            // 
            // lbReplace
            // 
            pnMain.SetColumnSpan(lbReplace, 2);
            lbReplace.Location = new Point(4, 49);
            lbReplace.Margin = new Padding(0, 0, 0, 4);
            lbReplace.Name = "lbReplace";
            lbReplace.Padding = new Padding(3, 0, 0, 0);
            lbReplace.Size = new Size(68, 13);
            lbReplace.TabIndex = 3;
            lbReplace.Text = "Re&place with:";
            // 
            // cbReplace
            // 
            cbReplace.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbReplace.Location = new Point(4, 66);
            cbReplace.Margin = new Padding(0, 0, 0, 8);
            cbReplace.Name = "cbReplace";
            cbReplace.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbReplace.Properties.CaseSensitiveSearch = true;
            cbReplace.Properties.ImmediatePopup = false;
            cbReplace.Properties.MaxItemCount = 20;
            cbReplace.Properties.EditValueChanged += new EventHandler(cbReplace_EditValueChanged);
            cbReplace.Properties.CloseUp += new CloseUpEventHandler(comboBox_ResetPopupSize);
            cbReplace.Size = new Size(439, 20);
            cbReplace.TabIndex = 4;
            // 
            // btnPatternListReplace
            // 
            btnPatternListReplace.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnPatternListReplace.ImageLocation = ImageLocation.MiddleCenter;
            btnPatternListReplace.Kind = ButtonPredefines.DropDown;
            btnPatternListReplace.Location = new Point(447, 66);
            btnPatternListReplace.Margin = new Padding(4, 0, 0, 8);
            btnPatternListReplace.Name = "btnPatternListReplace";
            btnPatternListReplace.Size = new Size(20, 20);
            btnPatternListReplace.TabIndex = 22;
            btnPatternListReplace.ToolTip = "Expression Builder";
            btnPatternListReplace.Transparent = false;
            btnPatternListReplace.Click += new EventHandler(btnPatternListReplace_Clicked);
            // 
            // lbLookIn
            // 
            pnMain.SetColumnSpan(lbLookIn, 2);
            lbLookIn.Location = new Point(4, 94);
            lbLookIn.Margin = new Padding(0, 0, 0, 4);
            lbLookIn.Name = "lbLookIn";
            lbLookIn.Padding = new Padding(3, 0, 0, 0);
            lbLookIn.Size = new Size(40, 13);
            lbLookIn.TabIndex = 6;
            lbLookIn.Text = "&Look in:";
            // 
            // pnButtons
            // 
            pnButtons.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnButtons.AutoSize = true;
            pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnMain.SetColumnSpan(pnButtons, 2);
            pnButtons.Controls.Add(btnMark);
            pnButtons.Controls.Add(btnReplaceAll);
            pnButtons.Controls.Add(btnReplace);
            pnButtons.Controls.Add(btnFindAll);
            pnButtons.Controls.Add(btnFind);
            pnButtons.FlowDirection = FlowDirection.RightToLeft;
            pnButtons.Location = new Point(4, 218);
            pnButtons.Margin = new Padding(0, 4, 0, 4);
            pnButtons.Name = "pnButtons";
            pnButtons.Size = new Size(463, 27);
            pnButtons.TabIndex = 30;
            // 
            // btnFindAll
            // 
            btnFindAll.AutoSize = true;
            btnFindAll.Location = new Point(127, 4);
            btnFindAll.Margin = new Padding(4, 4, 0, 0);
            btnFindAll.Name = "btnFindAll";
            btnFindAll.Size = new Size(75, 23);
            btnFindAll.TabIndex = 1;
            btnFindAll.Tag = FindReplaceAction.FindAll;
            btnFindAll.Text = "Find &All";
            btnFindAll.Click += new EventHandler(btnFind_Click);
            // 
            // btnFind
            // 
            btnFind.AutoSize = true;
            btnFind.Location = new Point(48, 4);
            btnFind.Margin = new Padding(4, 4, 0, 0);
            btnFind.Name = "btnFind";
            btnFind.Size = new Size(75, 23);
            btnFind.TabIndex = 0;
            btnFind.Tag = FindReplaceAction.Find;
            btnFind.Text = "&Find Next";
            btnFind.Click += new EventHandler(btnFind_Click);
            // 
            // btnMark
            // 
            btnMark.AutoSize = true;
            btnMark.Location = new Point(376, 4);
            btnMark.Margin = new Padding(4, 4, 0, 0);
            btnMark.Name = "btnMark";
            btnMark.Size = new Size(87, 23);
            btnMark.TabIndex = 4;
            btnMark.Tag = FindReplaceAction.MarkAll;
            btnMark.Text = "&Bookmark All";
            btnMark.Click += new EventHandler(btnFind_Click);
            // 
            // btnReplaceAll
            // 
            btnReplaceAll.AutoSize = true;
            btnReplaceAll.Location = new Point(285, 4);
            btnReplaceAll.Margin = new Padding(4, 4, 0, 0);
            btnReplaceAll.Name = "btnReplaceAll";
            btnReplaceAll.Size = new Size(87, 23);
            btnReplaceAll.TabIndex = 3;
            btnReplaceAll.Tag = FindReplaceAction.ReplaceAll;
            btnReplaceAll.Text = "Replace &All";
            btnReplaceAll.Click += new EventHandler(btnFind_Click);
            // 
            // btnReplace
            // 
            btnReplace.AutoSize = true;
            btnReplace.Location = new Point(206, 4);
            btnReplace.Margin = new Padding(4, 4, 0, 0);
            btnReplace.Name = "btnReplace";
            btnReplace.Size = new Size(75, 23);
            btnReplace.TabIndex = 2;
            btnReplace.Tag = FindReplaceAction.Replace;
            btnReplace.Text = "&Replace";
            btnReplace.Click += new EventHandler(btnFind_Click);
            // 
            // cbLookIn
            // 
            cbLookIn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbLookIn.Location = new Point(4, 111);
            cbLookIn.Margin = new Padding(0);
            cbLookIn.Name = "cbLookIn";
            cbLookIn.Properties.AutoComplete = false;
            cbLookIn.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbLookIn.Properties.CloseUp += new CloseUpEventHandler(comboBox_ResetPopupSize);
            cbLookIn.Size = new Size(439, 20);
            cbLookIn.TabIndex = 7;
            cbLookIn.TextChanged += new EventHandler(cbLookIn_TextChanged);
            // 
            // btnChooseFolder
            // 
            btnChooseFolder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnChooseFolder.ImageLocation = ImageLocation.MiddleCenter;
            btnChooseFolder.Kind = ButtonPredefines.Ellipsis;
            btnChooseFolder.Location = new Point(447, 111);
            btnChooseFolder.Margin = new Padding(4, 0, 0, 0);
            btnChooseFolder.Name = "btnChooseFolder";
            btnChooseFolder.Size = new Size(20, 20);
            btnChooseFolder.TabIndex = 8;
            btnChooseFolder.TabStop = false;
            btnChooseFolder.ToolTip = "Choose Search Folders";
            btnChooseFolder.Transparent = false;
            btnChooseFolder.Click += new EventHandler(btnChooseFolder_Clicked);
            // 
            // chkIncludeSubFolders
            // 
            pnMain.SetColumnSpan(chkIncludeSubFolders, 2);
            chkIncludeSubFolders.EditValue = true;
            chkIncludeSubFolders.Location = new Point(4, 135);
            chkIncludeSubFolders.Margin = new Padding(0, 4, 0, 0);
            chkIncludeSubFolders.Name = "chkIncludeSubFolders";
            chkIncludeSubFolders.Properties.AutoWidth = true;
            chkIncludeSubFolders.Properties.Caption = "Include &sub-folders";
            chkIncludeSubFolders.Size = new Size(114, 19);
            chkIncludeSubFolders.TabIndex = 9;
            // 
            // exFindOptions
            // 
            exFindOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            exFindOptions.AutoHeight = true;
            pnMain.SetColumnSpan(exFindOptions, 2);
            exFindOptions.DrawLine = true;
            exFindOptions.ExpandEnabled = true;
            exFindOptions.IsExpanded = true;
            exFindOptions.Location = new Point(4, 162);
            exFindOptions.Margin = new Padding(0, 8, 0, 0);
            exFindOptions.Name = "exFindOptions";
            exFindOptions.Size = new Size(463, 22);
            exFindOptions.TabIndex = 10;
            exFindOptions.Text = "Find &options";
            // 
            // exResultOptions
            // 
            exResultOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            exResultOptions.AutoHeight = true;
            pnMain.SetColumnSpan(exResultOptions, 2);
            exResultOptions.DrawLine = true;
            exResultOptions.ExpandEnabled = true;
            exResultOptions.IsExpanded = true;
            exResultOptions.Location = new Point(4, 192);
            exResultOptions.Margin = new Padding(0, 8, 0, 0);
            exResultOptions.Name = "exResultOptions";
            exResultOptions.Size = new Size(463, 22);
            exResultOptions.TabIndex = 21;
            exResultOptions.Text = "&Result options";
            // 
            // pnFindOptions
            // 
            pnFindOptions.AutoSize = true;
            pnFindOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnFindOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 100F));
            pnFindOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Absolute, 20F));
            pnFindOptions.Controls.Add(chkCase, 0, 0);
            pnFindOptions.Controls.Add(chkWord, 0, 1);
            pnFindOptions.Controls.Add(chkSearchUp, 0, 2);
            pnFindOptions.Controls.Add(chkSearchHidden, 0, 3);
            pnFindOptions.Controls.Add(chkUse, 0, 4);
            pnFindOptions.Controls.Add(cbUse, 0, 5);
            pnFindOptions.Controls.Add(lbFileTypes, 0, 6);
            pnFindOptions.Controls.Add(cbFileTypes, 0, 7);
            pnFindOptions.Location = new Point(6, 283);
            pnFindOptions.Name = "pnFindOptions";
            pnFindOptions.Padding = new Padding(8, 4, 8, 8);
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnFindOptions.Size = new Size(217, 188);
            pnFindOptions.TabIndex = 2;
            // 
            // chkCase
            // 
            chkCase.Location = new Point(8, 4);
            chkCase.Margin = new Padding(0);
            chkCase.Name = "chkCase";
            chkCase.Properties.AutoWidth = true;
            chkCase.Properties.Caption = "Match &case";
            chkCase.Size = new Size(76, 19);
            chkCase.TabIndex = 0;
            // 
            // chkWord
            // 
            chkWord.Location = new Point(8, 27);
            chkWord.Margin = new Padding(0, 4, 0, 0);
            chkWord.Name = "chkWord";
            chkWord.Properties.AutoWidth = true;
            chkWord.Properties.Caption = "Match &whole word";
            chkWord.Size = new Size(109, 19);
            chkWord.TabIndex = 1;
            // 
            // chkSearchUp
            // 
            chkSearchUp.Location = new Point(8, 50);
            chkSearchUp.Margin = new Padding(0, 4, 0, 0);
            chkSearchUp.Name = "chkSearchUp";
            chkSearchUp.Properties.AutoWidth = true;
            chkSearchUp.Properties.Caption = "Search &up";
            chkSearchUp.Size = new Size(70, 19);
            chkSearchUp.TabIndex = 2;
            // 
            // chkSearchHidden
            // 
            chkSearchHidden.Location = new Point(8, 73);
            chkSearchHidden.Margin = new Padding(0, 4, 0, 0);
            chkSearchHidden.Name = "chkSearchHidden";
            chkSearchHidden.Properties.AutoWidth = true;
            chkSearchHidden.Properties.Caption = "Search &hidden text";
            chkSearchHidden.Size = new Size(113, 19);
            chkSearchHidden.TabIndex = 3;
            // 
            // chkUse
            // 
            chkUse.Location = new Point(8, 96);
            chkUse.Margin = new Padding(0, 4, 0, 4);
            chkUse.Name = "chkUse";
            chkUse.Properties.AutoWidth = true;
            chkUse.Properties.Caption = "Us&e:";
            chkUse.Size = new Size(44, 19);
            chkUse.TabIndex = 4;
            chkUse.CheckedChanged += new EventHandler(chkUse_CheckedChanged);
            // 
            // cbUse
            // 
            cbUse.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbUse.Location = new Point(28, 119);
            cbUse.Margin = new Padding(20, 0, 0, 0);
            cbUse.Name = "cbUse";
            cbUse.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbUse.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            cbUse.Properties.CloseUp += new CloseUpEventHandler(comboBox_ResetPopupSize);
            cbUse.Size = new Size(181, 20);
            cbUse.TabIndex = 5;
            // 
            // lbFileTypes
            // 
            lbFileTypes.Location = new Point(8, 143);
            lbFileTypes.Margin = new Padding(0, 4, 0, 4);
            lbFileTypes.Name = "lbFileTypes";
            lbFileTypes.Size = new Size(116, 13);
            lbFileTypes.TabIndex = 6;
            lbFileTypes.Text = "Look at these file &types:";
            // 
            // cbFileTypes
            // 
            cbFileTypes.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbFileTypes.Location = new Point(8, 160);
            cbFileTypes.Margin = new Padding(0);
            cbFileTypes.Name = "cbFileTypes";
            cbFileTypes.Properties.AllowRemoveMRUItems = false;
            cbFileTypes.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            cbFileTypes.Properties.ImmediatePopup = false;
            cbFileTypes.Properties.CloseUp += new CloseUpEventHandler(comboBox_ResetPopupSize);
            cbFileTypes.Size = new Size(201, 20);
            cbFileTypes.TabIndex = 7;
            cbFileTypes.QueryPopUp += new CancelEventHandler(cbFileTypes_QueryPopUp);
            // 
            // pnResultOptions
            // 
            pnResultOptions.AutoSize = true;
            pnResultOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnResultOptions.ColumnCount = 1;
            pnResultOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 100F));
            pnResultOptions.Controls.Add(chkFileNamesOnly, 0, 0);
            pnResultOptions.Controls.Add(chkKeepOpen, 0, 1);
            pnResultOptions.Location = new Point(229, 283);
            pnResultOptions.Name = "pnResultOptions";
            pnResultOptions.Padding = new Padding(8, 4, 8, 8);
            pnResultOptions.RowCount = 2;
            pnResultOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnResultOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnResultOptions.Size = new Size(236, 54);
            pnResultOptions.TabIndex = 2;
            // 
            // chkFileNamesOnly
            // 
            chkFileNamesOnly.Location = new Point(8, 4);
            chkFileNamesOnly.Margin = new Padding(0);
            chkFileNamesOnly.Name = "chkFileNamesOnly";
            chkFileNamesOnly.Properties.AutoWidth = true;
            chkFileNamesOnly.Properties.Caption = "&Display file names only";
            chkFileNamesOnly.Size = new Size(130, 19);
            chkFileNamesOnly.TabIndex = 0;
            // 
            // chkKeepOpen
            // 
            chkKeepOpen.Location = new Point(8, 27);
            chkKeepOpen.Margin = new Padding(0, 4, 0, 0);
            chkKeepOpen.Name = "chkKeepOpen";
            chkKeepOpen.Properties.AutoWidth = true;
            chkKeepOpen.Properties.Caption = "&Keep modified files open after Replace All";
            chkKeepOpen.Size = new Size(220, 19);
            chkKeepOpen.TabIndex = 1;
            // 
            // regexPopup
            // 
            regexPopup.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(biRegex_AnySingleCharacter),
                new LinkPersistInfo(biRegex_ZeroOrMore),
                new LinkPersistInfo(biRegex_OneOrMore),
                new LinkPersistInfo(biRegex_BeginningOfLine, true),
                new LinkPersistInfo(biRegex_EndOfLine),
                new LinkPersistInfo(biRegex_BeginningOfWord),
                new LinkPersistInfo(biRegex_EndOfWord),
                new LinkPersistInfo(biRegex_LineBreak),
                new LinkPersistInfo(biRegex_AnyOneCharacterInTheSet, true),
                new LinkPersistInfo(biRegex_AnyOneCharacterNotInTheSet),
                new LinkPersistInfo(biRegex_Or),
                new LinkPersistInfo(biRegex_ESC),
                new LinkPersistInfo(biRegex_TagExpression),
                new LinkPersistInfo(biRegex_Identifier, true),
                new LinkPersistInfo(biRegex_QuotedString),
                new LinkPersistInfo(biRegex_SpaceOrTab),
                new LinkPersistInfo(biRegex_Integer) });
            regexPopup.Manager = barManager;
            regexPopup.Name = "regexPopup";
            // 
            // wildcardPopup
            // 
            wildcardPopup.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(biWC_AnyCharacter),
                new LinkPersistInfo(biWC_AnySingleCharacter),
                new LinkPersistInfo(biWC_AnySingleDigit),
                new LinkPersistInfo(biWC_AnyOneCharacterInTheSet),
                new LinkPersistInfo(biWC_AnyOneCharacterNotInTheSet),
                new LinkPersistInfo(biWC_ESC) });
            wildcardPopup.Manager = barManager;
            wildcardPopup.Name = "wildcardPopup";
            // 
            // replaceRegexPopup
            // 
            replaceRegexPopup.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(biRegexReplace_FindWhat),
                new LinkPersistInfo(biRegexReplace_TE1),
                new LinkPersistInfo(biRegexReplace_TE2),
                new LinkPersistInfo(biRegexReplace_TE3),
                new LinkPersistInfo(biRegexReplace_TE4),
                new LinkPersistInfo(biRegexReplace_TE5),
                new LinkPersistInfo(biRegexReplace_TE6),
                new LinkPersistInfo(biRegexReplace_TE7),
                new LinkPersistInfo(biRegexReplace_TE8),
                new LinkPersistInfo(biRegexReplace_TE9) });
            replaceRegexPopup.Manager = barManager;
            replaceRegexPopup.Name = "replaceRegexPopup";
            // 
            // FindReplaceControl
            // 
            Controls.Add(pnResultOptions);
            Controls.Add(pnFindOptions);
            Controls.Add(pnMain);
            Controls.Add(barDockControlTop);
            MinimumSize = new Size(180, 200);
            Name = "FindReplaceControl";
            Size = new Size(471, 572);
            ((ISupportInitialize)barManager).EndInit();
            ((ISupportInitialize)findPopup).EndInit();
            ((ISupportInitialize)replacePopup).EndInit();
            ((ISupportInitialize)barAndDockingController).EndInit();
            pnMain.ResumeLayout(false);
            pnMain.PerformLayout();
            ((ISupportInitialize)cbFind.Properties).EndInit();
            ((ISupportInitialize)cbFind).EndInit();
            ((ISupportInitialize)cbReplace.Properties).EndInit();
            ((ISupportInitialize)cbReplace).EndInit();
            pnButtons.ResumeLayout(false);
            ((ISupportInitialize)cbLookIn.Properties).EndInit();
            ((ISupportInitialize)cbLookIn).EndInit();
            ((ISupportInitialize)chkIncludeSubFolders.Properties).EndInit();
            ((ISupportInitialize)chkIncludeSubFolders).EndInit();
            ((ISupportInitialize)exFindOptions).EndInit();
            ((ISupportInitialize)exResultOptions).EndInit();
            pnFindOptions.ResumeLayout(false);
            pnFindOptions.PerformLayout();
            ((ISupportInitialize)chkCase.Properties).EndInit();
            ((ISupportInitialize)chkCase).EndInit();
            ((ISupportInitialize)chkWord.Properties).EndInit();
            ((ISupportInitialize)chkWord).EndInit();
            ((ISupportInitialize)chkSearchUp.Properties).EndInit();
            ((ISupportInitialize)chkSearchUp).EndInit();
            ((ISupportInitialize)chkSearchHidden.Properties).EndInit();
            ((ISupportInitialize)chkSearchHidden).EndInit();
            ((ISupportInitialize)chkUse.Properties).EndInit();
            ((ISupportInitialize)chkUse).EndInit();
            ((ISupportInitialize)cbUse.Properties).EndInit();
            ((ISupportInitialize)cbUse).EndInit();
            ((ISupportInitialize)cbFileTypes.Properties).EndInit();
            ((ISupportInitialize)cbFileTypes).EndInit();
            pnResultOptions.ResumeLayout(false);
            ((ISupportInitialize)chkFileNamesOnly.Properties).EndInit();
            ((ISupportInitialize)chkFileNamesOnly).EndInit();
            ((ISupportInitialize)chkKeepOpen.Properties).EndInit();
            ((ISupportInitialize)chkKeepOpen).EndInit();
            ((ISupportInitialize)regexPopup).EndInit();
            ((ISupportInitialize)wildcardPopup).EndInit();
            ((ISupportInitialize)replaceRegexPopup).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first because every later step touches its controls. The
        /// controls are not filled from the parameters here; that happens in LoadParameters when
        /// Parameters raises Changed.
        /// </summary>
        public FindReplaceControl(IFindReplaceParameters parameters)
        {
            InitializeComponent();

            InitializeStrings();
            InitializeContextMenuItemsInfo();

            btnPatternListFind.Font = VisualStyleConstants.FontMonotype;
            btnPatternListReplace.Font = VisualStyleConstants.FontMonotype;

            SuspendLayout();

            pnFindOptions.Dock = DockStyle.Top;
            // Reparents the find options panel into its collapsible section, docked to the top so
            // it stacks inside the expander.
            exFindOptions.Controls.Add(pnFindOptions);

            pnResultOptions.Dock = DockStyle.Top;
            exResultOptions.Controls.Add(pnResultOptions);

            pnMain.Dock = DockStyle.Top;

            ResumeLayout();

            // Regular is added first and selected, so cbUse.SelectedItem is never null.
            // GetOptions, SaveParameters and btnPatternListFind_Clicked cast it without a check.
            cbUse.Properties.Items.Add(new PatternTypeItem(FindReplacePattern.Regular));
            cbUse.Properties.Items.Add(new PatternTypeItem(FindReplacePattern.Wildcards));
            cbUse.SelectedIndex = 0;

            barManager.Images = ServiceManager.Images.ImageList;
            biFind.ImageIndex = ServiceManager.Images.GetImageIndex(11);
            biFindInFiles.ImageIndex = ServiceManager.Images.GetImageIndex(13);
            biSwitchReplace.ImageIndex = ServiceManager.Images.GetImageIndex(12);
            biReplace.ImageIndex = ServiceManager.Images.GetImageIndex(12);
            biReplaceInFiles.ImageIndex = ServiceManager.Images.GetImageIndex(14);

            // The subscription is removed again in Dispose.
            Parameters = parameters;
            Parameters.Changed += Parameters_Changed;
            ServiceManager.Windows.WindowDeactivated += Windows_WindowDeactivated;
        }

        #endregion Constructor

        #region Properties

        public IFindReplaceParameters Parameters { get; private set; }
        /// <summary>
        /// A cbLookIn text that matches no item, such as typed folder paths, has no LookInPlaceItem
        /// and counts as Folders.
        /// </summary>
        private LookInPlace CurrentLookIn
        {
            get
            {
                LookInPlaceItem item = cbLookIn.SelectedItem as LookInPlaceItem;
                if (item == null)
                    return LookInPlace.Folders;
                return item.Place;
            }
        }
        /// <summary>
        /// Actions need both a non-empty search text and a non-empty look-in text. For example, an
        /// empty find box disables the whole button panel.
        /// </summary>
        private bool IsButtonsEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(cbFind.Text) && !string.IsNullOrEmpty(cbLookIn.Text);
            }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised by OnActionPerformed with the clicked button's FindReplaceAction tag; a null
        /// value means the sender carried no such tag.
        /// </summary>
        public event EventHandler<EventArgs<FindReplaceAction?>> ActionPerformed;

        #endregion Events

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the handlers the constructor attached, so the parameters object and the
                // window service keep no reference to a disposed control.
                if (Parameters != null)
                    Parameters.Changed -= Parameters_Changed;
                // The window service is gone when it disposes its windows while unloading.
                IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
                if (windowService != null)
                    windowService.WindowDeactivated -= Windows_WindowDeactivated;

                // The bar manager is disposed and nulled before the designer container, so it is
                // not referenced after disposal.
                if (barManager != null)
                {
                    barManager.Dispose();
                    barManager = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The controller is resolved only when the control loads. Its ContextChanged lets the
            // button states follow the active search target.
            ServiceManager.Container.Resolve<IFindReplaceController>().ContextChanged += FindReplaceControl_ContextChanged;
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // While a combo popup is open the key is not handled here, so Enter and other keys
            // reach the popup instead of starting a search.
            if (cbFind.IsPopupOpen || cbReplace.IsPopupOpen || cbLookIn.IsPopupOpen)
                return false;

            if (m.Msg == 256)
            {
                // For message 256, a WParam of 27 hides the window, but only when it is floating;
                // a docked window ignores that key here.
                if (Window.IsFloating && (int)m.WParam == 27)
                {
                    Window.Visible = false;
                    return true;
                }

                if ((int)m.WParam == 13)
                {
                    // A WParam of 13 first moves focus to the find box. It then runs Find All in
                    // Find in Files mode if that button is enabled, otherwise Find Next if
                    // enabled. The message still goes on to the base handler.
                    cbFind.Select();
                    if (btnFindAll.Enabled && Parameters.CurrentMode == FindReplaceMode.FindInFiles)
                        OnActionPerformed(btnFindAll);
                    else if (btnFind.Enabled)
                        OnActionPerformed(btnFind);
                }
            }

            return base.ProcessKeyPreview(ref m);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Recomputes the floating size before the base raises VisibleChanged, so a window that
            // is shown again gets the current height.
            OnFloatingSizeChanged();

            base.OnVisibleChanged(e);
        }

        public override Size FloatingSize
        {
            get
            {
                // Outside a StudioToolWindow the base size is used. Otherwise the width comes from
                // the dock panel and the height stops at the bottom of pnMain. For example, pnMain
                // at top 0 with height 253 gives a floating height of 253, leaving out the area
                // below the main panel.
                Devart.Shell.Studio.StudioToolWindow window = this.Window as Devart.Shell.Studio.StudioToolWindow;
                if (window == null)
                    return base.FloatingSize;

                Size size = window.DockPanel.Size;
                size.Height = pnMain.Top + pnMain.Height;
                return size;
            }
        }

        /// <summary>
        /// Appends one item per recent folder set in RecentFolders order and returns the first one,
        /// or null when there are none. LoadLookInPlaces uses that result to select the current
        /// Folders entry.
        /// </summary>
        private LookInPlaceItem AddFolderItems()
        {
            LookInPlaceItem globalFirst = null;
            foreach (FolderSet folderSet in Parameters.RecentFolders)
            {
                LookInPlaceItem item = new LookInPlaceItem(folderSet);
                cbLookIn.Properties.Items.Add(item);
                if (globalFirst == null)
                    globalFirst = item;
            }
            return globalFirst;
        }

        /// <summary>
        /// Bookmarking is offered only for the selected text and the open document.
        /// </summary>
        private bool CanMark(LookInPlace lookInPlace)
        {
            return lookInPlace == LookInPlace.SelectedText || lookInPlace == LookInPlace.OpenDocument;
        }

        /// <summary>
        /// Builds the option flags from the checkboxes, one flag per checked box. Regular is set
        /// only when Use is checked and the regular-expression pattern type is selected. A wildcard
        /// choice adds no flag here; it travels in Parameters.PatternType instead.
        /// </summary>
        private FindReplaceOptions GetOptions()
        {
            FindReplaceOptions result = FindReplaceOptions.None;
            if (chkCase.Checked)
                result |= FindReplaceOptions.CaseSensitive;
            if (chkFileNamesOnly.Checked)
                result |= FindReplaceOptions.FileNamesOnly;
            if (chkIncludeSubFolders.Checked)
                result |= FindReplaceOptions.IncludeSubFolders;
            if (chkKeepOpen.Checked)
                result |= FindReplaceOptions.KeepModifiedOpen;
            if (chkSearchHidden.Checked)
                result |= FindReplaceOptions.SearchHiddenText;
            if (chkSearchUp.Checked)
                result |= FindReplaceOptions.SearchUp;
            if (chkUse.Checked && ((PatternTypeItem)cbUse.SelectedItem).PatternType == FindReplacePattern.Regular)
                result |= FindReplaceOptions.Regular;
            if (chkWord.Checked)
                result |= FindReplaceOptions.WholeWord;
            return result;
        }

        /// <summary>
        /// Each pattern menu item's Tag is an int read by biPatternListFindItem_Clicked. The 32768
        /// bit marks an item that wraps the selection, and the remaining bits index
        /// PatternBuilder.RegexStrings. The wildcard items reuse the same table, so the in-set
        /// items of both popups share one index.
        /// </summary>
        private void InitializeContextMenuItemsInfo()
        {
            biRegex_AnySingleCharacter.Tag = 1;
            biRegex_ZeroOrMore.Tag = 32768 | 24;
            biRegex_OneOrMore.Tag = 32768 | 15;
            biRegex_BeginningOfLine.Tag = 4;
            biRegex_EndOfLine.Tag = 9;
            biRegex_BeginningOfWord.Tag = 5;
            biRegex_EndOfWord.Tag = 10;
            biRegex_LineBreak.Tag = 14;
            biRegex_AnyOneCharacterInTheSet.Tag = 32768 | 16;
            biRegex_AnyOneCharacterNotInTheSet.Tag = 32768 | 17;
            biRegex_Or.Tag = 21;
            biRegex_ESC.Tag = 11;
            biRegex_TagExpression.Tag = 32768 | 20;
            biRegex_Identifier.Tag = 12;
            biRegex_QuotedString.Tag = 22;
            biRegex_SpaceOrTab.Tag = 23;
            biRegex_Integer.Tag = 13;

            biWC_AnyCharacter.Tag = 0;
            biWC_AnySingleCharacter.Tag = 2;
            biWC_AnySingleDigit.Tag = 3;
            biWC_AnyOneCharacterInTheSet.Tag = 32768 | 16;
            biWC_AnyOneCharacterNotInTheSet.Tag = 32768 | 18;
            biWC_ESC.Tag = 11;
        }

        /// <summary>
        /// Replaces the designer literals with resource strings; it must run after
        /// InitializeComponent has created the items.
        /// </summary>
        private void InitializeStrings()
        {
            btnMark.Text = ShellRes.FindReplaceControl_btnMark_Text;
            lbFind.Text = ShellRes.FindReplaceControl_lbFind_Text;
            lbReplace.Text = ShellRes.FindReplaceControl_lbReplace_Text;
            lbFileTypes.Text = ShellRes.FindReplaceControl_lbFileTypes_Text;
            btnFind.Text = ShellRes.FindReplaceControl_btnFind_Text;
            btnFindAll.Text = ShellRes.FindReplaceControl_btnFindAll_Text;
            btnReplace.Text = ShellRes.FindReplaceControl_btnReplace_Text;
            btnReplaceAll.Text = ShellRes.FindReplaceControl_btnReplaceAll_Text;
            lbLookIn.Text = ShellRes.FindReplaceControl_lbLookIn_Text;

            biFind.Caption = ShellRes.FindReplaceControl_biFind_Caption;
            biFind.Description = ShellRes.FindReplaceControl_biFind_Description;
            biFindInFiles.Caption = ShellRes.FindReplaceControl_biFindInFiles_Caption;
            biFindInFiles.Description = ShellRes.FindReplaceControl_biFindInFiles_Description;
            biReplace.Caption = ShellRes.FindReplaceControl_biReplace_Caption;
            biReplace.Description = ShellRes.FindReplaceControl_biReplace_Description;
            biReplaceInFiles.Caption = ShellRes.FindReplaceControl_biReplaceInFiles_Caption;
            biReplaceInFiles.Description = ShellRes.FindReplaceControl_biReplaceInFiles_Description;

            biRegex_AnySingleCharacter.Caption = ShellRes.FindReplaceControl_biRegexAnySingleCharacter_Caption;
            biRegex_ZeroOrMore.Caption = ShellRes.FindReplaceControl_biRegexZeroOrMore_Caption;
            biRegex_OneOrMore.Caption = ShellRes.FindReplaceControl_biRegexOneOrMore_Caption;
            biRegex_BeginningOfLine.Caption = ShellRes.FindReplaceControl_biRegexBeginningOfLine_Caption;
            biRegex_EndOfLine.Caption = ShellRes.FindReplaceControl_biRegexEndOfLine_Caption;
            biRegex_BeginningOfWord.Caption = ShellRes.FindReplaceControl_biRegexBeginningOfWord_Caption;
            biRegex_EndOfWord.Caption = ShellRes.FindReplaceControl_biRegexEndOfWord_Caption;
            biRegex_LineBreak.Caption = ShellRes.FindReplaceControl_biRegexLineBreak_Caption;
            biRegex_AnyOneCharacterInTheSet.Caption = ShellRes.FindReplaceControl_biRegexAnyOneCharacterInTheSet_Caption;
            biRegex_AnyOneCharacterNotInTheSet.Caption = ShellRes.FindReplaceControl_biRegexAnyOneCharacterNotInTheSet_Caption;
            biRegex_Or.Caption = ShellRes.FindReplaceControl_biRegexOr_Caption;
            biRegex_ESC.Caption = ShellRes.FindReplaceControl_biRegexESC_Caption;
            biRegex_TagExpression.Caption = ShellRes.FindReplaceControl_biRegexTagExpression_Caption;
            biRegex_Identifier.Caption = ShellRes.FindReplaceControl_biRegexIdentifier_Caption;
            biRegex_QuotedString.Caption = ShellRes.FindReplaceControl_biRegexQuotedString_Caption;
            biRegex_SpaceOrTab.Caption = ShellRes.FindReplaceControl_biRegexSpaceOrTab_Caption;
            biRegex_Integer.Caption = ShellRes.FindReplaceControl_biRegexInteger_Caption;

            biWC_AnyCharacter.Caption = ShellRes.FindReplaceControl_biWCAnyCharacter_Caption;
            biWC_AnySingleCharacter.Caption = ShellRes.FindReplaceControl_biWCAnySingleCharacter_Caption;
            biWC_AnySingleDigit.Caption = ShellRes.FindReplaceControl_biWCAnySingleDigit_Caption;
            biWC_AnyOneCharacterInTheSet.Caption = ShellRes.FindReplaceControl_biWCAnyOneCharacterInTheSet_Caption;
            biWC_AnyOneCharacterNotInTheSet.Caption = ShellRes.FindReplaceControl_biWCAnyOneCharacterNotInTheSet_Caption;
            biWC_ESC.Caption = ShellRes.FindReplaceControl_biWCESC_Caption;

            biRegexReplace_FindWhat.Caption = ShellRes.FindReplaceControl_biRegexReplaceFindWhat_Caption;
            biRegexReplace_TE1.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE1_Caption;
            biRegexReplace_TE2.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE2_Caption;
            biRegexReplace_TE3.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE3_Caption;
            biRegexReplace_TE4.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE4_Caption;
            biRegexReplace_TE5.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE5_Caption;
            biRegexReplace_TE6.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE6_Caption;
            biRegexReplace_TE7.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE7_Caption;
            biRegexReplace_TE8.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE8_Caption;
            biRegexReplace_TE9.Caption = ShellRes.FindReplaceControl_biRegexReplaceTE9_Caption;

            biSwitchFind.Caption = ShellRes.FindReplaceControl_biSwitchFind_Caption;
            biSwitchReplace.Caption = ShellRes.FindReplaceControl_biSwitchReplace_Caption;

            btnPatternListFind.ToolTip = ShellRes.FindReplaceControl_btnPatternListFind_ToolTip;
            btnPatternListReplace.ToolTip = ShellRes.FindReplaceControl_btnPatternListReplace_ToolTip;
            btnChooseFolder.ToolTip = ShellRes.FindReplaceControl_btnChooseFolder_ToolTip;

            chkIncludeSubFolders.Properties.Caption = ShellRes.FindReplaceControl_chkIncludeSubFolders_Properties_Caption;
            chkCase.Properties.Caption = ShellRes.FindReplaceControl_chkCase_Properties_Caption;
            chkWord.Properties.Caption = ShellRes.FindReplaceControl_chkWord_Properties_Caption;
            chkSearchUp.Properties.Caption = ShellRes.FindReplaceControl_chkSearchUp_Properties_Caption;
            chkSearchHidden.Properties.Caption = ShellRes.FindReplaceControl_chkSearchHidden_Properties_Caption;
            chkUse.Properties.Caption = ShellRes.FindReplaceControl_chkUse_Properties_Caption;
            chkFileNamesOnly.Properties.Caption = ShellRes.FindReplaceControl_chkFileNamesOnly_Properties_Caption;
            chkKeepOpen.Properties.Caption = ShellRes.FindReplaceControl_chkKeepOpen_Properties_Caption;

            exFindOptions.Text = ShellRes.FindReplaceControl_exFindOptions_Text;
            exResultOptions.Text = ShellRes.FindReplaceControl_exResultOptions_Text;
        }

        /// <summary>
        /// The main panel is auto-sized, so its height changes when sections expand, collapse or
        /// hide. FloatingSize depends on that height.
        /// </summary>
        private void pnMain_SizeChanged(object sender, EventArgs e)
        {
            OnFloatingSizeChanged();
        }

        /// <summary>
        /// Wired to the close-up of cbFind, cbReplace, cbLookIn, cbUse and cbFileTypes. It sets the
        /// popup window size back to Size.Empty each time the list closes.
        /// </summary>
        private void comboBox_ResetPopupSize(object sender, EventArgs e)
        {
            ((DevExpress.Utils.Win.IPopupControl)sender).PopupWindow.Size = Size.Empty;
        }

        /// <summary>
        /// Clears the accumulated auto-search text each time the file mask list is about to open.
        /// </summary>
        private void cbFileTypes_QueryPopUp(object sender, CancelEventArgs e)
        {
            cbFileTypes.AutoSearchText = string.Empty;
        }

        #region Options Routines

        /// <summary>
        /// The look-in list must be rebuilt before pnButtons.Enabled is set, because
        /// IsButtonsEnabled reads cbLookIn.Text.
        /// </summary>
        private void LoadControls()
        {
            UpdateFindReplaceControls();
            LoadLookInPlaces();
            UpdateFilterControl();

            chkIncludeSubFolders.Enabled = Parameters.CurrentLookIn == LookInPlace.Folders;
            chkIncludeSubFolders.Checked = ((Parameters.Options & FindReplaceOptions.IncludeSubFolders) != 0);
            chkCase.Checked = ((Parameters.Options & FindReplaceOptions.CaseSensitive) != 0);
            chkWord.Checked = ((Parameters.Options & FindReplaceOptions.WholeWord) != 0);
            chkSearchUp.Checked = ((Parameters.Options & FindReplaceOptions.SearchUp) != 0);
            chkSearchHidden.Checked = ((Parameters.Options & FindReplaceOptions.SearchHiddenText) != 0);
            // One value drives four controls: all are checked or enabled exactly when the pattern
            // type is not Off.
            chkUse.Checked = btnPatternListFind.Enabled = btnPatternListReplace.Enabled = cbUse.Enabled = Parameters.PatternType != FindReplacePattern.Off;
            // File masks apply only when several files can be searched: all open documents or
            // folders.
            cbFileTypes.Enabled = Parameters.CurrentLookIn == LookInPlace.AllOpenDocuments || Parameters.CurrentLookIn == LookInPlace.Folders;
            pnButtons.Enabled = IsButtonsEnabled;
            btnMark.Enabled = CanMark(Parameters.CurrentLookIn);
        }

        /// <summary>
        /// Rebuilds the Look in list from AvailableLookInPlaces. The Folders place expands into one
        /// entry per recent folder set, and when Folders is current the first of those is selected.
        /// If there are no recent sets, nothing is selected.
        /// </summary>
        private void LoadLookInPlaces()
        {
            cbLookIn.BeginInit();
            try
            {
                cbLookIn.Properties.Items.Clear();
                LookInPlaceItem globalItem = null;
                foreach (LookInPlace lookInPlace in Parameters.AvailableLookInPlaces)
                {
                    LookInPlaceItem item = null;
                    if (lookInPlace == LookInPlace.Folders)
                        item = AddFolderItems();
                    else
                    {
                        item = new LookInPlaceItem(lookInPlace);
                        cbLookIn.Properties.Items.Add(item);
                    }
                    if (lookInPlace == Parameters.CurrentLookIn)
                        globalItem = item;
                }
                cbLookIn.SelectedItem = globalItem;
                // Typing is allowed only in the two file modes, where the user can enter folder
                // paths; the other modes only pick from the list.
                cbLookIn.Properties.TextEditStyle = Parameters.CurrentMode == FindReplaceMode.FindInFiles ||
                                                    Parameters.CurrentMode == FindReplaceMode.ReplaceInFiles
                                                        ? TextEditStyles.Standard
                                                        : TextEditStyles.HideTextEditor;
            }
            finally
            {
                cbLookIn.EndInit();
            }
        }

        private void UpdateFindReplaceControls()
        {
            cbFind.Properties.Items.Clear();
            foreach (string item in Parameters.RecentPatterns)
                cbFind.Properties.Items.Add(item);
            // Typed but unsaved text wins over the stored pattern. userPattern is null both before
            // any typing and after the box is emptied, so in those cases the stored pattern shows.
            cbFind.Text = userPattern ?? Parameters.Pattern;

            cbReplace.Properties.Items.Clear();
            foreach (string item in Parameters.RecentReplacePatterns)
                cbReplace.Properties.Items.Add(item);
            cbReplace.Text = userReplacePattern ?? Parameters.ReplacePattern;
        }

        /// <summary>
        /// Masks are added last to first. For example, RecentFileMasks of "*.sql", "*.txt" appear
        /// as "*.txt", then "*.sql". The stored FileMask is then selected.
        /// </summary>
        private void UpdateFilterControl()
        {
            cbFileTypes.Properties.Items.Clear();
            for (int i = Parameters.RecentFileMasks.Count - 1; i >= 0; i--)
                cbFileTypes.Properties.Items.Add(Parameters.RecentFileMasks[i]);
            cbFileTypes.SelectedItem = Parameters.FileMask;
        }

        /// <summary>
        /// Walks the list from the end, removing the trailing run of folder items and stopping at
        /// the first item without a FolderSet. It then appends the current recent folder sets. The
        /// selection is not restored here.
        /// </summary>
        private void UpdateLookInFolders()
        {
            cbLookIn.BeginInit();
            try
            {
                for (int i =  cbLookIn.Properties.Items.Count - 1; i >= 0; i--)
                {
                    LookInPlaceItem item = cbLookIn.Properties.Items[i] as LookInPlaceItem;
                    if (item == null || item.Folders == null)
                        break;
                    cbLookIn.Properties.Items.RemoveAt(i);
                }
                AddFolderItems();
            }
            finally
            {
                cbLookIn.EndInit();
            }
        }

        /// <summary>
        /// Copies every control into Parameters in one BeginUpdate/EndUpdate batch. The suppress
        /// flag is reset only after EndUpdate, so any Changed raised while the batch closes is
        /// ignored instead of reloading the controls.
        /// </summary>
        private void SaveParameters(bool actionPerformed)
        {
            suppressParametersChanges = true;
            Parameters.BeginUpdate();
            try
            {
                Parameters.FileMask = cbFileTypes.Text;
                Parameters.Options = GetOptions();
                Parameters.Pattern = cbFind.Text;
                Parameters.PatternType = chkUse.Checked ? ((PatternTypeItem)cbUse.SelectedItem).PatternType : FindReplacePattern.Off;
                Parameters.ReplacePattern = cbReplace.Text;
                LookInPlaceItem lookInItem = cbLookIn.SelectedItem as LookInPlaceItem;
                // Text that matches no item is stored as an unnamed folder set built from that
                // text.
                if (lookInItem == null)
                    lookInItem = new LookInPlaceItem(cbLookIn.Text);
                Parameters.CurrentLookIn = lookInItem.Place;
                if (lookInItem.Place == LookInPlace.Folders)
                    Parameters.CurrentFolderSet = lookInItem.Folders;
                // Only a real action records the current pattern, replacement and masks as recent
                // items. Afterwards the find and replace MRU lists are refilled to show them.
                if (actionPerformed)
                    Parameters.UpdateRecentItems();
            }
            finally
            {
                Parameters.EndUpdate();
                suppressParametersChanges = false;
            }

            if (actionPerformed)
                UpdateFindReplaceControls();
        }

        /// <summary>
        /// UpdateButtons runs after LoadControls because it checks pnButtons.Enabled, which
        /// LoadControls sets.
        /// </summary>
        private void LoadParameters()
        {
            UpdateToolBar();
            UpdateControlsLayout();
            LoadControls();
            UpdateButtons();

            UpdateHelpKeyword();
        }

        #endregion Options Routines

        #region UI Routines

        /// <summary>
        /// Inserts "$n", where n is the position of the clicked link in replaceRegexPopup. The
        /// 'Find What' item is first, so it gives "$0"; Tagged Expression 2 gives "$2". Any
        /// selection is replaced. For example, "abc" with the caret at 2 and Tagged Expression 2
        /// becomes "ab$2c" with the caret at 4.
        /// </summary>
        private void biPatternListReplaceItem_Clicked(object sender, ItemClickEventArgs e)
        {
            // Selection start and length are read before Text is reassigned, because reassigning
            // Text can reset them.
            int start = cbReplace.SelectionStart;
            StringBuilder sb = new StringBuilder(this.cbReplace.Text);
            string newPattern = string.Format(CultureInfo.CurrentCulture, "${0}", 
                this.replaceRegexPopup.ItemLinks.IndexOf(e.Link));
            if (cbReplace.SelectionLength != 0)
                sb.Remove(cbReplace.SelectionStart, cbReplace.SelectionLength);
            sb.Insert(cbReplace.SelectionStart, newPattern);
            start += newPattern.Length;
            this.cbReplace.Text = sb.ToString();
            cbReplace.Focus();
            cbReplace.SelectionLength = 0;
            cbReplace.SelectionStart = start;
        }

        /// <summary>
        /// Edits the find text from a pattern menu item. An operator item replaces the selection
        /// with its RegexStrings entry and leaves the caret after it. A wrapper item surrounds the
        /// selection with a before and an after string.
        /// </summary>
        private void biPatternListFindItem_Clicked(object sender, ItemClickEventArgs e)
        {
            BarItem item = e.Item;
            StringBuilder sb = new StringBuilder(this.cbFind.Text);
            int tag = (int)item.Tag;
            int start = cbFind.SelectionStart;
            bool selectionIsEmpty = true;
            if ((tag & 32768) == 0)// Operator
            {
                string newPattern = PatternBuilder.RegexStrings[tag];
                if (cbFind.SelectionLength != 0)
                    sb.Remove(cbFind.SelectionStart, cbFind.SelectionLength);
                sb.Insert(cbFind.SelectionStart, newPattern);
                start += newPattern.Length;
            }
            else // Wrapper
            {
                // Strips the wrapper bit, leaving the RegexStrings index. For example, 32768 | 16
                // becomes 16.
                tag &= ~32768;
                string addBefore; string addAfter;
                switch (tag)
                {
                    case 16: // AnyOneCharacterInTheSet
                    case 17: // AnyOneCharacterNotInTheSet
                    case 18: // AnyOneCharacterNotInTheSet
                        addBefore = PatternBuilder.RegexStrings[tag];
                        addAfter = PatternBuilder.RegexStrings[7];
                        break;
                    case 15: // OneOrMore
                    case 24: // ZeroOrMore
                        // With a selection, the quantifier applies to the whole selection: it is
                        // wrapped with entries 19 and 6, followed by the quantifier itself.
                        // Without a selection, only the quantifier is appended at the caret.
                        if (cbFind.SelectionLength > 0)
                        {
                            addBefore = PatternBuilder.RegexStrings[19];
                            addAfter = PatternBuilder.RegexStrings[6] + PatternBuilder.RegexStrings[tag];
                            break;
                        }
                        else
                        {
                            // Only this branch clears the flag, which moves the caret past the
                            // inserted text instead of just after addBefore.
                            selectionIsEmpty = false;
                            addBefore = string.Empty;
                            addAfter = PatternBuilder.RegexStrings[tag];
                            break;
                        }
                    default:
                        addBefore = PatternBuilder.RegexStrings[20];
                        addAfter = PatternBuilder.RegexStrings[8];
                        break;
                }
                // The after text is inserted first, at the selection end, so the later insert at
                // the selection start does not shift its position.
                sb.Insert(cbFind.SelectionStart + cbFind.SelectionLength, addAfter);
                sb.Insert(cbFind.SelectionStart, addBefore);
                // The caret lands just after addBefore, at the start of the wrapped text. For
                // example, in "abc" with "b" selected and an addBefore of length 1, the caret goes
                // to 2. In the no-selection quantifier case in "abc" with the caret at 3, it moves
                // to 3 plus the quantifier length.
                start += addBefore.Length;
                if (!selectionIsEmpty)
                    start += cbFind.SelectionLength + addAfter.Length;
            }
            this.cbFind.Text = sb.ToString();
            cbFind.Focus();
            cbFind.SelectionLength = 0;
            cbFind.SelectionStart = start;
        }

        /// <summary>
        /// Shows the regular-expression menu or the wildcard menu, depending on the Use combo. The
        /// menu opens at the button's top-right corner, converted to screen coordinates through the
        /// parent because Right and Top are in parent coordinates.
        /// </summary>
        private void btnPatternListFind_Clicked(object sender, EventArgs e)
        {
            ((cbUse.SelectedItem as PatternTypeItem).PatternType == FindReplacePattern.Regular ?
                (PopupMenu)this.regexPopup : (PopupMenu)this.wildcardPopup).ShowPopup(this.btnPatternListFind.Parent.PointToScreen(
                new Point(this.btnPatternListFind.Right, this.btnPatternListFind.Top)));
        }

        private void btnPatternListReplace_Clicked(object sender, EventArgs e)
        {
            replaceRegexPopup.ShowPopup(this.btnPatternListReplace.Parent.PointToScreen(
                new Point(this.btnPatternListReplace.Right, this.btnPatternListReplace.Top)));
        }

        /// <summary>
        /// The dialog gets the selected item's FolderSet, which is null for a non-folder place, or
        /// the raw typed text when nothing is selected.
        /// </summary>
        private void btnChooseFolder_Clicked(object sender, EventArgs e)
        {
            object folders = cbLookIn.Text;
            LookInPlaceItem lookInPlaceItem = cbLookIn.SelectedItem as LookInPlaceItem;
            if (lookInPlaceItem != null)
                folders = lookInPlaceItem.Folders;
            using (ChooseFolderForm folderForm = new ChooseFolderForm(Parameters, folders))
            {
                DialogResult dialogResult = folderForm.ShowDialog(this);
                // The folder entries are rebuilt whatever the dialog result.
                UpdateLookInFolders();
                if (dialogResult == DialogResult.OK)
                {
                    FolderSet folderSet = folderForm.CurrentFolders;
                    // A named set is found again among the rebuilt items by comparing Folders with
                    // ==. An unnamed set is shown as its folder text, which goes through
                    // cbLookIn_TextChanged.
                    if (folderSet.IsNamed)
                    {
                        LookInPlaceItem lipItem = Algorithms.FindFirstWhere(
                            Algorithms.TypedAs<LookInPlaceItem>((IList)cbLookIn.Properties.Items),
                            item => item.Folders == folderSet);
                        cbLookIn.SelectedItem = lipItem;
                    }
                    else
                        cbLookIn.Text = folderSet.Folders;
                }
            }
        }

        private void chkUse_CheckedChanged(object sender, EventArgs e)
        {
            cbUse.Enabled = btnPatternListFind.Enabled = btnPatternListReplace.Enabled = chkUse.Checked;
        }

        /// <summary>
        /// Besides enabling the buttons, remembers the typed text. An empty box stores null, so a
        /// reload falls back to the stored pattern.
        /// </summary>
        private void cbFind_EditValueChanged(object sender, EventArgs e)
        {
            this.pnButtons.Enabled = IsButtonsEnabled;
            userPattern = string.IsNullOrEmpty(cbFind.Text) ? null : cbFind.Text;
        }

        private void cbReplace_EditValueChanged(object sender, EventArgs e)
        {
            userReplacePattern = string.IsNullOrEmpty(cbReplace.Text) ? null : cbReplace.Text;
        }

        /// <summary>
        /// Saves the current state without recording recent items, then invokes the standard
        /// command named after the item's mode tag. The switch buttons' tags are reset by
        /// UpdateToolBar, so clicking their main part keeps the current family, plain or in-files.
        /// </summary>
        private void biFindReplaceMode_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveParameters(false);
            switch((FindReplaceMode) e.Item.Tag)
            {
                case FindReplaceMode.Find:
                    ServiceManager.Commands.InvokeCommand("Find", "Standard", null);
                    break;
                case FindReplaceMode.FindInFiles:
                    ServiceManager.Commands.InvokeCommand("FindInFiles", "Standard", null);
                    break;
                case FindReplaceMode.Replace:
                    ServiceManager.Commands.InvokeCommand("Replace", "Standard", null);
                    break;
                case FindReplaceMode.ReplaceInFiles:
                    ServiceManager.Commands.InvokeCommand("ReplaceInFiles", "Standard", null);
                    break;
            }
        }

        private void btnFind_Click(object sender, EventArgs e)
        {
            OnActionPerformed(sender);
        }

        /// <summary>
        /// A null item here means typed folder text, treated like Folders. In that case
        /// chkIncludeSubFolders is enabled, so the || short-circuits and lookInItem.Place is never
        /// read while null. Bookmarking requires an actual item that passes CanMark.
        /// </summary>
        private void cbLookIn_TextChanged(object sender, EventArgs e)
        {
            LookInPlaceItem lookInItem = cbLookIn.SelectedItem as LookInPlaceItem;
            chkIncludeSubFolders.Enabled = lookInItem == null || lookInItem.Place == LookInPlace.Folders;
            cbFileTypes.Enabled = chkIncludeSubFolders.Enabled || lookInItem.Place == LookInPlace.AllOpenDocuments;
            btnMark.Enabled = lookInItem != null && CanMark(lookInItem.Place);
            pnButtons.Enabled = IsButtonsEnabled;

            // CurrentLookIn is written with reloads suppressed, so typed text and other unsaved
            // edits are not overwritten. UpdateButtons then asks the target for the new place.
            suppressParametersChanges = true;
            try
            {
                // Typed text is stored as Folders here, as SaveParameters does.
                Parameters.CurrentLookIn = (lookInItem != null) ? lookInItem.Place : LookInPlace.Folders;
            }
            finally
            {
                suppressParametersChanges = false;
            }

            UpdateButtons();
        }

        #endregion UI Routines

        #region UI Updating Routines

        /// <summary>
        /// The two switch buttons show either the plain Find/Replace pair or the in-files pair,
        /// copying caption, image and mode tag from the matching popup items. Down marks whether
        /// the find or the replace side is active.
        /// </summary>
        private void UpdateToolBar()
        {
            FindReplaceMode mode = Parameters.CurrentMode;
            if (mode == FindReplaceMode.Find || mode == FindReplaceMode.Replace)
            {
                biSwitchFind.Caption = ShellRes.FindReplaceControl_biFind_Caption;
                biSwitchFind.ImageIndex = biFind.ImageIndex;
                biSwitchReplace.Caption = ShellRes.FindReplaceControl_biReplace_Caption;
                biSwitchReplace.ImageIndex = biReplace.ImageIndex;
                biSwitchFind.Tag = FindReplaceMode.Find;
                biSwitchReplace.Tag = FindReplaceMode.Replace;
            }
            else if (mode == FindReplaceMode.FindInFiles || mode == FindReplaceMode.ReplaceInFiles)
            {
                biSwitchFind.Caption = ShellRes.FindReplaceControl_biFindInFiles_Caption;
                biSwitchFind.ImageIndex = biFindInFiles.ImageIndex;
                biSwitchReplace.Caption = ShellRes.FindReplaceControl_biReplaceInFiles_Caption;
                biSwitchReplace.ImageIndex = biReplaceInFiles.ImageIndex;
                biSwitchFind.Tag = FindReplaceMode.FindInFiles;
                biSwitchReplace.Tag = FindReplaceMode.ReplaceInFiles;
            }
            biSwitchFind.Down = mode == FindReplaceMode.Find || mode == FindReplaceMode.FindInFiles;
            biSwitchReplace.Down = mode == FindReplaceMode.Replace || mode == FindReplaceMode.ReplaceInFiles;
        }

        /// <summary>
        /// Shows the controls each mode needs: the replace row in both replace modes; folder
        /// controls and file masks in both file modes; Find All only in Find in Files; Replace and
        /// Replace All in both replace modes; Bookmark All only in Find. Find Next is never hidden.
        /// </summary>
        private void UpdateControlsLayout()
        {
            FindReplaceMode mode = Parameters.CurrentMode;
            bool mReplace = (mode == FindReplaceMode.Replace || mode == FindReplaceMode.ReplaceInFiles);
            bool mFiles = (mode == FindReplaceMode.FindInFiles || mode == FindReplaceMode.ReplaceInFiles);

            SuspendLayout();
            try
            {
                lbReplace.Visible = this.cbReplace.Visible = this.btnPatternListReplace.Visible = mReplace;
                chkIncludeSubFolders.Visible = btnChooseFolder.Visible = mFiles;
                // In file modes the look-in combo takes one column, leaving the second for the
                // folder chooser button.
                pnMain.SetColumnSpan(this.cbLookIn, mFiles ? 1 : 2);
                btnFindAll.Visible = (mode == FindReplaceMode.FindInFiles);
                btnReplace.Visible = btnReplaceAll.Visible = mReplace;
                btnMark.Visible = (mode == FindReplaceMode.Find);

                // The contents of a collapsed options section are not touched, so their visibility
                // stays as last set until a later call while expanded.
                if (exFindOptions.IsExpanded)
                {
                    exFindOptions.BeginUpdateLayout();
                    try
                    {
                        lbFileTypes.Visible = this.cbFileTypes.Visible = mFiles;
                        chkSearchUp.Visible = chkSearchHidden.Visible = !mFiles;
                    }
                    finally
                    {
                        exFindOptions.EndUpdateLayout();
                    }
                }
                exResultOptions.Visible = mFiles;
                if (mFiles && exResultOptions.IsExpanded)
                {
                    exResultOptions.BeginUpdateLayout();
                    try
                    {
                        chkKeepOpen.Visible = mode == FindReplaceMode.ReplaceInFiles;
                    }
                    finally
                    {
                        exResultOptions.EndUpdateLayout();
                    }
                }

            }
            finally
            {
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// When there is no target for the current look-in place, or the panel is disabled, the
        /// buttons keep their previous states. Otherwise each button follows the target's
        /// SupportedOperations, and this overrides the Bookmark All state set from CanMark. Replace
        /// All needs both Replace and FindAll.
        /// </summary>
        private void UpdateButtons()
        {
            ISearchable target = FindReplaceController.GetCurrentTarget(CurrentLookIn);
            if (target == null || !pnButtons.Enabled)
                return;

            FindReplaceOperations operations = target.SupportedOperations;
            btnFind.Enabled = operations.HasFlag(FindReplaceOperations.Find) && IsButtonsEnabled;
            btnFindAll.Enabled = operations.HasFlag(FindReplaceOperations.FindAll) && IsButtonsEnabled;
            btnMark.Enabled = operations.HasFlag(FindReplaceOperations.Mark);
            btnReplace.Enabled = operations.HasFlag(FindReplaceOperations.Replace) && IsButtonsEnabled;
            btnReplaceAll.Enabled = operations.HasFlag(FindReplaceOperations.Replace) && operations.HasFlag(FindReplaceOperations.FindAll) && IsButtonsEnabled;
        }

        private void UpdateHelpKeyword()
        {
            HelpKeyword = (Parameters.CurrentMode == FindReplaceMode.FindInFiles || Parameters.CurrentMode == FindReplaceMode.ReplaceInFiles)
                                ? CommonHelpKeywords.FindReplaceInFiles
                                : CommonHelpKeywords.FindReplaceForm;
        }

        #endregion UI Updating Routines

        #region Events Handling

        /// <summary>
        /// Any change made outside SaveParameters and cbLookIn_TextChanged rebuilds the whole form.
        /// </summary>
        private void Parameters_Changed(object sender, EventArgs e)
        {
            if (!suppressParametersChanges)
                LoadParameters();
        }

        /// <summary>
        /// Button states are refreshed only while the window is visible.
        /// </summary>
        private void FindReplaceControl_ContextChanged(object sender, EventArgs e)
        {
            if (Visible)
                UpdateButtons();
        }

        /// <summary>
        /// Reacts only when the deactivated window hosts this control. It saves without recording
        /// recent items and then drops the typed texts, so the next reload shows the stored
        /// patterns.
        /// </summary>
        private void Windows_WindowDeactivated(IWindow window)
        {
            IToolWindow toolWindow = window as IToolWindow;
            if (toolWindow != null && toolWindow.HostedControl == this)
            {
                SaveParameters(false);
                userPattern = null;
                userReplacePattern = null;
            }
        }

        /// <summary>
        /// With no subscribers nothing happens, not even saving. The sender must be one of the
        /// action buttons, whose Tag holds the FindReplaceAction passed to subscribers. Buttons are
        /// refreshed afterwards because the action may change what the target supports.
        /// </summary>
        private void OnActionPerformed(object sender)
        {
            if (ActionPerformed != null)
            {
                SaveParameters(true);
                ActionPerformed(this, new EventArgs<FindReplaceAction?>((sender as SimpleButton).Tag as FindReplaceAction?));
                UpdateButtons();
            }
        }

        #endregion Events Handling

        #endregion Methods
    }
}
