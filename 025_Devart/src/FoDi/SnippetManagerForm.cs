/*
 * Runs a dialog for managing code snippet files, with a tree of snippet folders on one side and
 * editors on the other for title, shortcut, description, code and literals. Providers are read
 * from the snippet service, each one copied by ResetShowPropertiesAndSort and kept in
 * _hierarchies. When there is more than one provider, a combo chooses which one fills the tree.
 * Selecting a node loads its snippet into the editors under the _refreshing guard, and later edits
 * set dirty flags; changing the selection, closing or reloading first asks whether to save. Saving
 * validates the shortcut, removes any snippets it replaces, writes an XML .snippet file and adds a
 * node for it, while command updates and invocations are forwarded to the tree control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace FoDi
{
    /// <summary>Provides UI for code snippet management.</summary>
    internal class SnippetManagerForm: SizeableDialog, ICommandHandlerHost, ICommandTarget
    {
        /// <summary>
        /// Snippet service, resolved once in the constructor; it supplies the provider list,
        /// releases providers and stores a chosen root path.
        /// </summary>
        private readonly IDbMsmsCodeSnippetService  _snippetManager;
        private bool    _needSaveChanges    = false; //flag is set to true when user has done changes which are about to be saved.
        /// <summary>
        /// True while the editors hold a snippet that has not been saved yet; it is set through
        /// IsNew so that _modified is reset at the same time.
        /// </summary>
        private bool    _isNew              = false;
        /// <summary>
        /// Re-entrancy guard. While it is true, SetSnippet returns at once, the text-changed
        /// handlers ignore edits and selection changes skip the unsaved-work prompt, so
        /// programmatic updates never mark the snippet dirty.
        /// </summary>
        private bool    _refreshing         = false;
        private bool    _modified           = false; //flag is set to true when the shortcut of a code snippet has been changed.
        /// <summary>
        /// When true, tree nodes display shortcuts and node renames are mirrored into edShortcut
        /// instead of edTitle. It is applied to the nodes on each reload and to each newly saved
        /// node.
        /// </summary>
        private bool    _showShortcut       = false;
        /// <summary>
        /// Sort direction handed to each provider when the hierarchies are reloaded; the sort
        /// buttons set it and then reload.
        /// </summary>
        private bool    _sortDescending     = false;
        /// <summary>
        /// Grid data for the literals list, holding per row a group label, the identifier and the
        /// substitution object. The three column names are matched as strings in several methods,
        /// so renaming a column means changing every use.
        /// </summary>
        private DataTable _substitutionTable;
        /// <summary>
        /// Form size captured in the constructor only under large system fonts; ScaleControl
        /// rescales it and OnHandleCreated applies it as MinimumSize.
        /// </summary>
        private Size _initialSize;
        /// <summary>
        /// Document id that decides which provider the combo starts on when several exist. It is
        /// assigned before SelectSnippet runs in the constructor because that lookup reads it.
        /// </summary>
        private readonly Guid _dbdocumentId;
        /// <summary>
        /// Providers shown by this form. ReloadHierarchies replaces them with copies made by
        /// ResetShowPropertiesAndSort, and event handlers are attached to whatever this list holds
        /// at subscription time.
        /// </summary>
        private readonly List<DbMsmsCodeSnippetProvider> _hierarchies = new List<DbMsmsCodeSnippetProvider>();

        private IContainer components;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private Bar mainBar;
        private BarButtonItem miNewSnippet;
        private BarButtonItem miNewFolder;
        private SimpleButton btAscendingSort;
        private SimpleButton btDescendigSort;
        private CheckButton btShowShortcut;
        private BarButtonItem miDelete;
        private BarButtonItem miRefresh;
        private GridControl gcSubstitutions;
        private GridView gvSubstitutions;
        private GridColumn substitutionTypeColumn;
        private GridColumn substituionColumn;
        private BarButtonItem miSave;
        private BarButtonItem miCancel;
        private StyledBarAndDockingController barAndDockingController;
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
        private HierarchyControl treeControl;
        private LabelControl lbDescription;
        private LabelControl lbShortcut;
        private LabelControl lbTitle;
        private BarEditItem cbLanguageSelector;
        private TextEdit edTitle;
        private TextEdit edShortcut;
        private TextEdit edDescription;
        private SimpleButton btClose;
        private LabelControl lbLiterals;
        private LabelControl lbText;
        private ButtonEdit edLocation;
        private LabelControl lbLocation;
        private LineControl lbSeparator;
        private ToolTipController toolTipController;
        private MemoEdit edCode;
        private TableLayoutPanel hierarchyPanel;
        private DialogButton btRemoveLiteral;
        private DialogButton btEditLiteral;
        private DialogButton btAddLiteral;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnippetManagerForm"/> class.
        /// </summary>
        /// <param name="dbdocumentId">The identifier of the database document.</param>
        public SnippetManagerForm(Guid dbdocumentId)
            : this(dbdocumentId, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SnippetManagerForm"/> class.
        /// </summary>
        /// <param name="dbdocumentId">The identifier of the database document.</param>
        /// <param name="selectedNode">The selected node in code snippet hierarchy.</param>
        public SnippetManagerForm(Guid dbdocumentId, INode selectedNode)
        {
            // The designer layout must exist before anything below touches the controls;
            // InitializeResources then replaces the designer's literal captions with resource
            // strings.
            InitializeComponent();

            InitializeResources();

            if ((ServiceManager.Shell.IdeType == IdeType.ExternalVSPackage) ||
                (ServiceManager.Shell.IdeType == IdeType.ExternalVSPackageUI))
            {
                // The prefix is added after InitializeResources, so it wraps the resource title
                // rather than the designer one.
                Text = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.AppName) + ": " + Text;
            }

            // Looked up under ICodeSnippetService and kept as the wider interface, which is used
            // for releasing providers and setting the root path.
            _snippetManager  = (IDbMsmsCodeSnippetService)ServiceManager.GetService<ICodeSnippetService>();

            this.LayoutInfo = LayoutInfo.SmartScreenCentered;

            // Columns are added in the same order in which every Rows.Add call passes its values:
            // type label, identifier, substitution object.
            _substitutionTable = new DataTable();
            _substitutionTable.Columns.Add("SubstitutionType", typeof(string));
            _substitutionTable.Columns.Add("SubstitutionId", typeof(string));
            _substitutionTable.Columns.Add("SubstutionObj", typeof(SnippetSubstitution));

            this.gcSubstitutions.DataSource = _substitutionTable;
            
            this.substitutionTypeColumn.FieldName = "SubstitutionType";
            // GroupIndex 0 groups rows by the type label, so predefined macros and user literals
            // appear under separate group rows; the group rows are why several grid handlers check
            // row handles.
            this.substitutionTypeColumn.GroupIndex = 0;
            this.substituionColumn.FieldName = "SubstitutionId";

            this.barManager.Images = ServiceManager.Images.ImageList;
            this.miNewSnippet.ImageIndex = ServiceManager.Images.GetImageIndex(602);
            this.miNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(33);            
            this.miDelete.ImageIndex = ServiceManager.Images.GetImageIndex(8);
            this.miSave.ImageIndex = ServiceManager.Images.GetImageIndex(1);
            this.miCancel.ImageIndex = ServiceManager.Images.GetImageIndex(9);
            this.miRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43);
            this.btAscendingSort.ImageIndex=ServiceManager.Images.GetImageIndex(1101);
            this.btDescendigSort.ImageIndex=ServiceManager.Images.GetImageIndex(1100);
            this.btShowShortcut.Image=ServiceManager.Images.GetImage(102, 15, 20);
            this.btAscendingSort.Image = ServiceManager.Images.GetImage(1101, 20, 20);
            this.btDescendigSort.Image = ServiceManager.Images.GetImage(1100, 20, 20);


            this.btShowShortcut.ToolTip   = ZalbeLiaSR.SnippetManagerShowShortcutToolTip; 
            this.btAscendingSort.ToolTip  = DbStringsRes.SortAscCmdToolTip;
            this.btDescendigSort.ToolTip  = DbStringsRes.SortDescCmdToolTip;

            _dbdocumentId = dbdocumentId;

            // Loads the providers (refresh is true) and selects the given node, or the first
            // snippet node when none is given; SetSnippet then fills the editors from whatever
            // ended up selected.
            SelectSnippet(selectedNode, true);
            SetSnippet(SelectedSnippet);

            // The splitter position is read from the options of the container tied to the selected
            // provider; splitContainer1_SplitterMoved writes the position back under the same
            // setting name.
            if (SelectedFragmentProvider != null)
            {
                IIocContainer container = ServiceManager.GetContainer(SelectedFragmentProvider.ProviderDbDocumentId);
                this.splitContainer1.SplitterPosition = (int)container.Resolve<IZalbeLiaFactory>().Options.GetValue("SnippetManagerSplitterDistance");
            }

            // Subscription comes after the reload because attaching walks the current _hierarchies
            // list; it also registers this form with the manager registry.
            SubscribeToHierarchies(true);
            UpdateCommands();

            // The size is kept only under large fonts, so that after scaling it becomes the
            // minimum size in OnHandleCreated.
            if (WinUtils.SystemHasLargeFonts)
            {
                _initialSize = Size;
            }
            // Track features in Analytics
            ServiceManager.Analytics.TrackFeature("SnippetManager");
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The selected provider's LastError is reported only after the form is shown, passing
            // the form as the owner of the error message.
            if (SelectedFragmentProvider?.LastError != null)
            {
                ServiceManager.HandleException(this, SelectedFragmentProvider?.LastError);
            }
            
        }

        #region Properties

        /// <summary>Gets or sets a value indicating whether a new snippet is being created.</summary>
        private bool IsNew
        {
            get
            {
                return _isNew;
            }
            // Entering or leaving new-snippet mode clears _modified, so for a fresh snippet the
            // title flows into the shortcut again until the user types a shortcut.
            set
            {
                _isNew = value;
                _modified = false;
            }
        }

        protected override string HelpKeyword 
        { 
            get
            {
                return CommonHelpKeywords.SnippetManager;
            }
        }

        /// <summary>Gets the selected hierarchy node.</summary>
        /// <value>The selected node.</value>
        private INode SelectedNode 
        { 
            get 
            { 
                return treeControl.GetSelectedNode();
            } 
        }

        /// <summary>Gets the selected snippet provider.</summary>
        /// <value>The selected snippet provider.</value>
        private DbMsmsCodeSnippetProvider SelectedFragmentProvider
        { 
            get 
            {
                // With several providers, the combo's EditValue decides, giving null if it holds
                // nothing or a non-provider value. With one provider it returns that one, and with
                // none it returns null, which callers such as UpdateCommands test for.
                if (_hierarchies.Count > 1)
                {
                    return cbLanguageSelector.EditValue as DbMsmsCodeSnippetProvider;
                }
                else if (_hierarchies.Count > 0)
                {
                    return _hierarchies[0];
                }
                return null;
            } 
        }

        /// <summary>Gets the selected snippet folder.</summary>
        /// <value>The selected snippet folder.</value>
        private CodeSnippetFolder SelectedFolder 
        { 
            get 
            { 
                // Resolves the folder that owns the selected node through the shared utility; new
                // snippets are named against this folder and saved into it.
                return CodeSnippetUtilities.GetContainerBySelectedNode(
                    SelectedFragmentProvider, SelectedNode);
            } 
        }

        /// <summary>Gets the selected snippet.</summary>
        /// <value>The selected snippet.</value>
        private CodeSnippet SelectedSnippet 
        { 
            get 
            {
                // Only snippet nodes yield a snippet. A selected folder or an empty selection
                // gives null, which SetSnippet treats as clearing the editors.
                CodeSnippetNode node = SelectedNode as CodeSnippetNode;
                
                if (node == null) 
                {
                    return null;
                }

                return node.Snippet;
            } 
        }

        /// <summary>Gets the path of selected snippet.</summary>
        /// <value>the path of the snippet</value>
        private string SelectedPath
        {
            get
            {
                // Feeds the location box and the folder browser's starting folder; a node that is
                // not a file system object gives an empty string.
                IFileSystemObject fileObject = SelectedNode as IFileSystemObject;
                if (fileObject == null)
                {
                    return string.Empty;
                }                
                return fileObject.Path;
            }
        }        
        #endregion

        /// <summary>Subscribes to or unsubscribes from the events of the snippet hierarchies.</summary>
        private void SubscribeToHierarchies(bool subscribe)
        {
            // Either registers and attaches, or unregisters and detaches. Callers pair these
            // around ReloadHierarchies, so handlers come off the old provider copies before those
            // are replaced and go onto the new ones.
            if (subscribe)
            {
                SnippetManagerRegistry.Instance.Register(this);
                _hierarchies.ForEach(AttachHierarchyEvents);
                return;
            }
            SnippetManagerRegistry.Instance.Unregister(this);
            _hierarchies.ForEach(DetachHierarchyEvents);
        }

        /// <summary>Re-reads the snippet hierarchies from the snippet service.</summary>
        private void ReloadHierarchies()
        {
            // Each current copy is released with false here, unlike OnClosed, which passes true,
            // before the list is rebuilt from the service.
            foreach (DbMsmsCodeSnippetProvider provider in _hierarchies)
            {
                _snippetManager.ReleaseFor(provider, false);
            }
            _hierarchies.Clear();
            // Each service hierarchy receives the current shortcut and sort settings and is then
            // copied; the form keeps only the copy.
            foreach (DbMsmsCodeSnippetProvider hierarchy in _snippetManager.Hierarchies)
            {
                _hierarchies.Add(ResetShowPropertiesAndSort(hierarchy));
            }
        }

        /// <summary>Raises the <see cref="KeyDown"/> event.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyPreview is on, so this handler sees Escape even when a child control has focus;
            // Close then goes through OnClosing and its save prompt.
            if (e.KeyCode == Keys.Escape
                && Control.ModifierKeys == Keys.None)
            {
                Close();
            }
        }

        /// <summary>Raises the <see cref="Closing"/> event.</summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // CheckChangedSnippet returns true when the user chose Cancel or saving failed, and in
            // either case the dialog stays open.
            if (CheckChangedSnippet())
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }

        /// <summary>Raises the <see cref="Closed"/> event.</summary>
        protected override void OnClosed(EventArgs e)
        {
            // Handlers are detached and the registry entry removed before the providers are
            // released with true.
            SubscribeToHierarchies(false);
            foreach (DbMsmsCodeSnippetProvider provider in _hierarchies)
            {
                _snippetManager.ReleaseFor(provider, true);
            }

            base.OnClosed(e);
        }

        /// <summary>Called when [handle created].</summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (WinUtils.SystemHasLargeFonts)
            {
                MinimumSize = _initialSize;
            }
        }

        /// <summary>Handles dialog scaling changes.</summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Scales the saved size by the same factor the controls get, truncating to whole
            // pixels: 601x400 at a factor of 1.25 gives 751x500.
            _initialSize = new Size((int)(_initialSize.Width * factor.Width),
                                    (int)(_initialSize.Height * factor.Height));

            base.ScaleControl(factor, specified);
        }

        /// <summary>Handles double click event on preview.</summary>
        private void HandleCellDoubleClick(DataRow dataRow)
        {
            if (dataRow != null)
            {
                // Inserts the row's identifier, wrapped in dollar signs, at the caret: with id
                // name and the caret at the end of 'SELECT ', the code becomes 'SELECT $name$'.
                // The text change also marks the snippet dirty through the handler wired to
                // edCode.
                this.edCode.Text = this.edCode.Text.Insert(this.edCode.SelectionStart, String.Format("${0}$", dataRow["SubstitutionId"]));
            }
        }

        /// <summary>Sets the snippet to the controls.</summary>
        /// <param name="snippet">
        /// The snippet. Is <see langword="null"/> if <see cref="CodeSnippetFolder"/> is selected
        /// or an operation in snippet manager has been cancelled.
        /// </param>
        private void SetSnippet(CodeSnippet snippet)
        {
            // Returns at once while a refresh or save is in progress; SaveChanges relies on this
            // and calls SetSnippet itself after clearing the flag.
            if (_refreshing)
            {
                return;
            }
            _refreshing = true;
            try
            {
                // The editors and literal controls are usable only while a snippet is shown or a
                // new one is being written, so a selected folder leaves them disabled.
                this.gcSubstitutions.Enabled = this.btAddLiteral.Enabled = this.btEditLiteral.Enabled = this.btRemoveLiteral.Enabled = this.edTitle.Enabled = edShortcut.Enabled
                    = this.edDescription.Enabled = this.edCode.Enabled =  snippet != null || IsNew;
                if (snippet == null)
                {
                    this.edTitle.Text       = string.Empty;
                    this.edShortcut.Text    = string.Empty;
                    this.edDescription.Text = string.Empty;
                    this.edCode.Text        = string.Empty;
                    // In new mode the cleared code box takes focus, ready for typing.
                    if (IsNew)
                    {
                        edCode.Focus();
                    }
                }
                else
                {
                    this.edTitle.Text       = snippet.Title;
                    this.edShortcut.Text    = snippet.Shortcut;
                    this.edDescription.Text = snippet.Description;
                    this.edCode.Text        = snippet.Code;
                }

                // The location box shows the selected node's path even when that node is a folder.
                this.edLocation.Text = SelectedPath;

                SetSubstitutions(snippet);
            }
            finally
            {
                _refreshing = false;
            }
        }
        
        private void SetSubstitutions(CodeSnippet snippet)
        {
            // The table is always cleared first, so with no provider it stays empty and the
            // literal grid shows nothing.
            _substitutionTable.Clear();
            
            if (SelectedFragmentProvider != null)
            {
                IIocContainer container = ServiceManager.GetContainer(SelectedFragmentProvider.ProviderDbDocumentId);
                // Predefined macros come from the snippet generator of the provider's container
                // and are listed for every snippet. From the snippet itself only SnippetLiteral
                // substitutions are added as user rows, so other substitution kinds are not shown.
                foreach (SnippetSubstitution mc in container.Resolve<SnippetGenerator>().PredefinedMacroses)
                    _substitutionTable.Rows.Add(ZalbeLiaSR.SubstitutionTypePredefined, mc.Id, mc);
                if (snippet != null)
                {
                    foreach (SnippetSubstitution substitution in snippet.Substitutions)
                        if (substitution is SnippetLiteral)
                            _substitutionTable.Rows.Add(ZalbeLiaSR.SubstitutionTypeUser, substitution.Id, substitution);
                }
                gvSubstitutions.RefreshData();
                // The rows were rebuilt, so the groups are expanded again to keep both of them
                // open.
                gvSubstitutions.ExpandAllGroups();

            }
        }

        /// <summary>Updates the status of the form's commands.</summary>
        private void UpdateCommands()
        {
            // Save is on while there are unsaved edits, an edited shortcut or a refresh in
            // progress; Cancel is also on in new mode, even before anything is typed.
            this.miSave.Enabled = _needSaveChanges || _modified || _refreshing;
            this.miCancel.Enabled = _needSaveChanges || IsNew || _modified ||_refreshing;
            INode selNode = treeControl.GetSelectedNode();
            // Delete needs an existing, non-new selection below the root, since the root node has
            // no parent.
            this.miDelete.Enabled = !IsNew && selNode != null && selNode.ParentNode != null;
            // Creating items, reloading, sorting and toggling the shortcut display all need a
            // provider whose root folder exists on disk.
            this.miNewSnippet.Enabled=this.miNewFolder.Enabled=this.miRefresh.Enabled=this.btDescendigSort.Enabled=this.btAscendingSort.Enabled=this.btShowShortcut.Enabled=SelectedFragmentProvider != null && SelectedFragmentProvider.RootFolder.Exists;
            // The provider combo is locked while a new snippet is unsaved, so the provider cannot
            // change in the middle of that edit.
            this.cbLanguageSelector.Enabled = !IsNew;
        }

        /// <summary>Gets the title of the snippet. For a new snippet or a snippet without
        /// a title, gets a name that is not used by the files of the selected folder.</summary>
        private string GetFormattedTitle(CodeSnippet snippet, bool isNew)
        {
            string result;
            // A new snippet always gets a name that is free in the selected folder, based on
            // edTitle; an existing snippet keeps its title unless the title is empty. For example,
            // the new title Join with Join.snippet already present gives Join1.
            if (isNew)
            {
                result = FindEmptyFileName(SelectedFolder.Path, edTitle.Text);
            }
            else
            {
                result = snippet == null ? string.Empty : snippet.Title;
                if (string.IsNullOrEmpty(result))
                {
                    result = FindEmptyFileName(SelectedFolder.Path, result);
                }
            }
            return result;
        }

        /// <summary>Asks the user whether the changes of the snippet must be saved.</summary>
        /// <returns>The index of the button the user pressed.</returns>
        private int InformUserSnippetChanged()
        {
            // The prompt names the snippet by its shortcut, falling back to the formatted title;
            // for a new snippet that title is the free file name a save would pick.
            string folderPath = this.edShortcut.Text;
            if (String.IsNullOrEmpty(folderPath))
                folderPath = GetFormattedTitle(SelectedSnippet, IsNew);
            // The buttons are Yes, No and Cancel in that order; CheckChangedSnippet reads the
            // returned index 0 as save and 2 as cancel.
            return ServiceManager.Messages.ShowMessage(this, string.Format(IsNew ? ZalbeLiaSR.SnippetNotCreatedWarning :
                ZalbeLiaSR.SnippetWasModifiedWarning, folderPath), null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, MessageIcon.Question);                
        }

        /// <summary>Prompts the user to save the changes made to the current code snippet.</summary>
        /// <returns>True if the user canceled the dialog box or saving failed, otherwise false.</returns>
        private bool CheckChangedSnippet()
        {
            bool retVal = false;
            
            // Only unsaved edits trigger the prompt. _modified alone does not, though any shortcut
            // edit sets both flags.
            if (_needSaveChanges)
            {
                int r = InformUserSnippetChanged();

                // An r of 2 (Cancel) blocks the pending action. An r of 0 (Yes) saves and blocks
                // only if the save fails. Any other value (No) discards the edits through
                // UndoChanges.
                if (r == 2)//cancel was pressed
                    retVal = true;
                else if (r == 0)//save button was pressed
                    retVal = !SaveChanges();
                else//don't save button was pressed
                    UndoChanges();
            }
            
            return retVal;
        }

        /// <summary>Cancels changes made in the form.</summary>
        private void UndoChanges()
        {
            // Flags are cleared before SetSnippet, so the commands reflect the stored state and
            // the editors reload from the selected snippet.
            IsNew = false;
            _needSaveChanges=false;
            UpdateCommands();
            SetSnippet(SelectedSnippet);
        }

        /// <summary>Finds a unique name for a new snippet or folder.</summary>
        /// <param name="snippetPath">The path to the folder where the snippet will be saved.</param>
        /// <param name="newFolderName">The suggested name for a new snippet or folder.</param>
        /// <returns>A unique name for a new snippet or folder.</returns>
        private string FindEmptyFileName(string snippetPath, string newFolderName)
        {
            // An empty suggestion falls back to the shortcut text, and then to 'Snippet'.
            if (String.IsNullOrEmpty(newFolderName))
            {
                newFolderName = String.IsNullOrEmpty(edShortcut.Text) ? "Snippet" : edShortcut.Text;
            }
            
            // Only existing .snippet files in that folder are compared, so subfolders and other
            // files never block a name; GetFiles throws if the folder does not exist.
            string[] items = Directory.GetFiles(snippetPath, String.Format("*{0}", ".snippet"));
            
            string newFileName = newFolderName;
            bool nameIsFound = true;
            int index = 0;
            // Each clash bumps the numeric suffix and rescans from the start, comparing
            // case-sensitively. With Snippet.snippet and Snippet1.snippet present, 'Snippet'
            // becomes 'Snippet1', clashes again, and ends as 'Snippet2'.
            while (nameIsFound)
            {
                nameIsFound = false;
                foreach (string item in items)
                {
                    if (Path.GetFileNameWithoutExtension(item) == newFileName)
                    {
                        newFileName = newFolderName + (++index);
                        nameIsFound = true;
                        break;
                    }
                }
            }
            
            return newFileName;
        }

        /// <summary>
        /// Excludes item.
        /// </summary>
        /// <param name="snippets">The items.</param>
        /// <param name="delegated">The item to exclude.</param>
        /// <returns>The items without the excluded one.</returns>
        private List<CodeSnippetNode> ExcludeItem(List<CodeSnippetNode> snippets, CodeSnippetNode delegated)
        {
            // Builds a new list, dropping every entry that is the same object as the given node;
            // the input list is left unchanged.
            List<CodeSnippetNode> result = new List<CodeSnippetNode>();
            for (int i = 0; i < snippets.Count; i++)
            {
                if (snippets[i] != delegated)
                {
                    result.Add(snippets[i]);
                }
            }

            return result;
        }

        /// <summary>Gets the snippet that is edited.</summary>
        /// <returns>The snippet built from the controls of the form.</returns>
        private CodeSnippet GetEditedSnippet()
        {
            // A fresh snippet is built from the editors rather than changing the selected one, and
            // its type is always Expansion.
            CodeSnippet result=new CodeSnippet(string.Empty, string.Empty, "Devart", edDescription.Text);
            result.Code = edCode.Text;
            result.Shortcut = edShortcut.Text;
            result.Title = edTitle.Text;
            result.Type = FragmentType.Expansion;
            // Only rows labelled as user substitutions become literals, so predefined macros
            // listed in the grid are never written to the file.
            foreach (DataRow row in this._substitutionTable.Rows)
            {
                if (row["SubstitutionType"].ToString().Equals(ZalbeLiaSR.SubstitutionTypeUser, StringComparison.Ordinal))
                {
                    SnippetLiteral literal = (SnippetLiteral)row["SubstutionObj"];
                    result.AddLiteral(literal);
                }
            }
            return result;
        }

        /// <summary>
        /// Validates the identifier against Database Engine standards.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><see langword="true"/> if the specified identifier is valid; otherwise <see langword="false"/>.</returns>
        private bool ValidateID(string id)
        {
            // An empty shortcut is allowed. Otherwise the identifier must come back from the name
            // converter unchanged apart from letter case, and any other difference marks it
            // invalid.
            if (string.IsNullOrEmpty(id))
            {
                return true;
            }           
            return string.Equals(ServiceManager.GetContainer(SelectedFragmentProvider.ProviderDbDocumentId).Resolve<ISchemaObjectNameConverter>().Validate(id, ValidateOptions.Parts), id, StringComparison.InvariantCultureIgnoreCase);            
        }

        /// <summary>Creates a new snippet or saves changes made to the current snippet.</summary>
        /// <returns>True if the operation was completed successfully.</returns>
        private bool SaveChanges()
        {
            // When trimming changes the text, writing it back raises the shortcut handler and sets
            // the dirty flags; a successful save clears them again.
            edShortcut.Text = edShortcut.Text.Trim();
            if (!ValidateID(edShortcut.Text))
            {
                ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetShortcutError);
                return false;
            }
            // The selected node doubles as the snippet being replaced. A snippet node is
            // overwritten in place, while a folder selection or new mode produces a new file.
            INode selectedNode = treeControl.GetSelectedNode();
            CodeSnippetNode snippetToDelete = selectedNode as CodeSnippetNode;
            List<CodeSnippetNode> snippetsToDelete = null;
            // Other snippets with the same shortcut are gathered here, and if the user refuses to
            // replace them the save ends.
            if (!CheckBeforeDelete(snippetToDelete, out snippetsToDelete))
            {
                return false;
            }
            CodeSnippetFolder folder = CodeSnippetUtilities.GetContainerBySelectedNode(SelectedFragmentProvider, selectedNode);                                    
            string folderPath = folder.Path;
            // The target folder is created along its path if it is missing, and the save stops
            // with an error if the folder still does not exist.
            if (!CheckFolder(folderPath))
            {
                ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetDirectoryError);
                return false;
            }
            
            try
            {                                
                // From here on, the guard keeps the node deletions and the selection of the new
                // node from raising save prompts or reloading the editors. The finally block
                // resets it even on the early returns below.
                _refreshing = true;
                // Add mode covers new snippets and saves made while a folder is selected.
                bool addMode = IsNew || (snippetToDelete == null);                                
                CodeSnippet snippet = GetEditedSnippet();
                if (string.IsNullOrEmpty(snippet.Code))
                {
                    ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetCodeError);
                    return false;
                }
                // Replaced nodes leave the tree before the file is written; in add mode only the
                // duplicate-shortcut nodes are removed.
                MarkForDelete(snippetToDelete, snippetsToDelete, addMode);                
                // The title is settled before the path because in add mode the file name is the
                // title.
                snippet.Title = GetFormattedTitle(snippet,addMode);
                string itemPath = string.Empty;
                try
                {
                    itemPath = GetItemPath(snippetToDelete, folder, addMode, snippet.Title);
                }
                catch (ArgumentException)
                {
                    ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetShortcutError);
                    return false;
                }
                // A failed write has already shown its message; returning false makes
                // CheckChangedSnippet keep the dialog or the selection where it is.
                if (!WriteFile(snippet, itemPath))
                    return false;
                
                // Setting IsNew to false also clears _modified.
                _needSaveChanges=false;
                IsNew = false;
                CreateSnippetNode(folder, itemPath);                
            }
            finally
            {
                _refreshing = false;
            }
            
            // Runs after the guard is cleared, because SetSnippet does nothing while the guard is
            // set; this loads the newly selected node into the editors.
            SetSnippet(SelectedSnippet);
            
            UpdateCommands();
            
            return true;
        }

        private bool WriteFile(CodeSnippet snippet, string fileName)
        {
            // The provider's ToString becomes the Language, and possibly the Kind, of the Code
            // element. Any exception from writing is shown against the main window and turned into
            // false.
            string fileContent = GetSnippetText(snippet, SelectedFragmentProvider.ToString());
            try
            {
                File.WriteAllText(fileName, fileContent, SnippetFileEncoding);                
            }
            catch (Exception ex)
            {
                ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, ex.Message, ServiceManager.Messages.DefaultCaption, new string[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Error);
                return false;
            }
            return true;
        }

        private void MarkForDelete(CodeSnippetNode snippetToDelete, List<CodeSnippetNode> snippetsToDelete, bool isNew)
        {
            // In edit mode the old node is removed through its own hierarchy, and in either mode
            // every duplicate-shortcut node is removed as well; a null list means no shortcut was
            // entered.
            if (!isNew)
                snippetToDelete.ParentHierarchy.DeleteNode(snippetToDelete);
            if (snippetsToDelete != null)
                foreach (CodeSnippetNode itemToDelete in snippetsToDelete)
                    itemToDelete.ParentHierarchy.DeleteNode(itemToDelete);
        }

        private string GetItemPath(CodeSnippetNode snippetToDelete, CodeSnippetFolder folder, bool isNew, string newFileName)
        {
            string result;
            // Add mode builds folder plus title plus .snippet, so folder C:\S and title Join give
            // C:\S\Join.snippet. Edit mode reuses the existing file's path, so a changed title
            // does not rename the file.
            if (isNew)
            {
                result = Path.Combine(folder.Path, string.Format("{0}{1}", newFileName, ".snippet"));
            }
            else
                result = snippetToDelete.Path;
            return result;
        }

        private bool CheckBeforeDelete(CodeSnippetNode snippetToDelete, out List<CodeSnippetNode> snippetsToDelete)
        {
            snippetsToDelete = null;
            // With no shortcut there is nothing to replace, and the save may go on.
            if (!string.IsNullOrEmpty(this.edShortcut.Text))
            {
                snippetsToDelete = CodeSnippetUtilities.FindSnippets(SelectedFragmentProvider, this.edShortcut.Text);
                // When an existing snippet is being edited it is excluded here, so it does not
                // count as its own duplicate.
                if (!IsNew)
                {
                    snippetsToDelete = ExcludeItem(snippetsToDelete, snippetToDelete);
                }
                if (snippetsToDelete.Count > 0)
                {
                    // The Yes/No prompt returns 1 for No, which puts focus back in the shortcut
                    // box and abandons the save; Yes lets those snippets be replaced.
                    if (ServiceManager.Messages.ShowMessage(this, string.Format(ZalbeLiaSR.SnippetExists, this.edShortcut.Text), null, new string[] { GlossaryRes.YesButton,GlossaryRes.NoButton }, 1, 1, MessageIcon.Warning) == 1)
                    {
                        this.edShortcut.Select();
                        return false;
                    }
                }
            }

            return true;
        }

        private void CreateSnippetNode(CodeSnippetFolder folder, string itemPath)
        {            
            // The node is built from the written file path, given the current shortcut display,
            // added under the folder and selected. SaveChanges runs this under its guard, so the
            // selection handlers skip their work.
            CodeSnippetNode snippetNode = new CodeSnippetNode(itemPath);
            snippetNode.SetShowShortcut(_showShortcut);

            folder.AddChildNode(snippetNode);
            treeControl.SelectNode(snippetNode, true);
            // Once a snippet has been saved, the provider selector stays shown.
            this.cbLanguageSelector.Visibility = BarItemVisibility.Always;
        }

        /// <summary>
        /// Checks and creates the folder if it does not exists.
        /// </summary>
        /// <param name="folder">The folder path.</param>
        /// <returns><see langword="true"/> if the folder exists.</returns>
        private bool CheckFolder(string folder)
        {
            // An empty path skips creation, and the final existence check then fails.
            if (!string.IsNullOrEmpty(folder))
            {
                if (!Directory.Exists(folder))
                {
                    // Rebuilds the path one level at a time from its first segment, creating each
                    // missing level. C:\A\B with only C:\A present splits into C:, A and B; C:\
                    // and C:\A exist, so only C:\A\B is created. A failed creation stops the loop.
                    string[] folders = folder.Split(Path.DirectorySeparatorChar);
                    folder = folders[0] + Path.DirectorySeparatorChar;
                    for (int i = 1; i < folders.Length; i++)
                    {                        
                        folder = Path.Combine(folder, folders[i]);
                        if (!Directory.Exists(folder))
                        {                            
                            if (!FileUtils.CreateFolder(folder, true))
                                break;                            
                        }
                    }
                }
            }
            // The result depends only on whether the full path exists afterwards.
            return Directory.Exists(folder);    
        }        

        /// <summary>
        /// Gets the Text of the snippet.
        /// </summary>
        /// <param name="snippet">The snippet.</param>
        /// <param name="provider">The Provider.</param>
        /// <returns>The XML text of the snippet file.</returns>
        private static string GetSnippetText(CodeSnippet snippet, string provider)
        {
            // Writes into memory and returns the decoded bytes, so the returned text is exactly
            // what File.WriteAllText later re-encodes with the same encoding.
            using (MemoryStream stream = new MemoryStream())
            {                   
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                // Because the declaration is kept, the writer records the encoding from these
                // settings in it.
                settings.OmitXmlDeclaration = false;
                settings.Encoding = SnippetFileEncoding;
                
                using (XmlWriter snippetFile = XmlWriter.Create(stream, settings))
                {
                    snippetFile.WriteStartElement("CodeSnippets");
                    snippetFile.WriteStartElement("CodeSnippet");
                    snippetFile.WriteAttributeString("Format", "1.0.0");

                    snippetFile.WriteStartElement("Header");
                    snippetFile.WriteElementString("Title", snippet.Title);
                    snippetFile.WriteElementString("Shortcut", snippet.Shortcut);
                    snippetFile.WriteElementString("Description", snippet.Description);
                    snippetFile.WriteElementString("Author", "Devart");
                    snippetFile.WriteStartElement("SnippetTypes");
                    // Type is tested as flags, and each set flag adds its own SnippetType element,
                    // so a snippet can list both types.
                    if ((snippet.Type & FragmentType.Expansion) != 0)
                    {
                        snippetFile.WriteElementString("SnippetType", "Expansion");
                    }
                    if ((snippet.Type & FragmentType.SurroundsWith) != 0)
                    {
                        snippetFile.WriteElementString("SnippetType", "SurroundsWith");
                    }
                    snippetFile.WriteEndElement();
                    snippetFile.WriteEndElement();
                    
                    snippetFile.WriteStartElement("Snippet");
                    snippetFile.WriteStartElement("Declarations");
                    // Only literals are written as declarations; other substitution kinds are
                    // skipped.
                    foreach (SnippetSubstitution sub in snippet.Substitutions)
                    {
                        SnippetLiteral sl = sub as SnippetLiteral;
                        if (sl != null)
                        {
                                                            
                            snippetFile.WriteStartElement("Literal");
                            snippetFile.WriteElementString("ID", sl.Id);
                            // ToolTip and Default are written only when they are non-blank after
                            // trimming, and when written they keep their untrimmed values.
                            if(!String.IsNullOrEmpty(sl.Tooltip.Trim())) snippetFile.WriteElementString("ToolTip", sl.Tooltip);
                            if(!String.IsNullOrEmpty(sl.DefaultValue.Trim())) snippetFile.WriteElementString("Default", sl.DefaultValue);
                            snippetFile.WriteEndElement();
                        }
                    }
                    snippetFile.WriteEndElement();
                    
                    snippetFile.WriteStartElement("Code");
                    // Language is always written, while Kind is written only when the provider
                    // text is not empty.
                    snippetFile.WriteAttributeString("Language", provider);
                    if(!String.IsNullOrEmpty(provider)) snippetFile.WriteAttributeString("Kind", provider);
                    // The code goes into a CDATA section, so its markup characters are not
                    // escaped.
                    snippetFile.WriteCData(snippet.Code);
                    snippetFile.WriteEndElement();
                    // This closes Snippet; the CodeSnippet and CodeSnippets elements are closed
                    // when the writer is disposed.
                    snippetFile.WriteEndElement();
                }
                // The stream is read only after the writer's using block ends, because disposal
                // flushes the buffered output and closes the remaining open elements.
                return SnippetFileEncoding.GetString(stream.ToArray());
            }
        }

        private void cbLanguageSelector_EditValueChanged(object sender, EventArgs e)
        {
            // Switching provider replaces the tree content with the chosen provider, then reloads
            // the editors and commands from its selection.
            treeControl.ClearHierarchies();
            treeControl.AddHierarchy((IHierarchy)this.cbLanguageSelector.EditValue);
            SetSnippet(SelectedSnippet);
            UpdateCommands();
        }

        private void edShortcut_TextChanged(object sender, EventArgs e)
        {
            // User edits set _modified, which also stops edTitle_TextChanged from copying the
            // title into the shortcut.
            if (!_refreshing)
            {
                _modified = true;
                _needSaveChanges = true;
                UpdateCommands();
            }
        }

        private void edTitle_TextChanged(object sender, EventArgs e)
        {
            if (!_refreshing)
            {
                _needSaveChanges=true;                
                UpdateCommands();
                // For a new snippet whose shortcut the user has not typed, the title is mirrored
                // into the shortcut; the guard keeps that copy from setting _modified.
                if (!_modified && IsNew)
                {
                    try
                    {
                        _refreshing = true;
                        edShortcut.Text = edTitle.Text;
                    }
                    finally
                    {
                        _refreshing = false;
                    }
                }
            }
        }

        private void edDescription_TextChanged(object sender, EventArgs e)
        {
            // This handler is also wired to edCode's TextChanged in InitializeComponent, so code
            // edits mark the snippet dirty through it.
            if (!_refreshing)
            {
                _needSaveChanges=true;
                UpdateCommands();
            }
        }

        private void HierarchyControl_BeforeChangeSelection(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Programmatic selections made during a refresh or save skip the prompt.
            if (!_refreshing)
            {
                // Cancel or a failed save vetoes the selection change; otherwise new mode ends,
                // because the editors will show the newly selected node.
                if (CheckChangedSnippet())
                {
                    e.Cancel = true;
                }
                else
                    IsNew = false;
            }
        }

        /// <summary>Called when hierarchy selection was changed.</summary>
        private void HierarchyControl_SelectionChanged(object sender, EventArgs e)
        {
            SetSnippet(SelectedSnippet);
            UpdateCommands();
        }

        private void gvSubstitutions_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            DataRow dataRow = this.gvSubstitutions.GetDataRow(e.FocusedRowHandle);
            // Edit and Remove are enabled only on a user literal row; predefined macros and
            // negative row handles leave them off.
            this.btRemoveLiteral.Enabled = this.btEditLiteral.Enabled = dataRow != null && dataRow["SubstitutionType"].ToString() == ZalbeLiaSR.SubstitutionTypeUser && e.FocusedRowHandle >= 0;
        }

        private void gvSubstitutions_RowClick(object sender, RowClickEventArgs e)
        {
            // An even click count is treated as a double click. Group rows and invalid handles are
            // ignored, and setting Handled stops further grid processing of the click.
            if (e.Clicks % 2 == 0 && !e.HitInfo.InGroupRow && this.gvSubstitutions.IsValidRowHandle(e.RowHandle))
            {
                HandleCellDoubleClick(this.gvSubstitutions.GetDataRow(e.RowHandle));
                e.Handled = true;
            }              
        }

        private void gvSubstitutions_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter with no modifiers on a data row inserts that row's identifier, just as a
            // double click does.
            if (e.KeyCode == Keys.Return && Control.ModifierKeys == Keys.None && this.gvSubstitutions.IsValidRowHandle(this.gvSubstitutions.FocusedRowHandle) && !this.gvSubstitutions.IsGroupRow(this.gvSubstitutions.FocusedRowHandle))
            {
                HandleCellDoubleClick(this.gvSubstitutions.GetFocusedDataRow());
            }
        }

        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = this.gvSubstitutions.CalcHitInfo(e.ControlMousePosition);
            // Only cells of the identifier column get a tooltip, taken from the substitution
            // object stored in that row.
            if (hitInfo.InRowCell && hitInfo.Column != null &&  hitInfo.Column.FieldName == "SubstitutionId")
            {
                DataRow dataRow = this.gvSubstitutions.GetDataRow(hitInfo.RowHandle);
                e.Info = new ToolTipControlInfo(this.gcSubstitutions, ((SnippetSubstitution)dataRow["SubstutionObj"]).Tooltip, string.Empty, false, ToolTipIconType.WindLogo);
            }
        }

        /// <summary>
        /// UTF-8 without a byte order mark, shared by the XML writer settings, the string decoding
        /// and the file write so that all three agree.
        /// </summary>
        private readonly static Encoding SnippetFileEncoding = new UTF8Encoding(false);

        private void miSave_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The result is not needed here because SaveChanges reports its own errors.
            SaveChanges(); 
        }

        private void miNewSnippet_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Pending edits are settled first; Cancel or a failed save leaves the current snippet
            // in place.
            if (this.CheckChangedSnippet())
            {
                return;
            }
            
            // IsNew must be set before SetSnippet(null), which enables the editors and focuses the
            // code box only in new mode.
            IsNew = true;
            SetSnippet(null);
            SetSubstitutions(null);
            UpdateCommands();
        }

        private void miNewFolder_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Adds a folder under the folder that owns the selected node; no unsaved-change prompt
            // is made here.
            CodeSnippetUtilities.GetContainerBySelectedNode(SelectedFragmentProvider, treeControl.GetSelectedNode()).AddNewFolder();               
        }

        private void miCancel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            UndoChanges();           
        }

        private void miRefresh_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Unsaved edits are settled before the providers are read again.
            if (this.CheckChangedSnippet())
            {
                return;
            }
            
            RefreshHierarchy();
            
            UpdateCommands();

            SetSnippet(SelectedSnippet);
        }

        private void miDelete_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The previous snippet is kept so the editors reload only when the deletion changed
            // the selection.
            CodeSnippet oldSnippet = SelectedSnippet;

            // Delete runs through the shared command service as the standard command, bracketed by
            // the tree's begin and end calls, which stay paired even if the command throws.
            treeControl.BeginUpdateCommand();
            try
            {
                ServiceManager.Commands.InvokeCommand("Delete", "Standard", sender);
            }
            finally
            {
                treeControl.EndUpdateCommand();
            }
            UpdateCommands();

            if (oldSnippet != SelectedSnippet)
            {
                SetSnippet(SelectedSnippet);
            }
        }

        private void btnAddLiteral_Click(object sender, EventArgs e)
        {
            // The dialog's name check accepts only identifiers that are not already in the table,
            // including predefined macro ids.
            using (LiteralEditorForm dialog = new LiteralEditorForm(delegate(string name)
            {
                return FindLiteralRow(name) == null;
            }))
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // The new literal is added as a user row and reaches the file only when the
                // snippet is saved.
                SnippetLiteral literal = new SnippetLiteral(dialog.LiteralId, dialog.LiteralTooltip,dialog.LiteralValue);
                this._substitutionTable.Rows.Add(ZalbeLiaSR.SubstitutionTypeUser, literal.Id, literal);
                this._needSaveChanges = true;
                this.UpdateCommands();
            }
        }

        private void btnEditLiteral_Click(object sender, EventArgs e)
        {
            DataRow dataRow = this.gvSubstitutions.GetFocusedDataRow();
            if (dataRow == null)
            {
                return;
            }

            // The original id is captured so the check lets a literal keep its own name while
            // rejecting any other name already in use.
            string id = (string)dataRow["SubstitutionId"];
            using (LiteralEditorForm dialog = new LiteralEditorForm((SnippetLiteral)dataRow["SubstutionObj"], delegate(string name)
            {
                return name == id || this.FindLiteralRow(name) == null;
            }))
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                dataRow["SubstitutionId"] = dialog.LiteralId;
                // The row receives a new literal object, and the previous object is not modified.
                dataRow["SubstutionObj"] = new SnippetLiteral(dialog.LiteralId, dialog.LiteralTooltip, dialog.LiteralValue);
                this.gvSubstitutions.RefreshData();
                this._needSaveChanges = true;
                this.UpdateCommands();
            }
        }

        private void btnRemoveLiteral_Click(object sender, EventArgs e)
        {
            DataRow dataRow = this.gvSubstitutions.GetFocusedDataRow();
            if (dataRow != null)
            {
                // Whether the Remove button had focus is noted before removal. If the focused-row
                // change then disables the button, focus moves to the grid instead of staying on a
                // disabled button.
                bool focusedByButton = this.btRemoveLiteral.Focused;
                this._substitutionTable.Rows.Remove(dataRow);
                this.gvSubstitutions.RefreshData();
                this._needSaveChanges = true;
                if (focusedByButton && !this.btRemoveLiteral.Enabled)
                {
                    this.gvSubstitutions.Focus();
                }
                this.UpdateCommands();
            }
        }

        private DataRow FindLiteralRow(string id)
        {
            // Linear, case-sensitive search over all rows, predefined and user alike, returning
            // null when no id matches.
            foreach (DataRow dataRow in this._substitutionTable.Rows)
            {
                if ((string)dataRow["SubstitutionId"] == id)
                {
                    return dataRow;
                }
            }

            return null;
        }

        private void btAscendingSort_Click(object sender, EventArgs e)
        {
            // The direction takes effect through RefreshHierarchy, which reloads the providers and
            // reapplies it.
            _sortDescending = false;
            RefreshHierarchy();
        }

        private void btDescendigSort_Click(object sender, EventArgs e)
        {
            _sortDescending = true;
            RefreshHierarchy();
        }

        private void btShowShortcut_Click(object sender, EventArgs e)
        {
            // The flag is taken as the opposite of the Checked value read here, applied to the
            // nodes by the reload and reflected in the button caption.
            _showShortcut = !btShowShortcut.Checked;
            RefreshHierarchy();
            this.btShowShortcut.Text = _showShortcut ? ZalbeLiaRes.SnippetManagerForm_btShowShortcut_TextActive : ZalbeLiaRes.SnippetManagerForm_btShowShortcut_Text;
        }

        /// <summary>Called when sash position is changed.</summary>
        private void splitContainer1_SplitterMoved(object sender, EventArgs e)
        {
            // Saves the position through the option group under the same name the constructor
            // reads it back from.
            ZalbeLiaOptionGroup.SnippetManagerSplitterDistance = splitContainer1.SplitterPosition;
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SnippetManagerForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.ShowHelp();
        }

        private void edLocation_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            FolderBrowserDialogExtended fb = new FolderBrowserDialogExtended();
            // A path with an extension is treated as a file, so the browser starts in its folder;
            // any other path is used as it is.
            if (System.IO.Path.HasExtension(SelectedPath))
            {
                fb.DirectoryPath = System.IO.Path.GetDirectoryName(SelectedPath);
            }
            else
            {
                fb.DirectoryPath = SelectedPath;
            }
                
            if (fb.ShowDialog(this) == DialogResult.OK)
            {
                // The root is changed on the provider first, and then the service stores the
                // chosen folder.
                SelectedFragmentProvider.SetRootFolder(fb.DirectoryPath);
                _snippetManager.SetRootPath(SelectedFragmentProvider.ProviderDbDocumentId, fb.DirectoryPath);
                // Reselects without reloading the providers, so the first snippet node of the
                // selected provider is chosen.
                SelectSnippet(null, false);               
            }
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
        /// Designer layout and event wiring. KeyPreview lets OnKeyDown see Escape, and edCode's
        /// TextChanged goes to edDescription_TextChanged. The tree's BeforeChangeSelection and
        /// SelectionChanged events drive the save prompts and reloads, and the captions set here
        /// are replaced by InitializeResources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barManager = new BarManager(this.components);
            this.mainBar = new Bar();
            this.miNewSnippet = new BarButtonItem();
            this.miNewFolder = new BarButtonItem();
            this.miDelete = new BarButtonItem();
            this.miSave = new BarButtonItem();
            this.miCancel = new BarButtonItem();
            this.miRefresh = new BarButtonItem();
            this.barAndDockingController = new StyledBarAndDockingController(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.cbLanguageSelector = new BarEditItem();
            this.pnMainContent = new PanelControl();
            this.pnSplitterContent = new PanelControl();
            this.splitContainer1 = new SplitContainerControl();
            this.hierarchyPanel = new TableLayoutPanel();
            this.btShowShortcut = new CheckButton();
            this.btAscendingSort = new SimpleButton();
            this.btDescendigSort = new SimpleButton();
            this.treeControl = new HierarchyControl();
            this.tlpSnippetInfoContainer = new TableLayoutPanel();
            this.tlpTitleContainer = new TableLayoutPanel();
            this.tlpInnerTitleContainer = new TableLayoutPanel();
            this.lbTitle = new LabelControl();
            this.edTitle = new TextEdit();
            this.lbShortcut = new LabelControl();
            this.edShortcut = new TextEdit();
            this.tlpInnerTitleContainer2 = new TableLayoutPanel();
            this.lbDescription = new LabelControl();
            this.edDescription = new TextEdit();
            this.tlpBodyContainer = new TableLayoutPanel();
            this.lbText = new LabelControl();
            this.edCode = new MemoEdit();
            this.lbLiterals = new LabelControl();
            this.gcSubstitutions = new GridControl();
            this.gvSubstitutions = new GridView();
            this.substitutionTypeColumn = new GridColumn();
            this.substituionColumn = new GridColumn();
            this.toolTipController = new ToolTipController(this.components);
            this.tlpButtonsContainer = new TableLayoutPanel();
            this.btAddLiteral = new DialogButton();
            this.btEditLiteral = new DialogButton();
            this.btRemoveLiteral = new DialogButton();
            this.tlpFooter = new TableLayoutPanel();
            this.tlpLocation = new TableLayoutPanel();
            this.lbLocation = new LabelControl();
            this.edLocation = new ButtonEdit();
            this.lbSeparator = new LineControl();
            this.btClose = new SimpleButton();
            ((ISupportInitialize)(this.barManager)).BeginInit();
            ((ISupportInitialize)(this.barAndDockingController)).BeginInit();
            ((ISupportInitialize)(this.pnMainContent)).BeginInit();
            this.pnMainContent.SuspendLayout();
            ((ISupportInitialize)(this.pnSplitterContent)).BeginInit();
            this.pnSplitterContent.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.SuspendLayout();
            this.hierarchyPanel.SuspendLayout();
            this.tlpSnippetInfoContainer.SuspendLayout();
            this.tlpTitleContainer.SuspendLayout();
            this.tlpInnerTitleContainer.SuspendLayout();
            ((ISupportInitialize)(this.edTitle)).BeginInit();
            ((ISupportInitialize)(this.edTitle.Properties)).BeginInit();
            ((ISupportInitialize)(this.edShortcut)).BeginInit();
            ((ISupportInitialize)(this.edShortcut.Properties)).BeginInit();
            this.tlpInnerTitleContainer2.SuspendLayout();
            ((ISupportInitialize)(this.edDescription)).BeginInit();
            ((ISupportInitialize)(this.edDescription.Properties)).BeginInit();
            this.tlpBodyContainer.SuspendLayout();
            ((ISupportInitialize)(this.edCode)).BeginInit();
            ((ISupportInitialize)(this.edCode.Properties)).BeginInit();
            ((ISupportInitialize)(this.gcSubstitutions)).BeginInit();
            ((ISupportInitialize)(this.gvSubstitutions)).BeginInit();
            this.tlpButtonsContainer.SuspendLayout();
            this.tlpFooter.SuspendLayout();
            this.tlpLocation.SuspendLayout();
            ((ISupportInitialize)(this.edLocation)).BeginInit();
            ((ISupportInitialize)(this.edLocation.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowMoveBarOnToolbar = false;
            this.barManager.AllowQuickCustomization = false;
            this.barManager.Bars.AddRange(new Bar[] { this.mainBar });
            this.barManager.Controller = this.barAndDockingController;
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new BarItem[] {
                this.miNewSnippet,
                this.miNewFolder,
                this.miDelete,
                this.miRefresh,
                this.miSave,
                this.miCancel,
                this.cbLanguageSelector});
            this.barManager.MaxItemId = 18;
            // 
            // mainBar
            // 
            this.mainBar.BarName = "mainBar";
            this.mainBar.DockCol = 0;
            this.mainBar.DockRow = 0;
            this.mainBar.DockStyle = BarDockStyle.Top;
            this.mainBar.FloatLocation = new Point(45, 156);
            this.mainBar.FloatSize = new Size(180, 24);
            this.mainBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miNewSnippet, BarItemPaintStyle.CaptionGlyph),
                new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miNewFolder, BarItemPaintStyle.CaptionGlyph),
                new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miDelete, BarItemPaintStyle.CaptionGlyph),
                new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miSave, "", true, true, true, 0, (Image)null, BarItemPaintStyle.CaptionGlyph),
                new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miCancel, BarItemPaintStyle.CaptionGlyph),
                new LinkPersistInfo(this.miRefresh, true)});
            this.mainBar.OptionsBar.AllowQuickCustomization = false;
            this.mainBar.OptionsBar.DisableClose = true;
            this.mainBar.OptionsBar.DisableCustomization = true;
            this.mainBar.OptionsBar.DrawDragBorder = false;
            this.mainBar.OptionsBar.RotateWhenVertical = false;
            this.mainBar.OptionsBar.UseWholeRow = true;
            this.mainBar.Text = "mainBar";
            // 
            // miNewSnippet
            // 
            this.miNewSnippet.Caption = "New &Snippet";
            this.miNewSnippet.Hint = "Create new snippet";
            this.miNewSnippet.Id = 1;
            this.miNewSnippet.Name = "miNewSnippet";
            this.miNewSnippet.ItemClick += new ItemClickEventHandler(this.miNewSnippet_ItemClick);
            // 
            // miNewFolder
            // 
            this.miNewFolder.Caption = "New &Folder";
            this.miNewFolder.Hint = "Create new folder";
            this.miNewFolder.Id = 2;
            this.miNewFolder.Name = "miNewFolder";
            this.miNewFolder.ItemClick += new ItemClickEventHandler(this.miNewFolder_ItemClick);
            // 
            // miDelete
            // 
            this.miDelete.Caption = "&Delete";
            this.miDelete.Hint = "Delete selected item";
            this.miDelete.Id = 3;
            this.miDelete.Name = "miDelete";
            this.miDelete.ItemClick += new ItemClickEventHandler(this.miDelete_ItemClick);
            // 
            // miSave
            // 
            this.miSave.Caption = "Sa&ve";
            this.miSave.Enabled = false;
            this.miSave.Hint = "Save snippet's changes";
            this.miSave.Id = 7;
            this.miSave.Name = "miSave";
            this.miSave.ItemClick += new ItemClickEventHandler(this.miSave_ItemClick);
            // 
            // miCancel
            // 
            this.miCancel.Caption = "Ca&ncel";
            this.miCancel.Enabled = false;
            this.miCancel.Hint = "Cancel snippet's changes";
            this.miCancel.Id = 8;
            this.miCancel.Name = "miCancel";
            this.miCancel.ItemClick += new ItemClickEventHandler(this.miCancel_ItemClick);
            // 
            // miRefresh
            // 
            this.miRefresh.Caption = "&Reload";
            this.miRefresh.Hint = "Refresh snippets";
            this.miRefresh.Id = 5;
            this.miRefresh.Name = "miRefresh";
            this.miRefresh.ItemClick += new ItemClickEventHandler(this.miRefresh_ItemClick);
            // 
            // barAndDockingController
            // 
            this.barAndDockingController.PropertiesDocking.ViewStyle = DevExpress.XtraBars.Docking2010.Views.DockingViewStyle.Light;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new Point(0, 0);
            this.barDockControlTop.Manager = this.barManager;
            this.barDockControlTop.Size = new Size(780, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new Point(0, 584);
            this.barDockControlBottom.Manager = this.barManager;
            this.barDockControlBottom.Size = new Size(780, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new Point(0, 29);
            this.barDockControlLeft.Manager = this.barManager;
            this.barDockControlLeft.Size = new Size(0, 555);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new Point(780, 29);
            this.barDockControlRight.Manager = this.barManager;
            this.barDockControlRight.Size = new Size(0, 555);
            // 
            // cbLanguageSelector
            // 
            this.cbLanguageSelector.Edit = null;
            this.cbLanguageSelector.EditWidth = 100;
            this.cbLanguageSelector.Hint = "Snippet provider";
            this.cbLanguageSelector.Id = 17;
            this.cbLanguageSelector.Name = "cbLanguageSelector";
            // 
            // pnMainContent
            // 
            this.pnMainContent.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.pnMainContent.BorderStyle = BorderStyles.NoBorder;
            this.pnMainContent.Controls.Add(this.pnSplitterContent);
            this.pnMainContent.Controls.Add(this.tlpFooter);
            this.pnMainContent.Location = new Point(8, 30);
            this.pnMainContent.Name = "pnMainContent";
            this.pnMainContent.Size = new Size(767, 550);
            this.pnMainContent.TabIndex = 0;
            // 
            // pnSplitterContent
            // 
            this.pnSplitterContent.BorderStyle = BorderStyles.NoBorder;
            this.pnSplitterContent.Controls.Add(this.splitContainer1);
            this.pnSplitterContent.Dock = DockStyle.Fill;
            this.pnSplitterContent.Location = new Point(0, 0);
            this.pnSplitterContent.Name = "pnSplitterContent";
            this.pnSplitterContent.Size = new Size(767, 476);
            this.pnSplitterContent.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.hierarchyPanel);
            this.splitContainer1.Panel2.Controls.Add(this.tlpSnippetInfoContainer);
            this.splitContainer1.Size = new Size(767, 476);
            this.splitContainer1.SplitterPosition = 229;
            this.splitContainer1.TabIndex = 2;
            this.splitContainer1.SplitterMoved += new EventHandler(this.splitContainer1_SplitterMoved);
            // 
            // hierarchyPanel
            // 
            this.hierarchyPanel.ColumnCount = 3;
            this.hierarchyPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12F));
            this.hierarchyPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12F));
            this.hierarchyPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 76F));
            this.hierarchyPanel.Controls.Add(this.btShowShortcut, 2, 0);
            this.hierarchyPanel.Controls.Add(this.btAscendingSort, 0, 0);
            this.hierarchyPanel.Controls.Add(this.btDescendigSort, 1, 0);
            this.hierarchyPanel.Controls.Add(this.treeControl, 0, 1);
            this.hierarchyPanel.Dock = DockStyle.Fill;
            this.hierarchyPanel.Location = new Point(0, 0);
            this.hierarchyPanel.Name = "hierarchyPanel";
            this.hierarchyPanel.RowCount = 2;
            this.hierarchyPanel.RowStyles.Add(new RowStyle());
            this.hierarchyPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.hierarchyPanel.Size = new Size(229, 476);
            this.hierarchyPanel.TabIndex = 4;
            // 
            // btShowShortcut
            // 
            this.btShowShortcut.Dock = DockStyle.Top;
            this.btShowShortcut.Location = new Point(118, 0);
            this.btShowShortcut.Margin = new Padding(4, 0, 0, 0);
            this.btShowShortcut.Name = "btShowShortcut";
            this.btShowShortcut.Padding = new Padding(2);
            this.btShowShortcut.Size = new Size(111, 24);
            this.btShowShortcut.TabIndex = 2;
            this.btShowShortcut.Text = "Sort &by Shortcut";
            this.btShowShortcut.Click += new EventHandler(this.btShowShortcut_Click);
            // 
            // btAscendingSort
            // 
            this.btAscendingSort.Dock = DockStyle.Top;
            this.btAscendingSort.Location = new Point(4, 0);
            this.btAscendingSort.Margin = new Padding(4, 0, 0, 0);
            this.btAscendingSort.Name = "btAscendingSort";
            this.btAscendingSort.Padding = new Padding(2);
            this.btAscendingSort.Size = new Size(24, 24);
            this.btAscendingSort.TabIndex = 2;
            this.btAscendingSort.Text = "Ascendin&g Sort";
            this.btAscendingSort.Click += new EventHandler(this.btAscendingSort_Click);
            // 
            // btDescendigSort
            // 
            this.btDescendigSort.Dock = DockStyle.Top;
            this.btDescendigSort.Location = new Point(26, 0);
            this.btDescendigSort.Margin = new Padding(4, 0, 0, 0);
            this.btDescendigSort.Name = "btDescendigSort";
            this.btDescendigSort.Padding = new Padding(2);
            this.btDescendigSort.Size = new Size(24, 24);
            this.btDescendigSort.TabIndex = 2;
            this.btDescendigSort.Text = "Descendin&g Sort";
            this.btDescendigSort.Click += new EventHandler(this.btDescendigSort_Click);
            // 
            // treeControl
            // 
            this.treeControl.AllowDefaultAction = false;
            this.treeControl.AllowDrop = true;
            this.treeControl.AllowHasNoSelection = false;
            this.treeControl.AllowPopupMenu = true;
            this.treeControl.AllowShowNodesCount = false;
            this.treeControl.AutoEdit = false;
            this.treeControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
            this.hierarchyPanel.SetColumnSpan(this.treeControl, 3);
            this.treeControl.Dock = DockStyle.Fill;
            this.treeControl.DoubleClickExpand = Crownwood.DotNetMagic.Controls.ClickExpandAction.None;
            this.treeControl.ExpandOnDragHover = false;
            this.treeControl.ExtendToRight = true;
            this.treeControl.FocusedNode = null;
            this.treeControl.FocusNode = null;
            this.treeControl.HotBackColor = Color.Empty;
            this.treeControl.HotForeColor = Color.Empty;
            this.treeControl.IgnoreEnsureDisplayedH = true;
            this.treeControl.LabelEdit = true;
            this.treeControl.Location = new Point(3, 27);
            this.treeControl.MouseWheelUnits = 3;
            this.treeControl.MultipleSelect = false;
            this.treeControl.Name = "hierarchyControl";
            this.treeControl.NavigationWait = false;
            this.treeControl.NodeCheckMode = NodeCheckMode.None;
            this.treeControl.ReadOnly = false;
            this.treeControl.RemovingTreeNode = false;
            this.treeControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Single;
            this.treeControl.Size = new Size(223, 446);
            this.treeControl.TabIndex = 0;
            this.treeControl.MultipleSelect = true;
            this.treeControl.SelectionChanged += new EventHandler(this.HierarchyControl_SelectionChanged);
            this.treeControl.BeforeChangeSelection += new CancelEventHandler(this.HierarchyControl_BeforeChangeSelection);
            // 
            // tlpSnippetInfoContainer
            // 
            this.tlpSnippetInfoContainer.ColumnCount = 1;
            this.tlpSnippetInfoContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpSnippetInfoContainer.Controls.Add(this.tlpTitleContainer, 0, 0);
            this.tlpSnippetInfoContainer.Controls.Add(this.tlpBodyContainer, 0, 1);
            this.tlpSnippetInfoContainer.Dock = DockStyle.Fill;
            this.tlpSnippetInfoContainer.Location = new Point(0, 0);
            this.tlpSnippetInfoContainer.Margin = new Padding(0);
            this.tlpSnippetInfoContainer.Name = "tlpSnippetInfoContainer";
            this.tlpSnippetInfoContainer.RowCount = 2;
            this.tlpSnippetInfoContainer.RowStyles.Add(new RowStyle());
            this.tlpSnippetInfoContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpSnippetInfoContainer.Size = new Size(533, 476);
            this.tlpSnippetInfoContainer.TabIndex = 4;
            // 
            // tlpTitleContainer
            // 
            this.tlpTitleContainer.ColumnCount = 1;
            this.tlpTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpTitleContainer.Controls.Add(this.tlpInnerTitleContainer, 0, 0);
            this.tlpTitleContainer.Controls.Add(this.tlpInnerTitleContainer2, 0, 1);
            this.tlpTitleContainer.Dock = DockStyle.Top;
            this.tlpTitleContainer.Location = new Point(0, 0);
            this.tlpTitleContainer.Margin = new Padding(0);
            this.tlpTitleContainer.Name = "tlpTitleContainer";
            this.tlpTitleContainer.RowCount = 2;
            this.tlpTitleContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tlpTitleContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tlpTitleContainer.Size = new Size(533, 85);
            this.tlpTitleContainer.TabIndex = 5;
            // 
            // tlpInnerTitleContainer
            // 
            this.tlpInnerTitleContainer.ColumnCount = 2;
            this.tlpInnerTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpInnerTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpInnerTitleContainer.Controls.Add(this.lbTitle, 0, 0);
            this.tlpInnerTitleContainer.Controls.Add(this.edTitle, 0, 1);
            this.tlpInnerTitleContainer.Controls.Add(this.lbShortcut, 1, 0);
            this.tlpInnerTitleContainer.Controls.Add(this.edShortcut, 1, 1);
            this.tlpInnerTitleContainer.Dock = DockStyle.Fill;
            this.tlpInnerTitleContainer.Location = new Point(0, 0);
            this.tlpInnerTitleContainer.Margin = new Padding(0);
            this.tlpInnerTitleContainer.Name = "tlpInnerTitleContainer";
            this.tlpInnerTitleContainer.RowCount = 2;
            this.tlpInnerTitleContainer.RowStyles.Add(new RowStyle());
            this.tlpInnerTitleContainer.RowStyles.Add(new RowStyle());
            this.tlpInnerTitleContainer.Size = new Size(533, 42);
            this.tlpInnerTitleContainer.TabIndex = 5;
            // 
            // lbTitle
            // 
            this.lbTitle.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.lbTitle.Appearance.Options.UseFont = true;
            this.lbTitle.Location = new Point(4, 0);
            this.lbTitle.Margin = new Padding(4, 0, 4, 4);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new Size(23, 13);
            this.lbTitle.TabIndex = 6;
            this.lbTitle.Text = "&Title:";
            // 
            // edTitle
            // 
            this.edTitle.Dock = DockStyle.Fill;
            this.edTitle.Location = new Point(4, 17);
            this.edTitle.Margin = new Padding(4, 0, 4, 4);
            this.edTitle.MenuManager = this.barManager;
            this.edTitle.Name = "edTitle";
            this.edTitle.Size = new Size(258, 20);
            this.edTitle.TabIndex = 7;
            this.edTitle.TextChanged += new EventHandler(this.edTitle_TextChanged);
            // 
            // lbShortcut
            // 
            this.lbShortcut.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.lbShortcut.Appearance.Options.UseFont = true;
            this.lbShortcut.Location = new Point(270, 0);
            this.lbShortcut.Margin = new Padding(4, 0, 4, 4);
            this.lbShortcut.Name = "lbShortcut";
            this.lbShortcut.Size = new Size(43, 13);
            this.lbShortcut.TabIndex = 6;
            this.lbShortcut.Text = "Shortc&ut:";
            // 
            // edShortcut
            // 
            this.edShortcut.Dock = DockStyle.Fill;
            this.edShortcut.Location = new Point(270, 17);
            this.edShortcut.Margin = new Padding(4, 0, 4, 4);
            this.edShortcut.MenuManager = this.barManager;
            this.edShortcut.Name = "edShortcut";
            this.edShortcut.Size = new Size(259, 20);
            this.edShortcut.TabIndex = 7;
            this.edShortcut.TextChanged += new EventHandler(this.edShortcut_TextChanged);
            // 
            // tlpInnerTitleContainer2
            // 
            this.tlpInnerTitleContainer2.ColumnCount = 1;
            this.tlpInnerTitleContainer2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpInnerTitleContainer2.Controls.Add(this.lbDescription, 0, 0);
            this.tlpInnerTitleContainer2.Controls.Add(this.edDescription, 0, 1);
            this.tlpInnerTitleContainer2.Dock = DockStyle.Fill;
            this.tlpInnerTitleContainer2.Location = new Point(0, 42);
            this.tlpInnerTitleContainer2.Margin = new Padding(0);
            this.tlpInnerTitleContainer2.Name = "tlpInnerTitleContainer2";
            this.tlpInnerTitleContainer2.RowCount = 2;
            this.tlpInnerTitleContainer2.RowStyles.Add(new RowStyle());
            this.tlpInnerTitleContainer2.RowStyles.Add(new RowStyle());
            this.tlpInnerTitleContainer2.Size = new Size(533, 43);
            this.tlpInnerTitleContainer2.TabIndex = 5;
            // 
            // lbDescription
            // 
            this.lbDescription.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.lbDescription.Appearance.Options.UseFont = true;
            this.lbDescription.Location = new Point(4, 0);
            this.lbDescription.Margin = new Padding(4, 0, 4, 4);
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.Size = new Size(56, 13);
            this.lbDescription.TabIndex = 8;
            this.lbDescription.Text = "Descri&ption:";
            // 
            // edDescription
            // 
            this.edDescription.Dock = DockStyle.Fill;
            this.edDescription.Location = new Point(4, 17);
            this.edDescription.Margin = new Padding(4, 0, 4, 4);
            this.edDescription.MenuManager = this.barManager;
            this.edDescription.Name = "edDescription";
            this.edDescription.Size = new Size(525, 20);
            this.edDescription.TabIndex = 9;
            this.edDescription.TextChanged += new EventHandler(this.edDescription_TextChanged);
            // 
            // tlpBodyContainer
            // 
            this.tlpBodyContainer.ColumnCount = 2;
            this.tlpBodyContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpBodyContainer.ColumnStyles.Add(new ColumnStyle());
            this.tlpBodyContainer.Controls.Add(this.lbText, 0, 0);
            this.tlpBodyContainer.Controls.Add(this.edCode, 0, 1);
            this.tlpBodyContainer.Controls.Add(this.lbLiterals, 1, 0);
            this.tlpBodyContainer.Controls.Add(this.gcSubstitutions, 1, 1);
            this.tlpBodyContainer.Controls.Add(this.tlpButtonsContainer, 1, 2);
            this.tlpBodyContainer.Dock = DockStyle.Fill;
            this.tlpBodyContainer.Location = new Point(0, 85);
            this.tlpBodyContainer.Margin = new Padding(0);
            this.tlpBodyContainer.Name = "tlpBodyContainer";
            this.tlpBodyContainer.RowCount = 3;
            this.tlpBodyContainer.RowStyles.Add(new RowStyle());
            this.tlpBodyContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpBodyContainer.RowStyles.Add(new RowStyle());
            this.tlpBodyContainer.Size = new Size(533, 391);
            this.tlpBodyContainer.TabIndex = 10;
            // 
            // lbText
            // 
            this.lbText.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.lbText.Appearance.Options.UseFont = true;
            this.lbText.Location = new Point(4, 0);
            this.lbText.Margin = new Padding(4, 0, 4, 4);
            this.lbText.Name = "lbText";
            this.lbText.Size = new Size(24, 13);
            this.lbText.TabIndex = 11;
            this.lbText.Text = "Te&xt:";
            // 
            // edCode
            // 
            this.edCode.Dock = DockStyle.Fill;
            this.edCode.EditValue = "";
            this.edCode.Location = new Point(4, 17);
            this.edCode.Margin = new Padding(4, 0, 4, 0);
            this.edCode.MenuManager = this.barManager;
            this.edCode.Name = "edCode";
            this.edCode.Properties.AcceptsTab = true;
            this.edCode.Properties.Appearance.Font = new Font("Courier New", 10F);
            this.edCode.Properties.Appearance.Options.UseFont = true;
            this.edCode.Properties.ScrollBars = ScrollBars.Both;
            this.edCode.Properties.WordWrap = false;
            this.tlpBodyContainer.SetRowSpan(this.edCode, 2);
            this.edCode.Size = new Size(268, 374);
            this.edCode.TabIndex = 12;
            this.edCode.TextChanged += new EventHandler(this.edDescription_TextChanged);
            // 
            // lbLiterals
            // 
            this.lbLiterals.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.lbLiterals.Appearance.Options.UseFont = true;
            this.lbLiterals.Location = new Point(280, 0);
            this.lbLiterals.Margin = new Padding(4, 0, 4, 4);
            this.lbLiterals.Name = "lbLiterals";
            this.lbLiterals.Size = new Size(36, 13);
            this.lbLiterals.TabIndex = 13;
            this.lbLiterals.Text = "&Literals:";
            // 
            // gcSubstitutions
            // 
            this.gcSubstitutions.Dock = DockStyle.Fill;
            this.gcSubstitutions.Location = new Point(280, 17);
            this.gcSubstitutions.MainView = this.gvSubstitutions;
            this.gcSubstitutions.Margin = new Padding(4, 0, 4, 4);
            this.gcSubstitutions.MenuManager = this.barManager;
            this.gcSubstitutions.Name = "gcSubstitutions";
            this.gcSubstitutions.Size = new Size(249, 342);
            this.gcSubstitutions.TabIndex = 14;
            this.gcSubstitutions.ToolTipController = this.toolTipController;
            this.gcSubstitutions.ViewCollection.AddRange(new BaseView[] { this.gvSubstitutions });
            // 
            // gvSubstitutions
            // 
            this.gvSubstitutions.Appearance.FocusedRow.BackColor = SystemColors.HotTrack;
            this.gvSubstitutions.Appearance.FocusedRow.ForeColor = SystemColors.HighlightText;
            this.gvSubstitutions.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gvSubstitutions.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gvSubstitutions.Appearance.GroupButton.BackColor = Color.FromArgb(235, 236, 239);
            this.gvSubstitutions.Appearance.GroupButton.BackColor2 = Color.FromArgb(235, 236, 239);
            this.gvSubstitutions.Appearance.GroupButton.BorderColor = Color.FromArgb(235, 236, 239);
            this.gvSubstitutions.Appearance.GroupButton.ForeColor = Color.FromArgb(32, 31, 53);
            this.gvSubstitutions.Appearance.GroupButton.Options.UseBackColor = true;
            this.gvSubstitutions.Appearance.GroupButton.Options.UseBorderColor = true;
            this.gvSubstitutions.Appearance.GroupButton.Options.UseForeColor = true;
            this.gvSubstitutions.Appearance.GroupRow.BackColor = Color.FromArgb(235, 236, 239);
            this.gvSubstitutions.Appearance.GroupRow.BackColor2 = Color.FromArgb(235, 236, 239);
            this.gvSubstitutions.Appearance.GroupRow.BorderColor = Color.FromArgb(235, 236, 239);
            this.gvSubstitutions.Appearance.GroupRow.ForeColor = Color.FromArgb(32, 31, 53);
            this.gvSubstitutions.Appearance.GroupRow.Options.UseBackColor = true;
            this.gvSubstitutions.Appearance.GroupRow.Options.UseBorderColor = true;
            this.gvSubstitutions.Appearance.GroupRow.Options.UseForeColor = true;
            this.gvSubstitutions.Appearance.GroupRow.Options.UseTextOptions = true;
            this.gvSubstitutions.Appearance.GroupRow.TextOptions.HAlignment = HorzAlignment.Near;
            this.gvSubstitutions.Appearance.SelectedRow.BackColor = SystemColors.HotTrack;
            this.gvSubstitutions.Appearance.SelectedRow.ForeColor = Color.White;
            this.gvSubstitutions.Appearance.SelectedRow.Options.UseBackColor = true;
            this.gvSubstitutions.Appearance.SelectedRow.Options.UseForeColor = true;
            this.gvSubstitutions.Columns.AddRange(new GridColumn[] {
                this.substitutionTypeColumn,
                this.substituionColumn});
            this.gvSubstitutions.FocusRectStyle = DrawFocusRectStyle.None;
            this.gvSubstitutions.GridControl = this.gcSubstitutions;
            this.gvSubstitutions.GroupFormat = "[#image] {1}";
            this.gvSubstitutions.Name = "gvSubstitutions";
            this.gvSubstitutions.OptionsBehavior.AutoExpandAllGroups = true;
            this.gvSubstitutions.OptionsBehavior.Editable = false;
            this.gvSubstitutions.OptionsCustomization.AllowFilter = false;
            this.gvSubstitutions.OptionsCustomization.AllowGroup = false;
            this.gvSubstitutions.OptionsNavigation.UseTabKey = false;
            this.gvSubstitutions.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvSubstitutions.OptionsSelection.UseIndicatorForSelection = false;
            this.gvSubstitutions.OptionsView.GroupDrawMode = GroupDrawMode.Standard;
            this.gvSubstitutions.OptionsView.ShowColumnHeaders = false;
            this.gvSubstitutions.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            this.gvSubstitutions.OptionsView.ShowGroupPanel = false;
            this.gvSubstitutions.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            this.gvSubstitutions.OptionsView.ShowIndicator = false;
            this.gvSubstitutions.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            this.gvSubstitutions.RowClick += new RowClickEventHandler(this.gvSubstitutions_RowClick);
            this.gvSubstitutions.FocusedRowChanged += new FocusedRowChangedEventHandler(this.gvSubstitutions_FocusedRowChanged);
            this.gvSubstitutions.KeyDown += new KeyEventHandler(this.gvSubstitutions_KeyDown);
            // 
            // substitutionTypeColumn
            // 
            this.substitutionTypeColumn.Name = "substitutionTypeColumn";
            this.substitutionTypeColumn.OptionsColumn.AllowEdit = false;
            this.substitutionTypeColumn.OptionsColumn.AllowGroup = DefaultBoolean.True;
            this.substitutionTypeColumn.Visible = true;
            this.substitutionTypeColumn.VisibleIndex = 0;
            // 
            // substituionColumn
            // 
            this.substituionColumn.Name = "substituionColumn";
            this.substituionColumn.OptionsColumn.AllowEdit = false;
            this.substituionColumn.OptionsColumn.AllowGroup = DefaultBoolean.False;
            this.substituionColumn.Visible = true;
            this.substituionColumn.VisibleIndex = 1;
            // 
            // toolTipController
            // 
            this.toolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(this.ToolTipController_GetActiveObjectInfo);
            // 
            // tlpButtonsContainer
            // 
            this.tlpButtonsContainer.AutoSize = true;
            this.tlpButtonsContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpButtonsContainer.ColumnCount = 3;
            this.tlpButtonsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tlpButtonsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tlpButtonsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tlpButtonsContainer.Controls.Add(this.btAddLiteral, 0, 0);
            this.tlpButtonsContainer.Controls.Add(this.btEditLiteral, 1, 0);
            this.tlpButtonsContainer.Controls.Add(this.btRemoveLiteral, 2, 0);
            this.tlpButtonsContainer.Dock = DockStyle.Fill;
            this.tlpButtonsContainer.Location = new Point(280, 367);
            this.tlpButtonsContainer.Margin = new Padding(4, 4, 4, 0);
            this.tlpButtonsContainer.Name = "tlpButtonsContainer";
            this.tlpButtonsContainer.RowCount = 1;
            this.tlpButtonsContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpButtonsContainer.Size = new Size(249, 24);
            this.tlpButtonsContainer.TabIndex = 15;
            // 
            // btAddLiteral
            // 
            this.btAddLiteral.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.btAddLiteral.Location = new Point(0, 0);
            this.btAddLiteral.Margin = new Padding(0, 0, 4, 0);
            this.btAddLiteral.Name = "btAddLiteral";
            this.btAddLiteral.Padding = new Padding(2);
            this.btAddLiteral.Size = new Size(79, 24);
            this.btAddLiteral.TabIndex = 16;
            this.btAddLiteral.Text = "&Add...";
            this.btAddLiteral.Click += new EventHandler(this.btnAddLiteral_Click);
            // 
            // btEditLiteral
            // 
            this.btEditLiteral.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.btEditLiteral.Location = new Point(87, 0);
            this.btEditLiteral.Margin = new Padding(4, 0, 4, 0);
            this.btEditLiteral.Name = "btEditLiteral";
            this.btEditLiteral.Padding = new Padding(2);
            this.btEditLiteral.Size = new Size(75, 24);
            this.btEditLiteral.TabIndex = 17;
            this.btEditLiteral.Text = "&Edit...";
            this.btEditLiteral.Click += new EventHandler(this.btnEditLiteral_Click);
            // 
            // btRemoveLiteral
            // 
            this.btRemoveLiteral.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.btRemoveLiteral.Location = new Point(170, 0);
            this.btRemoveLiteral.Margin = new Padding(4, 0, 0, 0);
            this.btRemoveLiteral.Name = "btRemoveLiteral";
            this.btRemoveLiteral.Padding = new Padding(2);
            this.btRemoveLiteral.Size = new Size(79, 24);
            this.btRemoveLiteral.TabIndex = 18;
            this.btRemoveLiteral.Text = "Re&move";
            this.btRemoveLiteral.Click += new EventHandler(this.btnRemoveLiteral_Click);
            // 
            // tlpFooter
            // 
            this.tlpFooter.AutoSize = true;
            this.tlpFooter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpFooter.ColumnCount = 3;
            this.tlpFooter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpFooter.Controls.Add(this.tlpLocation, 0, 0);
            this.tlpFooter.Controls.Add(this.lbSeparator, 0, 1);
            this.tlpFooter.Controls.Add(this.btClose, 0, 2);
            this.tlpFooter.Dock = DockStyle.Bottom;
            this.tlpFooter.Location = new Point(0, 476);
            this.tlpFooter.Margin = new Padding(0);
            this.tlpFooter.Name = "tlpFooter";
            this.tlpFooter.RowCount = 3;
            this.tlpFooter.RowStyles.Add(new RowStyle());
            this.tlpFooter.RowStyles.Add(new RowStyle());
            this.tlpFooter.RowStyles.Add(new RowStyle());
            this.tlpFooter.Size = new Size(767, 74);
            this.tlpFooter.TabIndex = 20;
            // 
            // tlpLocation
            // 
            this.tlpLocation.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpLocation.ColumnCount = 2;
            this.tlpLocation.ColumnStyles.Add(new ColumnStyle());
            this.tlpLocation.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpLocation.Controls.Add(this.lbLocation, 0, 0);
            this.tlpLocation.Controls.Add(this.edLocation, 1, 0);
            this.tlpLocation.Dock = DockStyle.Fill;
            this.tlpLocation.Location = new Point(0, 0);
            this.tlpLocation.Margin = new Padding(0);
            this.tlpLocation.Name = "tlpLocation";
            this.tlpLocation.RowCount = 1;
            this.tlpLocation.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpLocation.Size = new Size(727, 36);
            this.tlpLocation.TabIndex = 23;
            // 
            // lbLocation
            // 
            this.lbLocation.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.lbLocation.Appearance.Options.UseFont = true;
            this.lbLocation.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbLocation.Location = new Point(0, 8);
            this.lbLocation.Margin = new Padding(0, 8, 4, 0);
            this.lbLocation.Name = "lbLocation";
            this.lbLocation.Size = new Size(44, 13);
            this.lbLocation.TabIndex = 21;
            this.lbLocation.Text = "L&ocation:";
            // 
            // edLocation
            // 
            this.edLocation.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.edLocation.Location = new Point(52, 8);
            this.edLocation.Margin = new Padding(4, 8, 4, 8);
            this.edLocation.Name = "edLocation";
            this.edLocation.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            this.edLocation.Properties.ReadOnly = true;
            this.edLocation.Size = new Size(671, 20);
            this.edLocation.TabIndex = 22;
            this.edLocation.ButtonClick += new ButtonPressedEventHandler(this.edLocation_ButtonClick);
            // 
            // lbSeparator
            // 
            this.lbSeparator.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lbSeparator.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.lbSeparator.LineLocation = LineLocation.Center;
            this.lbSeparator.LineVisible = true;
            this.lbSeparator.Location = new Point(3, 39);
            this.lbSeparator.Name = "lbSeparator";
            this.lbSeparator.Size = new Size(721, 2);
            this.lbSeparator.TabIndex = 76;
            // 
            // btClose
            // 
            this.btClose.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btClose.Location = new Point(649, 47);
            this.btClose.Name = "btClose";
            this.btClose.Size = new Size(75, 24);
            this.btClose.TabIndex = 80;
            this.btClose.Text = "&Close";
            this.btClose.Click += new EventHandler(this.btClose_Click);
            // 
            // SnippetManagerForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.ClientSize = new Size(780, 584);
            this.Controls.Add(this.pnMainContent);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.KeyPreview = true;
            this.MinimumSize = new Size(510, 393);
            this.Name = "SnippetManagerForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Snippets Manager";
            this.HelpButtonClicked += new CancelEventHandler(this.SnippetManagerForm_HelpButtonClicked);
            ((ISupportInitialize)(this.barManager)).EndInit();
            ((ISupportInitialize)(this.barAndDockingController)).EndInit();
            ((ISupportInitialize)(this.pnMainContent)).EndInit();
            this.pnMainContent.ResumeLayout(false);
            this.pnMainContent.PerformLayout();
            ((ISupportInitialize)(this.pnSplitterContent)).EndInit();
            this.pnSplitterContent.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.hierarchyPanel.ResumeLayout(false);
            this.tlpSnippetInfoContainer.ResumeLayout(false);
            this.tlpTitleContainer.ResumeLayout(false);
            this.tlpInnerTitleContainer.ResumeLayout(false);
            this.tlpInnerTitleContainer.PerformLayout();
            ((ISupportInitialize)(this.edTitle.Properties)).EndInit();
            ((ISupportInitialize)(this.edTitle)).EndInit();
            ((ISupportInitialize)(this.edShortcut.Properties)).EndInit();
            ((ISupportInitialize)(this.edShortcut)).EndInit();
            this.tlpInnerTitleContainer2.ResumeLayout(false);
            this.tlpInnerTitleContainer2.PerformLayout();
            ((ISupportInitialize)(this.edDescription.Properties)).EndInit();
            ((ISupportInitialize)(this.edDescription)).EndInit();
            this.tlpBodyContainer.ResumeLayout(false);
            this.tlpBodyContainer.PerformLayout();
            ((ISupportInitialize)(this.edCode.Properties)).EndInit();
            ((ISupportInitialize)(this.edCode)).EndInit();
            ((ISupportInitialize)(this.gcSubstitutions)).EndInit();
            ((ISupportInitialize)(this.gvSubstitutions)).EndInit();
            this.tlpButtonsContainer.ResumeLayout(false);
            this.tlpFooter.ResumeLayout(false);
            this.tlpFooter.PerformLayout();
            this.tlpLocation.ResumeLayout(false);
            this.tlpLocation.PerformLayout();
            ((ISupportInitialize)(this.edLocation.Properties)).EndInit();
            ((ISupportInitialize)(this.edLocation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Must run after InitializeComponent, because it overwrites the designer's captions and
        /// hints with resource strings; the constructor later prefixes the window title for some
        /// host types.
        /// </summary>
        private void InitializeResources()
        {
            this.miNewSnippet.Caption = ZalbeLiaRes.SnippetManagerForm_miNewSnippet_Caption;
            this.miDelete.Caption = ZalbeLiaRes.SnippetManagerForm_miDelete_Caption;
            this.miSave.Caption = ZalbeLiaRes.SnippetManagerForm_miSave_Caption;
            this.miCancel.Caption = ZalbeLiaRes.SnippetManagerForm_miCancel_Caption;
            this.miRefresh.Caption = ZalbeLiaRes.SnippetManagerForm_miRefresh_Caption;
            this.btEditLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btEditLiteral_Text;
            this.btRemoveLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btRemoveLiteral_Text;
            this.btAddLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btAddLiteral_Text;
            this.lbDescription.Text = ZalbeLiaRes.SnippetManagerForm_lbDescription_Text;
            this.lbShortcut.Text = ZalbeLiaRes.SnippetManagerForm_lbShortcut_Text;
            this.Text = ZalbeLiaRes.SnippetManagerForm_this_Text;
            this.miNewSnippet.Hint = ZalbeLiaRes.SnippetManagerForm_miNewSnippet_Hint;
            this.miDelete.Hint = ZalbeLiaRes.SnippetManagerForm_miDelete_Hint;
            this.miSave.Hint = ZalbeLiaRes.SnippetManagerForm_miSave_Hint;
            this.miCancel.Hint = ZalbeLiaRes.SnippetManagerForm_miCancel_Hint;
            this.miRefresh.Hint = ZalbeLiaRes.SnippetManagerForm_miRefresh_Hint;
            this.lbLocation.Text = ZalbeLiaRes.SnippetManagerForm_lbLocation_Text;
            this.lbLiterals.Text = ZalbeLiaRes.SnippetManagerForm_lbLiterals_Text;
            this.lbText.Text = ZalbeLiaRes.SnippetManagerForm_lbText_Text;
            this.btClose.Text = ZalbeLiaRes.SnippetManagerForm_btClose_Text;
            this.miNewFolder.Caption = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Caption;
            this.miNewFolder.Hint = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Hint;
            this.cbLanguageSelector.Hint = ZalbeLiaRes.SnippetManagerForm_cbLanguageSelector_Hint;
            this.lbTitle.Text = ZalbeLiaRes.SnippetManagerForm_lbTitle_Text;
            this.btAscendingSort.Text = ZalbeLiaRes.SnippetManagerForm_btAscendingSort_Text;
            this.btDescendigSort.Text = ZalbeLiaRes.SnippetManagerForm_btDescendingSort_Text;
            this.btShowShortcut.Text = ZalbeLiaRes.SnippetManagerForm_btShowShortcut_Text;
            this.mainBar.Text = ZalbeLiaRes.SnippetManagerForm_mainBar_Text;
        }

        private void AttachHierarchyEvents(DbMsmsCodeSnippetProvider hierarchy)
        {
            // Attach and detach use the same handler pair, so removal finds the delegates added
            // earlier; delegates compare equal by target and method.
            hierarchy.RenameOccurring += new EventHandler<EventArgs<INode>>(HierarchyControl_RenameOccurring);
            hierarchy.NodeChanged += new EventHandler<NodeEventArgs>(Folder_NodeChanged);
        }

        private void DetachHierarchyEvents(DbMsmsCodeSnippetProvider hierarchy)
        {
            hierarchy.RenameOccurring -= new EventHandler<EventArgs<INode>>(HierarchyControl_RenameOccurring);
            hierarchy.NodeChanged -= new EventHandler<NodeEventArgs>(Folder_NodeChanged);
        }

        private bool _SelectedHierarchyFilter(DbMsmsCodeSnippetProvider item)
        {
            // Matches the provider whose document id equals the form's; SelectSnippet uses it to
            // choose the combo's starting value.
            return item.ProviderDbDocumentId == _dbdocumentId;
        }

        private void ApplyShowShortcut(CodeSnippetNode node)
        {
            node.SetShowShortcut(_showShortcut);
        }

        private void Folder_NodeChanged(object sender, NodeEventArgs e)
        {
            CodeSnippet snippet = e.Node.NodeObject as CodeSnippet;
            // Acts only when the changed node's object is the snippet shown in the editors and its
            // title or shortcut no longer matches them, as after a rename in the tree.
            if (snippet != null && snippet == SelectedSnippet)
            {
                if (snippet.Title != this.edTitle.Text || snippet.Shortcut != this.edShortcut.Text)
                {
                    if (!_refreshing)
                    {
                        try
                        {
                            _refreshing = true;

                            // Only the editor for the value the tree displays is updated: the
                            // shortcut when shortcuts are shown, otherwise the title. The guard
                            // keeps the change from marking the snippet dirty.
                            if (_showShortcut)
                            {
                                this.edShortcut.Text = snippet.Shortcut;
                            }
                            else
                            {
                                this.edTitle.Text = snippet.Title;
                            }
                        }
                        finally
                        {
                            _refreshing = false;
                        }
                    }
                }
            }
        }

        private void HierarchyControl_RenameOccurring(object sender, EventArgs<INode> e)
        {
            // A rename in the tree first discards pending edits and new mode, so the editors
            // reload from the stored snippet.
            UndoChanges();
        }

        /// <summary>
        /// Sets the hierarchies and selects the hierarchy.
        /// </summary>
        /// <param name="selecetedNode">The node to be selected.</param>
        /// <param name="refresh">set true to refresh hierarchy by re-reading all the _snippetManager hierarchies</param>
        private void SelectSnippet(INode selecetedNode, bool refresh)
        {
            if (refresh)
            {
                ReloadHierarchies();
            }

            // Without a node, the first snippet node of the currently selected provider is used,
            // or null when it has none.
            if (selecetedNode == null)
                selecetedNode = CodeSnippetUtilities.GetSnippetNodes(SelectedFragmentProvider).ElementAtOrDefault(0);
            
            treeControl.ClearHierarchies();
            
            // How the tree is filled depends on the provider count: several go through the combo,
            // a single one is added directly, and with none the method ends without selecting
            // anything.
            if (_hierarchies.Count > 1)
            {
                AddLanguageSelector();
                
                // The handler is subscribed once, however often this runs. Setting
                // EditValue right after that fills the tree through the handler.
                this.cbLanguageSelector.EditValueChanged -= new EventHandler(cbLanguageSelector_EditValueChanged);
                this.cbLanguageSelector.EditValueChanged += new EventHandler(cbLanguageSelector_EditValueChanged);
                // Starts on the provider matching the form's document id, or on the first one if
                // none matches.
                DbMsmsCodeSnippetProvider hierarchy = _hierarchies.Find(_SelectedHierarchyFilter);
                cbLanguageSelector.EditValue = hierarchy ?? _hierarchies[0];
            }
            else if (_hierarchies.Count > 0)
            {
                treeControl.AddHierarchy(_hierarchies[0]);
            }
            else
                return;
            
            SelectNode(selecetedNode);
        }

        private void RefreshHierarchy()
        {
            // Detaching runs on the old copies and attaching on the new ones, since SelectSnippet
            // with refresh replaces the list. The selected node is passed so the selection can be
            // restored if the new provider resolves it.
            SubscribeToHierarchies(false);
            SelectSnippet(SelectedNode, true);
            SubscribeToHierarchies(true);
        }

        private DbMsmsCodeSnippetProvider ResetShowPropertiesAndSort(DbMsmsCodeSnippetProvider hierarchy)
        {
            // Settings are applied to the service's hierarchy before it is copied; the copy is
            // returned with AllowProperties turned off, and the form works only with that copy.
            CodeSnippetUtilities.GetSnippetNodes(hierarchy).ForEach(ApplyShowShortcut);
            hierarchy.SetSortDescending(_sortDescending);
            DbMsmsCodeSnippetProvider result = (DbMsmsCodeSnippetProvider)((ICloneable)hierarchy).Clone();
            result.SetProperty("AllowProperties", false);
            return result;
        }

        private void AddLanguageSelector()
        {
            // Each call builds a fresh combo item listing the current providers, because the list
            // is replaced on every reload.
            RepositoryItemComboBox provider = new RepositoryItemComboBox{ TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor };
            provider.Items.AddRange(_hierarchies);

            // An unset Edit marks the first call, the only time the item is added to the bar
            // manager and a link to it is added to the main bar.
            bool firstTime = this.cbLanguageSelector.Edit == null;
            if (firstTime)
                this.barManager.Items.Add(this.cbLanguageSelector);
            this.barManager.RepositoryItems.Add(provider);
            if (firstTime)
                this.mainBar.LinksPersistInfo.Add(new LinkPersistInfo(this.cbLanguageSelector));
            this.cbLanguageSelector.Edit = provider;
        }

        private void SelectNode(INode selecetedNode)
        {
            DbMsmsCodeSnippetProvider provider = SelectedFragmentProvider;
            // The given node, which may come from an earlier provider copy, is resolved against
            // the current provider. If it resolves, its path is expanded and it is selected;
            // otherwise the selection is left as it is.
            INode node = provider.ResolveNode(selecetedNode);
            if (node != null)
            {
                provider.ExpandPath(provider.ComputeNodePath(node), true, true, true);
                this.treeControl.SelectNode(node, true);
            }
        }

        #region ICommandTarget Members

        /// <summary>Gets a value that indicates whether this target is avaliable to process commands.</summary>
        /// <value>True if the command target is active.</value>
        public bool IsAvaliable
        {
            // Availability follows the form's visibility.
            get { return this.Visible; }
        }

        /// <summary>
        /// Gets the string that specifies the shortcut context by what shortcut group this command target can
        /// filter its own shortcuts.
        /// </summary>
        public string ShortcutContext
        {
            get { return treeControl.ShortcutContext; }
        }

        /// <summary>Updates status of the command that is handled by this command target.</summary>
        public void UpdateCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            switch (command.Name)
            {
                // New Folder is offered only on a folder node that allows creation, and
                // InvokeCommand casts the selection on that basis.
                case "NewFolder":
                {
                    CodeSnippetFolder selectedFolder = treeControl.GetSelectedNode() as CodeSnippetFolder;
                    command.Visible = command.Enabled = selectedFolder != null && selectedFolder.IsCreatingAllowed;
                    break;
                }
                // These commands are hidden and disabled in this dialog.
                case "InsertIntoDocument":
                case "TogglePreview":
                {
                    command.Visible = command.Enabled = false;
                    break;
                }
                // Refresh stays visible but is enabled only when the provider's root folder
                // exists.
                case "Refresh":
                {
                    DbMsmsCodeSnippetProvider selectedFragmentProvider = this.SelectedFragmentProvider;
                    command.Enabled = selectedFragmentProvider != null && selectedFragmentProvider.RootFolder.Exists;
                    command.Visible = true;
                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>Executes the command that is handled by this command target.</summary>
        public void InvokeCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            switch (command.Name)
            {
                case "NewFolder":
                {
                    // The cast relies on UpdateCommand having enabled NewFolder only for a folder
                    // selection.
                    CodeSnippetFolder selectedFolder = (CodeSnippetFolder)treeControl.GetSelectedNode();
                    selectedFolder.AddNewFolder();
                    break;
                }
                case "Refresh":
                {
                    RefreshHierarchy();
                    break;
                }
                default:
                    break;
            }
        }

        #endregion

        /// <summary>Executes the command by the hierarchy control.</summary>
        public CommandStatus InvokeCommand(ICommand command, object parameter)
        {
            return treeControl.InvokeCommand(command, parameter);
        }

        /// <summary>Registers the command handlers in the hierarchy control.</summary>
        public void RegisterCommandHandlers(string commandName, string category, CommandHandler invokeHandler, CommandHandler updateHandler)
        {
            treeControl.RegisterCommandHandlers(commandName, category, invokeHandler, updateHandler);
        }

        /// <summary>Updates the command by the hierarchy control when it is focused or a parameter is given.</summary>
        public CommandStatus UpdateCommand(ICommand command, object parameter)
        {
            CommandStatus status;
            // The tree updates commands only while it has focus or a parameter is supplied;
            // otherwise the command is disabled and reported as handled. The begin and end calls
            // always stay paired.
            if (treeControl.Focused || parameter != null)
            {
                treeControl.BeginUpdateCommand();
                try
                {
                    status = treeControl.UpdateCommand(command, parameter);
                }
                finally
                {
                    treeControl.EndUpdateCommand();
                }
            }
            else
            {
                command.Enabled = false;
                return CommandStatus.Handled;
            }
            return status;
        }
    }
}
