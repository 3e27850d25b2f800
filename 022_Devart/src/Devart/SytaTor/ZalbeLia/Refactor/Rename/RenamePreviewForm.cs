/*
 * Shows a rename refactoring as a dialog with a checkable tree of changes above a read-only SQL
 * code editor that previews the resulting text, plus Apply and Cancel buttons. The constructor
 * builds the layout and the editor, and FinishInitialization then expands the tree and reports the
 * focused node through AfterSelect; a subclass can defer that call until it has filled the tree.
 * Focusing a node calls AfterSelect. Checking a node pushes its state down to descendants and up
 * to ancestors, then rewrites the preview for every item gathered in toUpdateResultsList. Each
 * item owns a text marker in the editor, and NavigateToResult moves the focused style between
 * markers. The splitter position is kept in the registry, and editor commands are forwarded to the
 * preview host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.LanguageService;
using Devart.Windows.Forms.XtraEditors;
using Devart.Windows.Forms.XtraTreeList;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Win32;
using NodeEventArgs = DevExpress.XtraTreeList.NodeEventArgs;
using CustomColumnSortEventArgs = DevExpress.XtraTreeList.CustomColumnSortEventArgs;
using CustomColumnDisplayTextEventArgs = DevExpress.XtraTreeList.CustomColumnDisplayTextEventArgs;
using DevExpress.XtraGrid.Views.Base;
using Devart.Shell.UI.XtraEditors;

namespace Devart.SytaTor.ZalbeLia.Refactor.Rename
{
    public abstract class RenamePreviewForm : SizeableDialog, ICommandTarget, IShortcutContextProvider
    {
        protected ILanguageService languageService;
        protected ICodeEditor previewEditor;
        /// <summary>
        /// The item whose marker is drawn with the focused style; NavigateToResult demotes it
        /// before replacing it.
        /// </summary>
        protected IRefactorItem currentResult;
        protected DTreeList tlChanges;
        protected LabelControl lbRename;
        protected LabelControl lbPreview;
        protected Control edPreview;
        protected DSimpleButton btApply;
        protected DSimpleButton btCancel;
        private TableLayoutPanel tlpLayout;
        private TreeListColumn mainTreeListColumn;
        private FlowLayoutPanel pnButtons;
        private SplitContainerControl splitContainer;
        protected Panel pnContent;
        protected TableLayoutPanel tlpContent;
        /// <summary>
        /// Guards TreeListAfterCheckNode so that a check event raised while a change is being
        /// propagated is ignored rather than handled again.
        /// </summary>
        private bool isUpdatingCheckState;

        /// <summary>
        /// Items whose preview text must be rewritten after a check change. The base class clears
        /// it and reads it but adds nothing to it.
        /// </summary>
        protected List<IRefactorItem> toUpdateResultsList = new List<IRefactorItem>();

        /// <summary>
        /// Called for each node whose check state is set or recomputed during propagation, in both
        /// directions.
        /// </summary>
        protected abstract void NodeCheckStateChanged(TreeListNode node);

        /// <summary>
        /// The order matters: languageService must be assigned before CreatePreviewEditor calls
        /// CreateSource, and InitializeComponent must run first so that edPreview exists to host
        /// the editor. Passing false leaves FinishInitialization to the subclass.
        /// </summary>
        protected RenamePreviewForm(ILanguageService languageService, bool intializeImmidiatetly = true)
        {
            this.languageService = languageService;
            useRegistrySaving = true;
            LayoutInfo = LayoutInfo.All;
            InitializeComponent();
            LocalizeComponents();
            CreatePreviewEditor();
            if (intializeImmidiatetly)
            {
                FinishInitialization();
            }

            tlChanges.SelectImageList = ServiceManager.Images.ImageList;
            btApply.Text = GlossaryRes.ApplyButton;
            btCancel.Text = GlossaryRes.CancelButton;

            // An editor with HTML drawing and no buttons, so the color tags added in
            // TreeListCustomColumnDisplayText render as highlighting instead of literal text.
            RepositoryItemButtonEdit buttonEdit = new RepositoryItemButtonEdit
            {
                AllowHtmlDraw = DefaultBoolean.True
            };
            buttonEdit.Buttons.Clear();
            mainTreeListColumn.ColumnEdit = buttonEdit;
            mainTreeListColumn.AppearanceCell.TextOptions.Trimming = Trimming.EllipsisCharacter;
            tlChanges.RepositoryItems.Add(buttonEdit);
            tlChanges.CustomColumnDisplayText += TreeListCustomColumnDisplayText;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (splitContainer != null)
            {
                // Each pane's minimum is a quarter of the form height; for example, a height of
                // 600 gives each pane at least 150.
                splitContainer.Panel2.MinSize = splitContainer.Panel1.MinSize = Height / 4;
            }
        }

        protected override void LoadRegistryAdditionalInfo(RegistryKey key)
        {
            base.LoadRegistryAdditionalInfo(key);
            object splitPosition = key.GetValue("SplitPosition");
            // A missing or non-integer value leaves the designer's splitter position of 205.
            if (splitPosition is int)
            {
                splitContainer.SplitterPosition = (int)splitPosition;
            }
        }

        protected override void SaveRegistryAdditionalInfo(RegistryKey key)
        {
            base.SaveRegistryAdditionalInfo(key);
            key.SetValue("SplitPosition", splitContainer.SplitterPosition);
        }

        protected void SelectFirstItem()
        {
            // The guard covers both the selection and the AfterSelect call with the first node.
            if (tlChanges.Nodes.Count > 0)
            {
                tlChanges.Nodes[0].Selected = true;
                AfterSelect(tlChanges.Nodes[0]);
            }
        }

        /// <summary>
        /// Supplies the text written back for an item that is not being renamed; by default this is
        /// its captured original text.
        /// </summary>
        protected virtual string GetTextForMarker(IRefactorItem item)
        {
            return item.OriginalText;
        }

        /// <summary>
        /// Prefers the span of the existing marker over the item's address, then deletes that
        /// marker and adds a new one. When rename is true, the editor is briefly made writable and
        /// the span is replaced with either the new name or GetTextForMarker. OriginalText is
        /// captured only once, before the first replacement, so an item can later be switched back.
        /// </summary>
        protected virtual void UpdateMarkerAndTextForResult(IRefactorItem result, bool focused, bool rename)
        {
            TextSpan span;
            ITextMarker marker = result.TextMarker;
            if (marker != null)
            {
                span = marker.TextSpan;
                marker.Delete();
            }
            else
            {
                span = new TextSpan(result.Address.TextSpan.Start, result.Address.TextSpan.End);
            }

            if (rename)
            {
                previewEditor.ReadOnly = false;
                if (result.OriginalText == null)
                {
                    result.OriginalText = previewEditor.GetSpanText(span);
                }
                if (result.PerformRenaming)
                {
                    previewEditor.ReplaceText(span.Start, span.End, result.RenameWithText);
                    // The span shrinks or grows to fit the new text; for example, Left 10 with
                    // "NewName" gives Right 17.
                    span.Right = span.Left + result.RenameWithText.Length;
                }
                else
                {
                    string text = GetTextForMarker(result);
                    previewEditor.ReplaceText(span.Start, span.End, text);
                    span.Right = span.Left + text.Length;
                }
                previewEditor.ReadOnly = true;
            }

            result.TextMarker = previewEditor.Markers.Add(focused ? TextMarkerType.FocusedRenameItem : TextMarkerType.RenameItem, span);
        }

        /// <summary>
        /// Redraws the previous item as unfocused and the new one as focused without changing any
        /// text. The caret is set to the span end and then to the start, so it finally rests at the
        /// start.
        /// </summary>
        protected void NavigateToResult(IRefactorItem result)
        {
            if (currentResult != null)
            {
                UpdateMarkerAndTextForResult(currentResult, false, false);
            }
            currentResult = result;
            if (currentResult != null)
            {
                UpdateMarkerAndTextForResult(currentResult, true, false);
                previewEditor.CaretPosition = currentResult.Address.TextSpan.End;
                previewEditor.CaretPosition = currentResult.Address.TextSpan.Start;
                return;
            }
            // With no result, the caret goes to the top of the document.
            previewEditor.CaretPosition = new Point(0, 0);
        }

        private void BeginUpdateAfterCheck()
        {
            toUpdateResultsList.Clear();
        }

        /// <summary>
        /// Rewrites text and markers for every collected item inside a single marker update batch;
        /// the current item keeps the focused marker type.
        /// </summary>
        protected virtual void EndUpdateAfterCheck()
        {
            previewEditor.Markers.BeginUpdate();
            try
            {
                foreach (IRefactorItem item in toUpdateResultsList)
                {
                    UpdateMarkerAndTextForResult(item, item == currentResult, true);
                }
            }
            finally
            {
                previewEditor.Markers.EndUpdate();
            }
        }

        /// <summary>
        /// Recomputes a node's state from its direct children and then recurses to the parent until
        /// ParentNode is null. Because the parent is handled before NodeCheckStateChanged runs for
        /// this node, the callbacks fire from the root downward. For example, one Checked child and
        /// one Unchecked child make the node Indeterminate.
        /// </summary>
        protected void UpdateNodeCheckState(TreeListNode node)
        {
            if (node == null)
            {
                return;
            }

            bool hasChecked = false;
            bool hasUnchecked = false;
            // A node without children sets neither flag, so its state stays as it is, although the
            // callback still fires.
            foreach (TreeListNode child in node.Nodes)
            {
                switch (child.CheckState)
                {
                    case CheckState.Indeterminate:
                        hasChecked = true;
                        hasUnchecked = true;
                        break;
                    case CheckState.Checked:
                        hasChecked = true;
                        break;
                    case CheckState.Unchecked:
                        hasUnchecked = true;
                        break;
                }
                // Once both flags are set, the result is Indeterminate no matter what the
                // remaining children hold.
                if (hasChecked & hasUnchecked)
                {
                    break;
                }
            }

            if (hasChecked & hasUnchecked)
            {
                node.CheckState = CheckState.Indeterminate;
            }
            else if (hasChecked)
            {
                node.CheckState = CheckState.Checked;
            }
            else if (hasUnchecked)
            {
                node.CheckState = CheckState.Unchecked;
            }

            UpdateNodeCheckState(node.ParentNode);
            NodeCheckStateChanged(node);
        }

        /// <summary>
        /// Copies the parent's state into every descendant depth-first, going through the children
        /// in reverse order. Each node's callback runs after its children's, so leaves report
        /// before their parents.
        /// </summary>
        protected virtual void UpdateChildrenCheckState(TreeListNode parentNode)
        {
            for (int i = parentNode.Nodes.Count - 1; i >= 0; i--)
            {
                TreeListNode child = parentNode.Nodes[i];
                child.CheckState = parentNode.CheckState;
                UpdateChildrenCheckState(child);
            }
            NodeCheckStateChanged(parentNode);
        }

        protected virtual void Apply()
        {
        }

        protected virtual void AfterSelect(TreeListNode node)
        {
        }

        /// <summary>
        /// Applies the renamed text for a sequence of items as one compound editor action. An item
        /// whose span equals that of the item just before it reuses that item's marker and skips
        /// the replacement, so the same span is not rewritten twice. Only adjacent duplicates are
        /// detected this way.
        /// </summary>
        protected void UpdateCurrentListMarkers(IEnumerable<IRefactorItem> currentResultsList)
        {
            try
            {
                previewEditor.StartCompoundAction(string.Empty);
                IRefactorItem previous = null;
                foreach (IRefactorItem item in currentResultsList)
                {
                    ITextMarker marker = null;
                    if (previous != null && previous.Address.TextSpan == item.Address.TextSpan)
                    {
                        marker = previous.TextMarker;
                        item.TextMarker = marker;
                    }
                    previous = item;
                    if (marker == null)
                    {
                        UpdateMarkerAndTextForResult(item, false, true);
                    }
                }
            }
            finally
            {
                previewEditor.FinishCompoundAction();
            }
        }

        /// <summary>
        /// Properties the editor does not support are skipped without error.
        /// </summary>
        private void SetEditorProperty(string name, object value)
        {
            IPropertyProvider propertyProvider = (IPropertyProvider)previewEditor;
            if (propertyProvider.IsPropertySupported(name))
            {
                propertyProvider.SetProperty(name, value);
            }
        }

        /// <summary>
        /// Creates a read-only SQL editor with outlining and a gutter, and gives it a source from
        /// the language service. It is docked into the edPreview placeholder, so edPreview must
        /// already exist.
        /// </summary>
        private void CreatePreviewEditor()
        {
            previewEditor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Sql);
            previewEditor.ReadOnly = true;
            SetEditorProperty("AllowOutlining", true);
            SetEditorProperty("GutterVisible", true);
            SetEditorProperty("DrawLineModifiers", false);
            previewEditor.EditorSource = languageService.CreateSource();
            ((IIdentifiedByMoniker)previewEditor.EditorSource).Moniker = "DEFE99AD-8116-4699-BEDA-A21C02AA76FC";
            previewEditor.KeyDown += PreviewEditorKeyDown;

            Control editorControl = (Control)previewEditor;
            editorControl.Dock = DockStyle.Fill;
            edPreview.Controls.Add(editorControl);
        }

        /// <summary>
        /// Does nothing on a disposed form. The Apply button is enabled only here, and AfterSelect
        /// receives whichever node is focused after the tree is expanded.
        /// </summary>
        protected void FinishInitialization()
        {
            if (!IsDisposed)
            {
                AcceptButton = btApply;
                CancelButton = btCancel;
                tlChanges.ForceInitialize();
                tlChanges.ExpandAll();
                ActiveControl = tlChanges;
                AfterSelect(tlChanges.FocusedNode);
                btApply.Enabled = true;
            }
        }

        private void InitializeComponent()
        {
            splitContainer = new SplitContainerControl();
            tlChanges = new DTreeList();
            mainTreeListColumn = new TreeListColumn();
            lbRename = new LabelControl();
            edPreview = new Control();
            lbPreview = new LabelControl();
            pnButtons = new FlowLayoutPanel();
            btCancel = new DSimpleButton();
            btApply = new DSimpleButton();
            tlpLayout = new TableLayoutPanel();
            pnContent = new Panel();
            tlpContent = new TableLayoutPanel();
            ((ISupportInitialize)splitContainer).BeginInit();
            ((ISupportInitialize)splitContainer.Panel1).BeginInit();
            ((ISupportInitialize)splitContainer.Panel2).BeginInit();
            ((ISupportInitialize)tlChanges).BeginInit();
            pnButtons.SuspendLayout();
            tlpLayout.SuspendLayout();
            pnContent.SuspendLayout();
            tlpContent.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Horizontal = false;
            splitContainer.Location = new Point(0, 0);
            splitContainer.Margin = new Padding(0);
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(tlChanges);
            splitContainer.Panel1.Controls.Add(lbRename);
            splitContainer.Panel1.Location = new Point(0, 0);
            splitContainer.Panel1.Name = "";
            splitContainer.Panel1.Size = new Size(637, 205);
            splitContainer.Panel1.TabIndex = 0;
            splitContainer.Panel2.Controls.Add(edPreview);
            splitContainer.Panel2.Controls.Add(lbPreview);
            splitContainer.Panel2.Location = new Point(0, 210);
            splitContainer.Panel2.Name = "";
            splitContainer.Panel2.Size = new Size(637, 347);
            splitContainer.Panel2.TabIndex = 1;
            splitContainer.Size = new Size(637, 557);
            splitContainer.SplitterPosition = 205;
            splitContainer.TabIndex = 0;
            // 
            // tlChanges
            // 
            tlChanges.Columns.AddRange(new TreeListColumn[] { mainTreeListColumn });
            tlChanges.Name = "tlChanges";
            tlChanges.OptionsBehavior.AllowRecursiveNodeChecking = true;
            tlChanges.OptionsView.AutoWidth = true;
            tlChanges.OptionsView.ShowCheckBoxes = true;
            tlChanges.CustomColumnSort += TreeListCustomColumnSort;
            tlChanges.AfterFocusNode += TreeListAfterFocusNode;
            tlChanges.AfterCheckNode += TreeListAfterCheckNode;
            tlChanges.GetSelectImage += TreeListGetSelectImage;
            // 
            // mainTreeListColumn
            // 
            mainTreeListColumn.FieldName = "Name";
            mainTreeListColumn.Name = "mainTreeListColumn";
            mainTreeListColumn.Visible = true;
            mainTreeListColumn.SortIndex = 0;
            mainTreeListColumn.SortMode = ColumnSortMode.Custom;
            mainTreeListColumn.VisibleIndex = 0;
            // 
            // lbRename
            // 
            lbRename.AllowHtmlString = true;
            lbRename.Dock = DockStyle.Top;
            lbRename.Location = new Point(0, 0);
            lbRename.Name = "lbRename";
            lbRename.Padding = new Padding(0, 0, 0, 4);
            lbRename.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbRename.TabIndex = 0;
            // 
            // edPreview
            // 
            edPreview.Dock = DockStyle.Fill;
            edPreview.Location = new Point(0, 17);
            edPreview.Name = "edPreview";
            edPreview.Size = new Size(637, 330);
            edPreview.TabIndex = 0;
            // 
            // lbPreview
            // 
            lbPreview.Dock = DockStyle.Top;
            lbPreview.Location = new Point(0, 0);
            lbPreview.Name = "lbPreview";
            lbPreview.Padding = new Padding(0, 0, 0, 4);
            lbPreview.Size = new Size(111, 17);
            lbPreview.TabIndex = 0;
            lbPreview.Text = "&Preview code changes:";
            // 
            // pnButtons
            // 
            pnButtons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pnButtons.AutoSize = true;
            pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnButtons.Controls.Add(btCancel);
            pnButtons.Controls.Add(btApply);
            pnButtons.FlowDirection = FlowDirection.RightToLeft;
            pnButtons.Location = new Point(479, 565);
            pnButtons.Margin = new Padding(0, 8, 0, 0);
            pnButtons.Name = "pnButtons";
            pnButtons.Size = new Size(158, 23);
            pnButtons.TabIndex = 1;
            // 
            // btCancel
            // 
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new Point(83, 0);
            btCancel.Margin = new Padding(0);
            btCancel.Name = "btCancel";
            btCancel.TabIndex = 4;
            // 
            // btApply
            // 
            btApply.Location = new Point(0, 0);
            btApply.Margin = new Padding(0, 0, 8, 0);
            btApply.Name = "btApply";
            btApply.TabIndex = 3;
            btApply.Click += btApply_Click;
            // 
            // tlpLayout
            // 
            tlpLayout.ColumnCount = 1;
            tlpLayout.ColumnStyles.Add(new ColumnStyle());
            tlpLayout.Controls.Add(pnContent, 0, 0);
            tlpLayout.Controls.Add(pnButtons, 0, 1);
            tlpLayout.Dock = DockStyle.Fill;
            tlpLayout.Location = new Point(8, 8);
            tlpLayout.Name = "tlpLayout";
            tlpLayout.RowCount = 2;
            tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tlpLayout.RowStyles.Add(new RowStyle());
            tlpLayout.Size = new Size(637, 588);
            tlpLayout.TabIndex = 0;
            // 
            // pnContent
            // 
            pnContent.AutoSize = true;
            pnContent.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnContent.Controls.Add(tlpContent);
            pnContent.Dock = DockStyle.Fill;
            pnContent.Location = new Point(0, 0);
            pnContent.Margin = new Padding(0);
            pnContent.Name = "pnContent";
            pnContent.Size = new Size(637, 557);
            pnContent.TabIndex = 0;
            // 
            // tlpContent
            // 
            tlpContent.ColumnCount = 1;
            tlpContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            tlpContent.Controls.Add(splitContainer, 0, 0);
            tlpContent.Dock = DockStyle.Fill;
            tlpContent.Location = new Point(0, 0);
            tlpContent.Name = "tlpContent";
            tlpContent.RowCount = 1;
            tlpContent.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            tlpContent.Size = new Size(637, 557);
            tlpContent.TabIndex = 0;
            // 
            // RenamePreviewForm
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            ClientSize = new Size(653, 604);
            Controls.Add(tlpLayout);
            KeyPreview = true;
            MinimumSize = new Size(220, 280);
            Name = "RenamePreviewForm";
            Padding = new Padding(8);
            Text = "Preview Changes - Rename";
            KeyDown += FormKeyDown;
            ((ISupportInitialize)splitContainer.Panel1).EndInit();
            ((ISupportInitialize)splitContainer.Panel2).EndInit();
            ((ISupportInitialize)splitContainer).EndInit();
            ((ISupportInitialize)tlChanges).EndInit();
            pnButtons.ResumeLayout(false);
            pnButtons.PerformLayout();
            tlpLayout.ResumeLayout(false);
            tlpLayout.PerformLayout();
            pnContent.ResumeLayout(false);
            tlpContent.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Sorts the single column through GetCompareResult, passing along the tree list's own
        /// result as the fallback.
        /// </summary>
        private void TreeListCustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            RefactorTreeNode first = GetRefactorNode(e.Node1);
            RefactorTreeNode second = GetRefactorNode(e.Node2);
            e.Result = GetCompareResult(first, second, e.Result);
        }

        /// <summary>
        /// Non-null records sort before null ones, since false compares below true. Records of
        /// different types keep the incoming result, and records of the same type are ordered by
        /// Name, case-insensitively and culture-invariantly.
        /// </summary>
        protected virtual int GetCompareResult(RefactorTreeNode first, RefactorTreeNode second, int result)
        {
            int nullCompare = (first == null).CompareTo(second == null);
            if (nullCompare != 0)
            {
                return nullCompare;
            }
            if (first == null || first.GetType() != second.GetType())
            {
                return result;
            }
            return StringComparer.InvariantCultureIgnoreCase.Compare(first.Name, second.Name);
        }

        private void TreeListGetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            // With no icon value, NodeImageIndex is left untouched.
            int? icon = GetNodeIcon(e.Node);
            if (icon.HasValue)
            {
                e.NodeImageIndex = ServiceManager.Images.GetImageIndex(icon.Value, SkinColors.All);
            }
        }

        /// <summary>
        /// Returns one fixed image id for items, another for category declaration nodes, and null
        /// for everything else.
        /// </summary>
        protected virtual int? GetNodeIcon(TreeListNode node)
        {
            RefactorTreeNode refactorNode = GetRefactorNode(node);
            if (refactorNode == null)
            {
                return null;
            }
            if (refactorNode is IRefactorItem)
            {
                return 48;
            }
            DeclarationNode objectNode = refactorNode as DeclarationNode;
            if (objectNode != null && objectNode.NodeType == RefactorNodeType.Category)
            {
                return 32;
            }
            return null;
        }

        protected RefactorTreeNode GetRefactorNode(TreeListNode node)
        {
            return tlChanges.GetDataRecordByNode(node) as RefactorTreeNode;
        }

        private void LocalizeComponents()
        {
            lbPreview.Text = ZalbeLiaRes.RenamePreviewForm_lbPreview_Text;
            Text = ZalbeLiaRes.RenamePreviewForm_this_Text;
        }

        private void TreeListAfterFocusNode(object sender, NodeEventArgs e)
        {
            AfterSelect(e.Node);
        }

        /// <summary>
        /// Selects the checked node, opens one compound editor action, clears the pending list, and
        /// then propagates the state down and up before repainting. The finally block resets the
        /// guard, lets EndUpdateAfterCheck rewrite the collected items, and closes the compound
        /// action, so all the edits are grouped as a single action.
        /// </summary>
        private void TreeListAfterCheckNode(object sender, NodeEventArgs e)
        {
            if (isUpdatingCheckState)
            {
                return;
            }
            isUpdatingCheckState = true;
            try
            {
                e.Node.Selected = true;
                previewEditor.StartCompoundAction(string.Empty);
                BeginUpdateAfterCheck();
                UpdateChildrenCheckState(e.Node);
                UpdateNodeCheckState(e.Node.ParentNode);
                tlChanges.InvalidateNodes();
            }
            finally
            {
                isUpdatingCheckState = false;
                EndUpdateAfterCheck();
                previewEditor.FinishCompoundAction();
            }
        }

        private void btApply_Click(object sender, EventArgs e)
        {
            Apply();
        }

        private void FormKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Tab)
            {
                // Tab is handled at the form level so it moves focus between controls instead of
                // being typed into the preview editor; Shift+Tab moves it backward.
                ProcessTabKey(!e.Shift);
                e.Handled = true;
            }
        }

        private void PreviewEditorKeyDown(object sender, KeyEventArgs e)
        {
            // Matches Ctrl+C only when no other modifier is held, and copies only if the editor
            // implements IClipboardUser.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
            {
                IClipboardUser clipboardUser = previewEditor as IClipboardUser;
                if (clipboardUser != null)
                {
                    clipboardUser.Copy();
                }
            }
        }

        /// <summary>
        /// Lets shortcuts bound to the text editor context apply while this form is active.
        /// </summary>
        public string ShortcutContext
        {
            get { return "TextEditor"; }
        }

        /// <summary>
        /// Commands are routed to edPreview when it is a command target; otherwise they go to an
        /// empty target list.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            return ServiceManager.Commands.InvokeCommand(command, instance, GetCommandTargets());
        }

        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            return ServiceManager.Commands.UpdateCommand(command, instance, GetCommandTargets());
        }

        /// <summary>
        /// The form keeps no handlers of its own: it hands its commands to the preview host.
        /// </summary>
        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
            // Any call throws NotSupportedException.
            throw new NotSupportedException();
        }

        private IList<ICommandTarget> GetCommandTargets()
        {
            List<ICommandTarget> targets = new List<ICommandTarget>();
            ICommandTarget target = edPreview as ICommandTarget;
            if (target != null)
            {
                targets.Add(target);
            }
            return targets;
        }

        /// <summary>
        /// Wraps the matched part of the display text in background and foreground color tags taken
        /// from the skin's search highlight. If the match spans more than one line, the highlight
        /// runs to the end of the text. The closing tag is inserted first so the start index stays
        /// valid; for example, "Customer" with X from 0 to 4 becomes tags around "Cust" followed by
        /// "omer".
        /// </summary>
        private void TreeListCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            TextSpan matchingSpan = ((RefactorTreeNode)e.Node.TreeList.GetDataRecordByNode(e.Node)).MatchingSpan;
            if (matchingSpan != null)
            {
                AppearanceDefault highlight = LookAndFeelHelper.GetHighlightSearchAppearance(LookAndFeel, false);
                StringBuilder text = new StringBuilder((string)e.Value);
                int endIndex = matchingSpan.Size.Height > 0 ? text.Length : matchingSpan.End.X;
                text.Insert(endIndex, "</color></backcolor>");
                text.Insert(matchingSpan.Start.X, "<backcolor=" + ColorTranslator.ToHtml(highlight.BackColor) + "><color=" + ColorTranslator.ToHtml(highlight.ForeColor) + ">");
                e.DisplayText = text.ToString();
            }
        }
    }
}
