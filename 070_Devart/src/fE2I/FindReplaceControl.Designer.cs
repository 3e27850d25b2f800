using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;

namespace fE2I
{
	partial class FindReplaceControl : ToolWindowControl
	{
		private DevExpress.XtraBars.BarManager findReplaceBarManager;
		private DevExpress.XtraBars.Bar bar2;
		private StyledBarAndDockingController findReplaceToolBarController;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private SwitchButtonItem biSwitchFind;
		private DevExpress.XtraBars.PopupMenu findPopup;
		private DevExpress.XtraBars.BarButtonItem biFind;
		private DevExpress.XtraBars.BarButtonItem biFindInFiles;
		private SwitchButtonItem biSwitchReplace;
		private DevExpress.XtraBars.PopupMenu replacePopup;
		private DevExpress.XtraBars.BarButtonItem biReplace;
		private DevExpress.XtraBars.BarButtonItem biReplaceInFiles;
		private DevExpress.XtraEditors.LabelControl lbFind;
		private SEOt cbFind;
		private TransparentButton btnPatternListFind;
		private DevExpress.XtraEditors.LabelControl lbReplace;
		private SEOt cbReplace;
		private TransparentButton btnPatternListReplace;
		private DevExpress.XtraEditors.LabelControl lbLookIn;
		private DevExpress.XtraEditors.ComboBoxEdit cbLookIn;
		private TransparentButton btnChooseFolder;
		private DevExpress.XtraEditors.CheckEdit chkIncludeSubFolders;
		private ExpandableControl exFindOptions;
		private DevExpress.XtraEditors.CheckEdit chkCase;
		private DevExpress.XtraEditors.CheckEdit chkWord;
		private DevExpress.XtraEditors.CheckEdit chkSearchUp;
		private DevExpress.XtraEditors.CheckEdit chkSearchHidden;
		private DevExpress.XtraEditors.CheckEdit chkUse;
		private DevExpress.XtraEditors.ComboBoxEdit cbUse;
		private DevExpress.XtraEditors.LabelControl lbFileTypes;
		private DevExpress.XtraEditors.MRUEdit cbFileTypes;
		private ExpandableControl exResultOptions;
		private DevExpress.XtraEditors.CheckEdit chkFileNamesOnly;
		private DevExpress.XtraEditors.CheckEdit chkKeepOpen;
		private System.Windows.Forms.FlowLayoutPanel pnButtons;
		private DevExpress.XtraEditors.SimpleButton btnFind;
		private DevExpress.XtraEditors.SimpleButton btnFindAll;
		private DevExpress.XtraEditors.SimpleButton btnReplace;
		private DevExpress.XtraEditors.SimpleButton btnReplaceAll;
		private DevExpress.XtraEditors.SimpleButton btnMark;
		private DevExpress.XtraBars.PopupMenu regexPopup;
		private DevExpress.XtraBars.BarButtonItem biRegex_AnySingleCharacter;
		private DevExpress.XtraBars.BarButtonItem biRegex_ZeroOrMore;
		private DevExpress.XtraBars.BarButtonItem biRegex_OneOrMore;
		private DevExpress.XtraBars.BarButtonItem biRegex_BeginningOfLine;
		private DevExpress.XtraBars.BarButtonItem biRegex_EndOfLine;
		private DevExpress.XtraBars.BarButtonItem biRegex_BeginningOfWord;
		private DevExpress.XtraBars.BarButtonItem biRegex_EndOfWord;
		private DevExpress.XtraBars.BarButtonItem biRegex_LineBreak;
		private DevExpress.XtraBars.BarButtonItem biRegex_AnyOneCharacterInTheSet;
		private DevExpress.XtraBars.BarButtonItem biRegex_AnyOneCharacterNotInTheSet;
		private DevExpress.XtraBars.BarButtonItem biRegex_Or;
		private DevExpress.XtraBars.BarButtonItem biRegex_ESC;
		private DevExpress.XtraBars.BarButtonItem biRegex_TagExpression;
		private DevExpress.XtraBars.BarButtonItem biRegex_Identifier;
		private DevExpress.XtraBars.BarButtonItem biRegex_QuotedString;
		private DevExpress.XtraBars.BarButtonItem biRegex_SpaceOrTab;
		private DevExpress.XtraBars.BarButtonItem biRegex_Integer;
		private DevExpress.XtraBars.PopupMenu wildcardPopup;
		private DevExpress.XtraBars.BarButtonItem biWC_AnyCharacter;
		private DevExpress.XtraBars.BarButtonItem biWC_AnySingleCharacter;
		private DevExpress.XtraBars.BarButtonItem biWC_AnySingleDigit;
		private DevExpress.XtraBars.BarButtonItem biWC_AnyOneCharacterInTheSet;
		private DevExpress.XtraBars.BarButtonItem biWC_AnyOneCharacterNotInTheSet;
		private DevExpress.XtraBars.BarButtonItem biWC_ESC;
		private DevExpress.XtraBars.PopupMenu replaceRegexPopup;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_FindWhat;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE1;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE2;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE3;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE4;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE5;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE6;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE7;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE8;
		private DevExpress.XtraBars.BarButtonItem biRegexReplace_TE9;
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel pnMain;
		private TableLayoutPanel pnFindOptions;
		private TableLayoutPanel pnResultOptions;

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.findReplaceBarManager = new DevExpress.XtraBars.BarManager(this.components);
			this.bar2 = new DevExpress.XtraBars.Bar();
			this.biSwitchFind = new SwitchButtonItem();
			this.findPopup = new DevExpress.XtraBars.PopupMenu(this.components);
			this.biFind = new DevExpress.XtraBars.BarButtonItem();
			this.biFindInFiles = new DevExpress.XtraBars.BarButtonItem();
			this.biSwitchReplace = new SwitchButtonItem();
			this.replacePopup = new DevExpress.XtraBars.PopupMenu(this.components);
			this.biReplace = new DevExpress.XtraBars.BarButtonItem();
			this.biReplaceInFiles = new DevExpress.XtraBars.BarButtonItem();
			this.findReplaceToolBarController = new StyledBarAndDockingController(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.biRegex_AnySingleCharacter = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_ZeroOrMore = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_OneOrMore = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_BeginningOfLine = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_EndOfLine = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_BeginningOfWord = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_EndOfWord = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_LineBreak = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_AnyOneCharacterInTheSet = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_AnyOneCharacterNotInTheSet = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_Or = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_ESC = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_TagExpression = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_Identifier = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_QuotedString = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_SpaceOrTab = new DevExpress.XtraBars.BarButtonItem();
			this.biRegex_Integer = new DevExpress.XtraBars.BarButtonItem();
			this.biWC_AnyCharacter = new DevExpress.XtraBars.BarButtonItem();
			this.biWC_AnySingleCharacter = new DevExpress.XtraBars.BarButtonItem();
			this.biWC_AnySingleDigit = new DevExpress.XtraBars.BarButtonItem();
			this.biWC_AnyOneCharacterInTheSet = new DevExpress.XtraBars.BarButtonItem();
			this.biWC_AnyOneCharacterNotInTheSet = new DevExpress.XtraBars.BarButtonItem();
			this.biWC_ESC = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_FindWhat = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE1 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE2 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE3 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE4 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE5 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE6 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE7 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE8 = new DevExpress.XtraBars.BarButtonItem();
			this.biRegexReplace_TE9 = new DevExpress.XtraBars.BarButtonItem();
			this.pnMain = new System.Windows.Forms.TableLayoutPanel();
			this.lbFind = new DevExpress.XtraEditors.LabelControl();
			this.cbFind = new SEOt();
			this.btnPatternListFind = new TransparentButton();
			this.lbReplace = new DevExpress.XtraEditors.LabelControl();
			this.cbReplace = new SEOt();
			this.btnPatternListReplace = new TransparentButton();
			this.lbLookIn = new DevExpress.XtraEditors.LabelControl();
			this.pnButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.btnFindAll = new DevExpress.XtraEditors.SimpleButton();
			this.btnFind = new DevExpress.XtraEditors.SimpleButton();
			this.btnMark = new DevExpress.XtraEditors.SimpleButton();
			this.btnReplaceAll = new DevExpress.XtraEditors.SimpleButton();
			this.btnReplace = new DevExpress.XtraEditors.SimpleButton();
			this.cbLookIn = new DevExpress.XtraEditors.ComboBoxEdit();
			this.btnChooseFolder = new TransparentButton();
			this.chkIncludeSubFolders = new DevExpress.XtraEditors.CheckEdit();
			this.exFindOptions = new ExpandableControl();
			this.exResultOptions = new ExpandableControl();
			this.pnFindOptions = new TableLayoutPanel();
			this.chkCase = new DevExpress.XtraEditors.CheckEdit();
			this.chkWord = new DevExpress.XtraEditors.CheckEdit();
			this.chkSearchUp = new DevExpress.XtraEditors.CheckEdit();
			this.chkSearchHidden = new DevExpress.XtraEditors.CheckEdit();
			this.chkUse = new DevExpress.XtraEditors.CheckEdit();
			this.cbUse = new DevExpress.XtraEditors.ComboBoxEdit();
			this.lbFileTypes = new DevExpress.XtraEditors.LabelControl();
			this.cbFileTypes = new DevExpress.XtraEditors.MRUEdit();
			this.pnResultOptions = new TableLayoutPanel();
			this.chkFileNamesOnly = new DevExpress.XtraEditors.CheckEdit();
			this.chkKeepOpen = new DevExpress.XtraEditors.CheckEdit();
			this.regexPopup = new DevExpress.XtraBars.PopupMenu(this.components);
			this.wildcardPopup = new DevExpress.XtraBars.PopupMenu(this.components);
			this.replaceRegexPopup = new DevExpress.XtraBars.PopupMenu(this.components);
			((System.ComponentModel.ISupportInitialize)(this.findReplaceBarManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.findPopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.replacePopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.findReplaceToolBarController)).BeginInit();
			this.pnMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbFind)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFind.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbReplace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbReplace.Properties)).BeginInit();
			this.pnButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbLookIn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbLookIn.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeSubFolders)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeSubFolders.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.exFindOptions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.exResultOptions)).BeginInit();
			this.pnFindOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkCase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCase.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWord)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWord.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchUp.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchHidden)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchHidden.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUse)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUse.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUse)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUse.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFileTypes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFileTypes.Properties)).BeginInit();
			this.pnResultOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkFileNamesOnly)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkFileNamesOnly.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkKeepOpen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkKeepOpen.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.regexPopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.wildcardPopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.replaceRegexPopup)).BeginInit();
			this.SuspendLayout();
			// 
			// findReplaceBarManager
			// 
			this.findReplaceBarManager.AllowCustomization = false;
			this.findReplaceBarManager.AllowMoveBarOnToolbar = false;
			this.findReplaceBarManager.AllowQuickCustomization = false;
			this.findReplaceBarManager.AllowShowToolbarsPopup = false;
			this.findReplaceBarManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2});
			this.findReplaceBarManager.Controller = this.findReplaceToolBarController;
			this.findReplaceBarManager.DockControls.Add(this.barDockControlTop);
			this.findReplaceBarManager.Form = this;
			this.findReplaceBarManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.biSwitchFind,
            this.biFind,
            this.biFindInFiles,
            this.biSwitchReplace,
            this.biReplace,
            this.biReplaceInFiles,
            this.biRegex_AnySingleCharacter,
            this.biRegex_ZeroOrMore,
            this.biRegex_OneOrMore,
            this.biRegex_BeginningOfLine,
            this.biRegex_EndOfLine,
            this.biRegex_BeginningOfWord,
            this.biRegex_EndOfWord,
            this.biRegex_LineBreak,
            this.biRegex_AnyOneCharacterInTheSet,
            this.biRegex_AnyOneCharacterNotInTheSet,
            this.biRegex_Or,
            this.biRegex_ESC,
            this.biRegex_TagExpression,
            this.biRegex_Identifier,
            this.biRegex_QuotedString,
            this.biRegex_SpaceOrTab,
            this.biRegex_Integer,
            this.biWC_AnyCharacter,
            this.biWC_AnySingleCharacter,
            this.biWC_AnySingleDigit,
            this.biWC_AnyOneCharacterInTheSet,
            this.biWC_AnyOneCharacterNotInTheSet,
            this.biWC_ESC,
            this.biRegexReplace_FindWhat,
            this.biRegexReplace_TE1,
            this.biRegexReplace_TE2,
            this.biRegexReplace_TE3,
            this.biRegexReplace_TE4,
            this.biRegexReplace_TE5,
            this.biRegexReplace_TE6,
            this.biRegexReplace_TE7,
            this.biRegexReplace_TE8,
            this.biRegexReplace_TE9});
			this.findReplaceBarManager.MaxItemId = 41;
			// 
			// bar2
			// 
			this.bar2.BarName = "searchTools";
			this.bar2.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
			this.bar2.DockCol = 0;
			this.bar2.DockRow = 0;
			this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.biSwitchFind),
            new DevExpress.XtraBars.LinkPersistInfo(this.biSwitchReplace, true)});
			this.bar2.OptionsBar.AllowQuickCustomization = false;
			this.bar2.OptionsBar.DisableClose = true;
			this.bar2.OptionsBar.DrawDragBorder = false;
			this.bar2.OptionsBar.RotateWhenVertical = false;
			this.bar2.OptionsBar.UseWholeRow = true;
			// 
			// biSwitchFind
			// 
			this.biSwitchFind.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			this.biSwitchFind.Caption = "Find";
			this.biSwitchFind.Down = true;
			this.biSwitchFind.DropDownControl = this.findPopup;
			this.biSwitchFind.Id = 0;
			this.biSwitchFind.Name = "biSwitchFind";
			this.biSwitchFind.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.biSwitchFind.Tag = FindReplaceMode.Find;
			this.biSwitchFind.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.switchItem_ItemClick);
			// 
			// findPopup
			// 
			this.findPopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.biFind),
            new DevExpress.XtraBars.LinkPersistInfo(this.biFindInFiles)});
			this.findPopup.Manager = this.findReplaceBarManager;
			this.findPopup.Name = "findPopup";
			// 
			// biFind
			// 
			this.biFind.Caption = "Find";
			this.biFind.Description = "Switch to Find";
			this.biFind.Id = 1;
			this.biFind.Name = "biFind";
			this.biFind.Tag = FindReplaceMode.Find;
			this.biFind.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.switchItem_ItemClick);
			// 
			// biFindInFiles
			// 
			this.biFindInFiles.Caption = "Find in Files";
			this.biFindInFiles.Description = "Switch to Find in Files";
			this.biFindInFiles.Id = 2;
			this.biFindInFiles.Name = "biFindInFiles";
			this.biFindInFiles.Tag = FindReplaceMode.FindInFiles;
			this.biFindInFiles.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.switchItem_ItemClick);
			// 
			// biSwitchReplace
			// 
			this.biSwitchReplace.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			this.biSwitchReplace.Caption = "Replace";
			this.biSwitchReplace.DropDownControl = this.replacePopup;
			this.biSwitchReplace.Id = 3;
			this.biSwitchReplace.Name = "biSwitchReplace";
			this.biSwitchReplace.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.biSwitchReplace.Tag = FindReplaceMode.Replace;
			this.biSwitchReplace.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.switchItem_ItemClick);
			// 
			// replacePopup
			// 
			this.replacePopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.biReplace),
            new DevExpress.XtraBars.LinkPersistInfo(this.biReplaceInFiles)});
			this.replacePopup.Manager = this.findReplaceBarManager;
			this.replacePopup.Name = "replacePopup";
			// 
			// biReplace
			// 
			this.biReplace.Caption = "Replace";
			this.biReplace.Description = "Switch to Replace";
			this.biReplace.Id = 4;
			this.biReplace.Name = "biReplace";
			this.biReplace.Tag = FindReplaceMode.Replace;
			this.biReplace.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.switchItem_ItemClick);
			// 
			// biReplaceInFiles
			// 
			this.biReplaceInFiles.Caption = "Replace in Files";
			this.biReplaceInFiles.Description = "Switch to Replace in Files";
			this.biReplaceInFiles.Id = 5;
			this.biReplaceInFiles.Name = "biReplaceInFiles";
			this.biReplaceInFiles.Tag = FindReplaceMode.ReplaceInFiles;
			this.biReplaceInFiles.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.switchItem_ItemClick);
			// 
			// findReplaceToolBarController
			// 
			this.findReplaceToolBarController.PropertiesBar.AllowLinkLighting = false;
			this.findReplaceToolBarController.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
			this.findReplaceToolBarController.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
			this.findReplaceToolBarController.PropertiesBar.MenuAnimationType = DevExpress.XtraBars.AnimationType.None;
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(471, 0);
			// 
			// biRegex_AnySingleCharacter
			// 
			this.biRegex_AnySingleCharacter.Caption = ".  Any single character";
			this.biRegex_AnySingleCharacter.Id = 7;
			this.biRegex_AnySingleCharacter.Name = "biRegex_AnySingleCharacter";
			this.biRegex_AnySingleCharacter.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_ZeroOrMore
			// 
			this.biRegex_ZeroOrMore.Caption = "*  Zero or more";
			this.biRegex_ZeroOrMore.Id = 6;
			this.biRegex_ZeroOrMore.Name = "biRegex_ZeroOrMore";
			this.biRegex_ZeroOrMore.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_OneOrMore
			// 
			this.biRegex_OneOrMore.Caption = "+  One or more";
			this.biRegex_OneOrMore.Id = 23;
			this.biRegex_OneOrMore.Name = "biRegex_OneOrMore";
			this.biRegex_OneOrMore.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_BeginningOfLine
			// 
			this.biRegex_BeginningOfLine.Caption = "^  Beginning of line";
			this.biRegex_BeginningOfLine.Id = 8;
			this.biRegex_BeginningOfLine.Name = "biRegex_BeginningOfLine";
			this.biRegex_BeginningOfLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_EndOfLine
			// 
			this.biRegex_EndOfLine.Caption = "$  End of line";
			this.biRegex_EndOfLine.Id = 9;
			this.biRegex_EndOfLine.Name = "biRegex_EndOfLine";
			this.biRegex_EndOfLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_BeginningOfWord
			// 
			this.biRegex_BeginningOfWord.Caption = "<  Beginning of word";
			this.biRegex_BeginningOfWord.Id = 10;
			this.biRegex_BeginningOfWord.Name = "biRegex_BeginningOfWord";
			this.biRegex_BeginningOfWord.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_EndOfWord
			// 
			this.biRegex_EndOfWord.Caption = ">  End of word";
			this.biRegex_EndOfWord.Id = 11;
			this.biRegex_EndOfWord.Name = "biRegex_EndOfWord";
			this.biRegex_EndOfWord.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_LineBreak
			// 
			this.biRegex_LineBreak.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			this.biRegex_LineBreak.Caption = "\\n Line break";
			this.biRegex_LineBreak.Id = 12;
			this.biRegex_LineBreak.Name = "biRegex_LineBreak";
			this.biRegex_LineBreak.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_AnyOneCharacterInTheSet
			// 
			this.biRegex_AnyOneCharacterInTheSet.Caption = "[ ]  Any one character in the set";
			this.biRegex_AnyOneCharacterInTheSet.Id = 13;
			this.biRegex_AnyOneCharacterInTheSet.Name = "biRegex_AnyOneCharacterInTheSet";
			this.biRegex_AnyOneCharacterInTheSet.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_AnyOneCharacterNotInTheSet
			// 
			this.biRegex_AnyOneCharacterNotInTheSet.Caption = "[^ ]  Any one character not in the set";
			this.biRegex_AnyOneCharacterNotInTheSet.Id = 14;
			this.biRegex_AnyOneCharacterNotInTheSet.Name = "biRegex_AnyOneCharacterNotInTheSet";
			this.biRegex_AnyOneCharacterNotInTheSet.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_Or
			// 
			this.biRegex_Or.Caption = "|  Or";
			this.biRegex_Or.Id = 16;
			this.biRegex_Or.Name = "biRegex_Or";
			this.biRegex_Or.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_ESC
			// 
			this.biRegex_ESC.Caption = "\\  Escape Special Character";
			this.biRegex_ESC.Id = 17;
			this.biRegex_ESC.Name = "biRegex_ESC";
			this.biRegex_ESC.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_TagExpression
			// 
			this.biRegex_TagExpression.Caption = "{ }  Tag Expression";
			this.biRegex_TagExpression.Id = 18;
			this.biRegex_TagExpression.Name = "biRegex_TagExpression";
			this.biRegex_TagExpression.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_Identifier
			// 
			this.biRegex_Identifier.Caption = ":i  SQL identifier";
			this.biRegex_Identifier.Id = 19;
			this.biRegex_Identifier.Name = "biRegex_Identifier";
			this.biRegex_Identifier.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_QuotedString
			// 
			this.biRegex_QuotedString.Caption = ":q  Quoted string";
			this.biRegex_QuotedString.Id = 20;
			this.biRegex_QuotedString.Name = "biRegex_QuotedString";
			this.biRegex_QuotedString.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_SpaceOrTab
			// 
			this.biRegex_SpaceOrTab.Caption = ":b  Space or Tab";
			this.biRegex_SpaceOrTab.Id = 21;
			this.biRegex_SpaceOrTab.Name = "biRegex_SpaceOrTab";
			this.biRegex_SpaceOrTab.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegex_Integer
			// 
			this.biRegex_Integer.Caption = ":z  Integer";
			this.biRegex_Integer.Id = 22;
			this.biRegex_Integer.Name = "biRegex_Integer";
			this.biRegex_Integer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biWC_AnyCharacter
			// 
			this.biWC_AnyCharacter.Caption = "*  Zero or more of any character";
			this.biWC_AnyCharacter.Id = 24;
			this.biWC_AnyCharacter.Name = "biWC_AnyCharacter";
			this.biWC_AnyCharacter.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biWC_AnySingleCharacter
			// 
			this.biWC_AnySingleCharacter.Caption = "?  Any single character";
			this.biWC_AnySingleCharacter.Id = 25;
			this.biWC_AnySingleCharacter.Name = "biWC_AnySingleCharacter";
			this.biWC_AnySingleCharacter.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biWC_AnySingleDigit
			// 
			this.biWC_AnySingleDigit.Caption = "#  Any single digit";
			this.biWC_AnySingleDigit.Id = 26;
			this.biWC_AnySingleDigit.Name = "biWC_AnySingleDigit";
			this.biWC_AnySingleDigit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biWC_AnyOneCharacterInTheSet
			// 
			this.biWC_AnyOneCharacterInTheSet.Caption = "[ ]  Any one character in the set";
			this.biWC_AnyOneCharacterInTheSet.Id = 27;
			this.biWC_AnyOneCharacterInTheSet.Name = "biWC_AnyOneCharacterInTheSet";
			this.biWC_AnyOneCharacterInTheSet.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biWC_AnyOneCharacterNotInTheSet
			// 
			this.biWC_AnyOneCharacterNotInTheSet.Caption = "[! ]  Any one character not in the set";
			this.biWC_AnyOneCharacterNotInTheSet.Id = 28;
			this.biWC_AnyOneCharacterNotInTheSet.Name = "biWC_AnyOneCharacterNotInTheSet";
			this.biWC_AnyOneCharacterNotInTheSet.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biWC_ESC
			// 
			this.biWC_ESC.Caption = "\\  Escape Special Character";
			this.biWC_ESC.Id = 29;
			this.biWC_ESC.Name = "biWC_ESC";
			this.biWC_ESC.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.patternItem_ItemClick);
			// 
			// biRegexReplace_FindWhat
			// 
			this.biRegexReplace_FindWhat.Caption = "'Find What' Text";
			this.biRegexReplace_FindWhat.Id = 30;
			this.biRegexReplace_FindWhat.Name = "biRegexReplace_FindWhat";
			this.biRegexReplace_FindWhat.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE1
			// 
			this.biRegexReplace_TE1.Caption = "Tagged Expression 1";
			this.biRegexReplace_TE1.Id = 31;
			this.biRegexReplace_TE1.Name = "biRegexReplace_TE1";
			this.biRegexReplace_TE1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE2
			// 
			this.biRegexReplace_TE2.Caption = "Tagged Expression 2";
			this.biRegexReplace_TE2.Id = 32;
			this.biRegexReplace_TE2.Name = "biRegexReplace_TE2";
			this.biRegexReplace_TE2.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE3
			// 
			this.biRegexReplace_TE3.Caption = "Tagged Expression 3";
			this.biRegexReplace_TE3.Id = 33;
			this.biRegexReplace_TE3.Name = "biRegexReplace_TE3";
			this.biRegexReplace_TE3.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE4
			// 
			this.biRegexReplace_TE4.Caption = "Tagged Expression 4";
			this.biRegexReplace_TE4.Id = 35;
			this.biRegexReplace_TE4.Name = "biRegexReplace_TE4";
			this.biRegexReplace_TE4.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE5
			// 
			this.biRegexReplace_TE5.Caption = "Tagged Expression 5";
			this.biRegexReplace_TE5.Id = 36;
			this.biRegexReplace_TE5.Name = "biRegexReplace_TE5";
			this.biRegexReplace_TE5.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE6
			// 
			this.biRegexReplace_TE6.Caption = "Tagged Expression 6";
			this.biRegexReplace_TE6.Id = 37;
			this.biRegexReplace_TE6.Name = "biRegexReplace_TE6";
			this.biRegexReplace_TE6.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE7
			// 
			this.biRegexReplace_TE7.Caption = "Tagged Expression 7";
			this.biRegexReplace_TE7.Id = 38;
			this.biRegexReplace_TE7.Name = "biRegexReplace_TE7";
			this.biRegexReplace_TE7.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE8
			// 
			this.biRegexReplace_TE8.Caption = "Tagged Expression 8";
			this.biRegexReplace_TE8.Id = 39;
			this.biRegexReplace_TE8.Name = "biRegexReplace_TE8";
			this.biRegexReplace_TE8.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// biRegexReplace_TE9
			// 
			this.biRegexReplace_TE9.Caption = "Tagged Expression 9";
			this.biRegexReplace_TE9.Id = 40;
			this.biRegexReplace_TE9.Name = "biRegexReplace_TE9";
			this.biRegexReplace_TE9.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.replaceRegexItem_ItemClick);
			// 
			// pnMain
			// 
			this.pnMain.AutoSize = true;
			this.pnMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnMain.ColumnStyles.Add(new ColumnStyle());
			this.pnMain.Controls.Add(this.lbFind, 0, 0);
			this.pnMain.Controls.Add(this.cbFind, 0, 1);
			this.pnMain.Controls.Add(this.btnPatternListFind, 1, 1);
			this.pnMain.Controls.Add(this.lbReplace, 0, 2);
			this.pnMain.Controls.Add(this.cbReplace, 0, 3);
			this.pnMain.Controls.Add(this.btnPatternListReplace, 1, 3);
			this.pnMain.Controls.Add(this.lbLookIn, 0, 4);
			this.pnMain.Controls.Add(this.pnButtons, 0, 9);
			this.pnMain.Controls.Add(this.cbLookIn, 0, 5);
			this.pnMain.Controls.Add(this.btnChooseFolder, 1, 5);
			this.pnMain.Controls.Add(this.chkIncludeSubFolders, 0, 6);
			this.pnMain.Controls.Add(this.exFindOptions, 0, 7);
			this.pnMain.Controls.Add(this.exResultOptions, 0, 8);
			this.pnMain.Dock = DockStyle.Top;
			this.pnMain.Location = new System.Drawing.Point(0, 0);
			this.pnMain.Margin = new Padding(0);
			this.pnMain.Name = "pnMain";
			this.pnMain.Padding = new Padding(4, 4, 4, 8);
			this.pnMain.RowCount = 10;
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.RowStyles.Add(new RowStyle());
			this.pnMain.Size = new System.Drawing.Size(471, 253);
			this.pnMain.TabIndex = 0;
			this.pnMain.SizeChanged += new System.EventHandler(this.pnMain_SizeChanged);
			// 
			// lbFind
			// 
			this.pnMain.SetColumnSpan(this.lbFind, 2);
			this.lbFind.Location = new System.Drawing.Point(4, 4);
			this.lbFind.Margin = new Padding(0, 0, 0, 4);
			this.lbFind.Name = "lbFind";
			this.lbFind.Padding = new Padding(3, 0, 0, 0);
			this.lbFind.Size = new System.Drawing.Size(54, 13);
			this.lbFind.TabIndex = 0;
			this.lbFind.Text = "Fi&nd what:";
			// 
			// cbFind
			// 
			this.cbFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cbFind.Location = new System.Drawing.Point(4, 21);
			this.cbFind.Margin = new Padding(0, 0, 0, 8);
			this.cbFind.Name = "cbFind";
			this.cbFind.Properties.AllowRemoveMRUItems = false;
			this.cbFind.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbFind.Properties.CaseSensitiveSearch = true;
			this.cbFind.Properties.ImmediatePopup = false;
			this.cbFind.Properties.MaxItemCount = 20;
			this.cbFind.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popup_CloseUp);
			this.cbFind.Properties.EditValueChanged += new System.EventHandler(this.cbFind_EditValueChanged);
			this.cbFind.Size = new System.Drawing.Size(439, 20);
			this.cbFind.TabIndex = 1;
			// 
			// btnPatternListFind
			// 
			this.btnPatternListFind.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPatternListFind.Appearance.Options.UseFont = true;
			this.btnPatternListFind.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.btnPatternListFind.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown;
			this.btnPatternListFind.Location = new System.Drawing.Point(447, 21);
			this.btnPatternListFind.Margin = new Padding(4, 0, 0, 8);
			this.btnPatternListFind.Name = "btnPatternListFind";
			this.btnPatternListFind.Size = new System.Drawing.Size(20, 20);
			this.btnPatternListFind.TabIndex = 14;
			this.btnPatternListFind.ToolTip = "Expression Builder";
			this.btnPatternListFind.Transparent = false;
			this.btnPatternListFind.Click += new System.EventHandler(this.btnPatternListFind_Click);
			// 
			// lbReplace
			// 
			this.pnMain.SetColumnSpan(this.lbReplace, 2);
			this.lbReplace.Location = new System.Drawing.Point(4, 49);
			this.lbReplace.Margin = new Padding(0, 0, 0, 4);
			this.lbReplace.Name = "lbReplace";
			this.lbReplace.Padding = new Padding(3, 0, 0, 0);
			this.lbReplace.Size = new System.Drawing.Size(68, 13);
			this.lbReplace.TabIndex = 3;
			this.lbReplace.Text = "Re&place with:";
			// 
			// cbReplace
			// 
			this.cbReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cbReplace.Location = new System.Drawing.Point(4, 66);
			this.cbReplace.Margin = new Padding(0, 0, 0, 8);
			this.cbReplace.Name = "cbReplace";
			this.cbReplace.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbReplace.Properties.CaseSensitiveSearch = true;
			this.cbReplace.Properties.ImmediatePopup = false;
			this.cbReplace.Properties.MaxItemCount = 20;
			this.cbReplace.Properties.EditValueChanged += new System.EventHandler(this.cbReplace_EditValueChanged);
			this.cbReplace.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popup_CloseUp);
			this.cbReplace.Size = new System.Drawing.Size(439, 20);
			this.cbReplace.TabIndex = 4;
			// 
			// btnPatternListReplace
			// 
			this.btnPatternListReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPatternListReplace.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.btnPatternListReplace.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown;
			this.btnPatternListReplace.Location = new System.Drawing.Point(447, 66);
			this.btnPatternListReplace.Margin = new Padding(4, 0, 0, 8);
			this.btnPatternListReplace.Name = "btnPatternListReplace";
			this.btnPatternListReplace.Size = new System.Drawing.Size(20, 20);
			this.btnPatternListReplace.TabIndex = 22;
			this.btnPatternListReplace.ToolTip = "Expression Builder";
			this.btnPatternListReplace.Transparent = false;
			this.btnPatternListReplace.Click += new System.EventHandler(this.btnPatternListReplace_Click);
			// 
			// lbLookIn
			// 
			this.pnMain.SetColumnSpan(this.lbLookIn, 2);
			this.lbLookIn.Location = new System.Drawing.Point(4, 94);
			this.lbLookIn.Margin = new Padding(0, 0, 0, 4);
			this.lbLookIn.Name = "lbLookIn";
			this.lbLookIn.Padding = new Padding(3, 0, 0, 0);
			this.lbLookIn.Size = new System.Drawing.Size(40, 13);
			this.lbLookIn.TabIndex = 6;
			this.lbLookIn.Text = "&Look in:";
			// 
			// pnButtons
			// 
			this.pnButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pnButtons.AutoSize = true;
			this.pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnMain.SetColumnSpan(this.pnButtons, 2);
			this.pnButtons.Controls.Add(this.btnMark);
			this.pnButtons.Controls.Add(this.btnReplaceAll);
			this.pnButtons.Controls.Add(this.btnReplace);
			this.pnButtons.Controls.Add(this.btnFindAll);
			this.pnButtons.Controls.Add(this.btnFind);
			this.pnButtons.FlowDirection = FlowDirection.RightToLeft;
			this.pnButtons.Location = new System.Drawing.Point(4, 218);
			this.pnButtons.Margin = new Padding(0, 4, 0, 4);
			this.pnButtons.Name = "pnButtons";
			this.pnButtons.Size = new System.Drawing.Size(463, 27);
			this.pnButtons.TabIndex = 30;
			// 
			// btnFindAll
			// 
			this.btnFindAll.AutoSize = true;
			this.btnFindAll.Location = new System.Drawing.Point(127, 4);
			this.btnFindAll.Margin = new Padding(4, 4, 0, 0);
			this.btnFindAll.Name = "btnFindAll";
			this.btnFindAll.Size = new System.Drawing.Size(75, 23);
			this.btnFindAll.TabIndex = 1;
			this.btnFindAll.Tag = HEWd.FindAll;
			this.btnFindAll.Text = "Find &All";
			this.btnFindAll.Click += new System.EventHandler(this.commandButton_Click);
			// 
			// btnFind
			// 
			this.btnFind.AutoSize = true;
			this.btnFind.Location = new System.Drawing.Point(48, 4);
			this.btnFind.Margin = new Padding(4, 4, 0, 0);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new System.Drawing.Size(75, 23);
			this.btnFind.TabIndex = 0;
			this.btnFind.Tag = HEWd.FindNext;
			this.btnFind.Text = "&Find Next";
			this.btnFind.Click += new System.EventHandler(this.commandButton_Click);
			// 
			// btnMark
			// 
			this.btnMark.AutoSize = true;
			this.btnMark.Location = new System.Drawing.Point(376, 4);
			this.btnMark.Margin = new Padding(4, 4, 0, 0);
			this.btnMark.Name = "btnMark";
			this.btnMark.Size = new System.Drawing.Size(87, 23);
			this.btnMark.TabIndex = 4;
			this.btnMark.Tag = HEWd.BookmarkAll;
			this.btnMark.Text = "&Bookmark All";
			this.btnMark.Click += new System.EventHandler(this.commandButton_Click);
			// 
			// btnReplaceAll
			// 
			this.btnReplaceAll.AutoSize = true;
			this.btnReplaceAll.Location = new System.Drawing.Point(285, 4);
			this.btnReplaceAll.Margin = new Padding(4, 4, 0, 0);
			this.btnReplaceAll.Name = "btnReplaceAll";
			this.btnReplaceAll.Size = new System.Drawing.Size(87, 23);
			this.btnReplaceAll.TabIndex = 3;
			this.btnReplaceAll.Tag = HEWd.ReplaceAll;
			this.btnReplaceAll.Text = "Replace &All";
			this.btnReplaceAll.Click += new System.EventHandler(this.commandButton_Click);
			// 
			// btnReplace
			// 
			this.btnReplace.AutoSize = true;
			this.btnReplace.Location = new System.Drawing.Point(206, 4);
			this.btnReplace.Margin = new Padding(4, 4, 0, 0);
			this.btnReplace.Name = "btnReplace";
			this.btnReplace.Size = new System.Drawing.Size(75, 23);
			this.btnReplace.TabIndex = 2;
			this.btnReplace.Tag = HEWd.Replace;
			this.btnReplace.Text = "&Replace";
			this.btnReplace.Click += new System.EventHandler(this.commandButton_Click);
			// 
			// cbLookIn
			// 
			this.cbLookIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cbLookIn.Location = new System.Drawing.Point(4, 111);
			this.cbLookIn.Margin = new Padding(0);
			this.cbLookIn.Name = "cbLookIn";
			this.cbLookIn.Properties.AutoComplete = false;
			this.cbLookIn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbLookIn.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popup_CloseUp);
			this.cbLookIn.Size = new System.Drawing.Size(439, 20);
			this.cbLookIn.TabIndex = 7;
			this.cbLookIn.TextChanged += new System.EventHandler(this.cbLookIn_TextChanged);
			// 
			// btnChooseFolder
			// 
			this.btnChooseFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChooseFolder.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.btnChooseFolder.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis;
			this.btnChooseFolder.Location = new System.Drawing.Point(447, 111);
			this.btnChooseFolder.Margin = new Padding(4, 0, 0, 0);
			this.btnChooseFolder.Name = "btnChooseFolder";
			this.btnChooseFolder.Size = new System.Drawing.Size(20, 20);
			this.btnChooseFolder.TabIndex = 8;
			this.btnChooseFolder.TabStop = false;
			this.btnChooseFolder.ToolTip = "Choose Search Folders";
			this.btnChooseFolder.Transparent = false;
			this.btnChooseFolder.Click += new System.EventHandler(this.btnChooseFolder_Click);
			// 
			// chkIncludeSubFolders
			// 
			this.pnMain.SetColumnSpan(this.chkIncludeSubFolders, 2);
			this.chkIncludeSubFolders.EditValue = true;
			this.chkIncludeSubFolders.Location = new System.Drawing.Point(4, 135);
			this.chkIncludeSubFolders.Margin = new Padding(0, 4, 0, 0);
			this.chkIncludeSubFolders.Name = "chkIncludeSubFolders";
			this.chkIncludeSubFolders.Properties.AutoWidth = true;
			this.chkIncludeSubFolders.Properties.Caption = "Include &sub-folders";
			this.chkIncludeSubFolders.Size = new System.Drawing.Size(114, 19);
			this.chkIncludeSubFolders.TabIndex = 9;
			// 
			// exFindOptions
			// 
			this.exFindOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.exFindOptions.AutoHeight = true;
			this.pnMain.SetColumnSpan(this.exFindOptions, 2);
			this.exFindOptions.DrawLine = true;
			this.exFindOptions.ExpandEnabled = true;
			this.exFindOptions.IsExpanded = true;
			this.exFindOptions.Location = new System.Drawing.Point(4, 162);
			this.exFindOptions.Margin = new Padding(0, 8, 0, 0);
			this.exFindOptions.Name = "exFindOptions";
			this.exFindOptions.Size = new System.Drawing.Size(463, 22);
			this.exFindOptions.TabIndex = 10;
			this.exFindOptions.Text = "Find &options";
			// 
			// exResultOptions
			// 
			this.exResultOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.exResultOptions.AutoHeight = true;
			this.pnMain.SetColumnSpan(this.exResultOptions, 2);
			this.exResultOptions.DrawLine = true;
			this.exResultOptions.ExpandEnabled = true;
			this.exResultOptions.IsExpanded = true;
			this.exResultOptions.Location = new System.Drawing.Point(4, 192);
			this.exResultOptions.Margin = new Padding(0, 8, 0, 0);
			this.exResultOptions.Name = "exResultOptions";
			this.exResultOptions.Size = new System.Drawing.Size(463, 22);
			this.exResultOptions.TabIndex = 21;
			this.exResultOptions.Text = "&Result options";
			// 
			// pnFindOptions
			// 
			this.pnFindOptions.AutoSize = true;
			this.pnFindOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnFindOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnFindOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.pnFindOptions.Controls.Add(this.chkCase, 0, 0);
			this.pnFindOptions.Controls.Add(this.chkWord, 0, 1);
			this.pnFindOptions.Controls.Add(this.chkSearchUp, 0, 2);
			this.pnFindOptions.Controls.Add(this.chkSearchHidden, 0, 3);
			this.pnFindOptions.Controls.Add(this.chkUse, 0, 4);
			this.pnFindOptions.Controls.Add(this.cbUse, 0, 5);
			this.pnFindOptions.Controls.Add(this.lbFileTypes, 0, 6);
			this.pnFindOptions.Controls.Add(this.cbFileTypes, 0, 7);
			this.pnFindOptions.Location = new System.Drawing.Point(6, 283);
			this.pnFindOptions.Name = "pnFindOptions";
			this.pnFindOptions.Padding = new Padding(8, 4, 8, 8);
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.RowStyles.Add(new RowStyle());
			this.pnFindOptions.Size = new System.Drawing.Size(217, 188);
			this.pnFindOptions.TabIndex = 2;
			// 
			// chkCase
			// 
			this.chkCase.Location = new System.Drawing.Point(8, 4);
			this.chkCase.Margin = new Padding(0);
			this.chkCase.Name = "chkCase";
			this.chkCase.Properties.AutoWidth = true;
			this.chkCase.Properties.Caption = "Match &case";
			this.chkCase.Size = new System.Drawing.Size(76, 19);
			this.chkCase.TabIndex = 0;
			// 
			// chkWord
			// 
			this.chkWord.Location = new System.Drawing.Point(8, 27);
			this.chkWord.Margin = new Padding(0, 4, 0, 0);
			this.chkWord.Name = "chkWord";
			this.chkWord.Properties.AutoWidth = true;
			this.chkWord.Properties.Caption = "Match &whole word";
			this.chkWord.Size = new System.Drawing.Size(109, 19);
			this.chkWord.TabIndex = 1;
			// 
			// chkSearchUp
			// 
			this.chkSearchUp.Location = new System.Drawing.Point(8, 50);
			this.chkSearchUp.Margin = new Padding(0, 4, 0, 0);
			this.chkSearchUp.Name = "chkSearchUp";
			this.chkSearchUp.Properties.AutoWidth = true;
			this.chkSearchUp.Properties.Caption = "Search &up";
			this.chkSearchUp.Size = new System.Drawing.Size(70, 19);
			this.chkSearchUp.TabIndex = 2;
			// 
			// chkSearchHidden
			// 
			this.chkSearchHidden.Location = new System.Drawing.Point(8, 73);
			this.chkSearchHidden.Margin = new Padding(0, 4, 0, 0);
			this.chkSearchHidden.Name = "chkSearchHidden";
			this.chkSearchHidden.Properties.AutoWidth = true;
			this.chkSearchHidden.Properties.Caption = "Search &hidden text";
			this.chkSearchHidden.Size = new System.Drawing.Size(113, 19);
			this.chkSearchHidden.TabIndex = 3;
			// 
			// chkUse
			// 
			this.chkUse.Location = new System.Drawing.Point(8, 96);
			this.chkUse.Margin = new Padding(0, 4, 0, 4);
			this.chkUse.Name = "chkUse";
			this.chkUse.Properties.AutoWidth = true;
			this.chkUse.Properties.Caption = "Us&e:";
			this.chkUse.Size = new System.Drawing.Size(44, 19);
			this.chkUse.TabIndex = 4;
			this.chkUse.CheckedChanged += new System.EventHandler(this.chkUse_CheckedChanged);
			// 
			// cbUse
			// 
			this.cbUse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cbUse.Location = new System.Drawing.Point(28, 119);
			this.cbUse.Margin = new Padding(20, 0, 0, 0);
			this.cbUse.Name = "cbUse";
			this.cbUse.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbUse.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			this.cbUse.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popup_CloseUp);
			this.cbUse.Size = new System.Drawing.Size(181, 20);
			this.cbUse.TabIndex = 5;
			// 
			// lbFileTypes
			// 
			this.lbFileTypes.Location = new System.Drawing.Point(8, 143);
			this.lbFileTypes.Margin = new Padding(0, 4, 0, 4);
			this.lbFileTypes.Name = "lbFileTypes";
			this.lbFileTypes.Size = new System.Drawing.Size(116, 13);
			this.lbFileTypes.TabIndex = 6;
			this.lbFileTypes.Text = "Look at these file &types:";
			// 
			// cbFileTypes
			// 
			this.cbFileTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cbFileTypes.Location = new System.Drawing.Point(8, 160);
			this.cbFileTypes.Margin = new Padding(0);
			this.cbFileTypes.Name = "cbFileTypes";
			this.cbFileTypes.Properties.AllowRemoveMRUItems = false;
			this.cbFileTypes.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbFileTypes.Properties.ImmediatePopup = false;
			this.cbFileTypes.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popup_CloseUp);
			this.cbFileTypes.Size = new System.Drawing.Size(201, 20);
			this.cbFileTypes.TabIndex = 7;
			this.cbFileTypes.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbFileTypes_QueryPopUp);
			// 
			// pnResultOptions
			// 
			this.pnResultOptions.AutoSize = true;
			this.pnResultOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnResultOptions.ColumnCount = 1;
			this.pnResultOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.pnResultOptions.Controls.Add(this.chkFileNamesOnly, 0, 0);
			this.pnResultOptions.Controls.Add(this.chkKeepOpen, 0, 1);
			this.pnResultOptions.Location = new System.Drawing.Point(229, 283);
			this.pnResultOptions.Name = "pnResultOptions";
			this.pnResultOptions.Padding = new Padding(8, 4, 8, 8);
			this.pnResultOptions.RowCount = 2;
			this.pnResultOptions.RowStyles.Add(new RowStyle());
			this.pnResultOptions.RowStyles.Add(new RowStyle());
			this.pnResultOptions.Size = new System.Drawing.Size(236, 54);
			this.pnResultOptions.TabIndex = 2;
			// 
			// chkFileNamesOnly
			// 
			this.chkFileNamesOnly.Location = new System.Drawing.Point(8, 4);
			this.chkFileNamesOnly.Margin = new Padding(0);
			this.chkFileNamesOnly.Name = "chkFileNamesOnly";
			this.chkFileNamesOnly.Properties.AutoWidth = true;
			this.chkFileNamesOnly.Properties.Caption = "&Display file names only";
			this.chkFileNamesOnly.Size = new System.Drawing.Size(130, 19);
			this.chkFileNamesOnly.TabIndex = 0;
			// 
			// chkKeepOpen
			// 
			this.chkKeepOpen.Location = new System.Drawing.Point(8, 27);
			this.chkKeepOpen.Margin = new Padding(0, 4, 0, 0);
			this.chkKeepOpen.Name = "chkKeepOpen";
			this.chkKeepOpen.Properties.AutoWidth = true;
			this.chkKeepOpen.Properties.Caption = "&Keep modified files open after Replace All";
			this.chkKeepOpen.Size = new System.Drawing.Size(220, 19);
			this.chkKeepOpen.TabIndex = 1;
			// 
			// regexPopup
			// 
			this.regexPopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_AnySingleCharacter),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_ZeroOrMore),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_OneOrMore),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_BeginningOfLine, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_EndOfLine),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_BeginningOfWord),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_EndOfWord),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_LineBreak),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_AnyOneCharacterInTheSet, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_AnyOneCharacterNotInTheSet),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_Or),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_ESC),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_TagExpression),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_Identifier, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_QuotedString),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_SpaceOrTab),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegex_Integer)});
			this.regexPopup.Manager = this.findReplaceBarManager;
			this.regexPopup.Name = "regexPopup";
			// 
			// wildcardPopup
			// 
			this.wildcardPopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.biWC_AnyCharacter),
            new DevExpress.XtraBars.LinkPersistInfo(this.biWC_AnySingleCharacter),
            new DevExpress.XtraBars.LinkPersistInfo(this.biWC_AnySingleDigit),
            new DevExpress.XtraBars.LinkPersistInfo(this.biWC_AnyOneCharacterInTheSet),
            new DevExpress.XtraBars.LinkPersistInfo(this.biWC_AnyOneCharacterNotInTheSet),
            new DevExpress.XtraBars.LinkPersistInfo(this.biWC_ESC)});
			this.wildcardPopup.Manager = this.findReplaceBarManager;
			this.wildcardPopup.Name = "wildcardPopup";
			// 
			// replaceRegexPopup
			// 
			this.replaceRegexPopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_FindWhat),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE1),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE2),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE3),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE4),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE5),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE6),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE7),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE8),
            new DevExpress.XtraBars.LinkPersistInfo(this.biRegexReplace_TE9)});
			this.replaceRegexPopup.Manager = this.findReplaceBarManager;
			this.replaceRegexPopup.Name = "replaceRegexPopup";
			// 
			// FindReplaceControl
			// 
			this.Controls.Add(this.pnResultOptions);
			this.Controls.Add(this.pnFindOptions);
			this.Controls.Add(this.pnMain);
			this.Controls.Add(this.barDockControlTop);
			this.MinimumSize = new System.Drawing.Size(180, 200);
			this.Name = "FindReplaceControl";
			this.Size = new System.Drawing.Size(471, 572);
			this.SizeChanged += new System.EventHandler(this.control_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.findReplaceBarManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.findPopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.replacePopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.findReplaceToolBarController)).EndInit();
			this.pnMain.ResumeLayout(false);
			this.pnMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbFind.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFind)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbReplace.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbReplace)).EndInit();
			this.pnButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.cbLookIn.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbLookIn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeSubFolders.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeSubFolders)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.exFindOptions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.exResultOptions)).EndInit();
			this.pnFindOptions.ResumeLayout(false);
			this.pnFindOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkCase.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWord.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkWord)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchUp.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchHidden.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSearchHidden)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUse.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUse)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUse.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUse)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFileTypes.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFileTypes)).EndInit();
			this.pnResultOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkFileNamesOnly.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkFileNamesOnly)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkKeepOpen.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkKeepOpen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.regexPopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.wildcardPopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.replaceRegexPopup)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
