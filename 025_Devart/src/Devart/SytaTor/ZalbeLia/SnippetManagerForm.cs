/*
 * Edits code snippet files organised in one or more snippet hierarchies. A tree on the left picks
 * a folder or snippet, the right side edits title, shortcut, description, code text and user
 * literals, and Save writes the snippet as XML to a .snippet file. The constructor clones every
 * hierarchy from the snippet service into a local list, and the tree, the language selector and
 * CurrentHierarchy all work on those clones until OnClosed merges them back. The flags
 * snippetModified, newSnippet, updatingSnippet and isShortcutChanged coordinate the editor events,
 * and CheckChanges prompts before selection changes, new snippet, reload and close. The literals
 * grid is backed by a DataTable that holds predefined macros plus the snippet's own literals, and
 * GetTempSnippet turns the editors and user rows back into a snippet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using IFileSystemObject = Devart.SytaTor.UI.Hierarchy.IFileSystemObject;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Also acts as a hierarchy command target, so while subscribed the shared snippet popup
	/// provider routes tree commands such as NewFolder and Refresh through the members at the end
	/// of the class.
	/// </summary>
	internal class SnippetManagerForm : SizeableDialog, IHierarchyCommandTarget
	{
		/// <summary>
		/// Holds clones of the service's hierarchies, not the service's own objects; changes made
		/// here reach the service only through MergeHierarchies in OnClosed.
		/// </summary>
		private System.Collections.Generic.List<CodeSnippetHierarchy> hierarchies = new List<CodeSnippetHierarchy>();

		#region Constants

		/// <summary>
		/// Column names of the substitutions DataTable: a type label used for grouping, the id
		/// shown in the grid, and the SnippetSubstitution object itself.
		/// </summary>
		private const string SubstitutionType = "SubstitutionType";
		private const string SubstitutionId = "SubstitutionId";
		private const string SubstutionObj = "SubstutionObj";
		/// <summary>
		/// Also reused as the attribute name on the Code element in SerializeSnippet.
		/// </summary>
		private const string Language = "Language";
		private const string SnippetId = "SnippetId";
		private const string SnippetObj = "SnippetObj";
		private const string SnippetPath = "SnippetPath";

		#endregion

		#region Fields

		private CodeSnippetService snippetService;
		/// <summary>
		/// Set by any editor TextChanged or literal add, edit or remove; cleared only by a
		/// successful save or by CancelChanges.
		/// </summary>
		private bool snippetModified;
		/// <summary>
		/// Accessed through the NewSnippet property, whose setter also resets isShortcutChanged.
		/// </summary>
		private bool newSnippet;
		/// <summary>
		/// Re-entrancy guard: while true, TextChanged handlers don't mark the snippet modified,
		/// BeforeChangeSelection doesn't prompt, and UpdateSnippetControls returns at once.
		/// </summary>
		private bool updatingSnippet;
		/// <summary>
		/// Becomes true once the shortcut editor changes other than by code; after that, typing a
		/// title for a new snippet no longer copies it into the shortcut.
		/// </summary>
		private bool isShortcutChanged;
		private DataTable substitutions;
		/// <summary>
		/// Form size captured in the constructor on large-font systems, rescaled by ScaleControl
		/// and then applied as MinimumSize once the handle exists.
		/// </summary>
		private Size originalSize;
		/// <summary>
		/// Provider id used to preselect the matching hierarchy in the language selector.
		/// </summary>
		private Guid currentHierarchyId;
		/// <summary>
		/// UTF-8 without a byte order mark, shared by the XmlWriter and File.WriteAllText so the
		/// declared encoding and the written bytes agree.
		/// </summary>
		private static readonly Encoding encoding = new UTF8Encoding(false);

		#endregion

		#region Designer Fields

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar mainBar;
		private DevExpress.XtraBars.BarButtonItem miNewSnippet;
		private DevExpress.XtraBars.BarButtonItem miNewFolder;
		private DevExpress.XtraBars.BarButtonItem miDelete;
		private DevExpress.XtraBars.BarButtonItem miRefresh;
		private DevExpress.XtraGrid.GridControl gcSubstitutions;
		private DevExpress.XtraGrid.Views.Grid.GridView gvSubstitutions;
		private DevExpress.XtraGrid.Columns.GridColumn substitutionTypeColumn;
		private DevExpress.XtraGrid.Columns.GridColumn substituionColumn;
		private DevExpress.XtraBars.BarButtonItem miSave;
		private DevExpress.XtraBars.BarButtonItem miCancel;
		private Devart.Shell.Controls.StyledBarAndDockingController barAndDockingController1;
		private System.Windows.Forms.Panel pnMainContent;
		private System.Windows.Forms.Panel pnSplitterContent;
		private DevExpress.XtraEditors.SplitContainerControl splitContainer1;
		private System.Windows.Forms.TableLayoutPanel tlpLocation;
		private System.Windows.Forms.TableLayoutPanel tlpFooter;
		private System.Windows.Forms.TableLayoutPanel tlpSnippetInfoContainer;
		private System.Windows.Forms.TableLayoutPanel tlpTitleContainer;
		private System.Windows.Forms.TableLayoutPanel tlpInnerTitleContainer;
		private System.Windows.Forms.TableLayoutPanel tlpInnerTitleContainer2;
		private System.Windows.Forms.TableLayoutPanel tlpBodyContainer;
		private System.Windows.Forms.TableLayoutPanel tlpButtonsContainer;
		private Devart.SytaTor.UI.Tree.HierarchyControl hierarchyControl;
		private DevExpress.XtraEditors.LabelControl lbDescription;
		private DevExpress.XtraEditors.LabelControl lbShortcut;
		private DevExpress.XtraEditors.LabelControl lbTitle;
		private DevExpress.XtraBars.BarEditItem cbLanguageSelector;
		private DevExpress.XtraEditors.SimpleButton btRemoveLiteral;
		private DevExpress.XtraEditors.SimpleButton btEditLiteral;
		private DevExpress.XtraEditors.SimpleButton btAddLiteral;
		private DevExpress.XtraEditors.TextEdit edTitle;
		private DevExpress.XtraEditors.TextEdit edShortcut;
		private DevExpress.XtraEditors.TextEdit edDescription;
		private DevExpress.XtraEditors.SimpleButton btClose;
		private DevExpress.XtraEditors.LabelControl lbLiterals;
		private DevExpress.XtraEditors.LabelControl lbText;
		private DevExpress.XtraEditors.TextEdit edLocation;
		private DevExpress.XtraEditors.LabelControl lbLocation;
		private DevExpress.XtraEditors.SimpleButton btChangeLocation;
		private Devart.Shell.Controls.LineControl lbSeparator;
		private DevExpress.Utils.ToolTipController substitutionsToolTipController;
		private DevExpress.XtraEditors.MemoEdit edCode;
		private DevExpress.XtraBars.BarButtonItem miShare;

		#endregion

		#region Constructors

		public SnippetManagerForm(Guid hierarchyId)
			: this(hierarchyId, null)
		{
		}

		/// <summary>
		/// Order matters: the table must exist before the grid binds to it, currentHierarchyId must
		/// be set before InitializeHierarchy looks it up, and SubscribeEvents must follow
		/// InitializeHierarchy because it walks the list that call fills.
		/// </summary>
		public SnippetManagerForm(Guid hierarchyId, INode selectedNode)
		{
			InitializeComponent();
			InitializeStrings();

			// A direct cast, so an ICodeSnippetService that isn't a CodeSnippetService throws
			// InvalidCastException here.
			snippetService = (CodeSnippetService)ServiceManager.GetService<ICodeSnippetService>();

			LayoutInfo = LayoutInfo.AllowSizing | LayoutInfo.AllowChangeSize;

			substitutions = new DataTable();
			substitutions.Columns.Add(SubstitutionType, typeof(string));
			substitutions.Columns.Add(SubstitutionId, typeof(string));
			substitutions.Columns.Add(SubstutionObj, typeof(SnippetSubstitution));

			gcSubstitutions.DataSource = substitutions;

			substitutionTypeColumn.FieldName = SubstitutionType;
			// Group index 0 splits the grid rows into predefined and user groups by their type
			// label.
			substitutionTypeColumn.GroupIndex = 0;
			substituionColumn.FieldName = SubstitutionId;

			// Toolbar icons come from the shared image list, looked up by index in the shell's
			// image service.
			barManager.Images = ServiceManager.Images.ImageList;
			miNewSnippet.ImageIndex = ServiceManager.Images.GetImageIndex(602);
			miNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(33);
			miDelete.ImageIndex = ServiceManager.Images.GetImageIndex(8);
			miSave.ImageIndex = ServiceManager.Images.GetImageIndex(1);
			miCancel.ImageIndex = ServiceManager.Images.GetImageIndex(9);
			miRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43);
			miShare.ImageIndex = ServiceManager.Images.GetImageIndex(605);

            currentHierarchyId = hierarchyId;
			InitializeHierarchy(selectedNode, true);

			UpdateSnippetControls(CurrentSnippet);

			// The stored splitter position is read from the current provider's options and unboxed
			// to int; skipped when there is no hierarchy.
			if (CurrentHierarchy != null)
				splitContainer1.SplitterPosition = (int)ServiceManager.GetContainer(CurrentHierarchy.ProviderId).Resolve<IZalbeLiaFactory>().Options.GetValue("SnippetManagerSplitterDistance");

			SubscribeEvents(true);
			UpdateCommands();
			if (WinUtils.SystemHasLargeFonts)
				originalSize = Size;
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Setting this property always clears isShortcutChanged, so each new snippet starts with
		/// its shortcut following the title again.
		/// </summary>
		private bool NewSnippet
		{
			get { return newSnippet; }
			set
			{
				newSnippet = value;
				isShortcutChanged = false;
			}
		}

		#endregion

		#region Events Handlers

		/// <summary>
		/// Called with true from the constructor and with false from OnClosed; unsubscribing walks
		/// the current list, so that list has to hold the same hierarchies at both calls.
		/// </summary>
		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				CodeSnippetPopupProvider.Instance.AddCommandTarget(this);
				hierarchies.ForEach(h =>
				{
					h.BeforeNodeDelete += hierarchy_BeforeNodeDelete;
					h.NodeChanged += hierarchie_NodeChanged;
				});
			}
			else
			{
				CodeSnippetPopupProvider.Instance.RemoveCommandTarget(this);
				hierarchies.ForEach(h =>
				{
					h.BeforeNodeDelete -= hierarchy_BeforeNodeDelete;
					h.NodeChanged -= hierarchie_NodeChanged;
				});
			}
		}

		/// <summary>
		/// Rebuilds the local list from scratch, with one clone per hierarchy in the service.
		/// </summary>
		private void InitHierarchyList()
		{
			hierarchies.Clear();
			foreach (CodeSnippetHierarchy hierarchy in snippetService.Hierarchies)
				hierarchies.Add(this.CloneHierarchy(hierarchy));
		}

		/// <summary>
		/// With several hierarchies the toolbar combo is created only once (while its Edit is still
		/// null), and the handler attached here loads the tree from the selected value. With one
		/// hierarchy it goes straight into the tree. With none the method returns and nothing is
		/// selected.
		/// </summary>
		private void InitializeHierarchy(INode selectedNode, bool needInitList)
		{
            if (needInitList)
                this.InitHierarchyList();
			
            hierarchyControl.ClearHierarchies();
            if (hierarchies.Count > 1)
            {
                if (cbLanguageSelector.Edit == null)
                {
                    this.ShowLanguageSelector();
                    cbLanguageSelector.EditValueChanged += new EventHandler(barEditItem_EditValueChanged);
                }
                // Falls back to the first hierarchy when no provider id matches
                // currentHierarchyId.
                CodeSnippetHierarchy selectedHierarchy = hierarchies.Find(p => p.ProviderId == currentHierarchyId);
                cbLanguageSelector.EditValue = selectedHierarchy ?? hierarchies[0];
            }
            else if (hierarchies.Count > 0)
                hierarchyControl.AddHierarchy(hierarchies[0]);
            else
                return;

            SelectNode(selectedNode);
		}

        /// <summary>
        /// FindNode maps the given node onto a node of the current hierarchy; if that yields null,
        /// the tree selection is left untouched, otherwise the path is expanded before the node is
        /// selected.
        /// </summary>
        private void SelectNode(INode selectedNode)
        {
            CodeSnippetHierarchy hierarchy = CurrentHierarchy;
            selectedNode = hierarchy.FindNode(selectedNode);
            if (selectedNode != null)
            {
                hierarchy.ExpandPath(hierarchy.GetNodePath(selectedNode), true, true, true);
                hierarchyControl.SelectNode(selectedNode, true);
            }
        }

        /// <summary>
        /// The combo's items are the hierarchy objects themselves, so the text shown for each is
        /// its ToString, the same string SerializeSnippet writes as the language.
        /// </summary>
        private void ShowLanguageSelector()
        {
            RepositoryItemComboBox riLanguage = new RepositoryItemComboBox()
            {
                TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor
            };
            riLanguage.Items.AddRange(hierarchies);
            barManager.Items.Add(cbLanguageSelector);
            barManager.RepositoryItems.Add(riLanguage);
            mainBar.LinksPersistInfo.Add(new LinkPersistInfo(cbLanguageSelector));
            cbLanguageSelector.Edit = riLanguage;
        }

		/// <summary>
		/// Requires the hierarchy to implement ICloneable and its clone to be a
		/// CodeSnippetHierarchy; the clone then has the AllowProperties property set to false.
		/// </summary>
		private CodeSnippetHierarchy CloneHierarchy(IHierarchy hierarchy)
		{
			CodeSnippetHierarchy result = (CodeSnippetHierarchy)(hierarchy as ICloneable).Clone();
			result.SetProperty("AllowProperties", false);
			return result;
		}

		protected override string HelpKeyword
		{
			get { return CommonHelpKeywords.SnippetManager; }
		}

		#endregion

		#region Private Properties

		private INode SelectedNode
		{
			get
			{
				return hierarchyControl.GetSelectedNode();
			}
		}

		/// <summary>
		/// Returns the combo's value when there are several hierarchies, the only one when there is
		/// one, and null when there are none; callers such as ValidateSnippetShortcut and
		/// WriteToFile use the result directly and rely on at least one hierarchy.
		/// </summary>
		private CodeSnippetHierarchy CurrentHierarchy
		{
			get
			{
				if (hierarchies.Count > 1)
				{
                    return cbLanguageSelector.EditValue as CodeSnippetHierarchy;
				}
				else if (hierarchies.Count > 0)
					return hierarchies[0];
				return null;
			}
		}

		/// <summary>
		/// The collection that a new snippet or folder would go into, worked out by HierarchyHelper
		/// from the selected node.
		/// </summary>
		private CodeSnippetCollection CurrentCollection
		{
			get
			{
				return HierarchyHelper.GetNodeCollection(CurrentHierarchy, SelectedNode);
			}
		}

		/// <summary>
		/// Null when nothing is selected or the selection is a folder rather than a
		/// CodeSnippetNode.
		/// </summary>
		private CodeSnippet CurrentSnippet
		{
			get
			{
				CodeSnippetNode node = SelectedNode as CodeSnippetNode;
				if (node == null)
					return null;
				return node.Snippet;
			}
		}

		/// <summary>
		/// Empty string when the selection isn't a file system object; the location box and
		/// btChangeLocation read this value.
		/// </summary>
		private string CurrentPath
		{
			get
			{
				IFileSystemObject node = SelectedNode as IFileSystemObject;
				if (node == null)
					return String.Empty;
				return node.Path;
			}
		}

		#endregion

		/// <summary>
		/// KeyPreview is on, so the form sees a plain Escape first and closes, which still goes
		/// through the unsaved-changes prompt in OnClosing.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && Control.ModifierKeys == Keys.None)
				Close();
		}

		/// <summary>
		/// CheckChanges returns true when the user picks Cancel or the save fails, and either one
		/// keeps the form open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (CheckChanges())
				e.Cancel = true;

			base.OnClosing(e);
		}

		/// <summary>
		/// Unsubscribes before merging so that changes made to the clones during the merge don't
		/// reach this closing form.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			SubscribeEvents(false);
			foreach (CodeSnippetHierarchy hierarchy in hierarchies)
				snippetService.MergeHierarchies(hierarchy, false);

			base.OnClosed(e);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			if (WinUtils.SystemHasLargeFonts)
				MinimumSize = originalSize;
		}

		/// <summary>
		/// Scales the remembered size by the same factor as the controls, e.g. 780 x 584 with a
		/// factor of 1.25 x 1.25 becomes 975 x 730.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			originalSize = new Size((int)(originalSize.Width * factor.Width), (int)(originalSize.Height * factor.Height));
			base.ScaleControl(factor, specified);
		}

		/// <summary>
		/// Inserts the text $id$ at the caret by pasting it from the clipboard: each format of the
		/// current clipboard contents is first copied into a new DataObject, and the finally block
		/// puts that copy back whether or not the paste succeeds. For example, a row with id end
		/// pastes $end$.
		/// </summary>
		private void InsertSubstitution(DataRow dataRow)
		{
			if (dataRow != null)
			{
				IDataObject saveClip = Clipboard.GetDataObject();
				string[] formats = saveClip.GetFormats();
				DataObject newClip = new DataObject();
				foreach (string format in formats)
				{
					newClip.SetData(format, saveClip.GetData(format));
				}
				try
				{
					Clipboard.SetText(String.Format("${0}$", dataRow[SubstitutionId]));
					edCode.Paste();
				}
				finally
				{
					Clipboard.SetDataObject(newClip);
				}
			}
		}

		/// <summary>
		/// Fills the editors from the snippet, or clears them for null, with updatingSnippet set so
		/// that the TextChanged handlers don't mark the snippet modified. The editors stay enabled
		/// only for an existing snippet or while a new one is being created, so selecting a folder
		/// disables them.
		/// </summary>
		private void UpdateSnippetControls(CodeSnippet snippet)
		{
			if (updatingSnippet)
				return;

			updatingSnippet = true;
			try
			{
				btRemoveLiteral.Enabled = btEditLiteral.Enabled = btAddLiteral.Enabled = gcSubstitutions.Enabled = edCode.Enabled = edTitle.Enabled = edShortcut.Enabled = edDescription.Enabled = snippet != null || NewSnippet;

				if (snippet == null)
				{
					edTitle.Text = String.Empty;
					edShortcut.Text = String.Empty;
					edDescription.Text = String.Empty;
					edCode.Text = String.Empty;

					// A new snippet starts with empty fields and the caret in the code editor.
					if (NewSnippet)
					{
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
				edLocation.Text = CurrentPath;
				UpdateSubstitutions(snippet);
			}
			finally
			{
				updatingSnippet = false;
			}
		}

		/// <summary>
		/// Rebuilds the grid rows: first the predefined macros of the current provider's
		/// SnippetGenerator, then only those substitutions of the snippet that are SnippetLiteral.
		/// Without a hierarchy the table stays empty.
		/// </summary>
		private void UpdateSubstitutions(CodeSnippet snippet)
		{
			substitutions.Clear();

			if (CurrentHierarchy != null)
			{
				foreach (SnippetSubstitution macro in ServiceManager.GetContainer(CurrentHierarchy.ProviderId).Resolve<SnippetGenerator>().PredefinedMacroses)
					substitutions.Rows.Add(ZalbeLiaSR.SubstitutionTypePredefined, macro.Id, macro);

				if (snippet != null)
				{
					foreach (SnippetSubstitution sub in snippet.Substitutions)
						if (sub is SnippetLiteral)
							substitutions.Rows.Add(ZalbeLiaSR.SubstitutionTypeUser, sub.Id, sub);
				}
				gvSubstitutions.RefreshData();
				gvSubstitutions.ExpandAllGroups();
			}
		}

		/// <summary>
		/// Delete is off while a new snippet is pending and for a root node, which has no parent.
		/// New folder, new snippet and reload need the root snippet folder to exist. The language
		/// selector is locked while a new snippet is pending.
		/// </summary>
		private void UpdateCommands()
		{
			miSave.Enabled = snippetModified;
			miCancel.Enabled = snippetModified || NewSnippet;

			INode node = hierarchyControl.GetSelectedNode();
			miDelete.Enabled = !this.NewSnippet && node != null && node.ParentNode != null;
			miShare.Enabled = CurrentSnippet != null || NewSnippet;

			CodeSnippetHierarchy hierarchy = CurrentHierarchy;
            miNewFolder.Enabled = 
            miNewSnippet.Enabled =
            miRefresh.Enabled = hierarchy != null && hierarchy.RootSnippetCollection.Exists;
            cbLanguageSelector.Enabled = !this.NewSnippet;
		}

		/// <summary>
		/// For a new snippet the title becomes a file name that is unique in the target folder,
		/// e.g. loop becomes loop1 when loop.snippet already exists. An existing snippet keeps its
		/// title, and only an empty title is replaced by a generated name.
		/// </summary>
		private string GetNodeTitle(CodeSnippet snippet, bool isNewSnippet)
		{
			string result;
			if (isNewSnippet)
			{
				result = this.GenerateFileName(CurrentCollection.Path, edTitle.Text);
			}
			else
			{
				result = snippet != null ? snippet.Title : String.Empty;
				if (String.IsNullOrEmpty(result))
					result = GenerateFileName(this.CurrentCollection.Path, result);
			}
			return result;
		}

		/// <summary>
		/// Names the item by its shortcut, or by its node title when the shortcut is empty;
		/// CheckChanges reads the result as the index of the button in this array: 0 Yes, 1 No, 2
		/// Cancel.
		/// </summary>
		private int AskSaveChanges()
		{
			string itemName = edShortcut.Text;
			if (String.IsNullOrEmpty(itemName))
				itemName = GetNodeTitle(CurrentSnippet, NewSnippet);

			return ServiceManager.Messages.ShowCustomMessage(this, String.Format(ZalbeLiaSR.SnippetWasModifiedWarning, itemName), null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Question);
		}

		/// <summary>
		/// A true result means that the pending action must stop. Without edits it returns false.
		/// Cancel gives true, Yes gives true only when the save fails, and No discards the edits
		/// and lets the action go on.
		/// </summary>
		private bool CheckChanges()
		{
			bool result = false;

			if (this.snippetModified)
			{
				int res = this.AskSaveChanges();
				if (res == 2)
					result = true;
				else if (res == 0)
					result = !this.SaveChanges();
				else
					this.CancelChanges();
			}

			return result;
		}

		/// <summary>
		/// Drops unsaved text and literals by reloading the editors from the selected snippet; it
		/// is also run, without a prompt, just before a tree node is deleted.
		/// </summary>
		private void CancelChanges()
		{
			this.NewSnippet = false;
			this.snippetModified = false;
			this.UpdateCommands();
			this.UpdateSnippetControls(this.CurrentSnippet);
		}

		/// <summary>
		/// An empty name falls back to the shortcut and then to Snippet. Each pass over the
		/// folder's .snippet files looks for a base name equal to the candidate, and a match
		/// appends the next counter value and starts the scan again. With Snippet.snippet and
		/// Snippet1.snippet present, the candidates go Snippet, Snippet1, Snippet2, and Snippet2 is
		/// returned. Names are compared case-sensitively, and the folder must exist for
		/// Directory.GetFiles.
		/// </summary>
		private string GenerateFileName(string path, string newName)
		{
			if (String.IsNullOrEmpty(newName))
				newName = String.IsNullOrEmpty(edShortcut.Text) ? "Snippet" : edShortcut.Text;

			string[] files = Directory.GetFiles(path, String.Format("*{0}", ".snippet"));
			string result = newName;
			bool repeat = true;
			int i = 0;

			while (repeat)
			{
				repeat = false;
				foreach (string fileName in files)
				{
					if (Path.GetFileNameWithoutExtension(fileName) == result)
					{
						result = newName + (++i);
						repeat = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a copy of the list without the excluded node, compared by reference; the input
		/// list is left unchanged.
		/// </summary>
		private List<CodeSnippetNode> FilterNodes(List<CodeSnippetNode> list, CodeSnippetNode exception)
		{
			List<CodeSnippetNode> result = new List<CodeSnippetNode>();

			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != exception)
					result.Add(list[i]);
			}
			return result;
		}

		/// <summary>
		/// Builds an unsaved Expansion snippet from the editors; only rows labelled as user type
		/// become literals, so predefined macros are never written into the snippet.
		/// </summary>
		private CodeSnippet GetTempSnippet()
		{
            CodeSnippet result = new CodeSnippet(string.Empty, string.Empty, "Devart", edDescription.Text) { Code = edCode.Text, Shortcut = edShortcut.Text, Title = edTitle.Text, Type = FragmentType.Expansion };
			foreach (DataRow row in substitutions.Rows)
			{
				if (row[SubstitutionType].ToString().Equals(ZalbeLiaSR.SubstitutionTypeUser, StringComparison.Ordinal))
				{
					SnippetLiteral literal = (SnippetLiteral)row[SubstutionObj];
					result.AddLiteral(literal);
				}
			}
			return result;
		}

		/// <summary>
		/// An empty shortcut is always accepted. Otherwise the provider's name converter must give
		/// back the same text, ignoring case, so any character that Validate would change makes the
		/// shortcut invalid.
		/// </summary>
		private bool ValidateSnippetShortcut(string shortcut)
		{
			if (string.IsNullOrEmpty(shortcut))
				return true;

            IIocContainer container = ServiceManager.GetContainer(this.CurrentHierarchy.ProviderId);
            ISchemaObjectNameConverter nameConverter = container.Resolve<ISchemaObjectNameConverter>();
            var language = container.ResolveLanguage();
			return string.Equals(nameConverter.Validate(shortcut, ValidateOptions.Minor), shortcut, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// The steps run in a fixed order: trim and check the shortcut, confirm replacing snippets
		/// with the same shortcut, make sure the folder exists, build the snippet, reject empty
		/// code, delete the old and duplicate nodes, work out the title and path, write the file,
		/// then add and select the new node. Returns false at the first step that fails.
		/// </summary>
		private bool SaveChanges()
		{
			edShortcut.Text = edShortcut.Text.Trim();

			if (!ValidateSnippetShortcut(edShortcut.Text))
			{
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetShortcutError);
				return false;
			}

			INode selectedNode = hierarchyControl.GetSelectedNode();
			CodeSnippetNode modifiedNode = selectedNode as CodeSnippetNode;
			List<CodeSnippetNode> existSnippets;

			if (!ValidateExistSnippets(modifiedNode, out existSnippets))
				return false;

			CodeSnippetCollection parentCollection = HierarchyHelper.GetNodeCollection(CurrentHierarchy, selectedNode);
			if (!EnsureDirExists(parentCollection.Path))
			{
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetDirectoryError);
				return false;
			}

			try
			{
				// Keeps the node deletion and reselection during the save from triggering the
				// unsaved-changes prompt in BeforeChangeSelection or the title sync in
				// hierarchie_NodeChanged.
				this.updatingSnippet = true;
				// A folder selection (no CodeSnippetNode) is treated as a new snippet saved into
				// that folder.
				bool isNewSnippet = this.NewSnippet || modifiedNode == null;
				CodeSnippet tempSnippet = GetTempSnippet();

				if (String.IsNullOrEmpty(tempSnippet.Code))
				{
					ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetCodeError);
					return false;
				}
				RemoveExistSnippets(modifiedNode, existSnippets, isNewSnippet);
				tempSnippet.Title = GetNodeTitle(tempSnippet, isNewSnippet);

				string path = String.Empty;
				try
				{
					// Path.Combine raises ArgumentException for characters that are not allowed in
					// paths, and that case is reported as an invalid shortcut.
					path = GetSnippetPath(modifiedNode, parentCollection, isNewSnippet, tempSnippet.Title);
				}
				catch (ArgumentException)
				{
					ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetShortcutError);
					return false;
				}

				if (!WriteToFile(tempSnippet, path))
					return false;

				// The flags are cleared before the new node is selected, so the reload after the
				// finally block sees no pending edit.
				this.snippetModified = false;
				this.NewSnippet = false;
				this.AddNewNode(parentCollection, path);
			}
			finally
			{
				this.updatingSnippet = false;
			}
            // Runs after the guard is reset, so the editors reload from the newly selected node.
            this.UpdateSnippetControls(this.CurrentSnippet);
			this.UpdateCommands();
			return true;
		}

		/// <summary>
		/// Serializes with the current hierarchy's ToString as the language and overwrites any file
		/// at the path; an I/O error is shown on the main window and gives false.
		/// </summary>
		private bool WriteToFile(CodeSnippet tempSnippet, string path)
		{
			string snippetString = SerializeSnippet(tempSnippet, CurrentHierarchy.ToString());							
			try
			{				
				File.WriteAllText(path, snippetString, encoding);
            }
			catch (Exception ex)
			{
				ServiceManager.Messages.ShowCustomMessage(ServiceManager.MainWindow, ex.Message, ServiceManager.Messages.DefaultCaption, new string[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// When an existing snippet is edited, its old node is deleted and added again later by
		/// AddNewNode; modifiedNode is non-null there because a null node always counts as new.
		/// Then every duplicate node the user agreed to replace is deleted.
		/// </summary>
		private void RemoveExistSnippets(CodeSnippetNode modifiedNode, List<CodeSnippetNode> nodeList, bool isNewSnippet)
		{
			if (!isNewSnippet)
				modifiedNode.ParentHierarchy.DeleteNode(modifiedNode);
			if (nodeList != null)
			{
				foreach (CodeSnippetNode node in nodeList)
					node.ParentHierarchy.DeleteNode(node);
			}
		}

		/// <summary>
		/// Finds nodes in the current hierarchy that already use the shortcut, excluding the node
		/// being edited unless this is a new snippet. If any remain, the user is asked; No (index
		/// 1) focuses the shortcut and cancels the save, while Yes hands the list back for
		/// deletion. An empty shortcut leaves the list null.
		/// </summary>
		private bool ValidateExistSnippets(CodeSnippetNode modifiedNode, out List<CodeSnippetNode> nodeList)
		{
			nodeList = null;
			if (!String.IsNullOrEmpty(edShortcut.Text))
			{
				nodeList = HierarchyHelper.FindNodes(CurrentHierarchy, edShortcut.Text);
				if (!this.NewSnippet)
					nodeList = FilterNodes(nodeList, modifiedNode);

				if (nodeList.Count > 0 && ServiceManager.Messages.ShowCustomMessage(this, String.Format(ZalbeLiaSR.SnippetExists, edShortcut.Text), null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 1, 1, MessageBoxIcon.Exclamation) == 1)
				{
					edShortcut.Select();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A new snippet goes to the folder plus title plus .snippet, e.g. folder\loop.snippet; an
		/// existing snippet keeps its own file path, so a title change doesn't rename the file.
		/// </summary>
		private string GetSnippetPath(CodeSnippetNode modifiedNode, CodeSnippetCollection parentCollection, bool isNewSnippet, string title)
		{
			string path;
			if (isNewSnippet)
				path = Path.Combine(parentCollection.Path, String.Format("{0}{1}", title, ".snippet"));
			else
				path = modifiedNode.Path;
			return path;

		}

		/// <summary>
		/// Adds a node for the file just written and selects it; when an existing snippet is
		/// edited, this replaces the node deleted in RemoveExistSnippets.
		/// </summary>
		private void AddNewNode(CodeSnippetCollection parentCollection, string path)
		{
			CodeSnippetNode newNode = new CodeSnippetNode(path);
			parentCollection.AddNode(newNode);
          
			hierarchyControl.SelectNode(newNode, true);
			cbLanguageSelector.Visibility = hierarchies.Count > 1 ? BarItemVisibility.Always : BarItemVisibility.Never;
		}

		/// <summary>
		/// Walks the path from its root one segment at a time, creating each missing folder and
		/// stopping at the first folder it fails to create; the result is whether the folder then
		/// exists. For example, C:\A\B is rebuilt as C:\ then C:\A then C:\A\B. For null or empty
		/// input the result is false.
		/// </summary>
		private bool EnsureDirExists(string dir)
		{
			if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			{
				string[] parts = dir.Split(Path.DirectorySeparatorChar);
				dir = parts[0] + Path.DirectorySeparatorChar;

				for (int i = 1; i < parts.Length; i++)
				{
					dir = Path.Combine(dir, parts[i]);
					if (!Directory.Exists(dir))
					{
						if (!Devart.Shell.Utils.FileUtils.CreateFolder(dir, true))
							break;
					}
				}
			}
			return Directory.Exists(dir);
		}

		/// <summary>
		/// Writes the Header (title, shortcut, description, author, types), the literal
		/// Declarations and the Code element into a memory stream. The XmlWriter's using block has
		/// to end before ToArray so that all buffered output is flushed into the stream.
		/// </summary>
		private static string SerializeSnippet(CodeSnippet snippet, string language)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.OmitXmlDeclaration = false;
                settings.Encoding = encoding;
				using (XmlWriter w = XmlWriter.Create(stream, settings))
				{
					w.WriteStartElement("CodeSnippets");
					w.WriteStartElement("CodeSnippet");
					w.WriteAttributeString("Format", "1.0.0");
					w.WriteStartElement("Header");

					w.WriteElementString("Title", snippet.Title);
					w.WriteElementString("Shortcut", snippet.Shortcut);
					w.WriteElementString("Description", snippet.Description);
					w.WriteElementString("Author", "Devart");
					w.WriteStartElement("SnippetTypes");
					// The type is a flag set, so a snippet that is both kinds gets two SnippetType
					// elements.
					if ((snippet.Type & FragmentType.Expansion) != 0)
						w.WriteElementString("SnippetType", "Expansion");
					if ((snippet.Type & FragmentType.SurroundsWith) != 0)
						w.WriteElementString("SnippetType", "SurroundsWith");
					w.WriteEndElement();

					w.WriteEndElement(); //Header

					w.WriteStartElement("Snippet");
					w.WriteStartElement("Declarations"); //Declarations
					foreach (SnippetSubstitution substitution in snippet.Substitutions)
					{
						SnippetLiteral literal = substitution as SnippetLiteral;
						if (literal != null)
						{
							w.WriteStartElement("Literal");
							w.WriteElementString("ID", literal.Id);
							// ToolTip and Default are left out when they are blank after trimming;
							// ID is always written.
							if (!string.IsNullOrEmpty(literal.Tooltip.Trim()))
								w.WriteElementString("ToolTip", literal.Tooltip);
							if (!string.IsNullOrEmpty(literal.DefaultValue.Trim()))
								w.WriteElementString("Default", literal.DefaultValue);
							w.WriteEndElement();
						}
					}
					w.WriteEndElement(); //Declarations

                    w.WriteStartElement("Code");
                    // The Language attribute is always written, and Kind repeats the same value
                    // only when it is non-empty; the code goes in a CDATA section so that it
                    // doesn't need escaping.
                    w.WriteAttributeString(Language, language);
                    if (!String.IsNullOrEmpty(language))
                        w.WriteAttributeString("Kind", language);
                    w.WriteCData(snippet.Code);
                    w.WriteEndElement();

					w.WriteEndElement(); //Snippet

					w.WriteEndElement(); //CodeSnippet
				}
				return encoding.GetString(stream.ToArray());
			}
		}

        #region EventHandlers

        /// <summary>
        /// Swaps the tree to the chosen hierarchy and reloads the editors and commands for whatever
        /// node the new tree reports as selected.
        /// </summary>
        private void barEditItem_EditValueChanged(object sender, System.EventArgs e)
        {
            hierarchyControl.ClearHierarchies();
            hierarchyControl.AddHierarchy((IHierarchy)cbLanguageSelector.EditValue);
            UpdateSnippetControls(CurrentSnippet);
            UpdateCommands();
        }

        /// <summary>
        /// Shared by the title, shortcut, description and code editors; changes made by code under
        /// updatingSnippet are ignored.
        /// </summary>
        private void snippetProperty_TextChanged(object sender, System.EventArgs e)
        {
            if (!updatingSnippet)
            {
                snippetModified = true;
                UpdateCommands();
            }
        }

        /// <summary>
        /// While a new snippet is being created and the shortcut hasn't been touched, the title is
        /// copied into the shortcut. The guard keeps that copy from counting as a user change, and
        /// the snippet is already marked modified because snippetProperty_TextChanged is attached
        /// to the title before this handler.
        /// </summary>
        private void edTitle_TextChanged(object sender, System.EventArgs e)
        {
            if (!updatingSnippet && !isShortcutChanged && NewSnippet)
            {
                try
                {
                    updatingSnippet = true;
                    edShortcut.Text = edTitle.Text;
                }
                finally
                {
                    updatingSnippet = false;
                }
            }
        }

        private void edShortcut_TextChanged(object sender, System.EventArgs e)
        {
            if (!updatingSnippet)
                isShortcutChanged = true;
        }

        /// <summary>
        /// Discards pending edits without asking, because the node being edited may be the one
        /// being deleted.
        /// </summary>
        private void hierarchy_BeforeNodeDelete(object sender, Devart.Shell.EventArgs<INode> e)
        {
            CancelChanges();
        }

        /// <summary>
        /// When the selected snippet's title changes in the tree, e.g. through label editing, it is
        /// copied into the title editor under the guard so that it isn't counted as an edit.
        /// </summary>
        private void hierarchie_NodeChanged(object sender, NodeEventArgs e)
        {
            CodeSnippet snippet = e.Node.NodeObject as CodeSnippet;
            if (snippet != null && snippet == CurrentSnippet && snippet.Title != edTitle.Text && !updatingSnippet)
            {
                try
                {
                    updatingSnippet = true;
					edTitle.Text = snippet.Title;
                }
                finally
                {
                    updatingSnippet = false;
                }
            }
        }

        private void miSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveChanges();
        }

        /// <summary>
        /// The current tree selection stays as it is and decides, at save time, which folder the
        /// new snippet goes into.
        /// </summary>
        private void miNewSnippet_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (CheckChanges())
                return;

            NewSnippet = true;
            UpdateSnippetControls(null);
            UpdateSubstitutions(null);
            this.UpdateCommands();
        }

        /// <summary>
        /// Creates the folder inside the collection of the selected node, or of the node that
        /// contains it.
        /// </summary>
        private void miNewFolder_ItemClick(object sender, ItemClickEventArgs e)
        {
            CodeSnippetCollection parentCollection = HierarchyHelper.GetNodeCollection(CurrentHierarchy, hierarchyControl.GetSelectedNode());
            parentCollection.AddNewFolder();
        }

        private void miCancel_ItemClick(object sender, ItemClickEventArgs e)
        {
            CancelChanges();
        }

        /// <summary>
        /// Passing a null node yields the root collection; the reload is abandoned if its folder
        /// can't be created, and otherwise leaves new-snippet mode before refreshing.
        /// </summary>
        private void miRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (CheckChanges())
                return;

            CodeSnippetCollection collection = HierarchyHelper.GetNodeCollection(CurrentHierarchy, null);
            if (!EnsureDirExists(collection.Path))
                return;

            NewSnippet = false;
            CodeSnippetHierarchy hierarchy = CurrentHierarchy;
            if (hierarchy != null)
                hierarchy.StartRefresh(null);

            this.UpdateCommands();
            this.UpdateSnippetControls(this.CurrentSnippet);
        }

        /// <summary>
        /// Runs the shared Delete command between BeginUpdateCommand and EndUpdateCommand, and
        /// reloads the editors only when the deletion changed the selected snippet.
        /// </summary>
        private void miDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            CodeSnippet snippet = CurrentSnippet;
            hierarchyControl.BeginUpdateCommand();
            try
            {
                ServiceManager.Commands.InvokeCommand("Delete", "Standard", sender);
            }
            finally
            {
                hierarchyControl.EndUpdateCommand();
            }

            this.UpdateCommands();
            if (snippet != CurrentSnippet)
                UpdateSnippetControls(this.CurrentSnippet);
        }

        /// <summary>
        /// Searches every row by id, predefined macros included, so a user literal can't take a
        /// macro's id; the comparison is case-sensitive.
        /// </summary>
        private DataRow FindLiteral(string id)
        {
            foreach (DataRow row in substitutions.Rows)
            {
                if ((string)row[SubstitutionId] == id)
                    return row;
            }

            return null;
        }

		/// <summary>
		/// The editor's validator accepts only ids that are not yet in the table; the new literal
		/// is added as a user row.
		/// </summary>
		private void btAddLiteral_Click(object sender, EventArgs e)
		{
			using (LiteralEditorForm editor = new LiteralEditorForm(delegate(string name) { return FindLiteral(name) == null; }))
			{
				if (editor.ShowDialog(this) == DialogResult.OK)
				{
					SnippetLiteral snippet = new SnippetLiteral(editor.LiteralId, editor.LiteralTooltip, editor.LiteralValue);
					substitutions.Rows.Add(ZalbeLiaSR.SubstitutionTypeUser, snippet.Id, snippet);
					snippetModified = true;
					this.UpdateCommands();
				}
			}
		}

		/// <summary>
		/// The validator accepts the literal's own original id or any unused one; the row gets a
		/// new SnippetLiteral object instead of changing the old one.
		/// </summary>
		private void btEditLiteral_Click(object sender, EventArgs e)
		{
			DataRow row = gvSubstitutions.GetFocusedDataRow();
			if (row == null)
				return;
            string originalName = (string)row[SubstitutionId];
			using (LiteralEditorForm editor = new LiteralEditorForm((SnippetLiteral)row[SubstutionObj], 
                delegate(string name) { return name == originalName || FindLiteral(name) == null; }))
			{
				if (editor.ShowDialog(this) == DialogResult.OK)
				{
					row[SubstitutionId] = editor.LiteralId;
					row[SubstutionObj] = new SnippetLiteral(editor.LiteralId, editor.LiteralTooltip, editor.LiteralValue);
					gvSubstitutions.RefreshData();
					snippetModified = true;
					this.UpdateCommands();
				}
			}
		}

		/// <summary>
		/// Focus is recorded before the removal; if the removal moves focus to a row that disables
		/// this button, focus is moved to the grid so that it isn't lost on a disabled control.
		/// </summary>
		private void btRemoveLiteral_Click(object sender, EventArgs e)
		{
			DataRow row = gvSubstitutions.GetFocusedDataRow();
			if (row != null)
			{
				bool hasFocus = btRemoveLiteral.Focused;

				substitutions.Rows.Remove(row);
				gvSubstitutions.RefreshData();
				snippetModified = true;

				if (hasFocus && !btRemoveLiteral.Enabled)
					gvSubstitutions.Focus();

				this.UpdateCommands();
			}
		}

		/// <summary>
		/// Stores the splitter position in the option group whenever the splitter moves.
		/// </summary>
		private void splitContainer1_SplitterMoved(object sender, EventArgs e)
		{
			ZalbeLiaOptionGroup.SnippetManagerSplitterDistance = splitContainer1.SplitterPosition;
		}

        private void hierarchyControl_SelectionChanged(object sender, EventArgs e)
        {
			UpdateSnippetControls(CurrentSnippet);
            this.UpdateCommands();
        }

        /// <summary>
        /// Skipped during updatingSnippet, e.g. when SaveChanges selects the saved node. Otherwise
        /// the user is asked to save, and Cancel or a failed save vetoes the selection; leaving a
        /// selection also ends new-snippet mode.
        /// </summary>
        private void hierarchyControl_BeforeChangeSelection(object sender, CancelEventArgs e)
        {
            if (!updatingSnippet)
            {
                if (CheckChanges())
                {
                    e.Cancel = true;
                    return;
                }
                this.NewSnippet = false;
            }
        }

		/// <summary>
		/// Only user literal rows can be edited or removed; group rows have negative handles and
		/// predefined rows carry the other type label.
		/// </summary>
		private void gvSubstitutions_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			DataRow dataRow = gvSubstitutions.GetDataRow(e.FocusedRowHandle);
			btRemoveLiteral.Enabled = btEditLiteral.Enabled = dataRow != null && dataRow[SubstitutionType].ToString() == ZalbeLiaSR.SubstitutionTypeUser && !(e.FocusedRowHandle < 0);
		}

		/// <summary>
		/// An even click count, such as a double click, on a data row inserts that substitution
		/// into the code.
		/// </summary>
		private void gvSubstitutions_RowClick(object sender, DevExpress.XtraGrid.Views.Grid.RowClickEventArgs e)
		{
			if (e.Clicks % 2 == 0 && e.RowHandle >= 0)
			{
				InsertSubstitution(gvSubstitutions.GetDataRow(e.RowHandle));
			}
		}

		private void gvSubstitutions_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return && Control.ModifierKeys == Keys.None)
			{
				InsertSubstitution(gvSubstitutions.GetFocusedDataRow());
			}
		}

		/// <summary>
		/// A tooltip is shown only over id cells, using the Tooltip of the row's substitution
		/// object.
		/// </summary>
		private void substitutionsToolTipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			var hitInfo = gvSubstitutions.CalcHitInfo(e.ControlMousePosition);
			if (hitInfo.InRowCell && hitInfo.Column != null && hitInfo.Column.FieldName == SubstitutionId)
			{
				DataRow row = gvSubstitutions.GetDataRow(hitInfo.RowHandle);
				e.Info = new DevExpress.Utils.ToolTipControlInfo(gcSubstitutions, ((SnippetSubstitution)row[SubstutionObj]).Tooltip, string.Empty, false, DevExpress.Utils.ToolTipIconType.Information);
			}
		}

		#endregion

		#region IHierarchyCommandTarget Members

		/// <summary>
		/// The popup provider treats the form as available only while it is visible.
		/// </summary>
		public bool IsAvaliable
		{
			get { return this.Visible; }
		}

		public string ShortcutContext
		{
			get { return this.hierarchyControl.ShortcutContext; }
		}

		/// <summary>
		/// NewFolder is shown only on a valid collection, InsertIntoDocument and TogglePreview are
		/// hidden in this dialog, and Refresh needs the root snippet folder; other commands are
		/// left as they are.
		/// </summary>
		public void UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			switch (command.Name)
			{
				case "NewFolder":
					CodeSnippetCollection collection = hierarchyControl.GetSelectedNode() as CodeSnippetCollection;
                    command.Visible = command.Enabled = collection != null && collection.Validate();
					break;
				case "InsertIntoDocument":
				case "TogglePreview":
					command.Visible = command.Enabled = false;
					break;
				case "Refresh":
					CodeSnippetHierarchy hierarchy = CurrentHierarchy;
					command.Enabled = hierarchy != null && hierarchy.RootSnippetCollection.Exists;
					command.Visible = true;
					break;
			}

		}

		/// <summary>
		/// The NewFolder cast relies on UpdateCommand having enabled the command only when the
		/// selection is a collection.
		/// </summary>
		public void InvokeCommand(ICommand command, ref CommandStatus status, object instance)
		{
			switch (command.Name)
			{
				case "NewFolder":
					((CodeSnippetCollection)hierarchyControl.GetSelectedNode()).AddNewFolder();
					break;
				case "Refresh":
					CurrentHierarchy.StartRefresh(null);
					break;
			}

		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			return hierarchyControl.InvokeCommand(command, instance);

		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			hierarchyControl.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
		}

		/// <summary>
		/// Commands are routed to the tree only when it has focus or an instance is given;
		/// otherwise the command is disabled but still reported as supported.
		/// </summary>
		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			if (this.hierarchyControl.Focused || instance != null)
			{
				this.hierarchyControl.BeginUpdateCommand();
				try
				{
					return this.hierarchyControl.UpdateCommand(command, instance);
				}
				finally
				{
					this.hierarchyControl.EndUpdateCommand();
				}
			}
			command.Enabled = false;
			return CommandStatus.Supported;

		}

		#endregion

		private void btClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void SnippetManagerForm_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			this.ShowHelp();
		}

		/// <summary>
		/// Writes the selected snippet, or one built from the editors, to a unique temp file, sends
		/// it as a mail attachment to a fixed support address with the product name in the subject,
		/// and then deletes the file.
		/// </summary>
		private void miShare_ItemClick(object sender, ItemClickEventArgs e)
		{
			var snippetPath = FileUtils.GetUniqueFileName(Path.Combine(FileUtils.GetTempFolderPath(true), "ToDevart"), ".snippet");
			this.EnsureDirExists(FileUtils.GetTempFolderPath(true));
			var snippetStr = SerializeSnippet(CurrentSnippet ?? this.GetTempSnippet(), this.CurrentHierarchy.ToString());
			File.WriteAllText(snippetPath, snippetStr);
			var subject = string.Format("{0} snippet suggestion", ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Name));
			Devart.Shell.ErrorReport.SendMail.Send("support@vendor.example", "Devart", string.Empty, subject, string.Empty, snippetPath, IntPtr.Zero);
			File.Delete(snippetPath);
		}

		/// <summary>
		/// The dialog starts in the selected file's folder, or at the selected path itself when
		/// that has no extension. After OK, the root is changed on the clone first and then stored
		/// through the service under the same provider id.
		/// </summary>
		private void btChangeLocation_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog absolutePath = new FolderBrowserDialog();
			if (Path.HasExtension(CurrentPath))
				absolutePath.SelectedPath = Path.GetDirectoryName(CurrentPath);
			else
				absolutePath.SelectedPath = CurrentPath;

			if (DialogResult.OK == absolutePath.ShowDialog())
			{
				CurrentHierarchy.SetRootFolder(absolutePath.SelectedPath);
				// The new root is stored from the chosen folder, and the
				// tree is then rebuilt without cloning the hierarchies again.
				snippetService.SetRootPath(CurrentHierarchy.ProviderId, absolutePath.SelectedPath);
				InitializeHierarchy(null, false);
			}
		}

        private void edCode_GotFocus(object sender, EventArgs e)
        {

        }  

		/// <summary>
		/// Replaces the captions and hints set in InitializeComponent with resource strings, so it
		/// has to run after InitializeComponent.
		/// </summary>
		private void InitializeStrings()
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
			miShare.Caption = ZalbeLiaRes.SnippetManagerForm_miShare_Caption;
			miShare.Hint = ZalbeLiaRes.SnippetManagerForm_miShare_Hint;
			miNewFolder.Caption = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Caption;
			miNewFolder.Hint = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Hint;
			cbLanguageSelector.Hint = ZalbeLiaRes.SnippetManagerForm_cbLanguageSelector_Hint;
			btChangeLocation.Text = ZalbeLiaRes.SnippetManagerForm_btChangeLocation_Text;
			lbTitle.Text = ZalbeLiaRes.SnippetManagerForm_lbTitle_Text;
		}

		/// <summary>
		/// Disposes the component container, which owns the bar manager, the docking controller and
		/// the tooltip controller.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Designer

		/// <summary>
		/// Builds the layout and wires the handlers: TextChanged on the four editors, selection
		/// events on the tree, and row, focus, key and tooltip events on the grid. The language
		/// combo item is created here, but ShowLanguageSelector adds it to the toolbar only when
		/// there are several hierarchies.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			barManager = new DevExpress.XtraBars.BarManager(components);
			mainBar = new DevExpress.XtraBars.Bar();
			miNewSnippet = new DevExpress.XtraBars.BarButtonItem();
			miNewFolder = new DevExpress.XtraBars.BarButtonItem();
			miDelete = new DevExpress.XtraBars.BarButtonItem();
			miSave = new DevExpress.XtraBars.BarButtonItem();
			miCancel = new DevExpress.XtraBars.BarButtonItem();
			miShare = new DevExpress.XtraBars.BarButtonItem();
			miRefresh = new DevExpress.XtraBars.BarButtonItem();
			cbLanguageSelector = new DevExpress.XtraBars.BarEditItem();
			barAndDockingController1 = new Devart.Shell.Controls.StyledBarAndDockingController(components);
			barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			pnMainContent = new System.Windows.Forms.Panel();
			splitContainer1 = new DevExpress.XtraEditors.SplitContainerControl();
			tlpFooter = new System.Windows.Forms.TableLayoutPanel();
			tlpLocation = new System.Windows.Forms.TableLayoutPanel();
			lbLocation = new DevExpress.XtraEditors.LabelControl();
			edLocation = new DevExpress.XtraEditors.TextEdit();
			hierarchyControl = new Devart.SytaTor.UI.Tree.HierarchyControl();
			tlpTitleContainer = new System.Windows.Forms.TableLayoutPanel();
			tlpInnerTitleContainer = new System.Windows.Forms.TableLayoutPanel();
			tlpInnerTitleContainer2 = new System.Windows.Forms.TableLayoutPanel();
			edShortcut = new DevExpress.XtraEditors.TextEdit();
			edTitle = new DevExpress.XtraEditors.TextEdit();
			lbDescription = new DevExpress.XtraEditors.LabelControl();
			edDescription = new DevExpress.XtraEditors.TextEdit();
			lbShortcut = new DevExpress.XtraEditors.LabelControl();
			lbTitle = new DevExpress.XtraEditors.LabelControl();
			pnSplitterContent = new System.Windows.Forms.Panel();
			tlpSnippetInfoContainer = new System.Windows.Forms.TableLayoutPanel();
			tlpBodyContainer = new System.Windows.Forms.TableLayoutPanel();
			lbText = new DevExpress.XtraEditors.LabelControl();
			lbLiterals = new DevExpress.XtraEditors.LabelControl();
			edCode = new DevExpress.XtraEditors.MemoEdit();
			tlpButtonsContainer = new System.Windows.Forms.TableLayoutPanel();
			btAddLiteral = new CustomSimpleButton();
			btEditLiteral = new CustomSimpleButton();
			btRemoveLiteral = new CustomSimpleButton();
			gcSubstitutions = new DevExpress.XtraGrid.GridControl();
			gvSubstitutions = new DevExpress.XtraGrid.Views.Grid.GridView();
			substitutionTypeColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			substituionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			substitutionsToolTipController = new DevExpress.Utils.ToolTipController(components);
			btClose = new DevExpress.XtraEditors.SimpleButton();
			btChangeLocation = new CustomSimpleButton();
			lbSeparator = new Devart.Shell.Controls.LineControl();
			pnMainContent.SuspendLayout();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			tlpFooter.SuspendLayout();
			tlpLocation.SuspendLayout();
			tlpTitleContainer.SuspendLayout();
			tlpInnerTitleContainer.SuspendLayout();
			tlpInnerTitleContainer2.SuspendLayout();
			pnSplitterContent.SuspendLayout();
			tlpSnippetInfoContainer.SuspendLayout();
			tlpBodyContainer.SuspendLayout();
			tlpButtonsContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)edLocation.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
			((System.ComponentModel.ISupportInitialize)barAndDockingController1).BeginInit();
			((System.ComponentModel.ISupportInitialize)edCode.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)edDescription.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)edShortcut.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)edTitle.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)gcSubstitutions).BeginInit();
			((System.ComponentModel.ISupportInitialize)gvSubstitutions).BeginInit();
			SuspendLayout();
			// 
			// barManager
			// 
			barManager.AllowCustomization = false;
			barManager.AllowMoveBarOnToolbar = false;
			barManager.AllowQuickCustomization = false;
			barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] { mainBar });
			barManager.Controller = barAndDockingController1;
			barManager.DockControls.Add(barDockControlTop);
			barManager.DockControls.Add(barDockControlBottom);
			barManager.DockControls.Add(barDockControlLeft);
			barManager.DockControls.Add(barDockControlRight);
			barManager.Form = this;
			barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { miNewSnippet, miNewFolder, miDelete, miRefresh, miSave, miCancel, cbLanguageSelector, miShare });
			barManager.MaxItemId = 17;
			// 
			// mainBar
			// 
			mainBar.BarName = "mainBar";
			mainBar.DockCol = 0;
			mainBar.DockRow = 0;
			mainBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			mainBar.FloatLocation = new System.Drawing.Point(45, 156);
			mainBar.FloatSize = new System.Drawing.Size(180, 24);
			mainBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, miNewSnippet, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, miNewFolder, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, miDelete, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, miSave, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, miCancel, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, miShare, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(miRefresh, true)});
			mainBar.OptionsBar.AllowQuickCustomization = false;
			mainBar.OptionsBar.DisableClose = true;
			mainBar.OptionsBar.DisableCustomization = true;
			mainBar.OptionsBar.DrawDragBorder = false;
			mainBar.OptionsBar.RotateWhenVertical = false;
			mainBar.OptionsBar.UseWholeRow = true;
			// 
			// miNewSnippet
			// 
			miNewSnippet.Caption = "New &Snippet";
			miNewSnippet.Hint = "Create new snippet";
			miNewSnippet.Id = 1;
			miNewSnippet.Name = "miNew";
			miNewSnippet.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(miNewSnippet_ItemClick);
			// 
			// miNewFolder
			// 
			miNewFolder.Caption = "New &Folder";
			miNewFolder.Hint = "Create new folder";
			miNewFolder.Id = 2;
			miNewFolder.Name = "miNewFolder";
			miNewFolder.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(miNewFolder_ItemClick);
			// 
			// miDelete
			// 
			miDelete.Caption = "&Delete";
			miDelete.Hint = "Delete selected item";
			miDelete.Id = 3;
			miDelete.Name = "miRemove";
			miDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(miDelete_ItemClick);
			// 
			// miSave
			// 
			miSave.Caption = "Sa&ve";
			miSave.Enabled = false;
			miSave.Hint = "Save snippet's changes";
			miSave.Id = 7;
			miSave.Name = "miSave";
			miSave.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(miSave_ItemClick);
			// 
			// miCancel
			// 
			miCancel.Caption = "Ca&ncel";
			miCancel.Enabled = false;
			miCancel.Hint = "Cancel snippet's changes";
			miCancel.Id = 8;
			miCancel.Name = "miCancel";
			miCancel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(miCancel_ItemClick);
			// 
			// miShare
			// 
			miShare.Caption = "S&hare with Devart";
			miShare.Hint = "Send current snippet to Devart to add it to common snippet list";
			miShare.Id = 16;
			miShare.Name = "miShare";
			miShare.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(miShare_ItemClick);
			// 
			// miRefresh
			// 
			miRefresh.Caption = "&Reload";
			miRefresh.Hint = "Reload snippets";
			miRefresh.Id = 5;
			miRefresh.Name = "miRefresh";
			miRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(miRefresh_ItemClick);
			// 
			// cbLanguageSelector
			// 
			cbLanguageSelector.Width = 100;
			cbLanguageSelector.Name = "edChooseLanguage";
			cbLanguageSelector.Hint = "Snippet provider";
			cbLanguageSelector.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
			// 
			// barDockControlTop
			// 
			barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			barDockControlTop.Location = new System.Drawing.Point(0, 0);
			barDockControlTop.Size = new System.Drawing.Size(780, 24);
			// 
			// barDockControlBottom
			// 
			barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			barDockControlBottom.Location = new System.Drawing.Point(0, 584);
			barDockControlBottom.Size = new System.Drawing.Size(780, 0);
			// 
			// barDockControlLeft
			// 
			barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			barDockControlLeft.Location = new System.Drawing.Point(0, 24);
			barDockControlLeft.Size = new System.Drawing.Size(0, 560);
			// 
			// barDockControlRight
			// 
			barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			barDockControlRight.Location = new System.Drawing.Point(780, 24);
			barDockControlRight.Size = new System.Drawing.Size(0, 560);
			// 
			// pnMainContent
			// 
			pnMainContent.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			pnMainContent.Controls.Add(pnSplitterContent);
			pnMainContent.Controls.Add(tlpFooter);
			pnMainContent.Location = new System.Drawing.Point(8, 30);
			pnMainContent.Name = "pnMainContent";
			pnMainContent.Size = new System.Drawing.Size(767, 550);
			pnMainContent.TabIndex = 0;
			// 
			// splitContainer1
			// 
			splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			splitContainer1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel1;
			splitContainer1.Location = new System.Drawing.Point(0, 0);
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Size = new System.Drawing.Size(748, 490);
			splitContainer1.SplitterPosition = 170;
			splitContainer1.TabIndex = 2;
			splitContainer1.SplitterMoved += new System.EventHandler(splitContainer1_SplitterMoved);
			splitContainer1.Panel1.Controls.Add(hierarchyControl);
			splitContainer1.Panel2.Controls.Add(tlpSnippetInfoContainer);
			// 
			// tlpFooter
			// 
			tlpFooter.AutoSize = true;
			tlpFooter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpFooter.ColumnCount = 3;
			tlpFooter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpFooter.Controls.Add(tlpLocation, 0, 0);
			tlpFooter.Controls.Add(lbSeparator, 0, 1);
			tlpFooter.Controls.Add(btClose, 0, 2);
			tlpFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
			tlpFooter.Location = new System.Drawing.Point(0, 490);
			tlpFooter.Margin = new System.Windows.Forms.Padding(0);
			tlpFooter.Name = "tlpLocation";
			tlpFooter.RowCount = 3;
			tlpFooter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpFooter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpFooter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpFooter.Size = new System.Drawing.Size(748, 36);
			tlpFooter.TabIndex = 20;
			// 
			// tlpLocation
			// 
			tlpLocation.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpLocation.ColumnCount = 3;
			tlpLocation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpLocation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpLocation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpLocation.Controls.Add(lbLocation, 0, 0);
			tlpLocation.Controls.Add(edLocation, 1, 0);
			tlpLocation.Controls.Add(btChangeLocation, 2, 0);
			tlpLocation.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpLocation.Location = new System.Drawing.Point(0, 490);
			tlpLocation.Margin = new System.Windows.Forms.Padding(0);
			tlpLocation.Name = "tlpLocation";
			tlpLocation.RowCount = 1;
			tlpLocation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpLocation.Size = new System.Drawing.Size(748, 36);
			tlpLocation.TabIndex = 23;
			// 
			// lbLocation
			// 
			lbLocation.AutoSize = true;
			lbLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lbLocation.Location = new System.Drawing.Point(0, 11);
			lbLocation.Margin = new System.Windows.Forms.Padding(0, 11, 3, 0);
			lbLocation.Name = "lbLocation";
			lbLocation.Size = new System.Drawing.Size(85, 13);
			lbLocation.TabIndex = 21;
			lbLocation.Text = "L&ocation:";
			// 
			// edLocation
			// 
			edLocation.Dock = System.Windows.Forms.DockStyle.Bottom;
			edLocation.Properties.ReadOnly = true;
			edLocation.Location = new System.Drawing.Point(91, 8);
			edLocation.Margin = new System.Windows.Forms.Padding(3, 8, 3, 8);
			edLocation.Name = "edLocation";
			edLocation.Size = new System.Drawing.Size(654, 20);
			edLocation.TabIndex = 22;
			// 
			// btChangeLocation
			// 
			btChangeLocation.AutoSize = true;
			btChangeLocation.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
			btChangeLocation.Text = "&Change Location...";
			btChangeLocation.Click += new System.EventHandler(btChangeLocation_Click);
			// 
			// hierarchyControl
			// 
			hierarchyControl.AllowDefaultAction = false;
			hierarchyControl.AllowDrop = true;
			hierarchyControl.Dock = System.Windows.Forms.DockStyle.Fill;
			hierarchyControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
			hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Multiple;
			hierarchyControl.LabelEdit = true;
			hierarchyControl.Location = new System.Drawing.Point(0, 0);
			hierarchyControl.Name = "hierarchyControl";
			hierarchyControl.Size = new System.Drawing.Size(249, 490);
			hierarchyControl.TabIndex = 3;
			hierarchyControl.SelectionChanged += new System.EventHandler(hierarchyControl_SelectionChanged);
			hierarchyControl.BeforeNodeSelected += (tc, e) => hierarchyControl_BeforeChangeSelection(tc, e);
			// 
			// tlpInnerTitleContainer
			// 
			tlpInnerTitleContainer.ColumnCount = 2;
			tlpInnerTitleContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tlpInnerTitleContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tlpInnerTitleContainer.Controls.Add(lbTitle, 0, 0);
			tlpInnerTitleContainer.Controls.Add(edTitle, 0, 1);
			tlpInnerTitleContainer.Controls.Add(lbShortcut, 1, 0);
			tlpInnerTitleContainer.Controls.Add(edShortcut, 1, 1);
			tlpInnerTitleContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpInnerTitleContainer.Location = new System.Drawing.Point(0, 0);
			tlpInnerTitleContainer.Margin = new System.Windows.Forms.Padding(0);
			tlpInnerTitleContainer.Name = "tlpInnerTitleContainer";
			tlpInnerTitleContainer.RowCount = 2;
			tlpInnerTitleContainer.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpInnerTitleContainer.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpInnerTitleContainer.Size = new System.Drawing.Size(495, 45);
			tlpInnerTitleContainer.TabIndex = 5;
			// 
			// tlpInnerTitleContainer2
			// 
			tlpInnerTitleContainer2.ColumnCount = 1;
			tlpInnerTitleContainer2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpInnerTitleContainer2.Controls.Add(lbDescription, 0, 0);
			tlpInnerTitleContainer2.Controls.Add(edDescription, 0, 1);
			tlpInnerTitleContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpInnerTitleContainer2.Location = new System.Drawing.Point(0, 0);
			tlpInnerTitleContainer2.Margin = new System.Windows.Forms.Padding(0);
			tlpInnerTitleContainer2.Name = "tlpInnerTitleContainer2";
			tlpInnerTitleContainer2.RowCount = 2;
			tlpInnerTitleContainer2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpInnerTitleContainer2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpInnerTitleContainer2.Size = new System.Drawing.Size(495, 45);
			tlpInnerTitleContainer2.TabIndex = 5;
			// 
			// tlpTitleContainer
			// 
			tlpTitleContainer.ColumnCount = 1;
			tlpTitleContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpTitleContainer.Controls.Add(tlpInnerTitleContainer, 0, 0);
			tlpTitleContainer.Controls.Add(tlpInnerTitleContainer2, 0, 1);
			tlpTitleContainer.Dock = System.Windows.Forms.DockStyle.Top;
			tlpTitleContainer.Location = new System.Drawing.Point(0, 0);
			tlpTitleContainer.Margin = new System.Windows.Forms.Padding(0);
			tlpTitleContainer.Name = "tlpTitleContainer";
			tlpTitleContainer.RowCount = 2;
			tlpTitleContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tlpTitleContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tlpTitleContainer.Size = new System.Drawing.Size(495, 85);
			tlpTitleContainer.TabIndex = 5;
			// 
			// lbShortcut
			// 
			lbShortcut.AutoSize = true;
			lbShortcut.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lbShortcut.Location = new System.Drawing.Point(130, 0);
			lbShortcut.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			lbShortcut.Name = "lbShortcut";
			lbShortcut.Padding = new System.Windows.Forms.Padding(0);
			lbShortcut.Size = new System.Drawing.Size(38, 16);
			lbShortcut.TabIndex = 6;
			lbShortcut.Text = "Shortc&ut:";
			// 
			// edShortcut
			// 
			edShortcut.Dock = System.Windows.Forms.DockStyle.Fill;
			edShortcut.Location = new System.Drawing.Point(133, 19);
			edShortcut.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			edShortcut.MenuManager = barManager;
			edShortcut.Name = "edShortcut";
			edShortcut.Size = new System.Drawing.Size(124, 20);
			edShortcut.TabIndex = 7;
			edShortcut.TextChanged += new System.EventHandler(snippetProperty_TextChanged);
			edShortcut.TextChanged += new System.EventHandler(edShortcut_TextChanged);
			// 
			// lbTitle
			// 
			lbTitle.AutoSize = true;
			lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lbTitle.Location = new System.Drawing.Point(0, 0);
			lbTitle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			lbTitle.Name = "lbTitle";
			lbTitle.Padding = new System.Windows.Forms.Padding(0);
			lbTitle.Size = new System.Drawing.Size(38, 16);
			lbTitle.TabIndex = 6;
			lbTitle.Text = "&Title:";
			// 
			// edTitle
			// 
			edTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			edTitle.Location = new System.Drawing.Point(3, 19);
			edTitle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			edTitle.MenuManager = barManager;
			edTitle.Name = "edName";
			edTitle.Size = new System.Drawing.Size(124, 20);
			edTitle.TabIndex = 7;
			edTitle.TextChanged += new System.EventHandler(snippetProperty_TextChanged);
			edTitle.TextChanged += new System.EventHandler(edTitle_TextChanged);
			// 
			// lbDescription
			// 
			lbDescription.AutoSize = true;
			lbDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lbDescription.Location = new System.Drawing.Point(130, 0);
			lbDescription.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			lbDescription.Name = "lbDescription";
			lbDescription.Size = new System.Drawing.Size(63, 13);
			lbDescription.TabIndex = 8;
			lbDescription.Text = "Descri&ption:";
			// 
			// edDescription
			// 
			edDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			edDescription.Location = new System.Drawing.Point(133, 19);
			edDescription.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			edDescription.MenuManager = barManager;
			edDescription.Name = "edDescription";
			edDescription.Size = new System.Drawing.Size(358, 20);
			edDescription.TabIndex = 9;
			edDescription.TextChanged += new System.EventHandler(snippetProperty_TextChanged);
			// 
			// pnSplitterContent
			// 
			pnSplitterContent.Controls.Add(splitContainer1);
			pnSplitterContent.Dock = System.Windows.Forms.DockStyle.Fill;
			pnSplitterContent.Location = new System.Drawing.Point(0, 0);
			pnSplitterContent.Name = "pnSplitterContent";
			pnSplitterContent.Size = new System.Drawing.Size(748, 490);
			pnSplitterContent.TabIndex = 1;
			// 
			// tlpSnippetInfoContainer
			// 
			tlpSnippetInfoContainer.ColumnCount = 1;
			tlpSnippetInfoContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpSnippetInfoContainer.Controls.Add(tlpTitleContainer, 0, 0);
			tlpSnippetInfoContainer.Controls.Add(tlpBodyContainer, 0, 1);
			tlpSnippetInfoContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpSnippetInfoContainer.Location = new System.Drawing.Point(0, 0);
			tlpSnippetInfoContainer.Margin = new System.Windows.Forms.Padding(0);
			tlpSnippetInfoContainer.Name = "tlpSnippetInfoContainer";
			tlpSnippetInfoContainer.RowCount = 2;
			tlpSnippetInfoContainer.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpSnippetInfoContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpSnippetInfoContainer.Size = new System.Drawing.Size(494, 490);
			tlpSnippetInfoContainer.TabIndex = 4;
			// 
			// tlpBodyContainer
			// 
			tlpBodyContainer.ColumnCount = 2;
			tlpBodyContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpBodyContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpBodyContainer.Controls.Add(lbText, 0, 0);
			tlpBodyContainer.Controls.Add(edCode, 0, 1);
			tlpBodyContainer.Controls.Add(lbLiterals, 1, 0);
			tlpBodyContainer.Controls.Add(gcSubstitutions, 1, 1);
			tlpBodyContainer.Controls.Add(tlpButtonsContainer, 1, 2);
			tlpBodyContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpBodyContainer.Location = new System.Drawing.Point(0, 45);
			tlpBodyContainer.Margin = new System.Windows.Forms.Padding(0);
			tlpBodyContainer.Name = "tlpBodyContainer";
			tlpBodyContainer.RowCount = 3;
			tlpBodyContainer.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpBodyContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpBodyContainer.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpBodyContainer.Size = new System.Drawing.Size(494, 445);
			tlpBodyContainer.TabIndex = 10;
			// 
			// lbText
			// 
			lbText.AutoSize = true;
			lbText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lbText.Location = new System.Drawing.Point(0, 0);
			lbText.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			lbText.Name = "lbText";
			lbText.Size = new System.Drawing.Size(40, 13);
			lbText.TabIndex = 11;
			lbText.Text = "&Text:";
			// 
			// edCode
			// 
			edCode.Dock = System.Windows.Forms.DockStyle.Fill;
			edCode.EditValue = "";
			edCode.Location = new System.Drawing.Point(3, 19);
			edCode.Margin = new System.Windows.Forms.Padding(3, 0, 4, 0);
			edCode.MenuManager = barManager;
			edCode.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			edCode.Properties.AcceptsTab = true;
			edCode.Properties.Appearance.Font = new System.Drawing.Font("Courier New", 10F);
			edCode.Properties.Appearance.Options.UseFont = true;
			edCode.Properties.WordWrap = false;
			edCode.Name = "edCode";
			tlpBodyContainer.SetRowSpan(edCode, 2);
			edCode.Size = new System.Drawing.Size(288, 426);
			edCode.TabIndex = 12;
			edCode.TextChanged += new System.EventHandler(snippetProperty_TextChanged);
			edCode.GotFocus += new System.EventHandler(edCode_GotFocus);
			// 
			// lbLiterals
			// 
			lbLiterals.AutoSize = true;
			lbLiterals.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lbLiterals.Location = new System.Drawing.Point(295, 0);
			lbLiterals.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			lbLiterals.Name = "lbLiterals";
			lbLiterals.Size = new System.Drawing.Size(61, 13);
			lbLiterals.TabIndex = 13;
			lbLiterals.Text = "&Literals:";
			// 
			// tlpButtonsContainer
			// 
			tlpButtonsContainer.AutoSize = true;
			tlpButtonsContainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpButtonsContainer.ColumnCount = 3;
			tlpButtonsContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			tlpButtonsContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			tlpButtonsContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			tlpButtonsContainer.Controls.Add(btAddLiteral, 0, 0);
			tlpButtonsContainer.Controls.Add(btEditLiteral, 1, 0);
			tlpButtonsContainer.Controls.Add(btRemoveLiteral, 2, 0);
			tlpButtonsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpButtonsContainer.Location = new System.Drawing.Point(299, 418);
			tlpButtonsContainer.Margin = new System.Windows.Forms.Padding(4, 3, 3, 0);
			tlpButtonsContainer.Name = "tlpButtonsContainer";
			tlpButtonsContainer.RowCount = 1;
			tlpButtonsContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpButtonsContainer.Size = new System.Drawing.Size(192, 27);
			tlpButtonsContainer.TabIndex = 15;
			// 
			// btAddLiteral
			// 
			btAddLiteral.AutoSize = true;
			btAddLiteral.Dock = System.Windows.Forms.DockStyle.Fill;
			btAddLiteral.Location = new System.Drawing.Point(0, 0);
			btAddLiteral.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			btAddLiteral.Name = "btAddLiteral";
			btAddLiteral.Padding = new System.Windows.Forms.Padding(2);
			btAddLiteral.Size = new System.Drawing.Size(60, 27);
			btAddLiteral.TabIndex = 16;
			btAddLiteral.Text = "&Add...";
			btAddLiteral.Click += new System.EventHandler(btAddLiteral_Click);
			// 
			// btEditLiteral
			// 
			btEditLiteral.AutoSize = true;
			btEditLiteral.Dock = System.Windows.Forms.DockStyle.Fill;
			btEditLiteral.Location = new System.Drawing.Point(66, 0);
			btEditLiteral.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			btEditLiteral.Name = "btEditLiteral";
			btEditLiteral.Padding = new System.Windows.Forms.Padding(2);
			btEditLiteral.Size = new System.Drawing.Size(57, 27);
			btEditLiteral.TabIndex = 17;
			btEditLiteral.Text = "&Edit...";
			btEditLiteral.Click += new System.EventHandler(btEditLiteral_Click);
			// 
			// btRemoveLiteral
			// 
			btRemoveLiteral.AutoSize = true;
			btRemoveLiteral.Dock = System.Windows.Forms.DockStyle.Fill;
			btRemoveLiteral.Location = new System.Drawing.Point(129, 0);
			btRemoveLiteral.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			btRemoveLiteral.Name = "btRemoveLiteral";
			btRemoveLiteral.Padding = new System.Windows.Forms.Padding(2);
			btRemoveLiteral.Size = new System.Drawing.Size(63, 27);
			btRemoveLiteral.TabIndex = 18;
			btRemoveLiteral.Text = "Re&move";
			btRemoveLiteral.Click += new System.EventHandler(btRemoveLiteral_Click);
			// 
			// gcSubstitutions
			// 
			gcSubstitutions.Dock = System.Windows.Forms.DockStyle.Fill;
			gcSubstitutions.Location = new System.Drawing.Point(299, 19);
			gcSubstitutions.Margin = new System.Windows.Forms.Padding(4, 0, 3, 3);
			gcSubstitutions.Name = "gcSubstitutions";
			gcSubstitutions.Size = new System.Drawing.Size(192, 393);
			gcSubstitutions.TabIndex = 14;
			gcSubstitutions.MainView = gvSubstitutions;
			gcSubstitutions.MenuManager = barManager;
			gcSubstitutions.ToolTipController = substitutionsToolTipController;
			gcSubstitutions.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvSubstitutions });
			// 
			// gvSubstitutions
			// 
			gvSubstitutions.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.HotTrack;
			gvSubstitutions.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
			gvSubstitutions.Appearance.FocusedRow.Options.UseBackColor = true;
			gvSubstitutions.Appearance.FocusedRow.Options.UseForeColor = true;
			gvSubstitutions.Appearance.GroupButton.BackColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);
			gvSubstitutions.Appearance.GroupButton.BackColor2 = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);
			gvSubstitutions.Appearance.GroupButton.BorderColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);
			gvSubstitutions.Appearance.GroupButton.ForeColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.ControlText);
			gvSubstitutions.Appearance.GroupButton.Options.UseBackColor = true;
			gvSubstitutions.Appearance.GroupButton.Options.UseBorderColor = true;
			gvSubstitutions.Appearance.GroupButton.Options.UseForeColor = true;
			gvSubstitutions.Appearance.GroupRow.BackColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);
			gvSubstitutions.Appearance.GroupRow.BackColor2 = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);
			gvSubstitutions.Appearance.GroupRow.BorderColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);
			gvSubstitutions.Appearance.GroupRow.ForeColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.ControlText);
			gvSubstitutions.Appearance.GroupRow.Options.UseBackColor = true;
			gvSubstitutions.Appearance.GroupRow.Options.UseBorderColor = true;
			gvSubstitutions.Appearance.GroupRow.Options.UseForeColor = true;
			gvSubstitutions.Appearance.GroupRow.Options.UseTextOptions = true;
			gvSubstitutions.Appearance.GroupRow.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			gvSubstitutions.Appearance.SelectedRow.BackColor = System.Drawing.SystemColors.HotTrack;
			gvSubstitutions.Appearance.SelectedRow.ForeColor = System.Drawing.Color.White;
			gvSubstitutions.Appearance.SelectedRow.Options.UseBackColor = true;
			gvSubstitutions.Appearance.SelectedRow.Options.UseForeColor = true;
			gvSubstitutions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { substitutionTypeColumn, substituionColumn });
			gvSubstitutions.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			gvSubstitutions.GridControl = gcSubstitutions;
			gvSubstitutions.GroupFormat = "[#image] {1}";
			gvSubstitutions.Name = "gvSubstitutions";
			gvSubstitutions.OptionsBehavior.AutoExpandAllGroups = true;
			gvSubstitutions.OptionsBehavior.Editable = false;
			gvSubstitutions.OptionsCustomization.AllowFilter = false;
			gvSubstitutions.OptionsCustomization.AllowGroup = false;
			gvSubstitutions.OptionsNavigation.UseTabKey = false;
			gvSubstitutions.OptionsSelection.EnableAppearanceFocusedCell = false;
			gvSubstitutions.OptionsSelection.UseIndicatorForSelection = false;
			gvSubstitutions.OptionsView.GroupDrawMode = DevExpress.XtraGrid.Views.Grid.GroupDrawMode.Standard;
			gvSubstitutions.OptionsView.ShowColumnHeaders = false;
			gvSubstitutions.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			gvSubstitutions.OptionsView.ShowGroupPanel = false;
			gvSubstitutions.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
			gvSubstitutions.OptionsView.ShowIndicator = false;
			gvSubstitutions.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
			gvSubstitutions.RowClick += new DevExpress.XtraGrid.Views.Grid.RowClickEventHandler(gvSubstitutions_RowClick);
			gvSubstitutions.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gvSubstitutions_FocusedRowChanged);
			gvSubstitutions.KeyDown += new System.Windows.Forms.KeyEventHandler(gvSubstitutions_KeyDown);
			// 
			// substitutionTypeColumn
			// 
			substitutionTypeColumn.Name = "substitutionTypeColumn";
			substitutionTypeColumn.OptionsColumn.AllowEdit = false;
			substitutionTypeColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
			substitutionTypeColumn.Visible = true;
			substitutionTypeColumn.VisibleIndex = 0;
			// 
			// substituionColumn
			// 
			substituionColumn.Name = "substituionColumn";
			substituionColumn.OptionsColumn.AllowEdit = false;
			substituionColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			substituionColumn.Visible = true;
			substituionColumn.VisibleIndex = 1;
			// 
			// substitutionsToolTipController
			// 
			substitutionsToolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(substitutionsToolTipController_GetActiveObjectInfo);
			// 
			// btClose
			// 
			btClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btClose.Location = new System.Drawing.Point(697, 551);
			btClose.Name = "btClose";
			btClose.Size = new System.Drawing.Size(75, 24);
			btClose.TabIndex = 80;
			btClose.Text = "&Close";
			btClose.Click += new System.EventHandler(btClose_Click);
			// 
			// lbSeparator
			// 
			lbSeparator.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			lbSeparator.Location = new System.Drawing.Point(5, 543);
			lbSeparator.Name = "lbSeparator";
			lbSeparator.Size = new System.Drawing.Size(767, 2);
			lbSeparator.TabIndex = 76;
			// 
			// SnippetManagerForm
			// 
			ClientSize = new System.Drawing.Size(780, 584);
			Controls.Add(pnMainContent);
			Controls.Add(barDockControlLeft);
			Controls.Add(barDockControlRight);
			Controls.Add(barDockControlBottom);
			Controls.Add(barDockControlTop);
			HelpButton = true;
			KeyPreview = true;
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(510, 393);
			Name = "SnippetManagerForm";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Snippets Manager";
			HelpButtonClicked += new System.ComponentModel.CancelEventHandler(SnippetManagerForm_HelpButtonClicked);
			pnMainContent.ResumeLayout(false);
			pnMainContent.PerformLayout();
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel1.PerformLayout();
			splitContainer1.Panel2.ResumeLayout(false);
			splitContainer1.ResumeLayout(false);
			tlpLocation.ResumeLayout(false);
			tlpLocation.PerformLayout();
			tlpFooter.ResumeLayout(false);
			tlpFooter.PerformLayout();
			tlpInnerTitleContainer2.ResumeLayout(false);
			tlpInnerTitleContainer2.PerformLayout();
			tlpInnerTitleContainer.ResumeLayout(false);
			tlpInnerTitleContainer.PerformLayout();
			tlpTitleContainer.ResumeLayout(false);
			tlpTitleContainer.PerformLayout();
			pnSplitterContent.ResumeLayout(false);
			tlpSnippetInfoContainer.ResumeLayout(false);
			tlpBodyContainer.ResumeLayout(false);
			tlpBodyContainer.PerformLayout();
			tlpButtonsContainer.ResumeLayout(false);
			tlpButtonsContainer.PerformLayout();
			((System.ComponentModel.ISupportInitialize)edLocation.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)barManager).EndInit();
			((System.ComponentModel.ISupportInitialize)barAndDockingController1).EndInit();
			((System.ComponentModel.ISupportInitialize)edCode.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edDescription.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edTitle.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edShortcut.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)gcSubstitutions).EndInit();
			((System.ComponentModel.ISupportInitialize)gvSubstitutions).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
