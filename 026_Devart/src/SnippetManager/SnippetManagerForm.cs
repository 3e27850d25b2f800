/*
 * Provides a dialog for browsing, editing and saving code snippets kept as .snippet XML files,
 * shown as one tree per snippet provider. The constructor clones each hierarchy from the registry
 * service and puts one clone in the tree control; when there are several, a combo box switches
 * between them. Selecting a node loads that snippet into the title, shortcut, description and code
 * editors, plus a grouped grid of predefined macros and user literals. Edits set isModified, while
 * the isUpdating flag keeps the form's own writes to the editors from counting as edits. Saving
 * turns the editors and grid into a CodeSnippet, validates it, deletes the replaced nodes, writes
 * the XML file and adds a node for it. Closing, starting a new snippet or moving the selection
 * first asks about unsaved changes, and on close the clones go back to the registry.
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
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using App.Snippets.Tree;
using koQAGtRTMEPYsNINRlh;
using SIj20lRdsJPtkSr5HAR;
using SnippetTools;
using SnippetRegistry;
using CommandTargets;
using CodeSnippets2;
using AutoSizeButtons;

namespace SnippetManager
{
	/// <summary>
	/// Implements the shell's command handler and command target interfaces, so shell commands such
	/// as Delete, Refresh and NewFolder reach this dialog and are mostly forwarded to its tree
	/// control.
	/// </summary>
	internal class SnippetManagerForm : SizeableDialog, IShellCommandHandler, ICommandTarget
	{
		/// <summary>
		/// Opens with no node to reveal and delegates to the two-argument constructor.
		/// </summary>
		public SnippetManagerForm(Guid providerId)
			: this(providerId, null)
		{
		}

		/// <summary>
		/// Holds the clones this form owns; the tree shows one of them, and OnClosed passes every
		/// one back to the registry.
		/// </summary>
		private List<SnippetHierarchy> hierarchies = new List<SnippetHierarchy>();

		/// <summary>
		/// Order matters here: the substitutions table is built and bound before
		/// InitializeHierarchies and ShowSnippet fill it, and SubscribeEvents runs after the clones
		/// exist so that each one gets the node handlers. The splitter position is read from the
		/// provider's options only when some hierarchy exists.
		/// </summary>
		public SnippetManagerForm(Guid providerId, INode node) : base()
		{
			InitializeComponent();
			LocalizeComponent();
			// The direct cast throws InvalidCastException if the registered ICodeSnippetService is
			// not a SnippetRegistryService.
			snippetRegistry = (SnippetRegistryService)ServiceManager.GetService<ICodeSnippetService>();
			LayoutInfo = LayoutInfo.DisableAutoPlacement;
			// Columns are the group label, the identifier that FindSubstitutionRow matches on, and
			// the substitution object; the third column is named "SubstutionObj", and every lookup
			// must use that exact spelling.
			substitutionsTable = new DataTable();
			substitutionsTable.Columns.Add("SubstitutionType", typeof(string));
			substitutionsTable.Columns.Add("SubstitutionId", typeof(string));
			substitutionsTable.Columns.Add("SubstutionObj", typeof(SnippetSubstitution));
			gcSubstitutions.DataSource = substitutionsTable;
			substitutionTypeColumn.FieldName = "SubstitutionType";
			// Grouping on the type column puts predefined macros and user literals under separate
			// group rows.
			substitutionTypeColumn.GroupIndex = 0;
			substitutionColumn.FieldName = "SubstitutionId";
			barManager.Images = ServiceManager.Images.ImageList;
			miNew.ImageIndex = ServiceManager.Images.GetImageIndex(802);
			miNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(41);
			miRemove.ImageIndex = ServiceManager.Images.GetImageIndex(9);
			miSave.ImageIndex = ServiceManager.Images.GetImageIndex(2);
			miCancel.ImageIndex = ServiceManager.Images.GetImageIndex(10);
			miRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(53);
			miShare.ImageIndex = ServiceManager.Images.GetImageIndex(805);
			this.providerId = providerId;
			InitializeHierarchies(node, true);
			ShowSnippet(CurrentSnippet);
			if (CurrentHierarchy != null)
			{
				IIocContainer container = ServiceManager.GetContainer(CurrentHierarchy.ProviderId);
				splitContainer.SplitterPosition = (int)container.Resolve<IZalbeLiaFactory>().Options.GetValue("SnippetManagerSplitterDistance");
			}
			SubscribeEvents(true);
			UpdateButtons();
			// With large system fonts the designer size becomes the minimum size; ScaleControl
			// rescales it and OnHandleCreated applies it.
			if (WinUtils.SystemHasLargeFonts)
			{
				minimumFormSize = this.Size;
			}
		}
		
		private SnippetRegistryService snippetRegistry;
		/// <summary>
		/// Set by any editor text change or literal edit outside isUpdating; it enables Save and
		/// triggers the unsaved-changes prompt.
		/// </summary>
		bool isModified;
		/// <summary>
		/// True from New Snippet until save or discard; while set, no tree node holds the snippet,
		/// but the editors stay enabled.
		/// </summary>
		bool isNewSnippet;
		private DataTable substitutionsTable;
		private Size minimumFormSize;
		private Guid providerId;

		/// <summary>
		/// The setter also clears shortcutEditedManually, so each new snippet starts again with its
		/// title mirrored into the shortcut.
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
				shortcutEditedManually = false;
			}
		}

		/// <summary>
		/// Passing true registers the form through SEhk1ukXM6 and attaches node handlers to each
		/// clone; false calls HiOkS3ou7r and detaches them. Detaching walks the current list, so it
		/// only reaches the clones in the list at that moment.
		/// </summary>
		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				MessageBrokerHost.mBrkGkHdmV().SEhk1ukXM6(this);
				hierarchies.ForEach(AttachHierarchyEvents);
				return;
			}
			MessageBrokerHost.mBrkGkHdmV().HiOkS3ou7r(this);
			hierarchies.ForEach(DetachHierarchyEvents);
		}

		/// <summary>
		/// Replaces the list with objects returned by Clone, so the dialog edits those rather than
		/// the registry's own hierarchies.
		/// </summary>
		private void LoadHierarchies()
		{
			hierarchies.Clear();
			foreach (IHierarchy item in snippetRegistry.Hierarchies)
			{
				hierarchies.Add(CloneHierarchy(item));
			}
		}

		/// <summary>
		/// With several hierarchies the choice goes through the combo box, and setting EditValue is
		/// what raises OnProviderChanged, which puts the hierarchy into the tree. With one, it is
		/// added directly. With none, it returns before RevealNode, because CurrentHierarchy would
		/// be null. The Edit == null check creates the combo and attaches its handler only once.
		/// </summary>
		private void InitializeHierarchies(INode node, bool reload)
		{
			if (reload)
			{
				LoadHierarchies();
			}
			hierarchyControl.ClearHierarchies();
			if (hierarchies.Count > 1)
			{
				if (edChooseLanguage.Edit == null)
				{
					CreateProviderSelector();
					edChooseLanguage.EditValueChanged += OnProviderChanged;
				}
				SnippetHierarchy current = hierarchies.Find(IsCurrentProvider);
				// Falls back to the first hierarchy when none has the provider id passed to the
				// constructor.
				edChooseLanguage.EditValue = current ?? hierarchies[0];
			}
			else if (hierarchies.Count > 0)
			{
				hierarchyControl.AddHierarchy(hierarchies[0]);
			}
			else
			{
				return;
			}
			RevealNode(node);
		}
		
		/// <summary>
		/// Looks the node up in the current hierarchy, then expands its path and selects it; when
		/// the lookup finds nothing, the selection is left as it is.
		/// </summary>
		private void RevealNode(INode node)
		{
			SnippetHierarchy hierarchy = CurrentHierarchy;
			node = hierarchy.FindNode(node);
			if (node != null)
			{
				hierarchy.ExpandPath(hierarchy.GetNodePath(node), true, true, true);
				hierarchyControl.SelectNode(node, true);
			}
		}
		
		/// <summary>
		/// The items are the hierarchy objects themselves, so EditValue is a SnippetHierarchy;
		/// DisableTextEditor allows only picking from the list.
		/// </summary>
		private void CreateProviderSelector()
		{
			var comboBox = new RepositoryItemComboBox();
			comboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			comboBox.Items.AddRange(hierarchies);
			barManager.Items.Add(edChooseLanguage);
			barManager.RepositoryItems.Add(comboBox);
			mainBar.LinksPersistInfo.Add(new LinkPersistInfo(edChooseLanguage));
			edChooseLanguage.Edit = comboBox;
		}

		/// <summary>
		/// The casts require the registry's hierarchies to implement ICloneable and to return a
		/// SnippetHierarchy from Clone; otherwise they throw.
		/// </summary>
		private SnippetHierarchy CloneHierarchy(IHierarchy source)
		{
			var clone = (SnippetHierarchy)((ICloneable)source).Clone();

			clone.SetProperty("AllowProperties", false);

			return clone;
		}

		protected override string HelpKeyword
		{
			get
			{
				return CommonHelpKeywords.SnippetManager;
			}
		}

		private INode SelectedNode
		{
			get
			{
				return hierarchyControl.GetSelectedNode();
			}
		}

		/// <summary>
		/// Resolves to the combo's value when there are several hierarchies (null if that value is
		/// not a SnippetHierarchy), to the only one when there is one, and to null when there are
		/// none.
		/// </summary>
		private SnippetHierarchy CurrentHierarchy
		{
			get
			{
				if (hierarchies.Count > 1)
				{
					return edChooseLanguage.EditValue as SnippetHierarchy;
				}
				else if (hierarchies.Count > 0)
				{
					return hierarchies[0];
				}
				return null;
			}
		}

		/// <summary>
		/// The folder that GetContainerNode returns for the current selection; new snippets get
		/// their names checked against this folder's files.
		/// </summary>
		private SnippetFolderNode CurrentFolder
		{
			get
			{
				return SnippetExtensions.GetContainerNode(CurrentHierarchy, SelectedNode);
			}
		}

		private CodeSnippet CurrentSnippet
		{
			get
			{
				var snippetNode = SelectedNode as SnippetNode;
				if (snippetNode == null)
				{
					return null;
				}
				return snippetNode.Snippet;
			}
		}

		/// <summary>
		/// Empty when the selection is not a file-system object; the location box shows this value,
		/// and the Change Location dialog starts from it.
		/// </summary>
		private string SelectedPath
		{
			get
			{
				var fileSystemObject = SelectedNode as IFileSystemObject;
				if (fileSystemObject == null)
				{
					return string.Empty;
				}
				return fileSystemObject.Path;
			}
		}

		/// <summary>
		/// KeyPreview is on, so the form sees Escape first; Close then goes through OnClosing and
		/// its unsaved-changes prompt.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && Control.ModifierKeys == Keys.None)
			{
				Close();
			}
		}

		/// <summary>
		/// Closing is cancelled when the user picks Cancel or when a requested save fails.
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
		/// Handlers are detached first, then every clone is handed back with UpdateHierarchy(item,
		/// false).
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			SubscribeEvents(false);
			foreach (SnippetHierarchy item in hierarchies)
			{
				snippetRegistry.UpdateHierarchy(item, false);
			}
			base.OnClosed(e);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (WinUtils.SystemHasLargeFonts)
			{
				MinimumSize = minimumFormSize;
			}
		}

		/// <summary>
		/// Keeps the stored minimum proportional to the scale; for example, 800x600 with a factor
		/// of 1.25 becomes 1000x750, and fractions are truncated, so 511 times 1.5 gives 766.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			minimumFormSize = new Size((int)(minimumFormSize.Width * factor.Width),
				(int)(minimumFormSize.Height * factor.Height));
			base.ScaleControl(factor, specified);
		}

		/// <summary>
		/// Inserts "$id$" at the caret through the clipboard, so an id of "end" pastes "$end$".
		/// Every clipboard format is copied first and restored in finally, so the user's clipboard
		/// survives even if Paste throws. The paste raises TextChanged, which marks the snippet
		/// modified.
		/// </summary>
		private void InsertSubstitution(DataRow row)
		{
			if (row != null)
			{
				IDataObject clipboardData = Clipboard.GetDataObject();
				string[] formats = clipboardData.GetFormats();
				DataObject savedData = new DataObject();
				foreach (string format in formats)
				{
					savedData.SetData(format, clipboardData.GetData(format));
				}
				try
				{
					Clipboard.SetText(string.Format("${0}$", row["SubstitutionId"]));
					edCode.Paste();
				}
				finally
				{
					Clipboard.SetDataObject(savedData);
				}
			}
		}

		/// <summary>
		/// Re-entrancy guard: while it is true, ShowSnippet returns at once, text-change handlers
		/// mark nothing, and OnBeforeChangeSelection skips its prompt.
		/// </summary>
		bool isUpdating;

		/// <summary>
		/// Editors are enabled for a real snippet or for a new one being composed; a null snippet
		/// clears the fields. Because isUpdating is set, these assignments do not mark the snippet
		/// modified.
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
				edDescription.Enabled = edShortcut.Enabled = edName.Enabled = edCode.Enabled =
					gcSubstitutions.Enabled = btAddLiteral.Enabled =
					btRemoveLiteral.Enabled = btEditLiteral.Enabled = snippet != null || IsNewSnippet;
				if (snippet == null)
				{
					edName.Text = string.Empty;
					edShortcut.Text = string.Empty;
					edDescription.Text = string.Empty;
					edCode.Text = string.Empty;
					if (IsNewSnippet)
					{
						edCode.Focus();
					}
				}
				else
				{
					edName.Text = snippet.Title;
					edShortcut.Text = snippet.Shortcut;
					edDescription.Text = snippet.Description;
					edCode.Text = snippet.Code;
				}
				edLocation.Text = SelectedPath;
				FillSubstitutions(snippet);
			}
			finally
			{
				isUpdating = false;
			}
		}

		/// <summary>
		/// Lists the current provider's predefined macros first, then only those substitutions of
		/// the snippet that are SnippetLiteral; other kinds are not listed. The table is cleared
		/// even when there is no hierarchy, which leaves it empty.
		/// </summary>
		private void FillSubstitutions(CodeSnippet snippet)
		{
			substitutionsTable.Clear();
			if (CurrentHierarchy != null)
			{
				foreach (SnippetSubstitution item in ServiceManager.GetContainer(CurrentHierarchy.ProviderId).Resolve<SnippetGenerator>().PredefinedMacroses)
				{
					substitutionsTable.Rows.Add(ZalbeLiaSR.SubstitutionTypePredefined, item.Id, item);
				}

				if (snippet != null)
				{
					foreach (SnippetSubstitution item in snippet.Substitutions)
					{
						if (item is SnippetLiteral)
						{
							substitutionsTable.Rows.Add(ZalbeLiaSR.SubstitutionTypeUser, item.Id, item);
						}
					}
				}
				gvSubstitutions.RefreshData();
				gvSubstitutions.ExpandAllGroups();
			}
		}
		
		/// <summary>
		/// Delete requires a node that has a parent and no new snippet in progress. New, New Folder
		/// and Reload require the root folder to exist on disk. The provider combo is locked while
		/// a new snippet is being composed.
		/// </summary>
		private void UpdateButtons()
		{
			miSave.Enabled = isModified;
			miCancel.Enabled = isModified || IsNewSnippet;
			INode node = hierarchyControl.GetSelectedNode();
			miRemove.Enabled = !IsNewSnippet && node != null && node.ParentNode != null;
            miShare.Enabled = CurrentSnippet != null || IsNewSnippet;

			SnippetHierarchy hierarchy = CurrentHierarchy;
			miNewFolder.Enabled = miRefresh.Enabled = miNew.Enabled = hierarchy != null && hierarchy.GetRootFolder().Exists;

			edChooseLanguage.Enabled = !IsNewSnippet;
		}

		/// <summary>
		/// For a new snippet, it returns a name that is unique in the current folder, based on the
		/// title text. For an existing one, it returns the snippet's title, or a generated unique
		/// name when the title is empty.
		/// </summary>
		private string GetSnippetTitle(CodeSnippet snippet, bool isNew)
		{
			string title;
			if (isNew)
			{
				title = GetUniqueSnippetName(CurrentFolder.Path, edName.Text);
			}
			else
			{
				title = snippet != null ? snippet.Title : string.Empty;
				if (string.IsNullOrEmpty(title))
				{
					title = GetUniqueSnippetName(CurrentFolder.Path, title);
				}
			};
			return title;
		}

		/// <summary>
		/// Names the snippet by its shortcut, or by its title when the shortcut is empty, and
		/// returns the index of the chosen button in the Yes, No, Cancel array.
		/// </summary>
		private int AskSaveChanges()
		{
			string name = edShortcut.Text;
			if (string.IsNullOrEmpty(name))
			{
				name = GetSnippetTitle(CurrentSnippet, IsNewSnippet);
			}
			return ServiceManager.Messages.ShowCustomMessage(this,
				string.Format(ZalbeLiaSR.SnippetWasModifiedWarning, name),
				null,
				new string[]{GlossaryRes.YesButton,
							GlossaryRes.NoButton,
							GlossaryRes.CancelButton},
				0, 2, MessageBoxIcon.Question);
		}

		/// <summary>
		/// Returns true when the caller must abort: Cancel (index 2), or Yes (index 0) followed by
		/// a failed save. Any other answer discards the edits. Nothing is asked when isModified is
		/// false.
		/// </summary>
		private bool CheckUnsavedChanges()
		{
			bool cancel = false;
			if (isModified)
			{
				int answer = AskSaveChanges();
				if (answer == 2)
				{
					cancel = true;
				}
				else if (answer == 0)
				{
					cancel = !SaveSnippet();
				}
				else
				{
					DiscardChanges();
				}
			}
			return cancel;
		}

		/// <summary>
		/// Reloads the editors from the selected node, which drops whatever had been typed.
		/// </summary>
		private void DiscardChanges()
		{
			IsNewSnippet = false;
			isModified = false;
			UpdateButtons();
			ShowSnippet(CurrentSnippet);
		}

		/// <summary>
		/// With no base name, it uses the shortcut text, or else "Snippet". It appends a counter
		/// until no .snippet file in the folder has that name, rescanning from the start each time:
		/// with Snippet.snippet and Snippet1.snippet present, "Snippet" becomes "Snippet1" and then
		/// "Snippet2". The comparison is case-sensitive, and Directory.GetFiles throws if the
		/// folder does not exist.
		/// </summary>
		private string GetUniqueSnippetName(string folderPath, string baseName)
		{
			if (string.IsNullOrEmpty(baseName))
			{
				baseName = string.IsNullOrEmpty(edShortcut.Text) ? "Snippet" : edShortcut.Text;
			}
			string extension = ".snippet";
			string[] files = Directory.GetFiles(folderPath, string.Format("*{0}", extension));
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
						name = baseName + (counter = counter + 1);
						found = true;
						break;
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Builds a new list without the given node, compared by reference; the input list is not
		/// changed.
		/// </summary>
		private List<SnippetNode> ExcludeNode(List<SnippetNode> list, SnippetNode excluded)
		{
			List<SnippetNode> result = new List<SnippetNode>();
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != excluded)
				{
					result.Add(list[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// The type is always Expansion, and only rows in the user group become literals, taken
		/// from the table as they are.
		/// </summary>
		private CodeSnippet CreateSnippetFromEditor()
		{
			CodeSnippet snippet = new CodeSnippet(string.Empty, string.Empty, "Devart", edDescription.Text)
				{
					Code = edCode.Text,
					Shortcut = edShortcut.Text,
					Title = edName.Text,
					Type = FragmentType.Expansion
				};

			foreach (DataRow item in substitutionsTable.Rows)
			{
				if (item["SubstitutionType"].ToString().Equals(ZalbeLiaSR.SubstitutionTypeUser, StringComparison.Ordinal))
				{
					SnippetLiteral literal = (SnippetLiteral)item["SubstutionObj"];
					snippet.AddLiteral(literal);
				}
			}
			return snippet;
		}

		/// <summary>
		/// An empty shortcut passes. Otherwise the provider's name converter validates it, and the
		/// shortcut is valid only if the converter returns it unchanged, ignoring case.
		/// </summary>
		private bool IsValidShortcut(string shortcut)
		{
			if (string.IsNullOrEmpty(shortcut))
			{
				return true;
			}
			IIocContainer container = ServiceManager.GetContainer(CurrentHierarchy.ProviderId);
			ISchemaObjectNameConverter converter = container.Resolve<ISchemaObjectNameConverter>();
			container.ResolveLanguage();
			return string.Equals(converter.Validate(shortcut, ValidateOptions.ConvertInvalidIdentifier | ValidateOptions.UnquotedIdentifier | ValidateOptions.AlwaysQuote), shortcut, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Steps, in order: trim and validate the shortcut, confirm conflicts, ensure the folder
		/// exists, build the snippet, reject empty code, delete replaced nodes, choose title and
		/// path, write the file, then add and select the new node. Returns false, without clearing
		/// isModified, at the first step that fails.
		/// </summary>
		private bool SaveSnippet()
		{
			// Writing the trimmed text back happens outside isUpdating, so it raises the
			// shortcut's TextChanged handlers like a user edit.
			edShortcut.Text = edShortcut.Text.Trim();
			if (!IsValidShortcut(edShortcut.Text))
			{
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetShortcutError);
				return false;
			}

			INode node = hierarchyControl.GetSelectedNode();
			SnippetNode snippetNode = node as SnippetNode;
			List<SnippetNode> conflictingNodes = null;
			if (!ConfirmShortcutConflicts(snippetNode, out conflictingNodes))
			{
				return false;
			}
			SnippetFolderNode folder = SnippetExtensions.GetContainerNode(CurrentHierarchy, node);
			if (!EnsureDirectoryExists(folder.Path))
			{
				ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetDirectoryError);
				return false;
			}
			try
			{
				isUpdating = true;
				// A selection that is not a snippet node, such as a folder, also counts as new, so
				// the snippet gets a new file in that folder.
				bool isNew = IsNewSnippet || snippetNode == null;
				CodeSnippet snippet = CreateSnippetFromEditor();
				if (string.IsNullOrEmpty(snippet.Code))
				{
					ServiceManager.Messages.ShowError(this, ZalbeLiaSR.CannotCreateSnippetCodeError);
					return false;
				}

				DeleteReplacedNodes(snippetNode, conflictingNodes, isNew);

				snippet.Title = GetSnippetTitle(snippet, isNew);
				// Existing snippets keep their file path, so a changed title does not rename the
				// file.
				string filePath = GetSnippetFilePath(snippetNode, folder, isNew, snippet.Title);

				if (!WriteSnippetFile(snippet, filePath))
				{
					return false;
				}

				isModified = false;
				IsNewSnippet = false;
				// isUpdating is still true, so selecting the new node skips the unsaved-changes
				// prompt and the reload in ShowSnippet until the explicit call after finally.
				AddSnippetNode(folder, filePath);
			}
			finally
			{
				isUpdating = false;
			}
			ShowSnippet(CurrentSnippet);
			UpdateButtons();
			return true;
		}

		/// <summary>
		/// The language text comes from the current hierarchy's ToString. The file is written as
		/// UTF-8 without a BOM, and any exception is shown to the user and turned into a false
		/// result.
		/// </summary>
		private bool WriteSnippetFile(CodeSnippet snippet, string filePath)
		{
			string content = SerializeSnippet(snippet, CurrentHierarchy.ToString());
			try
			{
				File.WriteAllText(filePath, content, Utf8NoBom);
			}
			catch (Exception e)
			{
				ServiceManager.Messages.ShowCustomMessage(ServiceManager.MainWindow, e.Message, ServiceManager.Messages.DefaultCaption, new string[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// snippetNode must be non-null when isNew is false; SaveSnippet guarantees this, because
		/// isNew is true whenever the node is null.
		/// </summary>
		private void DeleteReplacedNodes(SnippetNode snippetNode, List<SnippetNode> nodeList, bool isNew)
		{
			if (!isNew)
			{
				snippetNode.ParentHierarchy.DeleteNode(snippetNode);
			}
			if (nodeList != null)
			{
				foreach (SnippetNode node in nodeList)
				{
					node.ParentHierarchy.DeleteNode(node);
				}
			}
		}

		/// <summary>
		/// Looks for other nodes in the current hierarchy that have the same shortcut, leaving out
		/// the edited node unless a new snippet is being composed. If any are found, answering No
		/// (index 1) aborts and focuses the shortcut box; Yes keeps the list for deletion. An empty
		/// shortcut skips the check and leaves the list null.
		/// </summary>
		private bool ConfirmShortcutConflicts(SnippetNode snippetNode, out List<SnippetNode> conflictingNodes)
		{
			conflictingNodes = null;
			if (!string.IsNullOrEmpty(edShortcut.Text))
			{
				conflictingNodes = SnippetExtensions.GetSnippetNodesByShortcut(CurrentHierarchy, edShortcut.Text);
				if (!IsNewSnippet)
				{
					conflictingNodes = ExcludeNode(conflictingNodes, snippetNode);
				}

				if (conflictingNodes.Count > 0 &&
					ServiceManager.Messages.ShowCustomMessage(this,
					string.Format(ZalbeLiaSR.SnippetExists, edShortcut.Text),
					null,
					new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton },
					1, 1, MessageBoxIcon.Exclamation) == 1)
				{
					edShortcut.Select();
					return false;
				}
			}
			return true;
		}

		private string GetSnippetFilePath(SnippetNode snippetNode, SnippetFolderNode folder, bool isNew, string title)
		{
			string filePath;
			if (isNew)
			{
				filePath = Path.Combine(folder.Path, title + ".snippet");
			}
			else
			{
				filePath = snippetNode.Path;
			}
			return filePath;
		}

		/// <summary>
		/// The new node is added to the folder and selected. The language selector stays shown.
		/// </summary>
		private void AddSnippetNode(SnippetFolderNode folder, string filePath)
		{
			SnippetNode node = new SnippetNode(filePath);
			folder.msPbpHLcen(node);
			hierarchyControl.SelectNode(node, true);
			edChooseLanguage.Visibility = BarItemVisibility.Always;
		}

		/// <summary>
		/// Rebuilds the path one segment at a time from its first part, creating each missing
		/// folder and stopping at the first failure; for example, "C:\A\B" checks "C:\", then
		/// "C:\A", then "C:\A\B". An existing path returns true without the loop, and a null or
		/// empty path returns false.
		/// </summary>
		private bool EnsureDirectoryExists(string path)
		{
			string separator = new string(Path.DirectorySeparatorChar, 1);
			if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
			{
				string[] parts = path.Split(Path.DirectorySeparatorChar);
                path = parts[0] + separator;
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
		/// The same encoding is used for the XmlWriter and for File.WriteAllText, so the declared
		/// and actual encodings agree.
		/// </summary>
		private static readonly Encoding Utf8NoBom = new UTF8Encoding(false);
		/// <summary>
		/// Writes a CodeSnippets/CodeSnippet element with Format 1.0.0, a Header and a Snippet
		/// element. The Expansion and Selection flags each add a SnippetType element, so both can
		/// appear. ToolTip and Default are written only when they are not blank after trimming, and
		/// Trim requires both to be non-null. The code goes into CDATA, where XmlWriter rejects
		/// text that contains "]]&gt;".
		/// </summary>
		private static string SerializeSnippet(CodeSnippet snippet, string language)
		{
			XmlWriterSettings settings;
			using (MemoryStream stream = new MemoryStream())
			{
				settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.OmitXmlDeclaration = false;
				settings.Encoding = Utf8NoBom;
				// The writer is disposed before stream.ToArray, which flushes all output into the
				// stream.
				using (XmlWriter writer = XmlWriter.Create(stream, settings))
				{
					writer.WriteStartElement("CodeSnippets");
					writer.WriteStartElement("CodeSnippet");
					writer.WriteAttributeString("Format", "1.0.0");

					writer.WriteStartElement("Header");
					writer.WriteElementString("Title", snippet.Title);
					writer.WriteElementString("Shortcut", snippet.Shortcut);
					writer.WriteElementString("Description", snippet.Description);
					writer.WriteElementString("Author", "Devart");
					writer.WriteStartElement("SnippetTypes");
					if ((snippet.Type & FragmentType.Expansion) != 0)
					{
						writer.WriteElementString("SnippetType", "Expansion");
					}
					if ((snippet.Type & FragmentType.Selection) != 0)
					{
						writer.WriteElementString("SnippetType", "SurroundsWith");
					}
					writer.WriteEndElement();
					writer.WriteEndElement();

					writer.WriteStartElement("Snippet");
					writer.WriteStartElement("Declarations");
					foreach (SnippetSubstitution item in snippet.Substitutions)
					{
						SnippetLiteral literal = item as SnippetLiteral;
						if (literal == null)
						{
							continue;
						}
						writer.WriteStartElement("Literal");
						writer.WriteElementString("ID", literal.Id);
						if (!string.IsNullOrEmpty(literal.Tooltip.Trim()))
						{
							writer.WriteElementString("ToolTip", literal.Tooltip);
						}
						if (!string.IsNullOrEmpty(literal.DefaultValue.Trim()))
						{
							writer.WriteElementString("Default", literal.DefaultValue);
						}
						writer.WriteEndElement();
					}

					writer.WriteEndElement();
					writer.WriteStartElement("Code");
					writer.WriteAttributeString("Language", language);
					if (!string.IsNullOrEmpty(language))
					{
						writer.WriteAttributeString("Kind", language);
					}
					writer.WriteCData(snippet.Code);
					writer.WriteEndElement();

					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				return Utf8NoBom.GetString((stream.ToArray()));
			}
		}
		
		/// <summary>
		/// Replaces the tree's content with the chosen hierarchy and refreshes the editors and
		/// buttons for it.
		/// </summary>
		private void OnProviderChanged(object sender, EventArgs e)
		{
			hierarchyControl.ClearHierarchies();
			hierarchyControl.AddHierarchy((IHierarchy)edChooseLanguage.EditValue);
			ShowSnippet(CurrentSnippet);
			UpdateButtons();
		}
		
		/// <summary>
		/// Shared by the title, shortcut, description and code editors.
		/// </summary>
		private void OnEditorTextChanged(object sender, EventArgs e)
		{
			if (!isUpdating)
			{
				isModified = true;
				UpdateButtons();
			}
		}
		bool shortcutEditedManually;
		/// <summary>
		/// Copies the title into the shortcut only while composing a new snippet whose shortcut the
		/// user has not typed. The copy runs under isUpdating, so it does not set
		/// shortcutEditedManually.
		/// </summary>
		private void OnTitleTextChanged(object sender, EventArgs e)
		{
			if (!isUpdating && !shortcutEditedManually && IsNewSnippet)
			{
				try
				{
					isUpdating = true;
					edShortcut.Text = edName.Text;
				}
				finally
				{
					isUpdating = false;
				}
			}
		}
		
		/// <summary>
		/// Any shortcut change the form did not make itself stops the mirroring from the title.
		/// </summary>
		private void OnShortcutTextChanged(object sender, EventArgs e)
		{
			if (!isUpdating)
			{
				shortcutEditedManually = true;
			}
		}

		/// <summary>
		/// Deleting any node in a hierarchy discards pending edits without asking.
		/// </summary>
		private void OnNodeDeleting(object sender, EventArgs<INode> e)
		{
			DiscardChanges();
		}

		/// <summary>
		/// Keeps the title editor in step when the shown snippet's node changes; the write runs
		/// under isUpdating, so it does not mark the snippet modified.
		/// </summary>
		private void OnNodeChanged(object sender, NodeEventArgs e)
		{
			CodeSnippet snippet = e.Node.NodeObject as CodeSnippet;
			if (snippet != null && snippet == CurrentSnippet && snippet.Title != edName.Text && !isUpdating)
			{
				try
				{
					isUpdating = true;
					edName.Text = snippet.Title;
				}
				finally
				{
					isUpdating = false;
				}
			}
		}
		
		private void OnSaveClick(object sender, ItemClickEventArgs e)
		{
			SaveSnippet();
		}

		/// <summary>
		/// After the unsaved-changes check, it enters compose mode with cleared editors and lists
		/// only the predefined macros.
		/// </summary>
		private void OnNewSnippetClick(object sender, ItemClickEventArgs e)
		{
			if (CheckUnsavedChanges())
			{
				return;
			}
			IsNewSnippet = true;
			ShowSnippet(null);
			FillSubstitutions(null);
			UpdateButtons();
		}

		private void OnNewFolderClick(object sender, ItemClickEventArgs e)
		{
			SnippetExtensions.GetContainerNode(CurrentHierarchy, hierarchyControl.GetSelectedNode()).AddNewFolder();
		}

		private void OnCancelClick(object sender, ItemClickEventArgs e)
		{
			DiscardChanges();
		}

		/// <summary>
		/// Stops if the user cancels, or if the root folder cannot be created; otherwise it leaves
		/// compose mode and starts a refresh of the current hierarchy.
		/// </summary>
		private void OnReloadClick(object sender, ItemClickEventArgs e)
		{
			if (CheckUnsavedChanges())
			{
				return;
			}
			SnippetFolderNode rootFolder = SnippetExtensions.GetContainerNode(CurrentHierarchy, null);
			if (!EnsureDirectoryExists(rootFolder.Path))
			{
				return;
			}
			IsNewSnippet = false;
			SnippetHierarchy hierarchy = CurrentHierarchy;
			if (hierarchy != null)
			{
				hierarchy.StartRefresh(null);
			}
			UpdateButtons();
			ShowSnippet(CurrentSnippet);
		}

		/// <summary>
		/// Forwards to the shell's Standard Delete command inside Begin/EndUpdateCommand, and
		/// reloads the editors only when the selected snippet changed.
		/// </summary>
		private void OnDeleteClick(object sender, ItemClickEventArgs e)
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
			UpdateButtons();
			if (snippet != CurrentSnippet)
			{
				ShowSnippet(CurrentSnippet);
			}
		}

		/// <summary>
		/// Returns the first row whose id matches exactly, across predefined and user rows alike,
		/// so a literal cannot take a macro's id.
		/// </summary>
		private DataRow FindSubstitutionRow(string id)
		{
			foreach (DataRow item in substitutionsTable.Rows)
			{
				if ((string)item["SubstitutionId"] == id)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// The editor accepts only an id that IsLiteralNameAvailable reports as free; the new
		/// literal is appended as a user row.
		/// </summary>
		private void OnAddLiteralClick(object sender, EventArgs e)
		{
			using (LiteralEditorForm editor = new LiteralEditorForm(IsLiteralNameAvailable))
			if (editor.ShowDialog(this) == DialogResult.OK)
			{
				var literal = new SnippetLiteral(editor.LiteralId, editor.LiteralTooltip, editor.LiteralValue);
				substitutionsTable.Rows.Add(ZalbeLiaSR.SubstitutionTypeUser, literal.Id, literal);
				isModified = true;
				UpdateButtons();
			}
		}

		/// <summary>
		/// The validator accepts the literal's current id or any free one, and the row gets a new
		/// SnippetLiteral object instead of an edited one.
		/// </summary>
		private void OnEditLiteralClick(object sender, EventArgs e)
		{
			DataRow row = gvSubstitutions.GetFocusedDataRow();
			if (row == null)
			{
				return;
			}
			string originalName = (string)row["SubstitutionId"];
			using (LiteralEditorForm editor = new LiteralEditorForm((SnippetLiteral)row["SubstutionObj"], name => name == originalName || FindSubstitutionRow(name) == null))
			if (editor.ShowDialog(this) == DialogResult.OK)
			{
				row["SubstitutionId"] = editor.LiteralId;
				row["SubstutionObj"] = new SnippetLiteral(editor.LiteralId, editor.LiteralTooltip, editor.LiteralValue);
				gvSubstitutions.RefreshData();
				isModified = true;
				UpdateButtons();
			}
		}

		/// <summary>
		/// If the Remove button had focus and is now disabled, focus moves to the grid so the
		/// keyboard focus is not lost.
		/// </summary>
		private void OnRemoveLiteralClick(object sender, EventArgs e)
		{
			DataRow row = gvSubstitutions.GetFocusedDataRow();
			if (row != null)
			{
				var wasFocused = btRemoveLiteral.Focused;
				substitutionsTable.Rows.Remove(row);
				gvSubstitutions.RefreshData();
				isModified = true;
				if (wasFocused && !btRemoveLiteral.Enabled)
				{
					gvSubstitutions.Focus();
				}
				UpdateButtons();
			}
		}

		/// <summary>
		/// Saves the splitter position to the option group; the constructor reads it back from the
		/// provider's options under "SnippetManagerSplitterDistance".
		/// </summary>
		private void OnSplitterMoved(object sender, EventArgs e)
		{
			ZalbeLiaOptionGroup.SnippetManagerSplitterDistance = splitContainer.SplitterPosition;
		}

		private void OnHierarchySelectionChanged(object sender, EventArgs e)
		{
			ShowSnippet(CurrentSnippet);
			UpdateButtons();
		}

		/// <summary>
		/// Runs before the tree selection moves: it cancels when the user cancels or a save fails,
		/// and otherwise ends compose mode. It is skipped under isUpdating, so the selection made
		/// by SaveSnippet is not intercepted.
		/// </summary>
		private void OnBeforeChangeSelection(object sender, CancelEventArgs e)
		{
			if (!isUpdating)
			{
				if (CheckUnsavedChanges())
				{
					e.Cancel = true;
					return;
				}
				IsNewSnippet = false;
			}
		}

		/// <summary>
		/// Edit and Remove are enabled only for user-literal rows; group rows have negative handles
		/// and are excluded.
		/// </summary>
		private void OnSubstitutionFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			DataRow row = gvSubstitutions.GetDataRow(e.FocusedRowHandle);
			btRemoveLiteral.Enabled = btEditLiteral.Enabled = row != null && (string)row["SubstitutionType"] == ZalbeLiaSR.SubstitutionTypeUser && e.FocusedRowHandle >= 0;
		}

		/// <summary>
		/// An even click count, such as a double click, inserts the clicked row's id.
		/// </summary>
		private void OnSubstitutionRowClick(object sender, RowClickEventArgs e)
		{
			if (e.Clicks % 2 == 0 && e.RowHandle >= 0)
			{
				InsertSubstitution(gvSubstitutions.GetDataRow(e.RowHandle));
			}
		}

		private void OnSubstitutionKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return && Control.ModifierKeys == Keys.None)
			{
				InsertSubstitution(gvSubstitutions.GetFocusedDataRow());
			}
		}

		/// <summary>
		/// Shows a tooltip with the substitution's text only over cells of the id column.
		/// </summary>
		private void OnToolTipGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			GridHitInfo hitInfo = gvSubstitutions.CalcHitInfo(e.ControlMousePosition);
			if (hitInfo.InRowCell && hitInfo.Column != null && hitInfo.Column.FieldName == "SubstitutionId")
			{
				DataRow row = gvSubstitutions.GetDataRow(hitInfo.RowHandle);
				e.Info = new ToolTipControlInfo(gcSubstitutions, ((SnippetSubstitution)row["SubstutionObj"]).Tooltip, string.Empty, false, ToolTipIconType.WindLogo);
			}
		}
		
		/// <summary>
		/// The form reports itself as an available command target only while it is visible.
		/// </summary>
		public bool IsAvaliable
		{
			get
			{
				return Visible;
			}
		}

		public string ShortcutContext
		{
			get
			{
				return hierarchyControl.ShortcutContext;
			}
		}

		/// <summary>
		/// Hides the preview and insert commands. NewFolder is offered only when the selection is a
		/// folder that exists, and Refresh stays visible but is enabled only when the root folder
		/// exists. Other commands are left unchanged.
		/// </summary>
		public void UpdateCommand(ICommand command, ref CommandStatus status, object parameter)
		{
			switch (command.Name)
			{
				case "NewFolder":
					SnippetFolderNode folder = hierarchyControl.GetSelectedNode() as SnippetFolderNode;
					command.Visible = command.Enabled = folder != null && folder.CheckFolderExists();
					break;
				case "TogglePreview":
					command.Visible = command.Enabled = false;
					break;
				case "InsertIntoDocument":
					command.Visible = command.Enabled = false;
					break;
				case "Refresh":
					SnippetHierarchy hierarchy = CurrentHierarchy;
					command.Enabled = hierarchy != null && hierarchy.GetRootFolder().Exists;
					command.Visible = true;
					break;
			}
		}

		/// <summary>
		/// The NewFolder cast depends on UpdateCommand having enabled the command only for folder
		/// selections.
		/// </summary>
		public void InvokeCommand(ICommand command, ref CommandStatus status, object parameter)
		{
			switch (command.Name)
			{
				case "NewFolder":
					((SnippetFolderNode)hierarchyControl.GetSelectedNode()).AddNewFolder();
					break;
				case "Refresh":
					CurrentHierarchy.StartRefresh(null);
					break;
			}
		}

		public CommandStatus InvokeCommand(ICommand command, object parameter)
		{
			return hierarchyControl.InvokeCommand(command, parameter);
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
		{
			hierarchyControl.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
		}

		/// <summary>
		/// Forwards to the tree only when it has focus or a parameter is given; otherwise it
		/// disables the command and reports it as Supported.
		/// </summary>
		public CommandStatus UpdateCommand(ICommand command, object parameter)
		{
			CommandStatus commandStatus;
			if (hierarchyControl.Focused || parameter != null)
			{
				hierarchyControl.BeginUpdateCommand();
				try
				{
					commandStatus = hierarchyControl.UpdateCommand(command, parameter);
				}
				finally
				{
					hierarchyControl.EndUpdateCommand();
				}
			}
			else
			{
				command.Enabled = false;
				return CommandStatus.Supported;
			}
			return commandStatus;
		}
		private void OnCloseClick(object sender, EventArgs e)
		{
			Close();
		}
		
		private void OnHelpButtonClicked(object sender, CancelEventArgs e)
		{
			ShowHelp();
		}

		/// <summary>
		/// Serializes the selected snippet, or the editor content when no snippet is selected, into
		/// a uniquely named temporary file. It passes that file to SendMail.Send and deletes the
		/// file afterwards.
		/// </summary>
		private void OnShareClick(object sender, ItemClickEventArgs e)
		{
			string text = FileUtils.GetUniqueFileName(Path.Combine(FileUtils.TemporaryFolder, "ToDevart"), ".snippet");
			EnsureDirectoryExists(FileUtils.TemporaryFolder);
			string text2 = SerializeSnippet((CurrentSnippet != null) ? CurrentSnippet : CreateSnippetFromEditor(), CurrentHierarchy.ToString());
			File.WriteAllText(text, text2);
			string argName_product = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ProductName) + " snippet suggestion";
			SendMail.Send("support@fenravia.example", "Devart", string.Empty, argName_product, string.Empty, text, IntPtr.Zero);
			File.Delete(text);
		}

        /// <summary>
        /// Starts browsing at the selected folder, or at a file's directory when the path has an
        /// extension. On OK, it sets the root on both the current clone and the registry, then
        /// rebuilds the tree without reloading the clones.
        /// </summary>
        private void OnChangeLocationClick(object sender, EventArgs e)
        {
            var args = string.Empty;
            if (Path.HasExtension(SelectedPath))
            {
                args = Path.GetDirectoryName(SelectedPath);
            }
            else
            {
                args = SelectedPath;
            }
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.SelectedPath = args;
            if (DialogResult.OK == dialog.ShowDialog())
            {
                CurrentHierarchy.SetRootPath(dialog.SelectedPath);
                snippetRegistry.SetRootPath(CurrentHierarchy.ProviderId, dialog.SelectedPath);
                InitializeHierarchies(null, false);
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

		private IContainer components;
		private BarManager barManager;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private Bar mainBar;
		private BarButtonItem miNew;
		private BarButtonItem miNewFolder;
		private BarButtonItem miRemove;
		private BarButtonItem miRefresh;
		private DevExpress.XtraGrid.GridControl gcSubstitutions;
		private GridView gvSubstitutions;
		private GridColumn substitutionTypeColumn;
		private GridColumn substitutionColumn;
		private BarButtonItem miSave;
		private BarButtonItem miCancel;
		private BarAndDockingController barAndDockingController;
		private Panel pnMainContent;
		private Panel pnSplitterContent;
		private DevExpress.XtraEditors.SplitContainerControl splitContainer;
		private TableLayoutPanel tlpLocation;
		private TableLayoutPanel tlpBottom;
		private TableLayoutPanel tlpSnippetInfoContainer;
		private TableLayoutPanel tlpTitleContainer;
		private TableLayoutPanel tlpInnerTitleContainer;
		private TableLayoutPanel tlpInnerTitleContainer2;
		private TableLayoutPanel tlpBodyContainer;
		private TableLayoutPanel tlpButtonsContainer;
		private HierarchyControl hierarchyControl;
		private DevExpress.XtraEditors.LabelControl lbDescription;
		private DevExpress.XtraEditors.LabelControl lbShortcut;
		private DevExpress.XtraEditors.LabelControl lbTitle;
		private BarEditItem edChooseLanguage;
		private DevExpress.XtraEditors.SimpleButton btRemoveLiteral;
		private DevExpress.XtraEditors.SimpleButton btEditLiteral;
		private DevExpress.XtraEditors.SimpleButton btAddLiteral;
		private DevExpress.XtraEditors.TextEdit edName;
		private DevExpress.XtraEditors.TextEdit edShortcut;
		private DevExpress.XtraEditors.TextEdit edDescription;
		private DevExpress.XtraEditors.SimpleButton btClose;
		private DevExpress.XtraEditors.LabelControl lbLiterals;
		private DevExpress.XtraEditors.LabelControl lbText;
		private DevExpress.XtraEditors.TextEdit edLocation;
		private DevExpress.XtraEditors.LabelControl lbLocation;
		private DevExpress.XtraEditors.SimpleButton btChangeLocation;
		private LineControl lbSeparator;
		private DevExpress.Utils.ToolTipController toolTipController;
		private DevExpress.XtraEditors.MemoEdit edCode;
		private BarButtonItem miShare;

		/// <summary>
		/// Builds the controls and wires every event handler used above; edChooseLanguage is added
		/// to the manager here, but it is linked to the bar only in CreateProviderSelector.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SnippetManagerForm));
			this.barManager = new BarManager(this.components);
			this.mainBar = new Bar();
			this.miNew = new BarButtonItem();
			this.miNewFolder = new BarButtonItem();
			this.miRemove = new BarButtonItem();
			this.miSave = new BarButtonItem();
			this.miCancel = new BarButtonItem();
            this.miShare = new BarButtonItem();
            this.miRefresh = new BarButtonItem();
			this.edChooseLanguage = new BarEditItem();
			this.barAndDockingController = new BarAndDockingController(this.components);
			this.barDockControlTop = new BarDockControl();
			this.barDockControlBottom = new BarDockControl();
			this.barDockControlLeft = new BarDockControl();
			this.barDockControlRight = new BarDockControl();
			this.pnMainContent = new Panel();
			this.splitContainer = new SplitContainerControl();
			this.tlpBottom = new TableLayoutPanel();
			this.tlpLocation = new TableLayoutPanel();
			this.lbLocation = new DevExpress.XtraEditors.LabelControl();
			this.edLocation = new DevExpress.XtraEditors.TextEdit();
			this.hierarchyControl = new HierarchyControl();
			this.tlpTitleContainer = new TableLayoutPanel();
			this.tlpInnerTitleContainer = new TableLayoutPanel();
			this.tlpInnerTitleContainer2 = new TableLayoutPanel();
			this.edShortcut = new DevExpress.XtraEditors.TextEdit();
			this.edName = new DevExpress.XtraEditors.TextEdit();
			this.lbDescription = new DevExpress.XtraEditors.LabelControl();
			this.edDescription = new DevExpress.XtraEditors.TextEdit();
			this.lbShortcut = new DevExpress.XtraEditors.LabelControl();
			this.lbTitle = new DevExpress.XtraEditors.LabelControl();
			this.pnSplitterContent = new Panel();
			this.tlpSnippetInfoContainer = new TableLayoutPanel();
			this.tlpBodyContainer = new TableLayoutPanel();
			this.lbText = new DevExpress.XtraEditors.LabelControl();
			this.lbLiterals = new DevExpress.XtraEditors.LabelControl();
			this.edCode = new DevExpress.XtraEditors.MemoEdit();
			this.tlpButtonsContainer = new TableLayoutPanel();
			this.btAddLiteral = new AutoSizeButton();
			this.btEditLiteral = new AutoSizeButton();
			this.btRemoveLiteral = new AutoSizeButton();
			this.gcSubstitutions = new DevExpress.XtraGrid.GridControl();
			this.gvSubstitutions = new GridView();
			this.substitutionTypeColumn = new GridColumn();
			this.substitutionColumn = new GridColumn();
			this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
			this.btClose = new DevExpress.XtraEditors.SimpleButton();
			this.btChangeLocation = new AutoSizeButton();
			this.lbSeparator = new LineControl();
			this.pnMainContent.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.tlpBottom.SuspendLayout();
			this.tlpLocation.SuspendLayout();
			this.tlpTitleContainer.SuspendLayout();
			this.tlpInnerTitleContainer.SuspendLayout();
			this.tlpInnerTitleContainer2.SuspendLayout();
			this.pnSplitterContent.SuspendLayout();
			this.tlpSnippetInfoContainer.SuspendLayout();
			this.tlpBodyContainer.SuspendLayout();
			this.tlpButtonsContainer.SuspendLayout();
			((ISupportInitialize)(this.edLocation.Properties)).BeginInit();
			((ISupportInitialize)(this.barManager)).BeginInit();
			((ISupportInitialize)(this.barAndDockingController)).BeginInit();
			((ISupportInitialize)(this.edCode.Properties)).BeginInit();
			((ISupportInitialize)(this.edDescription.Properties)).BeginInit();
			((ISupportInitialize)(this.edShortcut.Properties)).BeginInit();
			((ISupportInitialize)(this.edName.Properties)).BeginInit();
			((ISupportInitialize)(this.gcSubstitutions)).BeginInit();
			((ISupportInitialize)(this.gvSubstitutions)).BeginInit();
			this.SuspendLayout();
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
			this.miNew,
			this.miNewFolder,
			this.miRemove,
			this.miRefresh,
			this.miSave,
			this.miCancel,
			this.edChooseLanguage,
			this.miShare});
			this.barManager.MaxItemId = 17;
			this.mainBar.BarName = "mainBar";
			this.mainBar.DockCol = 0;
			this.mainBar.DockRow = 0;
			this.mainBar.DockStyle = BarDockStyle.Top;
			this.mainBar.FloatLocation = new Point(45, 156);
			this.mainBar.FloatSize = new Size(180, 24);
            this.mainBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miNew, BarItemPaintStyle.CaptionGlyph), new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miNewFolder, BarItemPaintStyle.CaptionGlyph), new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miRemove, BarItemPaintStyle.CaptionGlyph), new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miSave, "", true, true, true, 0, null, BarItemPaintStyle.CaptionGlyph), new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miCancel, BarItemPaintStyle.CaptionGlyph), new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.miShare, "",  true, true, true, 0, null, BarItemPaintStyle.CaptionGlyph), new LinkPersistInfo(this.miRefresh, true)});
			this.mainBar.OptionsBar.AllowQuickCustomization = false;
			this.mainBar.OptionsBar.DisableClose = true;
			this.mainBar.OptionsBar.DisableCustomization = true;
			this.mainBar.OptionsBar.DrawDragBorder = false;
			this.mainBar.OptionsBar.RotateWhenVertical = false;
			this.mainBar.OptionsBar.UseWholeRow = true;
			this.miNew.Caption = "New &Snippet";
			this.miNew.Hint = "Create new snippet";
			this.miNew.Id = 1;
			this.miNew.Name = "miNew";
			this.miNew.ItemClick += this.OnNewSnippetClick;
			this.miNewFolder.Caption = "New &Folder";
			this.miNewFolder.Hint = "Create new folder";
			this.miNewFolder.Id = 2;
			this.miNewFolder.Name = "miNewFolder";
			this.miNewFolder.ItemClick += this.OnNewFolderClick;
			this.miRemove.Caption = "&Delete";
			this.miRemove.Hint = "Delete selected item";
			this.miRemove.Id = 3;
			this.miRemove.Name = "miRemove";
			this.miRemove.ItemClick += this.OnDeleteClick;
			this.miSave.Caption = "Sa&ve";
			this.miSave.Enabled = false;
			this.miSave.Hint = "Save snippet's changes";
			this.miSave.Id = 7;
			this.miSave.Name = "miSave";
			this.miSave.ItemClick += this.OnSaveClick;
			this.miCancel.Caption = "Ca&ncel";
			this.miCancel.Enabled = false;
			this.miCancel.Hint = "Cancel snippet's changes";
			this.miCancel.Id = 8;
			this.miCancel.Name = "miCancel";
			this.miCancel.ItemClick += this.OnCancelClick;
            this.miShare.Caption = "S&hare with Devart";
            this.miShare.Hint = "Send current snippet to Devart to add it to common snippet list";
            this.miShare.Id = 16;
            this.miShare.Name = "miShare";
            this.miShare.ItemClick += this.OnShareClick;
			this.miRefresh.Caption = "&Reload";
			this.miRefresh.Hint = "Reload snippets";
			this.miRefresh.Id = 5;
			this.miRefresh.Name = "miRefresh";
			this.miRefresh.ItemClick += this.OnReloadClick;
			this.edChooseLanguage.Width = 100;
			this.edChooseLanguage.Name = "edChooseLanguage";
			this.edChooseLanguage.Hint = "Snippet provider";
			this.edChooseLanguage.PaintStyle = BarItemPaintStyle.Standard;
			this.barDockControlTop.Dock = DockStyle.Top;
			this.barDockControlTop.Location = new Point(0, 0);
			this.barDockControlTop.Size = new Size(780, 24);
			this.barDockControlBottom.Dock = DockStyle.Bottom;
			this.barDockControlBottom.Location = new Point(0, 584);
			this.barDockControlBottom.Size = new Size(780, 0);
			this.barDockControlLeft.Dock = DockStyle.Left;
			this.barDockControlLeft.Location = new Point(0, 24);
			this.barDockControlLeft.Size = new Size(0, 560);
			this.barDockControlRight.Dock = DockStyle.Right;
			this.barDockControlRight.Location = new Point(780, 24);
			this.barDockControlRight.Size = new Size(0, 560);
			this.pnMainContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.pnMainContent.Controls.Add(this.pnSplitterContent);
			this.pnMainContent.Controls.Add(this.tlpBottom);
			this.pnMainContent.Location = new Point(8, 30);
			this.pnMainContent.Name = "pnMainContent";
			this.pnMainContent.Size = new Size(767, 550);
			this.pnMainContent.TabIndex = 0;
			this.splitContainer.Dock = DockStyle.Fill;
			this.splitContainer.FixedPanel = SplitFixedPanel.Panel1;
			this.splitContainer.Location = new Point(0, 0);
			this.splitContainer.Name = "splitContainer1";
			this.splitContainer.Size = new Size(748, 490);
			this.splitContainer.SplitterPosition = 170;
			this.splitContainer.TabIndex = 2;
			this.splitContainer.SplitterMoved += this.OnSplitterMoved;
			this.splitContainer.Panel1.Controls.Add(this.hierarchyControl);
			this.splitContainer.Panel2.Controls.Add(this.tlpSnippetInfoContainer);
			this.tlpBottom.AutoSize = true;
			this.tlpBottom.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpBottom.ColumnCount = 3;
			this.tlpBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpBottom.Controls.Add(this.tlpLocation, 0, 0);
			this.tlpBottom.Controls.Add(this.lbSeparator, 0, 1);
			this.tlpBottom.Controls.Add(this.btClose, 0, 2);
			this.tlpBottom.Dock = DockStyle.Bottom;
			this.tlpBottom.Location = new Point(0, 490);
			this.tlpBottom.Margin = new Padding(0);
			this.tlpBottom.Name = "tlpLocation";
			this.tlpBottom.RowCount = 3;
			this.tlpBottom.RowStyles.Add(new RowStyle());
			this.tlpBottom.RowStyles.Add(new RowStyle());
			this.tlpBottom.RowStyles.Add(new RowStyle());
			this.tlpBottom.Size = new Size(748, 36);
			this.tlpBottom.TabIndex = 20;
			this.tlpLocation.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpLocation.ColumnCount = 3;
			this.tlpLocation.ColumnStyles.Add(new ColumnStyle());
			this.tlpLocation.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpLocation.ColumnStyles.Add(new ColumnStyle());
			this.tlpLocation.Controls.Add(this.lbLocation, 0, 0);
			this.tlpLocation.Controls.Add(this.edLocation, 1, 0);
			this.tlpLocation.Controls.Add(this.btChangeLocation, 2, 0);
			this.tlpLocation.Dock = DockStyle.Fill;
			this.tlpLocation.Location = new Point(0, 490);
			this.tlpLocation.Margin = new Padding(0);
			this.tlpLocation.Name = "tlpLocation";
			this.tlpLocation.RowCount = 1;
			this.tlpLocation.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpLocation.Size = new Size(748, 36);
			this.tlpLocation.TabIndex = 23;
			this.lbLocation.AutoSize = true;
			this.lbLocation.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbLocation.Location = new Point(0, 11);
			this.lbLocation.Margin = new Padding(0, 11, 3, 0);
			this.lbLocation.Name = "lbLocation";
			this.lbLocation.Size = new Size(85, 13);
			this.lbLocation.TabIndex = 21;
			this.lbLocation.Text = "L&ocation:";
			this.edLocation.Dock = DockStyle.Bottom;
			this.edLocation.Properties.ReadOnly = true;
			this.edLocation.Location = new Point(91, 8);
			this.edLocation.Margin = new Padding(3, 8, 3, 8);
			this.edLocation.Name = "edLocation";
			this.edLocation.Size = new Size(654, 20);
			this.edLocation.TabIndex = 22;
			this.btChangeLocation.AutoSize = true;
			this.btChangeLocation.Margin = new Padding(3, 7, 3, 7);
			this.btChangeLocation.Text = "&Change Location...";
			this.btChangeLocation.Click += this.OnChangeLocationClick;
			this.hierarchyControl.AllowDefaultAction = false;
			this.hierarchyControl.AllowDrop = true;
			this.hierarchyControl.Dock = DockStyle.Fill;
			this.hierarchyControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
			this.hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Multiple;
			this.hierarchyControl.LabelEdit = true;
			this.hierarchyControl.Location = new Point(0, 0);
			this.hierarchyControl.Name = "hierarchyControl";
			this.hierarchyControl.Size = new Size(249, 490);
			this.hierarchyControl.TabIndex = 3;
			this.hierarchyControl.SelectionChanged += this.OnHierarchySelectionChanged;
			this.hierarchyControl.BeforeChangeSelection += this.OnBeforeChangeSelection;
			this.tlpInnerTitleContainer.ColumnCount = 2;
			this.tlpInnerTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tlpInnerTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tlpInnerTitleContainer.Controls.Add(this.lbTitle, 0, 0);
			this.tlpInnerTitleContainer.Controls.Add(this.edName, 0, 1);
			this.tlpInnerTitleContainer.Controls.Add(this.lbShortcut, 1, 0);
			this.tlpInnerTitleContainer.Controls.Add(this.edShortcut, 1, 1);
			this.tlpInnerTitleContainer.Dock = DockStyle.Fill;
			this.tlpInnerTitleContainer.Location = new Point(0, 0);
			this.tlpInnerTitleContainer.Margin = new Padding(0);
			this.tlpInnerTitleContainer.Name = "tlpInnerTitleContainer";
			this.tlpInnerTitleContainer.RowCount = 2;
			this.tlpInnerTitleContainer.RowStyles.Add(new RowStyle());
			this.tlpInnerTitleContainer.RowStyles.Add(new RowStyle());
			this.tlpInnerTitleContainer.Size = new Size(495, 45);
			this.tlpInnerTitleContainer.TabIndex = 5;
			this.tlpInnerTitleContainer2.ColumnCount = 1;
			this.tlpInnerTitleContainer2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpInnerTitleContainer2.Controls.Add(this.lbDescription, 0, 0);
			this.tlpInnerTitleContainer2.Controls.Add(this.edDescription, 0, 1);
			this.tlpInnerTitleContainer2.Dock = DockStyle.Fill;
			this.tlpInnerTitleContainer2.Location = new Point(0, 0);
			this.tlpInnerTitleContainer2.Margin = new Padding(0);
			this.tlpInnerTitleContainer2.Name = "tlpInnerTitleContainer2";
			this.tlpInnerTitleContainer2.RowCount = 2;
			this.tlpInnerTitleContainer2.RowStyles.Add(new RowStyle());
			this.tlpInnerTitleContainer2.RowStyles.Add(new RowStyle());
			this.tlpInnerTitleContainer2.Size = new Size(495, 45);
			this.tlpInnerTitleContainer2.TabIndex = 5;
			this.tlpTitleContainer.ColumnCount = 1;
			this.tlpTitleContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpTitleContainer.Controls.Add(this.tlpInnerTitleContainer, 0, 0);
			this.tlpTitleContainer.Controls.Add(this.tlpInnerTitleContainer2, 0, 1);
			this.tlpTitleContainer.Dock = DockStyle.Top;
			this.tlpTitleContainer.Location = new Point(0, 0);
			this.tlpTitleContainer.Margin = new Padding(0);
			this.tlpTitleContainer.Name = "tlpTitleContainer";
			this.tlpTitleContainer.RowCount = 2;
			this.tlpTitleContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
			this.tlpTitleContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
			this.tlpTitleContainer.Size = new Size(495, 85);
			this.tlpTitleContainer.TabIndex = 5;
			this.lbShortcut.AutoSize = true;
			this.lbShortcut.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbShortcut.Location = new Point(130, 0);
			this.lbShortcut.Margin = new Padding(3, 0, 3, 0);
			this.lbShortcut.Name = "lbShortcut";
			this.lbShortcut.Padding = new Padding(0);
			this.lbShortcut.Size = new Size(38, 16);
			this.lbShortcut.TabIndex = 6;
			this.lbShortcut.Text = "Shortc&ut:";
			this.edShortcut.Dock = DockStyle.Fill;
			this.edShortcut.Location = new Point(133, 19);
			this.edShortcut.Margin = new Padding(3, 0, 3, 3);
			this.edShortcut.MenuManager = this.barManager;
			this.edShortcut.Name = "edShortcut";
			this.edShortcut.Size = new Size(124, 20);
			this.edShortcut.TabIndex = 7;
			this.edShortcut.TextChanged += this.OnEditorTextChanged;
			this.edShortcut.TextChanged += this.OnShortcutTextChanged;
			this.lbTitle.AutoSize = true;
			this.lbTitle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbTitle.Location = new Point(0, 0);
			this.lbTitle.Margin = new Padding(3, 0, 3, 0);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Padding = new Padding(0);
			this.lbTitle.Size = new Size(38, 16);
			this.lbTitle.TabIndex = 6;
			this.lbTitle.Text = "&Title:";
			this.edName.Dock = DockStyle.Fill;
			this.edName.Location = new Point(3, 19);
			this.edName.Margin = new Padding(3, 0, 3, 3);
			this.edName.MenuManager = this.barManager;
			this.edName.Name = "edName";
			this.edName.Size = new Size(124, 20);
			this.edName.TabIndex = 7;
			this.edName.TextChanged += this.OnEditorTextChanged;
			this.edName.TextChanged += this.OnTitleTextChanged;
			this.lbDescription.AutoSize = true;
			this.lbDescription.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbDescription.Location = new Point(130, 0);
			this.lbDescription.Margin = new Padding(3, 0, 3, 0);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new Size(63, 13);
			this.lbDescription.TabIndex = 8;
			this.lbDescription.Text = "Descri&ption:";
			this.edDescription.Dock = DockStyle.Fill;
			this.edDescription.Location = new Point(133, 19);
			this.edDescription.Margin = new Padding(3, 0, 3, 3);
			this.edDescription.MenuManager = this.barManager;
			this.edDescription.Name = "edDescription";
			this.edDescription.Size = new Size(358, 20);
			this.edDescription.TabIndex = 9;
			this.edDescription.TextChanged += this.OnEditorTextChanged;
			this.pnSplitterContent.Controls.Add(this.splitContainer);
			this.pnSplitterContent.Dock = DockStyle.Fill;
			this.pnSplitterContent.Location = new Point(0, 0);
			this.pnSplitterContent.Name = "pnSplitterContent";
			this.pnSplitterContent.Size = new Size(748, 490);
			this.pnSplitterContent.TabIndex = 1;
			this.tlpSnippetInfoContainer.ColumnCount = 1;
			this.tlpSnippetInfoContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpSnippetInfoContainer.Controls.Add(this.tlpTitleContainer, 0, 0);
			this.tlpSnippetInfoContainer.Controls.Add(this.tlpBodyContainer, 0, 1);
			this.tlpSnippetInfoContainer.Dock = DockStyle.Fill;
			this.tlpSnippetInfoContainer.Location = new Point(0, 0);
			this.tlpSnippetInfoContainer.Margin = new Padding(0);
			this.tlpSnippetInfoContainer.Name = "tlpSnippetInfoContainer";
			this.tlpSnippetInfoContainer.RowCount = 2;
			this.tlpSnippetInfoContainer.RowStyles.Add(new RowStyle());
			this.tlpSnippetInfoContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpSnippetInfoContainer.Size = new Size(494, 490);
			this.tlpSnippetInfoContainer.TabIndex = 4;
			this.tlpBodyContainer.ColumnCount = 2;
			this.tlpBodyContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpBodyContainer.ColumnStyles.Add(new ColumnStyle());
			this.tlpBodyContainer.Controls.Add(this.lbText, 0, 0);
			this.tlpBodyContainer.Controls.Add(this.edCode, 0, 1);
			this.tlpBodyContainer.Controls.Add(this.lbLiterals, 1, 0);
			this.tlpBodyContainer.Controls.Add(this.gcSubstitutions, 1, 1);
			this.tlpBodyContainer.Controls.Add(this.tlpButtonsContainer, 1, 2);
			this.tlpBodyContainer.Dock = DockStyle.Fill;
			this.tlpBodyContainer.Location = new Point(0, 45);
			this.tlpBodyContainer.Margin = new Padding(0);
			this.tlpBodyContainer.Name = "tlpBodyContainer";
			this.tlpBodyContainer.RowCount = 3;
			this.tlpBodyContainer.RowStyles.Add(new RowStyle());
			this.tlpBodyContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpBodyContainer.RowStyles.Add(new RowStyle());
			this.tlpBodyContainer.Size = new Size(494, 445);
			this.tlpBodyContainer.TabIndex = 10;
			this.lbText.AutoSize = true;
			this.lbText.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbText.Location = new Point(0, 0);
			this.lbText.Margin = new Padding(3, 0, 3, 0);
			this.lbText.Name = "lbText";
			this.lbText.Size = new Size(40, 13);
			this.lbText.TabIndex = 11;
			this.lbText.Text = "&Text:";
			this.edCode.Dock = DockStyle.Fill;
			this.edCode.EditValue = "";
			this.edCode.Location = new Point(3, 19);
			this.edCode.Margin = new Padding(3, 0, 4, 0);
			this.edCode.MenuManager = this.barManager;
			this.edCode.Properties.ScrollBars = ScrollBars.Both;
			this.edCode.Properties.AcceptsTab = true;
			this.edCode.Properties.Appearance.Font = new Font("Courier New", 10F);
			this.edCode.Properties.Appearance.Options.UseFont = true;
			this.edCode.Properties.WordWrap = false;
			this.edCode.Name = "edCode";
			this.tlpBodyContainer.SetRowSpan(this.edCode, 2);
			this.edCode.Size = new Size(288, 426);
			this.edCode.TabIndex = 12;
			this.edCode.TextChanged += this.OnEditorTextChanged;
			this.edCode.GotFocus += this.OnCodeGotFocus;
			this.lbLiterals.AutoSize = true;
			this.lbLiterals.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbLiterals.Location = new Point(295, 0);
			this.lbLiterals.Margin = new Padding(3, 0, 3, 0);
			this.lbLiterals.Name = "lbLiterals";
			this.lbLiterals.Size = new Size(61, 13);
			this.lbLiterals.TabIndex = 13;
			this.lbLiterals.Text = "&Literals:";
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
			this.tlpButtonsContainer.Location = new Point(299, 418);
			this.tlpButtonsContainer.Margin = new Padding(4, 3, 3, 0);
			this.tlpButtonsContainer.Name = "tlpButtonsContainer";
			this.tlpButtonsContainer.RowCount = 1;
			this.tlpButtonsContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpButtonsContainer.Size = new Size(192, 27);
			this.tlpButtonsContainer.TabIndex = 15;
			this.btAddLiteral.AutoSize = true;
			this.btAddLiteral.Dock = DockStyle.Fill;
			this.btAddLiteral.Location = new Point(0, 0);
			this.btAddLiteral.Margin = new Padding(0, 0, 3, 0);
			this.btAddLiteral.Name = "btAddLiteral";
			this.btAddLiteral.Padding = new Padding(2);
			this.btAddLiteral.Size = new Size(60, 27);
			this.btAddLiteral.TabIndex = 16;
			this.btAddLiteral.Text = "&Add...";
			this.btAddLiteral.Click += this.OnAddLiteralClick;
			this.btEditLiteral.AutoSize = true;
			this.btEditLiteral.Dock = DockStyle.Fill;
			this.btEditLiteral.Location = new Point(66, 0);
			this.btEditLiteral.Margin = new Padding(3, 0, 3, 0);
			this.btEditLiteral.Name = "btEditLiteral";
			this.btEditLiteral.Padding = new Padding(2);
			this.btEditLiteral.Size = new Size(57, 27);
			this.btEditLiteral.TabIndex = 17;
			this.btEditLiteral.Text = "&Edit...";
			this.btEditLiteral.Click += this.OnEditLiteralClick;
			this.btRemoveLiteral.AutoSize = true;
			this.btRemoveLiteral.Dock = DockStyle.Fill;
			this.btRemoveLiteral.Location = new Point(129, 0);
			this.btRemoveLiteral.Margin = new Padding(3, 0, 0, 0);
			this.btRemoveLiteral.Name = "btRemoveLiteral";
			this.btRemoveLiteral.Padding = new Padding(2);
			this.btRemoveLiteral.Size = new Size(63, 27);
			this.btRemoveLiteral.TabIndex = 18;
			this.btRemoveLiteral.Text = "Re&move";
			this.btRemoveLiteral.Click += this.OnRemoveLiteralClick;
			this.gcSubstitutions.Dock = DockStyle.Fill;
			this.gcSubstitutions.Location = new Point(299, 19);
			this.gcSubstitutions.Margin = new Padding(4, 0, 3, 3);
			this.gcSubstitutions.MainView = this.gvSubstitutions;
			this.gcSubstitutions.MenuManager = this.barManager;
			this.gcSubstitutions.Name = "gcSubstitutions";
			this.gcSubstitutions.Size = new Size(192, 393);
			this.gcSubstitutions.TabIndex = 14;
			this.gcSubstitutions.ToolTipController = this.toolTipController;
			this.gcSubstitutions.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvSubstitutions });
			this.gvSubstitutions.Appearance.FocusedRow.BackColor = SystemColors.HotTrack;
			this.gvSubstitutions.Appearance.FocusedRow.ForeColor = SystemColors.HighlightText;
			this.gvSubstitutions.Appearance.FocusedRow.Options.UseBackColor = true;
			this.gvSubstitutions.Appearance.FocusedRow.Options.UseForeColor = true;
			this.gvSubstitutions.Appearance.GroupButton.BackColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
			this.gvSubstitutions.Appearance.GroupButton.BackColor2 = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
			this.gvSubstitutions.Appearance.GroupButton.BorderColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
			this.gvSubstitutions.Appearance.GroupButton.ForeColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.ControlText);
			this.gvSubstitutions.Appearance.GroupButton.Options.UseBackColor = true;
			this.gvSubstitutions.Appearance.GroupButton.Options.UseBorderColor = true;
			this.gvSubstitutions.Appearance.GroupButton.Options.UseForeColor = true;
			this.gvSubstitutions.Appearance.GroupRow.BackColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
			this.gvSubstitutions.Appearance.GroupRow.BackColor2 = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
			this.gvSubstitutions.Appearance.GroupRow.BorderColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
			this.gvSubstitutions.Appearance.GroupRow.ForeColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.ControlText);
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
			this.substitutionColumn});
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
			this.gvSubstitutions.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
			this.gvSubstitutions.OptionsView.ShowIndicator = false;
			this.gvSubstitutions.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
			this.gvSubstitutions.RowClick += this.OnSubstitutionRowClick;
			this.gvSubstitutions.FocusedRowChanged += this.OnSubstitutionFocusedRowChanged;
			this.gvSubstitutions.KeyDown += this.OnSubstitutionKeyDown;
			this.substitutionTypeColumn.Name = "substitutionTypeColumn";
			this.substitutionTypeColumn.OptionsColumn.AllowEdit = false;
			this.substitutionTypeColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
			this.substitutionTypeColumn.Visible = true;
			this.substitutionTypeColumn.VisibleIndex = 0;
			this.substitutionColumn.Name = "substituionColumn";
			this.substitutionColumn.OptionsColumn.AllowEdit = false;
			this.substitutionColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			this.substitutionColumn.Visible = true;
			this.substitutionColumn.VisibleIndex = 1;
			this.toolTipController.GetActiveObjectInfo += this.OnToolTipGetActiveObjectInfo;
			this.btClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btClose.Location = new Point(697, 551);
			this.btClose.Name = "btClose";
			this.btClose.Size = new Size(75, 24);
			this.btClose.TabIndex = 80;
			this.btClose.Text = "&Close";
			this.btClose.Click += this.OnCloseClick;
			this.lbSeparator.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lbSeparator.Location = new Point(5, 543);
			this.lbSeparator.Name = "lbSeparator";
			this.lbSeparator.Size = new Size(767, 2);
			this.lbSeparator.TabIndex = 76;
			base.ClientSize = new Size(780, 584);
			base.Controls.Add(this.pnMainContent);
			base.Controls.Add(this.barDockControlLeft);
			base.Controls.Add(this.barDockControlRight);
			base.Controls.Add(this.barDockControlBottom);
			base.Controls.Add(this.barDockControlTop);
			this.HelpButton = true;
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.MinimumSize = new Size(510, 393);
			base.Name = "SnippetManagerForm";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Snippets Manager";
			base.HelpButtonClicked += this.OnHelpButtonClicked;
			this.pnMainContent.ResumeLayout(false);
			this.pnMainContent.PerformLayout();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel1.PerformLayout();
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.tlpLocation.ResumeLayout(false);
			this.tlpLocation.PerformLayout();
			this.tlpBottom.ResumeLayout(false);
			this.tlpBottom.PerformLayout();
			this.tlpInnerTitleContainer2.ResumeLayout(false);
			this.tlpInnerTitleContainer2.PerformLayout();
			this.tlpInnerTitleContainer.ResumeLayout(false);
			this.tlpInnerTitleContainer.PerformLayout();
			this.tlpTitleContainer.ResumeLayout(false);
			this.tlpTitleContainer.PerformLayout();
			this.pnSplitterContent.ResumeLayout(false);
			this.tlpSnippetInfoContainer.ResumeLayout(false);
			this.tlpBodyContainer.ResumeLayout(false);
			this.tlpBodyContainer.PerformLayout();
			this.tlpButtonsContainer.ResumeLayout(false);
			this.tlpButtonsContainer.PerformLayout();
			((ISupportInitialize)(this.edLocation.Properties)).EndInit();
			((ISupportInitialize)(this.barManager)).EndInit();
			((ISupportInitialize)(this.barAndDockingController)).EndInit();
			((ISupportInitialize)(this.edCode.Properties)).EndInit();
			((ISupportInitialize)(this.edDescription.Properties)).EndInit();
			((ISupportInitialize)(this.edShortcut.Properties)).EndInit();
			((ISupportInitialize)(this.edName.Properties)).EndInit();
			((ISupportInitialize)(this.gcSubstitutions)).EndInit();
			((ISupportInitialize)(this.gvSubstitutions)).EndInit();
			this.ResumeLayout(false);
		}

		private void OnCodeGotFocus(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Runs right after InitializeComponent, so the resource strings replace the designer's
		/// captions and hints.
		/// </summary>
		private void LocalizeComponent()
		{
			this.miNew.Caption = ZalbeLiaRes.SnippetManagerForm_miNewSnippet_Caption;
			this.miRemove.Caption = ZalbeLiaRes.SnippetManagerForm_miDelete_Caption;
			this.miSave.Caption = ZalbeLiaRes.SnippetManagerForm_miSave_Caption;
			this.miCancel.Caption = ZalbeLiaRes.SnippetManagerForm_miCancel_Caption;
			this.miRefresh.Caption = ZalbeLiaRes.SnippetManagerForm_miRefresh_Caption;
			this.btEditLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btEditLiteral_Text;
			this.btRemoveLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btRemoveLiteral_Text;
			this.btAddLiteral.Text = ZalbeLiaRes.SnippetManagerForm_btAddLiteral_Text;
			this.lbDescription.Text = ZalbeLiaRes.SnippetManagerForm_lbDescription_Text;
			this.lbShortcut.Text = ZalbeLiaRes.SnippetManagerForm_lbShortcut_Text;
			this.Text = ZalbeLiaRes.SnippetManagerForm_this_Text;
			this.miNew.Hint = ZalbeLiaRes.SnippetManagerForm_miNewSnippet_Hint;
			this.miRemove.Hint = ZalbeLiaRes.SnippetManagerForm_miDelete_Hint;
			this.miSave.Hint = ZalbeLiaRes.SnippetManagerForm_miSave_Hint;
			this.miCancel.Hint = ZalbeLiaRes.SnippetManagerForm_miCancel_Hint;
			this.miRefresh.Hint = ZalbeLiaRes.SnippetManagerForm_miRefresh_Hint;
			this.lbLocation.Text = ZalbeLiaRes.SnippetManagerForm_lbLocation_Text;
			this.lbLiterals.Text = ZalbeLiaRes.SnippetManagerForm_lbLiterals_Text;
			this.lbText.Text = ZalbeLiaRes.SnippetManagerForm_lbText_Text;
			this.btClose.Text = ZalbeLiaRes.SnippetManagerForm_btClose_Text;

            miShare.Caption = ZalbeLiaRes.SnippetManagerForm_miShare_Caption;
            miShare.Hint = ZalbeLiaRes.SnippetManagerForm_miShare_Hint;
			this.miNewFolder.Caption = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Caption;
			this.miNewFolder.Hint = ZalbeLiaRes.SnippetManagerForm_miNewFolder_Hint;

			this.edChooseLanguage.Hint = ZalbeLiaRes.SnippetManagerForm_cbLanguageSelector_Hint;
			this.btChangeLocation.Text = ZalbeLiaRes.SnippetManagerForm_btChangeLocation_Text;
			this.lbTitle.Text = ZalbeLiaRes.SnippetManagerForm_lbTitle_Text;
		}

		/// <summary>
		/// Must stay paired with DetachHierarchyEvents, so that the handlers are removed when the
		/// form closes.
		/// </summary>
		private void AttachHierarchyEvents(SnippetHierarchy hierarchy)
		{
			hierarchy.NodeDeleting += OnNodeDeleting;
			hierarchy.NodeChanged += OnNodeChanged;
		}
		
		private void DetachHierarchyEvents(SnippetHierarchy hierarchy)
		{
			hierarchy.NodeDeleting -= OnNodeDeleting;
			hierarchy.NodeChanged -= OnNodeChanged;
		}
		
		/// <summary>
		/// Used with List.Find to choose the hierarchy that is selected when the form opens.
		/// </summary>
		private bool IsCurrentProvider(SnippetHierarchy hierarchy)
		{
			return hierarchy.ProviderId == providerId;
		}

		/// <summary>
		/// Serves as the validator that LiteralEditorForm calls for a new literal's id.
		/// </summary>
		private bool IsLiteralNameAvailable(string name)
		{
			return FindSubstitutionRow(name) == null;
		}
	}
}
