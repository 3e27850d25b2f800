/*
 * Implements a resizable dialog for managing code snippets: a tree of snippet hierarchies on the
 * left and editors for the selected snippet's title, shortcut, description, code text and user
 * literals on the right. The constructor clones each hierarchy from the snippet service into
 * `hierarchies`, shows them in `hierarchyControl` (through a language combo when there is more
 * than one), and fills the editors from the selected node. Editor changes set `isModified`, while
 * `isUpdating` marks changes made by the code itself so they are not counted as edits. Selection
 * changes, refresh, new snippet and closing all pass through `CheckUnsavedChanges` first. Saving
 * validates the shortcut, writes a `.snippet` XML file into the selected folder and rebuilds the
 * tree around the new node.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.UI.Tree;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.UI.XtraBars;
using Devart.Windows.Forms.XtraBars;
using Devart.Windows.Forms.XtraGrid;
using Devart.Windows.Forms.XtraGrid.Views.Grid;
using Snippets.UI.ViewModel.Data;
using CodeSnippet = Devart.SytaTor.ZalbeLia.CodeSnippet;

namespace gp
{
	/// <summary>
	/// Besides the editor logic, the command members near the end handle NewFolder and Refresh on
	/// the form itself and forward everything else to `hierarchyControl`.
	/// </summary>
	internal class xkZ : SizeableDialog, WDw, ICommandTarget
	{
		/// <summary>
		/// Passed unchanged to the name converter in `IsValidShortcut`; a shortcut passes only if
		/// `Validate` returns it with nothing changed except letter case.
		/// </summary>
		private const ValidateOptions ShortcutValidateOptions = (ValidateOptions)138;

		/// <summary>
		/// UTF-8 without a byte order mark, used for the XmlWriter settings, for turning the
		/// serialized bytes back into a string and for writing the file, so the encoding in the XML
		/// declaration matches the bytes on disk.
		/// </summary>
		private static readonly System.Text.Encoding SnippetEncoding = new System.Text.UTF8Encoding(false);

		private readonly Tpo snippetService;

		private readonly gDH popupProvider;

		/// <summary>
		/// Set by every editor and literal edit while `isUpdating` is false; cleared by save and
		/// cancel. It is the only flag `CheckUnsavedChanges` checks before prompting.
		/// </summary>
		private bool isModified;

		/// <summary>
		/// Read and written through `IsNewSnippet`, whose setter also resets `shortcutModified`.
		/// </summary>
		private bool isNewSnippet;

		/// <summary>
		/// Re-entrancy guard. While true, TextChanged handlers do not mark the snippet modified,
		/// `ShowSnippet` returns at once, selection changes skip the unsaved-changes prompt and
		/// `RefreshSnippets` does nothing.
		/// </summary>
		private bool isUpdating;

		/// <summary>
		/// Becomes true once the user types in the shortcut box; after that, typing a title no
		/// longer copies it into the shortcut of a new snippet.
		/// </summary>
		private bool shortcutModified;

		/// <summary>
		/// Pushed into every snippet node through `SDa`, and decides whether
		/// `Hierarchy_NodeChanged` syncs the shortcut editor or the title editor.
		/// </summary>
		private bool showShortcut;

		/// <summary>
		/// Sort direction applied to each hierarchy through `NDs` when it is created and in
		/// `SortHierarchies`.
		/// </summary>
		private bool sortDescending;

		/// <summary>
		/// Data source of the literals grid: the predefined macros of the current hierarchy
		/// followed by the selected snippet's own literals.
		/// </summary>
		private readonly DataModel<Literal> literals;

		/// <summary>
		/// Captured only on large-font systems, scaled in `ScaleControl` and applied as
		/// `MinimumSize` once the handle exists.
		/// </summary>
		private System.Drawing.Size minimumSize;

		/// <summary>
		/// Clones made by `CreateHierarchy`; the form subscribes to their events and hands them to
		/// the service's `cpR` when it closes.
		/// </summary>
		private readonly List<lpO> hierarchies = new List<lpO>();

		/// <summary>
		/// Chooses which hierarchy the language combo starts on; `AddPanels` falls back to the
		/// first one when no id matches.
		/// </summary>
		private System.Guid initialHierarchyId;

		private System.ComponentModel.IContainer components;

		private BitmapBarManager barManager;

		private BarDockControl barDockControlTop;

		private DBar mainBar;

		private DBarButtonItem miNewSnippet;

		private DBarButtonItem miNewFolder;

		private SimpleButton btAscendingSort;

		private SimpleButton btDescendigSort;

		private CheckButton btShowShortcut;

		private DBarButtonItem miDelete;

		private DBarButtonItem miRefresh;

		private DGridControl gcSubstitutions;

		private DGridView gvSubstitutions;

		private DBarButtonItem miSave;

		private DBarButtonItem miCancel;

		private PanelControl pnMainContent;

		private PanelControl pnSplitterContent;

		private SplitContainerControl splitContainer1;

		private TableLayoutPanel tlpLocation;

		private TableLayoutPanel tlpFooter;

		private TableLayoutPanel tlpSnippetInfoContainer;

		private TableLayoutPanel tlpTitleContainer;

		private TableLayoutPanel tlpInnerTitleContainer;

		private TableLayoutPanel tlpInnerTitleContainer2;

		private TableLayoutPanel tlpBodyContainer;

		private TableLayoutPanel tlpButtonsContainer;

		private HierarchyControl hierarchyControl;

		private LabelControl lbDescription;

		private LabelControl lbShortcut;

		private LabelControl lbTitle;

		private DBarEditItem cbLanguageSelector;

		private TextEdit edTitle;

		private TextEdit edShortcut;

		private TextEdit edDescription;

		private SimpleButton btClose;

		private LabelControl lbLiterals;

		private LabelControl lbText;

		private ButtonEdit edLocation;

		private LabelControl lbLocation;

		private LineControl lbSeparator;

		private DToolTipController toolTipController;

		private MemoEdit edCode;

		private TableLayoutPanel hierarchyPanel;

		private wrP btRemoveLiteral;

		private wrP btEditLiteral;

		private wrP btAddLiteral;

		/// <summary>
		/// Reports the form's visibility and nothing else.
		/// </summary>
		public bool IsAvaliable
		{
			get
			{
				return base.Visible;
			}
		}

		protected override string HelpKeyword => CommonHelpKeywords.SnippetManager;

		/// <summary>
		/// With no node given, `LoadHierarchies` selects the first node of the current hierarchy.
		/// </summary>
		public xkZ(System.Guid hierarchyId)
			: this(hierarchyId, null)
		{
		}

		/// <summary>
		/// The order matters: the hierarchies must be loaded and a node selected before
		/// `ShowSnippet`, because `SelectedSnippet` reads the tree's selection.
		/// </summary>
		public xkZ(System.Guid hierarchyId, INode node)
		{
			InitializeComponent();
			LocalizeComponent();
			// The provider gets this form passed to `tDu` when events are subscribed and to `BDq`
			// when they are unsubscribed.
			popupProvider = (gDH)((IPopupService)ServiceManager.CommandBars).GetPopupProvider(typeof(lpO));
			// The Predefined column holds a bool. The image combo maps true and false to the two
			// captions, and -1 means neither item shows an image.
			RepositoryItemImageComboBox repositoryItemImageComboBox = new DRepositoryItemImageComboBoxEdit();
			repositoryItemImageComboBox.Items.Add(new ImageComboBoxItem(ZalbeLiaSR.SubstitutionTypePredefined, true, -1));
			repositoryItemImageComboBox.Items.Add(new ImageComboBoxItem(ZalbeLiaSR.SubstitutionTypeUser, false, -1));
			gcSubstitutions.RepositoryItems.Add(repositoryItemImageComboBox);
			gvSubstitutions.Columns.AddRange(new GridColumn[2]
			{
				new GridColumn
				{
					FieldName = "Name",
					VisibleIndex = 0
				},
				new GridColumn
				{
					FieldName = "Predefined",
					VisibleIndex = 1,
					ColumnEdit = repositoryItemImageComboBox
				}
			});
			// Grouping on Predefined splits the grid into a predefined group and a user group;
			// `GroupFormat` "{1}" makes each group row show only that caption.
			gvSubstitutions.Columns[1].Group();
			// Replaces the fixed code font set in `InitializeComponent` with the shell's monospace
			// family at 10 points.
			edCode.Properties.Appearance.Font = new Font(VisualStyleConstants.FontMonotype.FontFamily, 10f);
			if (ServiceManager.Shell.IdeType == IdeType.Studio || ServiceManager.Shell.IdeType == IdeType.StudioStandalone)
			{
				base.Text = ServiceManager.Shell.ProductInfo.GetString("ProductShortName") + ": " + base.Text;
			}
			// Cast to `Tpo` because the form also calls members that are not on
			// `ICodeSnippetService` (`zpd`, `cpR`, `SetRootPath`, `Hierarchies`, `GetHierarchy`).
			snippetService = (Tpo)ServiceManager.GetService<ICodeSnippetService>();
			base.LayoutInfo = LayoutInfo.SaveWindowPlacementToRegistry | LayoutInfo.SaveWindowClientSizeToRegistry;
			literals = new DataModel<Literal>();
			gcSubstitutions.Data = literals;
			barManager.Images = ServiceManager.Images.ImageList;
			miNewSnippet.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.CreateFile);
			miNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.AddFolder);
			miDelete.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.Remove);
			miSave.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.Save);
			miCancel.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.Undo);
			miRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.Refresh);
			btShowShortcut.ImageLocation = ImageLocation.MiddleLeft;
			btShowShortcut.ImageList = ServiceManager.Images.ImageList;
			btShowShortcut.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.Keywords);
			btAscendingSort.ImageLocation = ImageLocation.MiddleCenter;
			btAscendingSort.ImageList = ServiceManager.Images.ImageList;
			btAscendingSort.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.SortAZ);
			btDescendigSort.ImageLocation = ImageLocation.MiddleCenter;
			btDescendigSort.ImageList = ServiceManager.Images.ImageList;
			btDescendigSort.ImageIndex = ServiceManager.Images.GetImageIndex(AppImageSource.SortZA);
			btShowShortcut.ToolTip = ZalbeLiaSR.SnippetManagerShowShortcutToolTip;
			btAscendingSort.ToolTip = DbStringsRes.SortAscCmdToolTip;
			btDescendigSort.ToolTip = DbStringsRes.SortDescCmdToolTip;
			// Must be set before `LoadHierarchies`, because `AddPanels` reads it to choose the
			// combo value.
			initialHierarchyId = hierarchyId;
			LoadHierarchies(node);
			ShowSnippet(SelectedSnippet);
			// The stored splitter distance is applied only when a hierarchy exists;
			// `splitContainer1_SplitterMoved` keeps the option up to date.
			if (CurrentHierarchy != null)
			{
				splitContainer1.SplitterPosition = (int)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions").GetValue("SnippetManagerSplitterDistance");
			}
			UpdateButtons();
			// The size is taken at the end of construction; `ScaleControl` multiplies it by each
			// later scale factor before `OnHandleCreated` applies it.
			if (WinUtils.SystemHasLargeFonts)
			{
				minimumSize = base.Size;
			}
			ServiceManager.Analytics.TrackFeature("SnippetManager");
		}

		/// <summary>
		/// The setter resets `shortcutModified` on every change, so entering or leaving new-snippet
		/// mode turns title-to-shortcut mirroring back on.
		/// </summary>
		private bool IsNewSnippet
		{
			get
			{
				return isNewSnippet;
			}
			set
			{
				isNewSnippet = value;
				shortcutModified = false;
			}
		}

		/// <summary>
		/// Must be called in pairs. `LoadHierarchies` unsubscribes first and subscribes again in
		/// `finally`, so events raised during a reload cannot re-enter `RefreshSnippets` or
		/// `CancelChanges`, and handlers are never attached twice.
		/// </summary>
		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				popupProvider.tDu(this);
				hierarchies.ForEach(SubscribeHierarchy);
			}
			else
			{
				popupProvider.BDq(this);
				hierarchies.ForEach(UnsubscribeHierarchy);
			}
		}

		/// <summary>
		/// Clears the list and rebuilds it from the service, one clone per service hierarchy.
		/// </summary>
		private void AddHierarchies()
		{
			hierarchies.Clear();
			foreach (lpO hierarchy in snippetService.Hierarchies)
			{
				hierarchies.Add(CreateHierarchy(hierarchy));
			}
		}

		/// <summary>
		/// On the first call this fills `hierarchies`. Later calls reuse the same clones, and only
		/// with `refresh` set do they pass the current hierarchy to the service's `zpd` before the
		/// panels are rebuilt.
		/// </summary>
		private void LoadHierarchies(INode node, bool refresh = false)
		{
			SubscribeEvents(false);
			try
			{
				if (hierarchies.Count == 0)
				{
					AddHierarchies();
				}
				else if (refresh)
				{
					snippetService.zpd(CurrentHierarchy);
				}
				if (node == null)
				{
					// `ElementAtOrDefault(0)` gives null when the sequence is empty.
					node = VNM.Akg(CurrentHierarchy).ElementAtOrDefault(0);
				}
				AddPanels(node);
			}
			finally
			{
				SubscribeEvents(true);
			}
		}

		/// <summary>
		/// Rebuilds the tree between `BeginUpdate` and `EndUpdate`. With several hierarchies the
		/// tree is filled indirectly: setting the combo value raises
		/// `cbLanguageSelector_EditValueChanged`, which adds the chosen hierarchy. With none, it
		/// returns before `SelectNode`, and `finally` still ends the update.
		/// </summary>
		private void AddPanels(INode node)
		{
			hierarchyControl.BeginUpdate();
			try
			{
				hierarchyControl.ClearHierarchies();
				if (hierarchies.Count > 1)
				{
					CreateLanguageSelector();
					// Removing the handler before adding it keeps exactly one subscription, even
					// though `AddPanels` runs on every reload.
					cbLanguageSelector.EditValueChanged -= cbLanguageSelector_EditValueChanged;
					cbLanguageSelector.EditValueChanged += cbLanguageSelector_EditValueChanged;
					// Example: if `initialHierarchyId` matches the second clone's `Ape()`, that
					// clone becomes the combo value; if nothing matches, `hierarchies[0]` is used.
					lpO value = hierarchies.Find(hierarchy => hierarchy.Ape() == initialHierarchyId) ?? hierarchies[0];
					cbLanguageSelector.EditValue = value;
				}
				else if (hierarchies.Count > 0)
				{
					hierarchyControl.AddHierarchy(hierarchies[0]);
				}
				else
				{
					return;
				}
				SelectNode(node);
			}
			finally
			{
				hierarchyControl.EndUpdate();
			}
		}

		/// <summary>
		/// The node is first passed through the current hierarchy's `qpl`; only a non-null result
		/// has its path expanded and is selected.
		/// </summary>
		private void SelectNode(INode node)
		{
			lpO hierarchy = CurrentHierarchy;
			node = hierarchy.qpl(node);
			if (node != null)
			{
				hierarchy.ExpandPath(hierarchy.Cp9(node), true, true, true);
				hierarchyControl.SelectNode(node, true);
			}
		}

		/// <summary>
		/// Runs once: a non-null `Edit` means the combo editor already exists. Its items are the
		/// `hierarchies` clones as they are at that moment.
		/// </summary>
		private void CreateLanguageSelector()
		{
			if (cbLanguageSelector.Edit != null)
				return;
			DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			repositoryItemComboBox.TextEditStyle = TextEditStyles.DisableTextEditor;
			repositoryItemComboBox.Items.AddRange(hierarchies);
			barManager.Items.Add(cbLanguageSelector);
			barManager.RepositoryItems.Add(repositoryItemComboBox);
			mainBar.LinksPersistInfo.Add(new LinkPersistInfo(cbLanguageSelector));
			cbLanguageSelector.Edit = repositoryItemComboBox;
		}

		/// <summary>
		/// Applies the current display mode to each node and the current sort flag to the source,
		/// then clones it. The clone, with AllowProperties turned off, is what the form keeps.
		/// </summary>
		private lpO CreateHierarchy(IHierarchy source)
		{
			lpO hierarchy = (lpO)source;
			VNM.Akg(hierarchy).ForEach(snippetNode => snippetNode.SDa(showShortcut));
			hierarchy.NDs(sortDescending);
			lpO clone = (lpO)((ICloneable)hierarchy).Clone();
			clone.SetProperty("AllowProperties", false);
			return clone;
		}

		private INode SelectedNode
		{
			get
			{
				return hierarchyControl.GetSelectedNode();
			}
		}

		/// <summary>
		/// With several hierarchies this is the combo value, which is null until `AddPanels` sets
		/// it; with one it is that hierarchy; with none it is null.
		/// </summary>
		private lpO CurrentHierarchy
		{
			get
			{
				if (hierarchies.Count > 1)
				{
					return cbLanguageSelector.EditValue as lpO;
				}
				if (hierarchies.Count > 0)
				{
					return hierarchies[0];
				}
				return null;
			}
		}

		/// <summary>
		/// The folder that saves and new folders target, worked out from the current hierarchy and
		/// the tree selection by `VNM.FkC`.
		/// </summary>
		private Xpw SelectedFolder
		{
			get
			{
				return VNM.FkC(CurrentHierarchy, SelectedNode);
			}
		}

		/// <summary>
		/// Null unless the selected node is an `mDN`.
		/// </summary>
		private CodeSnippet SelectedSnippet
		{
			get
			{
				return (SelectedNode as mDN)?.Snippet;
			}
		}

		/// <summary>
		/// Empty when the selected node has no file-system path; it is shown in the location box
		/// and used as the folder browser's start.
		/// </summary>
		private string SelectedPath
		{
			get
			{
				IFileSystemObject fileSystemObject = SelectedNode as IFileSystemObject;
				return fileSystemObject?.Path ?? string.Empty;
			}
		}

		/// <summary>
		/// `KeyPreview` is on, so Escape reaches the form first. Escape without modifiers calls
		/// `Close`, which still passes through the unsaved-changes prompt in `OnClosing`.
		/// `base.OnKeyDown` is not called here.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && System.Windows.Forms.Control.ModifierKeys == Keys.None)
			{
				Close();
			}
		}

		/// <summary>
		/// Closing is cancelled when the user picks Cancel in the prompt or the save they asked for
		/// fails.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (CheckUnsavedChanges())
			{
				e.Cancel = true;
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Unsubscribes before handing the clones to the service, so nothing the service does to
		/// them calls back into the closed form.
		/// </summary>
		protected override void OnClosed(System.EventArgs e)
		{
			SubscribeEvents(false);
			snippetService.cpR(hierarchies);
			base.OnClosed(e);
		}

		protected override void OnHandleCreated(System.EventArgs e)
		{
			base.OnHandleCreated(e);
			if (WinUtils.SystemHasLargeFonts)
			{
				base.MinimumSize = minimumSize;
			}
		}

		protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
		{
			// Example: a 510×393 minimum scaled by 1.25 becomes 637×491, because the int cast
			// truncates 637.5 and 491.25.
			minimumSize = new Size((int)((float)minimumSize.Width * factor.Width), (int)((float)minimumSize.Height * factor.Height));
			base.ScaleControl(factor, specified);
		}

		/// <summary>
		/// Example: code "SELECT " with the caret at 7 and a literal named col becomes "SELECT
		/// $col$". Setting `Text` raises TextChanged, so the snippet counts as modified.
		/// </summary>
		private void InsertLiteral(Literal literal)
		{
			if (literal != null)
			{
				edCode.Text = edCode.Text.Insert(edCode.SelectionStart, "$" + literal.Name + "$");
			}
		}

		/// <summary>
		/// Returns at once if a refresh is already running. Setting `isUpdating` here keeps the
		/// TextChanged handlers from marking the snippet modified while the editors are filled.
		/// </summary>
		private void ShowSnippet(CodeSnippet snippet)
		{
			if (isUpdating)
			{
				return;
			}
			isUpdating = true;
			try
			{
				// All six controls share one flag: they are enabled only when there is a snippet
				// to show or a new one is being written.
				edDescription.Enabled = (edShortcut.Enabled = (edTitle.Enabled = (edCode.Enabled = (gcSubstitutions.Enabled = (btAddLiteral.Enabled = snippet != null || IsNewSnippet)))));
				if (snippet == null)
				{
					edTitle.Text = string.Empty;
					edShortcut.Text = string.Empty;
					edDescription.Text = string.Empty;
					edCode.Text = string.Empty;
					if (IsNewSnippet)
					{
						// A new snippet starts with empty fields and the caret in the code box.
						edCode.Focus();
					}
				}
				else
				{
					edTitle.Text = snippet.Title;
					edShortcut.Text = snippet.Shortcut;
					edDescription.Text = snippet.Description;
					edCode.Text = snippet.Code;
				}
				edLocation.Text = SelectedPath;
				LoadLiterals(snippet);
			}
			finally
			{
				isUpdating = false;
			}
		}

		/// <summary>
		/// Predefined macros come from the `SnippetGenerator` resolved from the container of the
		/// current hierarchy's id. Only `SnippetLiteral` substitutions of the snippet are added as
		/// user rows. The early return still runs `finally`, so the grid's update always ends and
		/// its groups are expanded. With no hierarchy the grid stays empty.
		/// </summary>
		private void LoadLiterals(CodeSnippet snippet)
		{
			literals.BeginUpdate();
			try
			{
				literals.Clear();
				if (CurrentHierarchy != null)
				{
					foreach (SnippetSubstitution predefinedMacros in ServiceManager.GetContainer(CurrentHierarchy.Ape()).Resolve<SnippetGenerator>().PredefinedMacroses)
					{
						literals.Add(new Literal(true, predefinedMacros));
					}
					if (snippet != null)
					{
						foreach (SnippetSubstitution substitution in snippet.Substitutions)
						{
							if (substitution is SnippetLiteral)
							{
								literals.Add(new Literal(false, substitution));
							}
						}
						return;
					}
				}
			}
			finally
			{
				literals.EndUpdate();
				gvSubstitutions.ExpandAllGroups();
			}
		}

		/// <summary>
		/// Save is enabled by either modified flag or while an update runs; Cancel also by
		/// new-snippet mode. Delete needs a selected non-root node outside new-snippet mode. New
		/// Snippet and New Folder need the hierarchy's `vpz()` to exist, and the language combo is
		/// locked while a new snippet is being written.
		/// </summary>
		private void UpdateButtons()
		{
			miSave.Enabled = isModified || shortcutModified || isUpdating;
			miCancel.Enabled = isModified || IsNewSnippet || shortcutModified || isUpdating;
			INode selectedNode = hierarchyControl.GetSelectedNode();
			miDelete.Enabled = !IsNewSnippet && selectedNode != null && selectedNode.ParentNode != null;
			lpO hierarchy = CurrentHierarchy;
			miNewSnippet.Enabled = (miNewFolder.Enabled = hierarchy != null && hierarchy.vpz().Exists);
			miRefresh.Enabled = hierarchy != null;
			cbLanguageSelector.Enabled = !IsNewSnippet;
		}

		/// <summary>
		/// A new snippet's title is made unique in the selected folder. An existing snippet keeps
		/// its title, and is given a unique name only if that title is empty.
		/// </summary>
		private string GetSnippetTitle(CodeSnippet snippet, bool isNew)
		{
			string result;
			if (isNew)
			{
				result = GetUniqueName(SelectedFolder.Path, edTitle.Text);
			}
			else
			{
				result = snippet?.Title ?? string.Empty;
				if (string.IsNullOrEmpty(result))
				{
					result = GetUniqueName(SelectedFolder.Path, result);
				}
			}
			return result;
		}

		/// <summary>
		/// The prompt names the snippet by its shortcut, or by its title when the shortcut is
		/// empty. The returned button index is 0 for Yes, 1 for No and 2 for Cancel.
		/// </summary>
		private int AskSaveChanges()
		{
			string text = edShortcut.Text;
			if (string.IsNullOrEmpty(text))
			{
				text = GetSnippetTitle(SelectedSnippet, IsNewSnippet);
			}
			return ServiceManager.Messages.ShowMessage(this, string.Format(IsNewSnippet ? ZalbeLiaSR.SnippetNotCreatedWarning : ZalbeLiaSR.SnippetWasModifiedWarning, text), null, new string[3]
			{
				GlossaryRes.YesButton,
				GlossaryRes.NoButton,
				GlossaryRes.CancelButton
			}, 0, 2, MessageIcon.QuestionWithoutIcon);
		}

		/// <summary>
		/// Returns true when the caller must abort. Cancel aborts, No discards the edits through
		/// `CancelChanges`, and Yes saves and aborts only if `SaveSnippet` fails. With no edits it
		/// returns false without asking.
		/// </summary>
		private bool CheckUnsavedChanges()
		{
			bool result = false;
			if (isModified)
			{
				int answer = AskSaveChanges();
				if (answer != 2)
				{
					if (answer != 0)
					{
						CancelChanges();
					}
					else
					{
						result = !SaveSnippet();
					}
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Leaves new-snippet mode, then reloads the editors from the selected snippet, which
		/// throws away a draft too.
		/// </summary>
		private void CancelChanges()
		{
			IsNewSnippet = false;
			isModified = false;
			UpdateButtons();
			ShowSnippet(SelectedSnippet);
		}

		/// <summary>
		/// With an empty base name, the shortcut is used, or "Snippet" if that is empty too. Every
		/// time a file name matches, a counter is appended and the whole list is scanned again.
		/// Example: with Snippet.snippet and Snippet1.snippet present, "Snippet" becomes "Snippet1"
		/// and then "Snippet2".
		/// </summary>
		private string GetUniqueName(string folderPath, string baseName)
		{
			if (string.IsNullOrEmpty(baseName))
			{
				baseName = (string.IsNullOrEmpty(edShortcut.Text) ? "Snippet" : edShortcut.Text);
			}
			// `Directory.GetFiles` throws if the folder is missing; `SaveSnippet` creates the
			// folder before any name is worked out.
			string[] files = Directory.GetFiles(folderPath, $"*{".snippet"}");
			string name = baseName;
			bool found = true;
			int counter = 0;
			while (found)
			{
				found = false;
				foreach (string file in files)
				{
					if (Path.GetFileNameWithoutExtension(file) == name)
					{
						name = baseName + ++counter;
						found = true;
						break;
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Compares references, so only that exact node object is dropped.
		/// </summary>
		private List<mDN> ExcludeSnippet(List<mDN> snippets, mDN excluded)
		{
			List<mDN> list = new List<mDN>();
			for (int i = 0; i < snippets.Count; i++)
			{
				if (snippets[i] != excluded)
				{
					list.Add(snippets[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// Predefined macro rows are skipped; only the user's literals are stored in the snippet.
		/// </summary>
		private CodeSnippet CreateSnippetFromEditors()
		{
			CodeSnippet codeSnippet = new CodeSnippet(string.Empty, string.Empty, "Devart", edDescription.Text)
			{
				Code = edCode.Text,
				Shortcut = edShortcut.Text,
				Title = edTitle.Text,
				Type = FragmentType.Expansion
			};
			for (int i = 0; i < gvSubstitutions.DataRowCount; i++)
			{
				Literal literal = (Literal)gvSubstitutions.GetRow(i);
				if (!literal.Predefined)
				{
					codeSnippet.AddLiteral((SnippetLiteral)literal.Value);
				}
			}
			return codeSnippet;
		}

		/// <summary>
		/// An empty shortcut is valid. Any other shortcut must come back from `Validate` unchanged
		/// except for letter case, so a dropped or replaced character rejects it.
		/// </summary>
		private bool IsValidShortcut(string shortcut)
		{
			if (string.IsNullOrEmpty(shortcut))
			{
				return true;
			}
			return string.Equals(ServiceManager.GetContainer(CurrentHierarchy.Ape()).Resolve<ISchemaObjectNameConverter>().Validate(shortcut, ShortcutValidateOptions, null), shortcut, System.StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Each check that can fail (shortcut, duplicate prompt, folder, empty code) runs before
		/// any node is deleted. The title is worked out after the old node and duplicates are
		/// deleted. `ShowSnippet` comes after `finally`, because with `isUpdating` still set it
		/// would return at once.
		/// </summary>
		private bool SaveSnippet()
		{
			// The trimmed shortcut is what gets validated, checked for duplicates and written.
			edShortcut.Text = edShortcut.Text.Trim();
			if (!IsValidShortcut(edShortcut.Text))
			{
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetShortcutError);
				return false;
			}
			INode selectedNode = hierarchyControl.GetSelectedNode();
			mDN snippetNode = selectedNode as mDN;
			if (!ConfirmDuplicateShortcut(snippetNode, out List<mDN> duplicates))
			{
				return false;
			}
			Xpw folder = VNM.FkC(CurrentHierarchy, selectedNode);
			if (!EnsureDirectoryExists(folder.Path))
			{
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetDirectoryError);
				return false;
			}
			try
			{
				isUpdating = true;
				// A save also counts as new when the selected node is not a snippet node.
				bool isNew = IsNewSnippet || snippetNode == null;
				CodeSnippet snippet = CreateSnippetFromEditors();
				if (string.IsNullOrEmpty(snippet.Code))
				{
					ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetCodeError);
					return false;
				}
				DeleteSnippetNodes(snippetNode, duplicates, isNew);
				snippet.Title = GetSnippetTitle(snippet, isNew);
				string filePath = string.Empty;
				try
				{
					// An ArgumentException while building the path is reported with the same
					// message as an invalid shortcut.
					filePath = GetSnippetFilePath(snippetNode, folder, isNew, snippet.Title);
				}
				catch (ArgumentException)
				{
					ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetShortcutError);
					return false;
				}
				if (!WriteSnippetFile(snippet, filePath))
				{
					return false;
				}
				isModified = false;
				IsNewSnippet = false;
				// Rebuilds the tree and selects the node made for the file just written;
				// `isUpdating` stops that selection from prompting.
				AddPanels(AddSnippetNode(folder, filePath));
			}
			finally
			{
				isUpdating = false;
			}
			ShowSnippet(SelectedSnippet);
			UpdateButtons();
			return true;
		}

		/// <summary>
		/// The hierarchy's `ToString` becomes the Language attribute. A write failure shows the
		/// exception message over the main window and returns false.
		/// </summary>
		private bool WriteSnippetFile(CodeSnippet snippet, string filePath)
		{
			string content = SerializeSnippet(snippet, CurrentHierarchy.ToString());
			try
			{
				File.WriteAllText(filePath, content, SnippetEncoding);
			}
			catch (Exception ex)
			{
				ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, ex.Message, ServiceManager.Messages.DefaultCaption, new string[1]
				{
					GlossaryRes.OkButton
				}, 0, 0, MessageIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// For an existing snippet, its own node is deleted as well as every duplicate the user
		/// agreed to replace.
		/// </summary>
		private void DeleteSnippetNodes(mDN snippetNode, List<mDN> duplicates, bool isNew)
		{
			if (!isNew)
			{
				snippetNode.ParentHierarchy.DeleteNode(snippetNode);
			}
			if (duplicates != null)
			{
				foreach (mDN item in duplicates)
				{
					item.ParentHierarchy.DeleteNode(item);
				}
			}
		}

		/// <summary>
		/// Duplicates are nodes of the current hierarchy that `VNM.ykr` finds for the shortcut.
		/// When editing, the snippet itself is excluded. Answering No (index 1) puts focus on the
		/// shortcut box and stops the save; Yes leaves the duplicates to be deleted.
		/// </summary>
		private bool ConfirmDuplicateShortcut(mDN snippetNode, out List<mDN> duplicates)
		{
			duplicates = null;
			if (!string.IsNullOrEmpty(edShortcut.Text))
			{
				duplicates = VNM.ykr(CurrentHierarchy, edShortcut.Text);
				if (!IsNewSnippet)
				{
					duplicates = ExcludeSnippet(duplicates, snippetNode);
				}
				if (duplicates.Count > 0 && ServiceManager.Messages.ShowMessage(this, string.Format(ZalbeLiaSR.SnippetExists, edShortcut.Text), null, new string[2]
				{
					GlossaryRes.YesButton,
					GlossaryRes.NoButton
				}, 1, 1, MessageIcon.Question) == 1)
				{
					edShortcut.Select();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// An existing snippet keeps its file path, so a changed title does not rename the file. A
		/// new one gets folder path plus title plus ".snippet".
		/// </summary>
		private string GetSnippetFilePath(mDN snippetNode, Xpw folder, bool isNew, string title)
		{
			if (!isNew)
			{
				return snippetNode.Path;
			}
			return Path.Combine(folder.Path, $"{title}{".snippet"}");
		}

		/// <summary>
		/// The new node takes the current display mode before it is added to the folder with `ApH`.
		/// </summary>
		private mDN AddSnippetNode(Xpw folder, string filePath)
		{
			mDN snippetNode = new mDN(filePath);
			snippetNode.ParentNode = folder;
			snippetNode.SDa(showShortcut);
			mDN result = snippetNode;
			folder.ApH(result);
			cbLanguageSelector.Visibility = BarItemVisibility.Always;
			return result;
		}

		/// <summary>
		/// Walks the tree control's nodes. Snippet nodes get the display mode; only folder nodes
		/// are walked into, and other nodes are skipped along with their children.
		/// </summary>
		private void UpdateNodeDisplayMode(Crownwood.DotNetMagic.Controls.Node node)
		{
			if (node.Tag is mDN snippetNode)
			{
				snippetNode.SDa(showShortcut);
				return;
			}
			if (node.Tag is Xpw)
			{
				foreach (Crownwood.DotNetMagic.Controls.Node childNode in node.Nodes)
				{
					UpdateNodeDisplayMode(childNode);
				}
			}
		}

		/// <summary>
		/// Creates the path one level at a time from its first part. Example: C:\A\B splits into
		/// "C:", "A", "B" and is built as "C:\", then "C:\A", then "C:\A\B". A failed create stops
		/// the loop, and the final exists check then reports false. An empty path also gives false.
		/// </summary>
		private bool EnsureDirectoryExists(string path)
		{
			if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
			{
				string[] parts = path.Split(Path.DirectorySeparatorChar);
				path = parts[0] + Path.DirectorySeparatorChar.ToString();
				for (int i = 1; i < parts.Length; i++)
				{
					path = Path.Combine(path, parts[i]);
					if (!Directory.Exists(path) && !FileUtils.CreateFolder(path, true))
					{
						break;
					}
				}
			}
			return Directory.Exists(path);
		}

		/// <summary>
		/// Skipped during a save or load so their own events do not reload the tree part way
		/// through, and also when the user cancels the unsaved-changes prompt.
		/// </summary>
		private void RefreshSnippets()
		{
			if (!isUpdating && !CheckUnsavedChanges())
			{
				LoadHierarchies(SelectedNode, true);
				UpdateButtons();
				ShowSnippet(SelectedSnippet);
			}
		}

		/// <summary>
		/// Writes a CodeSnippets/CodeSnippet element (Format 1.0.0) with a Header (title, shortcut,
		/// description, a fixed author and one SnippetType per set flag of Expansion and
		/// SurroundsWith) and a Snippet with the literal Declarations and the code in CDATA.
		/// </summary>
		private static string SerializeSnippet(CodeSnippet snippet, string language)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings
				{
					Indent = true,
					OmitXmlDeclaration = false,
					Encoding = SnippetEncoding
				};
				using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings))
				{
					xmlWriter.WriteStartElement("CodeSnippets");
					xmlWriter.WriteStartElement("CodeSnippet");
					xmlWriter.WriteAttributeString("Format", "1.0.0");
					xmlWriter.WriteStartElement("Header");
					xmlWriter.WriteElementString("Title", snippet.Title);
					xmlWriter.WriteElementString("Shortcut", snippet.Shortcut);
					xmlWriter.WriteElementString("Description", snippet.Description);
					xmlWriter.WriteElementString("Author", "Devart");
					xmlWriter.WriteStartElement("SnippetTypes");
					if ((snippet.Type & FragmentType.Expansion) != 0)
					{
						xmlWriter.WriteElementString("SnippetType", "Expansion");
					}
					if ((snippet.Type & FragmentType.SurroundsWith) != 0)
					{
						xmlWriter.WriteElementString("SnippetType", "SurroundsWith");
					}
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement("Snippet");
					xmlWriter.WriteStartElement("Declarations");
					foreach (SnippetSubstitution substitution in snippet.Substitutions)
					{
						if (substitution is SnippetLiteral snippetLiteral)
						{
							xmlWriter.WriteStartElement("Literal");
							xmlWriter.WriteElementString("ID", snippetLiteral.Id);
							// ToolTip and Default are left out when they are blank after trimming.
							if (!string.IsNullOrEmpty(snippetLiteral.Tooltip.Trim()))
							{
								xmlWriter.WriteElementString("ToolTip", snippetLiteral.Tooltip);
							}
							if (!string.IsNullOrEmpty(snippetLiteral.DefaultValue.Trim()))
							{
								xmlWriter.WriteElementString("Default", snippetLiteral.DefaultValue);
							}
							xmlWriter.WriteEndElement();
						}
					}
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement("Code");
					// Language is always written, even when empty; Kind is written only for a
					// non-empty language.
					xmlWriter.WriteAttributeString("Language", language);
					if (!string.IsNullOrEmpty(language))
					{
						xmlWriter.WriteAttributeString("Kind", language);
					}
					xmlWriter.WriteCData(snippet.Code);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
				// `ToArray` runs after the writer's `using` has closed it, so all buffered output
				// is already in the stream.
				return SnippetEncoding.GetString(memoryStream.ToArray());
			}
		}

		/// <summary>
		/// Applies the sort flag and `qpM` to every clone, then rebuilds the panels while keeping
		/// the current selection.
		/// </summary>
		private void SortHierarchies()
		{
			foreach (lpO item in hierarchies)
			{
				item.NDs(sortDescending);
				item.qpM();
			}
			LoadHierarchies(SelectedNode);
		}

		/// <summary>
		/// The tree shows only the hierarchy picked in the combo; the editors and buttons are
		/// refreshed for the new selection.
		/// </summary>
		private void cbLanguageSelector_EditValueChanged(object sender, System.EventArgs e)
		{
			hierarchyControl.ClearHierarchies();
			hierarchyControl.AddHierarchy((IHierarchy)cbLanguageSelector.EditValue);
			ShowSnippet(SelectedSnippet);
			UpdateButtons();
		}

		/// <summary>
		/// Shared by the description and code editors.
		/// </summary>
		private void Editor_TextChanged(object sender, System.EventArgs e)
		{
			if (!isUpdating)
			{
				isModified = true;
				UpdateButtons();
			}
		}

		/// <summary>
		/// For a new snippet whose shortcut the user has not typed, the title is copied into the
		/// shortcut: typing "Loop" sets the shortcut to "Loop". `isUpdating` keeps that copy from
		/// setting `shortcutModified`.
		/// </summary>
		private void edTitle_TextChanged(object sender, System.EventArgs e)
		{
			if (!isUpdating)
			{
				isModified = true;
				UpdateButtons();
				if (!shortcutModified && IsNewSnippet)
				{
					isUpdating = true;
					try
					{
						edShortcut.Text = edTitle.Text;
					}
					finally
					{
						isUpdating = false;
					}
				}
			}
		}

		private void edShortcut_TextChanged(object sender, System.EventArgs e)
		{
			if (!isUpdating)
			{
				shortcutModified = true;
				isModified = true;
				UpdateButtons();
			}
		}

		/// <summary>
		/// Any change to a hierarchy's items discards the current edits without asking.
		/// </summary>
		private void Hierarchy_ItemsChanged(object sender, EventArgs<INode> e)
		{
			CancelChanges();
		}

		/// <summary>
		/// A change to a non-root node reloads the tree. If the changed node holds the selected
		/// snippet, the shortcut or title editor (whichever the display mode shows) is synced to it
		/// without marking the snippet modified.
		/// </summary>
		private void Hierarchy_NodeChanged(object sender, NodeEventArgs e)
		{
			if (e.Node.ParentNode != null)
			{
				RefreshSnippets();
			}
			if (!isUpdating && e.Node.NodeObject is CodeSnippet codeSnippet && codeSnippet == SelectedSnippet)
			{
				isUpdating = true;
				try
				{
					if (showShortcut && codeSnippet.Shortcut != edShortcut.Text)
					{
						edShortcut.Text = codeSnippet.Shortcut;
					}
					else if (!showShortcut && codeSnippet.Title != edTitle.Text)
					{
						edTitle.Text = codeSnippet.Title;
					}
				}
				finally
				{
					isUpdating = false;
				}
			}
		}

		private void Hierarchy_NodesUpdated(object sender, System.EventArgs e)
		{
			RefreshSnippets();
		}

		private void miSave_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveSnippet();
		}

		/// <summary>
		/// Entering new-snippet mode enables and clears the editors and leaves only predefined
		/// macros in the grid.
		/// </summary>
		private void miNewSnippet_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (!CheckUnsavedChanges())
			{
				IsNewSnippet = true;
				ShowSnippet(null);
				LoadLiterals(null);
				UpdateButtons();
			}
		}

		/// <summary>
		/// The folder comes from the selection the same way as for saving.
		/// </summary>
		private void miNewFolder_ItemClick(object sender, ItemClickEventArgs e)
		{
			Xpw folder = VNM.FkC(CurrentHierarchy, hierarchyControl.GetSelectedNode());
			folder.AddNewFolder();
		}

		private void miCancel_ItemClick(object sender, ItemClickEventArgs e)
		{
			CancelChanges();
		}

		private void miRefresh_ItemClick(object sender, ItemClickEventArgs e)
		{
			RefreshSnippets();
		}

		/// <summary>
		/// Deletion is delegated to the shell's Standard Delete command. The editors are refreshed
		/// only when the selected snippet changed.
		/// </summary>
		private void miDelete_ItemClick(object sender, ItemClickEventArgs e)
		{
			CodeSnippet codeSnippet = SelectedSnippet;
			hierarchyControl.BeginUpdateCommand();
			try
			{
				ServiceManager.Commands.InvokeCommand("Delete", "Standard", sender);
			}
			finally
			{
				hierarchyControl.EndUpdateCommand();
			}
			UpdateButtons();
			if (codeSnippet != SelectedSnippet)
			{
				ShowSnippet(SelectedSnippet);
			}
		}

		/// <summary>
		/// Searches every data row, predefined ones included, so a user literal cannot take a
		/// macro's name.
		/// </summary>
		private Literal FindLiteral(string name)
		{
			for (int i = 0; i < gvSubstitutions.DataRowCount; i++)
			{
				Literal literal = (Literal)gvSubstitutions.GetRow(i);
				if (literal.Name == name)
				{
					return literal;
				}
			}
			return null;
		}

		private void btAddLiteral_Click(object sender, System.EventArgs e)
		{
			// A new literal name is accepted only if no row already has it.
			using (LiteralEditorForm literalEditorForm = new LiteralEditorForm(name => FindLiteral(name) == null))
			if (literalEditorForm.ShowDialog(this) == DialogResult.OK)
			{
				literals.Add(new Literal(false, new SnippetLiteral(literalEditorForm.LiteralId, literalEditorForm.LiteralTooltip, literalEditorForm.LiteralValue)));
				isModified = true;
				UpdateButtons();
			}
		}

		private void btEditLiteral_Click(object sender, System.EventArgs e)
		{
			Literal literal = gvSubstitutions.GetFocusedRow() as Literal;
			if (literal == null)
			{
				return;
			}
			string itemName = literal.Name;
			// The literal may keep its own name; any other name must be unused.
			using (LiteralEditorForm literalEditorForm = new LiteralEditorForm((SnippetLiteral)literal.Value, name => name == itemName || FindLiteral(name) == null))
			if (literalEditorForm.ShowDialog(this) == DialogResult.OK)
			{
				literal.Value = new SnippetLiteral(literalEditorForm.LiteralId, literalEditorForm.LiteralTooltip, literalEditorForm.LiteralValue);
				gvSubstitutions.RefreshData();
				isModified = true;
				UpdateButtons();
			}
		}

		private void btRemoveLiteral_Click(object sender, System.EventArgs e)
		{
			Literal literal = gvSubstitutions.GetFocusedRow() as Literal;
			if (literal != null)
			{
				// Focus is read before the removal, because removing the row moves the grid's
				// focus and can disable this button. If it was focused and is now disabled, focus
				// goes to the grid.
				bool focused = btRemoveLiteral.Focused;
				literals.Remove(literal);
				gvSubstitutions.RefreshData();
				isModified = true;
				if (focused && !btRemoveLiteral.Enabled)
				{
					gvSubstitutions.Focus();
				}
				UpdateButtons();
			}
		}

		private void btAscendingSort_Click(object sender, System.EventArgs e)
		{
			sortDescending = false;
			SortHierarchies();
		}

		private void btDescendigSort_Click(object sender, System.EventArgs e)
		{
			sortDescending = true;
			SortHierarchies();
		}

		/// <summary>
		/// Every tree node gets the new display mode, then texts are updated and the hierarchies
		/// re-sorted and reloaded in one update, and the button caption changes to match the mode.
		/// </summary>
		private void btShowShortcut_Click(object sender, System.EventArgs e)
		{
			showShortcut = !btShowShortcut.Checked;
			foreach (Crownwood.DotNetMagic.Controls.Node node in hierarchyControl.Nodes)
			{
				UpdateNodeDisplayMode(node);
			}
			hierarchyControl.BeginUpdate();
			try
			{
				hierarchyControl.UpdateNodesText();
				SortHierarchies();
			}
			finally
			{
				hierarchyControl.EndUpdate();
			}
			btShowShortcut.Text = (showShortcut ? ZalbeLiaRes.SnippetManagerForm_btShowShortcut_TextActive : ZalbeLiaRes.SnippetManagerForm_btShowShortcut_Text);
		}

		private void splitContainer1_SplitterMoved(object sender, System.EventArgs e)
		{
			// Saves the splitter position that the constructor restores.
			ZalbeLiaOptionGroup.SnippetManagerSplitterDistance = splitContainer1.SplitterPosition;
		}

		private void hierarchyControl_SelectionChanged(object sender, System.EventArgs e)
		{
			ShowSnippet(SelectedSnippet);
			UpdateButtons();
		}

		/// <summary>
		/// Cancels the selection change if the user cancels the prompt or the save fails; otherwise
		/// new-snippet mode ends. Selections made by the code itself while `isUpdating` is set skip
		/// the prompt.
		/// </summary>
		private void hierarchyControl_BeforeChangeSelection(object sender, CancelEventArgs e)
		{
			if (!isUpdating)
			{
				if (CheckUnsavedChanges())
				{
					e.Cancel = true;
				}
				else
				{
					IsNewSnippet = false;
				}
			}
		}

		private void gvSubstitutions_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			Literal literal = gvSubstitutions.GetFocusedRow() as Literal;
			// Edit and Remove are enabled only for user literals. A group row or no row gives
			// null, `null == false` is false, and both buttons are disabled.
			btRemoveLiteral.Enabled = (btEditLiteral.Enabled = literal?.Predefined == false);
		}

		private void gvSubstitutions_RowClick(object sender, RowClickEventArgs e)
		{
			// An even click count on a data row (its handle is not negative) inserts the literal;
			// a double click gives 2.
			if (e.Clicks % 2 == 0 && e.RowHandle >= 0)
			{
				InsertLiteral(gvSubstitutions.GetRow(e.RowHandle) as Literal);
			}
		}

		private void gvSubstitutions_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter without modifiers inserts the focused literal, but only on a valid data row,
			// not on a group row.
			if (e.KeyCode == Keys.Return && System.Windows.Forms.Control.ModifierKeys == Keys.None && gvSubstitutions.IsValidRowHandle(gvSubstitutions.FocusedRowHandle) && !gvSubstitutions.IsGroupRow(gvSubstitutions.FocusedRowHandle))
			{
				InsertLiteral(gvSubstitutions.GetFocusedRow() as Literal);
			}
		}

		private void toolTipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			GridHitInfo gridHitInfo = gvSubstitutions.CalcHitInfo(e.ControlMousePosition);
			// Tooltips appear only over Name cells of data rows and show that literal's tooltip.
			if (gridHitInfo.InRowCell && gridHitInfo.Column?.FieldName == "Name" && gvSubstitutions.IsDataRow(gridHitInfo.RowHandle))
			{
				Literal literal = (Literal)gvSubstitutions.GetRow(gridHitInfo.RowHandle);
				e.Info = new DevExpress.Utils.ToolTipControlInfo(gcSubstitutions, literal.Value.Tooltip);
			}
		}

		public string sbE()
		{
			return hierarchyControl.ShortcutContext;
		}

		/// <summary>
		/// NewFolder is shown only for a selected folder node whose `Fpu()` is true.
		/// InsertIntoDocument and TogglePreview are hidden. Refresh needs the hierarchy's `vpz()`
		/// to exist. Other commands are left as they are.
		/// </summary>
		public void UpdateCommand(ICommand command, ref Devart.Shell.CommandStatus status, object context)
		{
			switch (command.Name)
			{
				case "NewFolder":
					Xpw folder = hierarchyControl.GetSelectedNode() as Xpw;
					command.Visible = (command.Enabled = folder != null && folder.Fpu());
					break;
				case "InsertIntoDocument":
					command.Visible = (command.Enabled = false);
					break;
				case "TogglePreview":
					command.Visible = (command.Enabled = false);
					break;
				case "Refresh":
					lpO hierarchy = CurrentHierarchy;
					command.Enabled = hierarchy != null && hierarchy.vpz().Exists;
					command.Visible = true;
					break;
			}
		}

		/// <summary>
		/// The NewFolder cast relies on `UpdateCommand` enabling that command only when a folder
		/// node is selected.
		/// </summary>
		public void InvokeCommand(ICommand command, ref Devart.Shell.CommandStatus status, object context)
		{
			switch (command.Name)
			{
				case "NewFolder":
					((Xpw)hierarchyControl.GetSelectedNode()).AddNewFolder();
					break;
				case "Refresh":
					RefreshSnippets();
					break;
			}
		}

		public Devart.Shell.CommandStatus InvokeCommand(ICommand command, object context)
		{
			return hierarchyControl.InvokeCommand(command, context);
		}

		public void Ebs(string commandName, string groupName, Devart.Shell.CommandHandler invokeHandler, Devart.Shell.CommandHandler updateHandler)
		{
			hierarchyControl.RegisterCommandHandlers(commandName, groupName, invokeHandler, updateHandler);
		}

		/// <summary>
		/// The tree updates commands only when it has focus or a context is given; otherwise the
		/// command is disabled and reported as Unsupported.
		/// </summary>
		public Devart.Shell.CommandStatus UpdateCommand(ICommand command, object context)
		{
			Devart.Shell.CommandStatus result;
			if (hierarchyControl.Focused || context != null)
			{
				hierarchyControl.BeginUpdateCommand();
				try
				{
					result = hierarchyControl.UpdateCommand(command, context);
				}
				finally
				{
					hierarchyControl.EndUpdateCommand();
				}
			}
			else
			{
				command.Enabled = false;
				result = Devart.Shell.CommandStatus.Unsupported;
			}
			return result;
		}

		private void btClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void SnippetManagerForm_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			ShowHelp();
		}

		private void edLocation_ButtonClick(object sender, System.EventArgs e)
		{
			FolderBrowserDialogExtended folderBrowserDialogExtended = new FolderBrowserDialogExtended();
			// A path with an extension is a snippet file, so the browser starts in its folder; a
			// folder path is used as it is.
			folderBrowserDialogExtended.DirectoryPath = (Path.HasExtension(SelectedPath) ? Path.GetDirectoryName(SelectedPath) : SelectedPath);
			if (folderBrowserDialogExtended.ShowDialog(this) == DialogResult.OK)
			{
				lpO hierarchy = CurrentHierarchy;
				// After the root path changes, the old clone is replaced at the same index by a
				// fresh clone from the service, and the tree is reloaded with its first node
				// selected.
				snippetService.SetRootPath(hierarchy.Ape(), folderBrowserDialogExtended.DirectoryPath);
				int index = hierarchies.IndexOf(hierarchy);
				hierarchies.RemoveAt(index);
				hierarchies.Insert(index, CreateHierarchy(snippetService.GetHierarchy(hierarchy.Ape())));
				LoadHierarchies(null);
			}
		}

		/// <summary>
		/// Must attach the same five handlers that `UnsubscribeHierarchy` removes, so the two stay
		/// in balance.
		/// </summary>
		private void SubscribeHierarchy(lpO hierarchy)
		{
			hierarchy.qDr(Hierarchy_ItemsChanged);
			hierarchy.NodeChanged += Hierarchy_NodeChanged;
			hierarchy.NodeMoved += Hierarchy_NodesUpdated;
			hierarchy.NodeAdded += Hierarchy_NodesUpdated;
			hierarchy.NodeDeleted += Hierarchy_NodesUpdated;
		}

		private void UnsubscribeHierarchy(lpO hierarchy)
		{
			hierarchy.UDC(Hierarchy_ItemsChanged);
			hierarchy.NodeChanged -= Hierarchy_NodeChanged;
			hierarchy.NodeMoved -= Hierarchy_NodesUpdated;
			hierarchy.NodeAdded -= Hierarchy_NodesUpdated;
			hierarchy.NodeDeleted -= Hierarchy_NodesUpdated;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout for the bar, the split tree and editor panels and the footer. It also
		/// attaches every event handler that connects the controls to the logic above. Its captions
		/// are replaced by `LocalizeComponent`.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			barManager = new BitmapBarManager(components);
			mainBar = new DBar();
			miNewSnippet = new DBarButtonItem();
			miNewFolder = new DBarButtonItem();
			miDelete = new DBarButtonItem();
			miSave = new DBarButtonItem();
			miCancel = new DBarButtonItem();
			miRefresh = new DBarButtonItem();
			barDockControlTop = new BarDockControl();
			cbLanguageSelector = new DBarEditItem();
			pnMainContent = new PanelControl();
			pnSplitterContent = new PanelControl();
			splitContainer1 = new SplitContainerControl();
			hierarchyPanel = new TableLayoutPanel();
			btShowShortcut = new CheckButton();
			btAscendingSort = new SimpleButton();
			btDescendigSort = new SimpleButton();
			hierarchyControl = new HierarchyControl();
			tlpSnippetInfoContainer = new TableLayoutPanel();
			tlpTitleContainer = new TableLayoutPanel();
			tlpInnerTitleContainer = new TableLayoutPanel();
			lbTitle = new LabelControl();
			edTitle = new TextEdit();
			lbShortcut = new LabelControl();
			edShortcut = new TextEdit();
			tlpInnerTitleContainer2 = new TableLayoutPanel();
			lbDescription = new LabelControl();
			edDescription = new TextEdit();
			tlpBodyContainer = new TableLayoutPanel();
			lbText = new LabelControl();
			edCode = new MemoEdit();
			lbLiterals = new LabelControl();
			gcSubstitutions = new DGridControl();
			gvSubstitutions = new DGridView();
			toolTipController = new DToolTipController(components);
			tlpButtonsContainer = new TableLayoutPanel();
			btAddLiteral = new wrP();
			btEditLiteral = new wrP();
			btRemoveLiteral = new wrP();
			tlpFooter = new TableLayoutPanel();
			tlpLocation = new TableLayoutPanel();
			lbLocation = new LabelControl();
			edLocation = new ButtonEdit();
			lbSeparator = new LineControl();
			btClose = new SimpleButton();
			((ISupportInitialize)barManager).BeginInit();
			((ISupportInitialize)pnMainContent).BeginInit();
			pnMainContent.SuspendLayout();
			((ISupportInitialize)pnSplitterContent).BeginInit();
			pnSplitterContent.SuspendLayout();
			((ISupportInitialize)splitContainer1).BeginInit();
			splitContainer1.SuspendLayout();
			hierarchyPanel.SuspendLayout();
			tlpSnippetInfoContainer.SuspendLayout();
			tlpTitleContainer.SuspendLayout();
			tlpInnerTitleContainer.SuspendLayout();
			((ISupportInitialize)edTitle.Properties).BeginInit();
			((ISupportInitialize)edShortcut.Properties).BeginInit();
			tlpInnerTitleContainer2.SuspendLayout();
			((ISupportInitialize)edDescription.Properties).BeginInit();
			tlpBodyContainer.SuspendLayout();
			((ISupportInitialize)edCode.Properties).BeginInit();
			((ISupportInitialize)gcSubstitutions).BeginInit();
			((ISupportInitialize)gvSubstitutions).BeginInit();
			tlpButtonsContainer.SuspendLayout();
			tlpFooter.SuspendLayout();
			tlpLocation.SuspendLayout();
			((ISupportInitialize)edLocation.Properties).BeginInit();
			SuspendLayout();
			barManager.AllowCustomization = false;
			barManager.AllowMoveBarOnToolbar = false;
			barManager.AllowQuickCustomization = false;
			barManager.Bars.AddRange(new Bar[] { mainBar });
			barManager.DockControls.Add(barDockControlTop);
			barManager.Form = this;
			barManager.Items.AddRange(new BarItem[] { miNewSnippet, miNewFolder, miDelete, miRefresh, miSave, miCancel, cbLanguageSelector });
			barManager.MaxItemId = 18;
			mainBar.BarName = "mainBar";
			mainBar.DockCol = 0;
			mainBar.DockRow = 0;
			mainBar.DockStyle = BarDockStyle.Top;
			mainBar.FloatLocation = new Point(45, 156);
			mainBar.FloatSize = new Size(180, 24);
			mainBar.LinksPersistInfo.AddRange(new LinkPersistInfo[]
			{
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, miNewSnippet, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, miNewFolder, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, miDelete, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, miSave, "", true, true, true, 0, null, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, miCancel, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(miRefresh, true)
			});
			mainBar.OptionsBar.AllowQuickCustomization = false;
			mainBar.OptionsBar.DisableClose = true;
			mainBar.OptionsBar.DisableCustomization = true;
			mainBar.OptionsBar.DrawDragBorder = false;
			mainBar.OptionsBar.RotateWhenVertical = false;
			mainBar.OptionsBar.UseWholeRow = true;
			miNewSnippet.Caption = "New &Snippet";
			miNewSnippet.Hint = "Create new snippet";
			miNewSnippet.Id = 1;
			miNewSnippet.Name = "miNewSnippet";
			miNewSnippet.ItemClick += miNewSnippet_ItemClick;
			miNewFolder.Caption = "New &Folder";
			miNewFolder.Hint = "Create new folder";
			miNewFolder.Id = 2;
			miNewFolder.Name = "miNewFolder";
			miNewFolder.ItemClick += miNewFolder_ItemClick;
			miDelete.Caption = "&Delete";
			miDelete.Hint = "Delete selected item";
			miDelete.Id = 3;
			miDelete.Name = "miDelete";
			miDelete.ItemClick += miDelete_ItemClick;
			miSave.Caption = "Sa&ve";
			miSave.Enabled = false;
			miSave.Hint = "Save snippet's changes";
			miSave.Id = 7;
			miSave.Name = "miSave";
			miSave.ItemClick += miSave_ItemClick;
			miCancel.Caption = "Ca&ncel";
			miCancel.Enabled = false;
			miCancel.Hint = "Cancel snippet's changes";
			miCancel.Id = 8;
			miCancel.Name = "miCancel";
			miCancel.ItemClick += miCancel_ItemClick;
			miRefresh.Caption = "&Reload";
			miRefresh.Hint = "Refresh snippets";
			miRefresh.Id = 5;
			miRefresh.Name = "miRefresh";
			miRefresh.ItemClick += miRefresh_ItemClick;
			barManager.Controller.PropertiesDocking.ViewStyle = DockingViewStyle.Light;
			barDockControlTop.CausesValidation = false;
			barDockControlTop.Dock = DockStyle.Top;
			barDockControlTop.Location = new Point(0, 0);
			barDockControlTop.Manager = barManager;
			barDockControlTop.Size = new Size(780, 29);
			cbLanguageSelector.Edit = null;
			cbLanguageSelector.EditWidth = 100;
			cbLanguageSelector.Hint = "Snippet provider";
			cbLanguageSelector.Id = 17;
			cbLanguageSelector.Name = "cbLanguageSelector";
			pnMainContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			pnMainContent.BorderStyle = BorderStyles.NoBorder;
			pnMainContent.Controls.Add(pnSplitterContent);
			pnMainContent.Controls.Add(tlpFooter);
			pnMainContent.Location = new Point(8, 30);
			pnMainContent.Name = "pnMainContent";
			pnMainContent.Size = new Size(767, 550);
			pnMainContent.TabIndex = 0;
			pnSplitterContent.BorderStyle = BorderStyles.NoBorder;
			pnSplitterContent.Controls.Add(splitContainer1);
			pnSplitterContent.Dock = DockStyle.Fill;
			pnSplitterContent.Location = new Point(0, 0);
			pnSplitterContent.Name = "pnSplitterContent";
			pnSplitterContent.Size = new Size(767, 476);
			pnSplitterContent.TabIndex = 1;
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.Location = new Point(0, 0);
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Panel1.Controls.Add(hierarchyPanel);
			splitContainer1.Panel2.Controls.Add(tlpSnippetInfoContainer);
			splitContainer1.Size = new Size(767, 476);
			splitContainer1.SplitterPosition = 229;
			splitContainer1.TabIndex = 2;
			splitContainer1.SplitterMoved += splitContainer1_SplitterMoved;
			hierarchyPanel.ColumnCount = 3;
			hierarchyPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			hierarchyPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			hierarchyPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			hierarchyPanel.Controls.Add(btShowShortcut, 2, 0);
			hierarchyPanel.Controls.Add(btAscendingSort, 0, 0);
			hierarchyPanel.Controls.Add(btDescendigSort, 1, 0);
			hierarchyPanel.Controls.Add(hierarchyControl, 0, 1);
			hierarchyPanel.Dock = DockStyle.Fill;
			hierarchyPanel.Location = new Point(0, 0);
			hierarchyPanel.Name = "hierarchyPanel";
			hierarchyPanel.RowCount = 2;
			hierarchyPanel.RowStyles.Add(new RowStyle());
			hierarchyPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			hierarchyPanel.Size = new Size(229, 476);
			hierarchyPanel.TabIndex = 4;
			btShowShortcut.Dock = DockStyle.Fill;
			btShowShortcut.Location = new Point(118, 0);
			btShowShortcut.Margin = new Padding(4, 0, 0, 0);
			btShowShortcut.Name = "btShowShortcut";
			btShowShortcut.Padding = new Padding(0);
			btShowShortcut.Size = new Size(111, 24);
			btShowShortcut.TabIndex = 2;
			btShowShortcut.Text = "Sort &by Shortcut";
			btShowShortcut.Click += btShowShortcut_Click;
			btAscendingSort.AutoSize = true;
			btAscendingSort.Dock = DockStyle.Fill;
			btAscendingSort.Location = new Point(4, 0);
			btAscendingSort.Margin = new Padding(0);
			btAscendingSort.Name = "btAscendingSort";
			btAscendingSort.Padding = new Padding(0);
			btAscendingSort.Size = new Size(24, 24);
			btAscendingSort.TabIndex = 2;
			btAscendingSort.Click += btAscendingSort_Click;
			btDescendigSort.AutoSize = true;
			btDescendigSort.Dock = DockStyle.Fill;
			btDescendigSort.Location = new Point(26, 0);
			btDescendigSort.Margin = new Padding(4, 0, 0, 0);
			btDescendigSort.Name = "btDescendigSort";
			btDescendigSort.Padding = new Padding(0);
			btDescendigSort.Size = new Size(24, 24);
			btDescendigSort.TabIndex = 2;
			btDescendigSort.Click += btDescendigSort_Click;
			hierarchyControl.AllowDefaultAction = false;
			hierarchyControl.AllowDrop = true;
			hierarchyControl.AllowHasNoSelection = false;
			hierarchyControl.AllowPopupMenu = true;
			hierarchyControl.AllowShowNodesCount = false;
			hierarchyControl.AutoEdit = false;
			hierarchyControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.Theme;
			hierarchyPanel.SetColumnSpan(hierarchyControl, 3);
			hierarchyControl.Dock = DockStyle.Fill;
			hierarchyControl.DoubleClickExpand = Crownwood.DotNetMagic.Controls.ClickExpandAction.None;
			hierarchyControl.ExpandOnDragHover = false;
			hierarchyControl.ExtendToRight = true;
			hierarchyControl.FocusedNode = null;
			hierarchyControl.FocusNode = null;
			hierarchyControl.HotBackColor = Color.Empty;
			hierarchyControl.HotForeColor = Color.Empty;
			hierarchyControl.IgnoreEnsureDisplayedH = true;
			hierarchyControl.LabelEdit = true;
			hierarchyControl.Location = new Point(3, 27);
			hierarchyControl.Margin = new Padding(0, 4, 0, 0);
			hierarchyControl.MouseWheelUnits = 3;
			hierarchyControl.MultipleSelect = true;
			hierarchyControl.Name = "hierarchyControl";
			hierarchyControl.NavigationWait = false;
			hierarchyControl.NodeCheckMode = NodeCheckMode.None;
			hierarchyControl.Padding = new Padding(0);
			hierarchyControl.ReadOnly = false;
			hierarchyControl.RemovingTreeNode = false;
			hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Multiple;
			hierarchyControl.Size = new Size(223, 446);
			hierarchyControl.TabIndex = 0;
			hierarchyControl.SelectionChanged += hierarchyControl_SelectionChanged;
			hierarchyControl.BeforeChangeSelection += hierarchyControl_BeforeChangeSelection;
			tlpSnippetInfoContainer.ColumnCount = 1;
			tlpSnippetInfoContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpSnippetInfoContainer.Controls.Add(tlpTitleContainer, 0, 0);
			tlpSnippetInfoContainer.Controls.Add(tlpBodyContainer, 0, 1);
			tlpSnippetInfoContainer.Dock = DockStyle.Fill;
			tlpSnippetInfoContainer.Location = new Point(0, 0);
			tlpSnippetInfoContainer.Margin = new Padding(0);
			tlpSnippetInfoContainer.Name = "tlpSnippetInfoContainer";
			tlpSnippetInfoContainer.RowCount = 2;
			tlpSnippetInfoContainer.RowStyles.Add(new RowStyle());
			tlpSnippetInfoContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpSnippetInfoContainer.Size = new Size(533, 476);
			tlpSnippetInfoContainer.TabIndex = 4;
			tlpTitleContainer.ColumnCount = 1;
			tlpTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpTitleContainer.Controls.Add(tlpInnerTitleContainer, 0, 0);
			tlpTitleContainer.Controls.Add(tlpInnerTitleContainer2, 0, 1);
			tlpTitleContainer.Dock = DockStyle.Top;
			tlpTitleContainer.Location = new Point(0, 0);
			tlpTitleContainer.Margin = new Padding(0);
			tlpTitleContainer.Name = "tlpTitleContainer";
			tlpTitleContainer.RowCount = 2;
			tlpTitleContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
			tlpTitleContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
			tlpTitleContainer.Size = new Size(533, 85);
			tlpTitleContainer.TabIndex = 5;
			tlpInnerTitleContainer.ColumnCount = 2;
			tlpInnerTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpInnerTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpInnerTitleContainer.Controls.Add(lbTitle, 0, 0);
			tlpInnerTitleContainer.Controls.Add(edTitle, 0, 1);
			tlpInnerTitleContainer.Controls.Add(lbShortcut, 1, 0);
			tlpInnerTitleContainer.Controls.Add(edShortcut, 1, 1);
			tlpInnerTitleContainer.Dock = DockStyle.Fill;
			tlpInnerTitleContainer.Location = new Point(0, 0);
			tlpInnerTitleContainer.Margin = new Padding(0);
			tlpInnerTitleContainer.Name = "tlpInnerTitleContainer";
			tlpInnerTitleContainer.RowCount = 2;
			tlpInnerTitleContainer.RowStyles.Add(new RowStyle());
			tlpInnerTitleContainer.RowStyles.Add(new RowStyle());
			tlpInnerTitleContainer.Size = new Size(533, 42);
			tlpInnerTitleContainer.TabIndex = 5;
			lbTitle.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			lbTitle.Appearance.Options.UseFont = true;
			lbTitle.Location = new Point(4, 0);
			lbTitle.Margin = new Padding(4, 0, 4, 4);
			lbTitle.Name = "lbTitle";
			lbTitle.Size = new Size(23, 13);
			lbTitle.TabIndex = 6;
			lbTitle.Text = "&Title:";
			edTitle.Dock = DockStyle.Fill;
			edTitle.Location = new Point(4, 17);
			edTitle.Margin = new Padding(4, 0, 4, 4);
			edTitle.MenuManager = barManager;
			edTitle.Name = "edTitle";
			edTitle.Size = new Size(258, 20);
			edTitle.TabIndex = 7;
			edTitle.TextChanged += edTitle_TextChanged;
			lbShortcut.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			lbShortcut.Appearance.Options.UseFont = true;
			lbShortcut.Location = new Point(270, 0);
			lbShortcut.Margin = new Padding(4, 0, 4, 4);
			lbShortcut.Name = "lbShortcut";
			lbShortcut.Size = new Size(43, 13);
			lbShortcut.TabIndex = 6;
			lbShortcut.Text = "Shortc&ut:";
			edShortcut.Dock = DockStyle.Fill;
			edShortcut.Location = new Point(270, 17);
			edShortcut.Margin = new Padding(4, 0, 4, 4);
			edShortcut.MenuManager = barManager;
			edShortcut.Name = "edShortcut";
			edShortcut.Size = new Size(259, 20);
			edShortcut.TabIndex = 7;
			edShortcut.TextChanged += edShortcut_TextChanged;
			tlpInnerTitleContainer2.ColumnCount = 1;
			tlpInnerTitleContainer2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpInnerTitleContainer2.Controls.Add(lbDescription, 0, 0);
			tlpInnerTitleContainer2.Controls.Add(edDescription, 0, 1);
			tlpInnerTitleContainer2.Dock = DockStyle.Fill;
			tlpInnerTitleContainer2.Location = new Point(0, 42);
			tlpInnerTitleContainer2.Margin = new Padding(0);
			tlpInnerTitleContainer2.Name = "tlpInnerTitleContainer2";
			tlpInnerTitleContainer2.RowCount = 2;
			tlpInnerTitleContainer2.RowStyles.Add(new RowStyle());
			tlpInnerTitleContainer2.RowStyles.Add(new RowStyle());
			tlpInnerTitleContainer2.Size = new Size(533, 43);
			tlpInnerTitleContainer2.TabIndex = 5;
			lbDescription.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			lbDescription.Appearance.Options.UseFont = true;
			lbDescription.Location = new Point(4, 0);
			lbDescription.Margin = new Padding(4, 0, 4, 4);
			lbDescription.Name = "lbDescription";
			lbDescription.Size = new Size(56, 13);
			lbDescription.TabIndex = 8;
			lbDescription.Text = "Descri&ption:";
			edDescription.Dock = DockStyle.Fill;
			edDescription.Location = new Point(4, 17);
			edDescription.Margin = new Padding(4, 0, 4, 4);
			edDescription.MenuManager = barManager;
			edDescription.Name = "edDescription";
			edDescription.Size = new Size(525, 20);
			edDescription.TabIndex = 9;
			edDescription.TextChanged += Editor_TextChanged;
			tlpBodyContainer.ColumnCount = 2;
			tlpBodyContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpBodyContainer.ColumnStyles.Add(new ColumnStyle());
			tlpBodyContainer.Controls.Add(lbText, 0, 0);
			tlpBodyContainer.Controls.Add(edCode, 0, 1);
			tlpBodyContainer.Controls.Add(lbLiterals, 1, 0);
			tlpBodyContainer.Controls.Add(gcSubstitutions, 1, 1);
			tlpBodyContainer.Controls.Add(tlpButtonsContainer, 1, 2);
			tlpBodyContainer.Dock = DockStyle.Fill;
			tlpBodyContainer.Location = new Point(0, 85);
			tlpBodyContainer.Margin = new Padding(0);
			tlpBodyContainer.Name = "tlpBodyContainer";
			tlpBodyContainer.RowCount = 3;
			tlpBodyContainer.RowStyles.Add(new RowStyle());
			tlpBodyContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpBodyContainer.RowStyles.Add(new RowStyle());
			tlpBodyContainer.Size = new Size(533, 391);
			tlpBodyContainer.TabIndex = 10;
			lbText.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			lbText.Appearance.Options.UseFont = true;
			lbText.Location = new Point(4, 0);
			lbText.Margin = new Padding(4, 0, 4, 4);
			lbText.Name = "lbText";
			lbText.Size = new Size(24, 13);
			lbText.TabIndex = 11;
			lbText.Text = "Te&xt:";
			edCode.Dock = DockStyle.Fill;
			edCode.EditValue = "";
			edCode.Location = new Point(4, 17);
			edCode.Margin = new Padding(4, 0, 4, 0);
			edCode.MenuManager = barManager;
			edCode.Name = "edCode";
			edCode.Properties.AcceptsTab = true;
			edCode.Properties.Appearance.Font = new Font("Courier New", 10f);
			edCode.Properties.Appearance.Options.UseFont = true;
			edCode.Properties.ScrollBars = ScrollBars.Both;
			edCode.Properties.WordWrap = false;
			tlpBodyContainer.SetRowSpan(edCode, 2);
			edCode.Size = new Size(268, 374);
			edCode.TabIndex = 12;
			edCode.TextChanged += Editor_TextChanged;
			lbLiterals.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			lbLiterals.Appearance.Options.UseFont = true;
			lbLiterals.Location = new Point(280, 0);
			lbLiterals.Margin = new Padding(4, 0, 4, 4);
			lbLiterals.Name = "lbLiterals";
			lbLiterals.Size = new Size(36, 13);
			lbLiterals.TabIndex = 13;
			lbLiterals.Text = "&Literals:";
			gcSubstitutions.Dock = DockStyle.Fill;
			gcSubstitutions.Location = new Point(280, 17);
			gcSubstitutions.MainView = gvSubstitutions;
			gcSubstitutions.Margin = new Padding(4, 0, 4, 4);
			gcSubstitutions.MenuManager = barManager;
			gcSubstitutions.Name = "gcSubstitutions";
			gcSubstitutions.Size = new Size(249, 342);
			gcSubstitutions.TabIndex = 14;
			gcSubstitutions.ToolTipController = toolTipController;
			gcSubstitutions.ViewCollection.AddRange(new BaseView[] { gvSubstitutions });
			gvSubstitutions.GridControl = gcSubstitutions;
			gvSubstitutions.GroupFormat = "{1}";
			gvSubstitutions.Name = "gvSubstitutions";
			gvSubstitutions.OptionsBehavior.AutoExpandAllGroups = true;
			gvSubstitutions.OptionsBehavior.Editable = false;
			gvSubstitutions.OptionsCustomization.AllowFilter = false;
			gvSubstitutions.OptionsCustomization.AllowGroup = false;
			gvSubstitutions.OptionsNavigation.UseTabKey = false;
			gvSubstitutions.OptionsSelection.EnableAppearanceFocusedCell = false;
			gvSubstitutions.OptionsView.ShowColumnHeaders = false;
			gvSubstitutions.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
			gvSubstitutions.OptionsView.ShowGroupPanel = false;
			gvSubstitutions.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
			gvSubstitutions.OptionsView.ShowIndicator = false;
			gvSubstitutions.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
			gvSubstitutions.RowClick += gvSubstitutions_RowClick;
			gvSubstitutions.FocusedRowChanged += gvSubstitutions_FocusedRowChanged;
			gvSubstitutions.KeyDown += gvSubstitutions_KeyDown;
			toolTipController.GetActiveObjectInfo += toolTipController_GetActiveObjectInfo;
			tlpButtonsContainer.AutoSize = true;
			tlpButtonsContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpButtonsContainer.ColumnCount = 3;
			tlpButtonsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333f));
			tlpButtonsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333f));
			tlpButtonsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333f));
			tlpButtonsContainer.Controls.Add(btAddLiteral, 0, 0);
			tlpButtonsContainer.Controls.Add(btEditLiteral, 1, 0);
			tlpButtonsContainer.Controls.Add(btRemoveLiteral, 2, 0);
			tlpButtonsContainer.Dock = DockStyle.Fill;
			tlpButtonsContainer.Location = new Point(280, 367);
			tlpButtonsContainer.Margin = new Padding(4, 4, 4, 0);
			tlpButtonsContainer.Name = "tlpButtonsContainer";
			tlpButtonsContainer.RowCount = 1;
			tlpButtonsContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpButtonsContainer.Size = new Size(249, 24);
			tlpButtonsContainer.TabIndex = 15;
			btAddLiteral.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			btAddLiteral.Location = new Point(0, 0);
			btAddLiteral.Margin = new Padding(0, 0, 4, 0);
			btAddLiteral.Name = "btAddLiteral";
			btAddLiteral.Padding = new Padding(2);
			btAddLiteral.Size = new Size(79, 24);
			btAddLiteral.TabIndex = 16;
			btAddLiteral.Text = "&Add...";
			btAddLiteral.Click += btAddLiteral_Click;
			btEditLiteral.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			btEditLiteral.Location = new Point(87, 0);
			btEditLiteral.Margin = new Padding(4, 0, 4, 0);
			btEditLiteral.Name = "btEditLiteral";
			btEditLiteral.Padding = new Padding(2);
			btEditLiteral.Size = new Size(75, 24);
			btEditLiteral.TabIndex = 17;
			btEditLiteral.Text = "&Edit...";
			btEditLiteral.Click += btEditLiteral_Click;
			btRemoveLiteral.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			btRemoveLiteral.Location = new Point(170, 0);
			btRemoveLiteral.Margin = new Padding(4, 0, 0, 0);
			btRemoveLiteral.Name = "btRemoveLiteral";
			btRemoveLiteral.Padding = new Padding(2);
			btRemoveLiteral.Size = new Size(79, 24);
			btRemoveLiteral.TabIndex = 18;
			btRemoveLiteral.Text = "Re&move";
			btRemoveLiteral.Click += btRemoveLiteral_Click;
			tlpFooter.AutoSize = true;
			tlpFooter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpFooter.ColumnCount = 3;
			tlpFooter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpFooter.Controls.Add(tlpLocation, 0, 0);
			tlpFooter.Controls.Add(lbSeparator, 0, 1);
			tlpFooter.Controls.Add(btClose, 0, 2);
			tlpFooter.Dock = DockStyle.Bottom;
			tlpFooter.Location = new Point(0, 476);
			tlpFooter.Margin = new Padding(0);
			tlpFooter.Name = "tlpFooter";
			tlpFooter.RowCount = 3;
			tlpFooter.RowStyles.Add(new RowStyle());
			tlpFooter.RowStyles.Add(new RowStyle());
			tlpFooter.RowStyles.Add(new RowStyle());
			tlpFooter.Size = new Size(767, 74);
			tlpFooter.TabIndex = 20;
			tlpLocation.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpLocation.ColumnCount = 2;
			tlpLocation.ColumnStyles.Add(new ColumnStyle());
			tlpLocation.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpLocation.Controls.Add(lbLocation, 0, 0);
			tlpLocation.Controls.Add(edLocation, 1, 0);
			tlpLocation.Dock = DockStyle.Fill;
			tlpLocation.Location = new Point(0, 0);
			tlpLocation.Margin = new Padding(0);
			tlpLocation.Name = "tlpLocation";
			tlpLocation.RowCount = 1;
			tlpLocation.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpLocation.Size = new Size(727, 36);
			tlpLocation.TabIndex = 23;
			lbLocation.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			lbLocation.Appearance.Options.UseFont = true;
			lbLocation.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			lbLocation.Location = new Point(0, 8);
			lbLocation.Margin = new Padding(0, 10, 4, 0);
			lbLocation.Name = "lbLocation";
			lbLocation.Size = new Size(44, 13);
			lbLocation.TabIndex = 21;
			lbLocation.Text = "L&ocation:";
			edLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			edLocation.Location = new Point(52, 8);
			edLocation.Margin = new Padding(4, 8, 4, 8);
			edLocation.Name = "edLocation";
			edLocation.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			edLocation.Properties.ReadOnly = true;
			edLocation.Size = new Size(671, 20);
			edLocation.TabIndex = 22;
			edLocation.ButtonClick += edLocation_ButtonClick;
			lbSeparator.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbSeparator.AutoSizeMode = LabelAutoSizeMode.None;
			lbSeparator.LineLocation = LineLocation.Center;
			lbSeparator.LineVisible = true;
			lbSeparator.Location = new Point(3, 39);
			lbSeparator.Name = "lbSeparator";
			lbSeparator.Size = new Size(721, 2);
			lbSeparator.TabIndex = 76;
			btClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btClose.Location = new Point(649, 47);
			btClose.Name = "btClose";
			btClose.Size = new Size(75, 24);
			btClose.TabIndex = 80;
			btClose.Text = "&Close";
			btClose.Click += btClose_Click;
			AutoScaleDimensions = new SizeF(6f, 13f);
			ClientSize = new Size(780, 584);
			Controls.Add(pnMainContent);
			Controls.Add(barDockControlTop);
			KeyPreview = true;
			MinimumSize = new Size(510, 393);
			Name = "SnippetManagerForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Snippets Manager";
			HelpButtonClicked += SnippetManagerForm_HelpButtonClicked;
			((ISupportInitialize)barManager).EndInit();
			((ISupportInitialize)pnMainContent).EndInit();
			pnMainContent.ResumeLayout(false);
			pnMainContent.PerformLayout();
			((ISupportInitialize)pnSplitterContent).EndInit();
			pnSplitterContent.ResumeLayout(false);
			((ISupportInitialize)splitContainer1).EndInit();
			splitContainer1.ResumeLayout(false);
			hierarchyPanel.ResumeLayout(false);
			tlpSnippetInfoContainer.ResumeLayout(false);
			tlpTitleContainer.ResumeLayout(false);
			tlpInnerTitleContainer.ResumeLayout(false);
			tlpInnerTitleContainer.PerformLayout();
			((ISupportInitialize)edTitle.Properties).EndInit();
			((ISupportInitialize)edShortcut.Properties).EndInit();
			tlpInnerTitleContainer2.ResumeLayout(false);
			tlpInnerTitleContainer2.PerformLayout();
			((ISupportInitialize)edDescription.Properties).EndInit();
			tlpBodyContainer.ResumeLayout(false);
			tlpBodyContainer.PerformLayout();
			((ISupportInitialize)edCode.Properties).EndInit();
			((ISupportInitialize)gcSubstitutions).EndInit();
			((ISupportInitialize)gvSubstitutions).EndInit();
			tlpButtonsContainer.ResumeLayout(false);
			tlpFooter.ResumeLayout(false);
			tlpFooter.PerformLayout();
			tlpLocation.ResumeLayout(false);
			tlpLocation.PerformLayout();
			((ISupportInitialize)edLocation.Properties).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Replaces the designer captions and hints with resource strings; the constructor calls it
		/// right after `InitializeComponent`.
		/// </summary>
		private void LocalizeComponent()
		{
			miNewSnippet.Caption = ZalbeLiaRes.SnippetManagerForm_miNewSnippet_Caption;
			miDelete.Caption = ZalbeLiaRes.SnippetManagerForm_miDelete_Caption;
			miSave.Caption = ZalbeLiaRes.SnippetManagerForm_miSave_Caption;
			miCancel.Caption = ZalbeLiaRes.SnippetManagerForm_miCancel_Caption;
			miRefresh.Caption = ZalbeLiaRes.SnippetManagerForm_miRefresh_Caption;
			btEditLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btEditLiteral_Text;
			btRemoveLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btRemoveLiteral_Text;
			btAddLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btAddLiteral_Text;
			lbDescription.Text = ZalbeLiaRes.SnippetManagerForm_lbDescription_Text;
			lbShortcut.Text = ZalbeLiaRes.SnippetManagerForm_lbShortcut_Text;
			Text = ZalbeLiaRes.SnippetManagerForm_this_Text;
			miNewSnippet.Hint = ZalbeLiaRes.SnippetManagerForm_miNewSnippet_Hint;
			miDelete.Hint = ZalbeLiaRes.SnippetManagerForm_miDelete_Hint;
			miSave.Hint = ZalbeLiaRes.SnippetManagerForm_miSave_Hint;
			miCancel.Hint = ZalbeLiaRes.SnippetManagerForm_miCancel_Hint;
			miRefresh.Hint = ZalbeLiaRes.SnippetManagerForm_miRefresh_Hint;
			lbLocation.Text = ZalbeLiaRes.SnippetManagerForm_lbLocation_Text;
			lbLiterals.Text = ZalbeLiaRes.SnippetManagerForm_lbLiterals_Text;
			lbText.Text = ZalbeLiaRes.SnippetManagerForm_lbText_Text;
			btClose.Text = ZalbeLiaRes.SnippetManagerForm_btClose_Text;
			miNewFolder.Caption = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Caption;
			miNewFolder.Hint = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Hint;
			cbLanguageSelector.Hint = ZalbeLiaRes.SnippetManagerForm_cbLanguageSelector_Hint;
			lbTitle.Text = ZalbeLiaRes.SnippetManagerForm_lbTitle_Text;
			btShowShortcut.Text = ZalbeLiaRes.SnippetManagerForm_btShowShortcut_Text;
		}
	}
}
