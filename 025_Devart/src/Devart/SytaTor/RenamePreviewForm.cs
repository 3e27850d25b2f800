/*
 * A base dialog that previews a rename refactoring, with a tri-state tree of changes above a
 * read-only code editor. Checking or unchecking a node pushes its state down to its children and
 * recomputes its ancestors. The abstract NodeCheckStateChanged is called for every node touched,
 * and toUpdateResultsList is then replayed into the editor, rewriting text and markers inside one
 * compound editor action. Navigating to an item gives it a write marker and turns the previous one
 * back into a read marker. The constructor builds the designer controls, strings and editor, and
 * then either shows the layout at once or leaves a wait control up until FinishInitialization
 * runs. HighlightNodeVC draws each item's source line in the tree with the matched span filled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common.Serialization;
using Microsoft.Win32;
using System.Drawing;
using TextSpan = Devart.Shell.TextSpan;
using Control = System.Windows.Forms.Control;
using CheckState = Crownwood.DotNetMagic.Controls.CheckState;

namespace Devart.SytaTor
{
	/// <summary>
	/// Provides base functions used by generated classes when preview refactor dialog box is opened
	/// </summary>
    public abstract class RenamePreviewForm : SizeableDialog, ICommandTarget
	{
		#region Fields

		/// <summary>
		/// Supplies the source object for the preview editor, so it must be set before
		/// InitializeEditor runs.
		/// </summary>
		protected IDbLanguageService languageService;
		protected ICodeEditor previewEditor;
		/// <summary>
		/// The item shown as focused. Its marker is the write type, and EndUpdateAfterCheck
		/// compares against it to keep that marker type.
		/// </summary>
		protected IRefactorItem currentResult;
		protected CustomTreeView tvChanges;
		protected DevExpress.XtraEditors.LabelControl lbRename;
		protected DevExpress.XtraEditors.LabelControl lbPreview;
		/// <summary>
		/// A designer placeholder that InitializeEditor hands to SubstituteControl together with
		/// the editor. GetCommandTargetChain later casts whatever it holds.
		/// </summary>
		protected Control edPreview;
		protected DevExpress.XtraEditors.SimpleButton btApply;
		protected DevExpress.XtraEditors.SimpleButton btCancel;
		protected DevExpress.XtraEditors.SplitContainerControl splitContainer;
		protected TableLayoutPanel tlpLayout;
		private Panel pnSplitBacking;
		private FlowLayoutPanel pnButtons;
		/// <summary>
		/// Stays in Controls until FinishInitialization swaps it for tlpLayout.
		/// </summary>
		private WaitControl waitControl;

		#endregion

		#region Protected constructor

		/// <summary>
		/// Constructor, creates RenamePreviewForm
		/// </summary>
		/// <param name="languageService">Affected language service</param>
		/// <param name="intializeImmidiatetly">
		/// Whether to create the full form immediatelly or show wait control during
		/// initialization of children controls
		/// </param>
		protected RenamePreviewForm(IDbLanguageService languageService, bool intializeImmidiatetly = true)
		{
			// Must precede InitializeEditor, which calls languageService.CreateSource.
			this.languageService = languageService;
			useRegistrySaving = true;
			LayoutInfo = Shell.Common.Utils.LayoutInfo.OkCancelHelp;

			InitializeComponent();
			InitializeStrings();
			InitializeEditor();

			// When false, the wait control stays visible and the derived class has to call
			// FinishInitialization itself.
			if (intializeImmidiatetly)
			{
				FinishInitialization();
			}

			// Runs whether or not the layout was shown, because the tree exists from
			// InitializeComponent onward.
			tvChanges.NodeVC = new HighlightNodeVC();
			tvChanges.ImageList = ServiceManager.Images.Images;

			tvChanges.AfterCheck += tvChanges_AfterCheck;
			tvChanges.KeyDown += tvChanges_KeyDown;

			btApply.Text = Shell.GlossaryRes.ApplyButton;
			btCancel.Text = Shell.GlossaryRes.CancelButton;
		}

		#endregion
		
		#region Panels overrides

		protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Each pane gets a minimum of a quarter of the form height. For example, a height of
            // 582 gives 145 pixels per pane.
            if (splitContainer != null)
				splitContainer.Panel2.MinSize = splitContainer.Panel1.MinSize = Height / 4;
        }

		#endregion
		
		#region Registry stuff

		protected override void LoadRegistryAdditionalInfo(RegistryKey key)
		{
			base.LoadRegistryAdditionalInfo(key);

			// A missing or non-integer value leaves the designer default of 250.
			object splitterPosition = key.GetValue("SplitPosition");

			if (splitterPosition is int)
				splitContainer.SplitterPosition = (int)splitterPosition;
		}

		protected override void SaveRegistryAdditionalInfo(RegistryKey key)
		{
			base.SaveRegistryAdditionalInfo(key);

			key.SetValue("SplitPosition", splitContainer.SplitterPosition);
		}

		#endregion

		#region Protected members

		/// <summary>
		/// Selects the first node of the changes tree
		/// </summary>
		protected void SelectFirstItem()
		{
			// On an empty tree the selection is left unchanged.
			if (tvChanges.Nodes.Count > 0)
				tvChanges.SelectedNode = tvChanges.Nodes[0];
		}

		/// <summary>
		/// Creates new tree view node and returns it
		/// </summary>
		/// <param name="text">Node text</param>
		/// <param name="tag">Node tag</param>
		/// <param name="imageId">
		/// Specifies the resource identifier of a node image 
		/// - value that was previously passed to 
		/// Children.Add(IImageProvider imageProvider, string resourceName)
		/// </param>
		/// <returns>Returns a new Node with specified text and tag.</returns>
		protected Node CreateTreeViewNode(string text, object tag, int imageId)
		{
			// The text is cut to its first non-empty line and to at most 200 characters.
			Node node = new Node(HighlightNodeVC.PrepareText(text));

			// New nodes start checked, so every change is included until the user unchecks it.
			node.CheckState = CheckState.Checked;
			node.Expanded = true;
			node.Tag = tag;

			// A negative imageId leaves the node without an image.
			if (imageId >= 0)
				node.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);

			return node;
		}

		/// <summary>
		/// Returns text for nodes in the green rectangles
		/// </summary>
		/// <param name="item">
		/// Refactoring item whose text should be processed
		/// and returned.
		/// </param>
		/// <returns>
		/// new text
		/// </returns>
		protected virtual string GetTextForMarker(IRefactorItem item)
		{
			return item.OriginalText;
		}

		/// <summary>
		/// The old marker is removed and its span taken, because that span follows text already
		/// replaced; with no marker the original Address span is used. With rename set, the span
		/// text is replaced by RenameWithText or GetTextForMarker, and the span end moves to fit.
		/// For example, a span from column 10 to 13 replaced by "Customer" ends at 18. A new marker
		/// is added either way, write type if focused and read type otherwise.
		/// </summary>
		protected virtual void UpdateMarkerAndTextForResult(IRefactorItem result, bool focused, bool rename)
		{
			TextSpan span;
			var oldMarker = result.TextMarker;

			if (oldMarker != null)
			{
				span = oldMarker.TextSpan;
				oldMarker.Delete();
			}
			else
				span = new TextSpan(result.Address.TextSpan.Start, result.Address.TextSpan.End);

			if (rename)
			{
				// previewEditor readonly status must be corrected
				previewEditor.ReadOnly = false;

				// Captured only on the first rewrite, so GetTextForMarker can restore the original
				// text after unchecking.
				if (result.OriginalText == null)
					result.OriginalText = previewEditor.GetSpanText(span);

				if (result.PerformRenaming)
				{
					previewEditor.ReplaceText(span.Start, span.End, result.RenameWithText);
					// The end is set relative to Left, so the span covers exactly the inserted
					// text.
					span.Right = span.Left + result.RenameWithText.Length;
				}
				else
				{
					string newText = GetTextForMarker(result);

					previewEditor.ReplaceText(span.Start, span.End, newText);
					span.Right = span.Left + newText.Length;
				}

				// Puts back the read-only state that InitializeEditor set.
				previewEditor.ReadOnly = true;
			}

			result.TextMarker = previewEditor.Markers.Add(focused ? TextMarkerType.SymbolReferenceWrite : TextMarkerType.SymbolReferenceRead, span);
		}

		/// <summary>
		/// Passing rename false changes only marker types, never text. The previous item is demoted
		/// before the new one is promoted.
		/// </summary>
		protected void NavigateToResult(IRefactorItem result)
		{
			if (currentResult != null)
				UpdateMarkerAndTextForResult(currentResult, false, false);

			currentResult = result;

			if (currentResult != null)
			{
				UpdateMarkerAndTextForResult(currentResult, true, false);
				previewEditor.CaretPosition = currentResult.Address.TextSpan.End;
				previewEditor.CaretPosition = currentResult.Address.TextSpan.Start;
			}
			else
			{
				// A null result sends the caret to the start of the document.
				previewEditor.CaretPosition = new Point(0, 0);
			}

		}

		#endregion

		#region Private and protected members

		/// <summary>
		/// Results whose markers and text are updated after check state changes
		/// </summary>
		protected List<IRefactorItem> toUpdateResultsList = new List<IRefactorItem>();

		/// <summary>
		/// Clears the list so only items from the current check change are rewritten.
		/// </summary>
		private void BeginUpdateAfterCheck()
		{
			toUpdateResultsList.Clear();
		}

		/// <summary>
		/// Takes the results list collected in NodeCheckStateChanged method
		/// and updates previewEditor regole results to correspond them
		/// </summary>
		protected virtual void EndUpdateAfterCheck()
		{
			// Items are replayed in the order NodeCheckStateChanged added them.
			foreach(IRefactorItem result in toUpdateResultsList)
				UpdateMarkerAndTextForResult(result, (result == currentResult), true);
		}

		/// <summary>
		/// Derives a node's state from its children: mixed gives Grayed, all checked gives Checked,
		/// all unchecked gives Unchecked. A node without children keeps its state. It then recurses
		/// up to the root.
		/// </summary>
		protected void UpdateNodeCheckState(Node node)
		{
			if (node == null)
				return;

			bool someChildrenChecked = false, someChildrenNotChecked = false;
			foreach (Node node2 in node.Nodes)
			{
				switch (node2.CheckState)
				{
					case CheckState.Grayed:
						someChildrenChecked = someChildrenNotChecked = true;
						break;
					case CheckState.Checked:
						someChildrenChecked = true;
						break;
					default:
						Debug.Assert(node2.CheckState == CheckState.Unchecked);
						someChildrenNotChecked = true;
						break;
				}
				// Once both flags are set the result is Grayed, so the remaining children need not
				// be read.
				if (someChildrenChecked && someChildrenNotChecked)
					break;
			}

			if (someChildrenChecked && someChildrenNotChecked)
				node.CheckState = CheckState.Grayed;
			else if (someChildrenChecked)
				node.CheckState = CheckState.Checked;
			else if (someChildrenNotChecked)
				node.CheckState = CheckState.Unchecked;

			// The recursion stops at the root, whose null Parent returns at the top.
			UpdateNodeCheckState(node.Parent);
			NodeCheckStateChanged(node);
		}

		/// <summary>
		/// Copies the parent's state into each child depth-first, calling NodeCheckStateChanged for
		/// each node after its children.
		/// </summary>
		protected virtual void UpdateChildrenCheckState(Node parentNode)
		{
			// Move backwards to start unchecking nodes
			// from result nodes with result.Address.TextSpan.Start value closer to 0
			// to correrctly reset line offsets.
			for(int i = parentNode.Nodes.Count - 1; i >= 0; i--)
			{
				Node node = parentNode.Nodes[i];

                node.CheckState = parentNode.CheckState;
				UpdateChildrenCheckState(node);
			}

			NodeCheckStateChanged(parentNode);
		}

		protected virtual void Apply()
		{
		}

		protected virtual void AfterSelect(Node node)
		{
		}

		/// <summary>
		/// Implemented by derived classes, and called for every node whose state is set or
		/// recomputed during a check change.
		/// </summary>
		protected abstract void NodeCheckStateChanged(Node node);

		/// <summary>
		/// Rewrites and marks every item with a read marker inside one compound editor action. The
		/// finally block closes that action even if an update throws.
		/// </summary>
		protected void UpdateCurrentListMarkers(IEnumerable<IRefactorItem> currentResultsList)
		{
			try
			{
				previewEditor.StartCompoundAction(string.Empty);

				IRefactorItem prevResult = null;

				foreach (IRefactorItem result in currentResultsList)
				{
					ITextMarker alreadyAddedTextMarker = null;
					// Consecutive items with the same span share one occurrence. Only the first is
					// replaced and marked, the others take its marker, otherwise the same text would
					// be replaced twice.
					if (prevResult != null && prevResult.Address.TextSpan == result.Address.TextSpan) // for rename ops
					{
						alreadyAddedTextMarker = prevResult.TextMarker;
						result.TextMarker = alreadyAddedTextMarker;
					}
					prevResult = result;
					if (alreadyAddedTextMarker == null)
						UpdateMarkerAndTextForResult(result, false, true);
				}
			}
			finally
			{
				previewEditor.FinishCompoundAction();
			}
		}

		/// <summary>
		/// Properties the editor does not report as supported are skipped instead of being set.
		/// </summary>
		private void SetEditorProperty(string property, object value)
		{
			if (previewEditor.IsPropertySupported(property))
				previewEditor.SetProperty(property, value);
		}

		/// <summary>
		/// Builds the read-only preview editor, gives it a source from the language service, and
		/// puts it in place of the edPreview placeholder.
		/// </summary>
		private void InitializeEditor()
		{
			previewEditor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.CodeEditor);
			previewEditor.ReadOnly = true;
			SetEditorProperty("AllowOutlining", true);
			SetEditorProperty("GutterVisible", true);
			SetEditorProperty("DrawLineModifiers", false);
			SetEditorProperty("AllowSplit", false);
			previewEditor.Source = languageService.CreateSource();
			previewEditor.Source.Moniker = "DEFE99AD-8116-4699-BEDA-A21C02AA76FC"; //do not show editor caption;

			previewEditor.KeyDown += previewEditor_KeyDown;

			Shell.Common.Utils.MiscUtils.SubstituteControl(previewEditor, ref edPreview, true);
		}

		/// <summary>
		/// Replaces the wait control with the main layout
		/// </summary>
		protected void FinishInitialization()
		{
			// The form may already be disposed when deferred initialization finishes.
			if (!IsDisposed)
			{
				Controls.Remove(waitControl);
				Controls.Add(tlpLayout);
				AcceptButton = btApply;
				CancelButton = btCancel;
				ActiveControl = tvChanges;
			}
		}

		#endregion

		#region Designer code
		/// <summary>
		/// Builds a two-row table, with the split container filling the top row and right-aligned
		/// buttons in the bottom row. Only waitControl is added to the form here, and tlpLayout is
		/// attached later.
		/// </summary>
		private void InitializeComponent()
		{
			lbPreview = new DevExpress.XtraEditors.LabelControl();
			edPreview = new Control();
			lbRename = new DevExpress.XtraEditors.LabelControl();
			tvChanges = new CustomTreeView();
			btApply = new DevExpress.XtraEditors.SimpleButton();
			btCancel = new DevExpress.XtraEditors.SimpleButton();
			pnSplitBacking = new Panel();
			splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
			tlpLayout = new TableLayoutPanel();
			pnButtons = new FlowLayoutPanel();
			waitControl = new WaitControl();
			tlpLayout.SuspendLayout();
			pnSplitBacking.SuspendLayout();
			splitContainer.SuspendLayout();
			pnButtons.SuspendLayout();
			SuspendLayout();
			// 
			// tlpLayout
			// 
			tlpLayout.Name = "tlpLayout";
			tlpLayout.Dock = DockStyle.Fill;
			tlpLayout.Controls.Add(pnSplitBacking, 0, 0);
			tlpLayout.Controls.Add(pnButtons, 0, 1);
			tlpLayout.RowCount = 2;
			tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.ColumnCount = 1;
			tlpLayout.ColumnStyles.Add(new ColumnStyle());
			// 
			// pnButtons
			// 
			pnButtons.Margin = new Padding(0, 8, 0, 0);
			pnButtons.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			pnButtons.Name = "pnButtons";
			pnButtons.AutoSize = true;
			pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			pnButtons.FlowDirection = FlowDirection.RightToLeft;
			pnButtons.Controls.Add(btCancel);
			pnButtons.Controls.Add(btApply);
			// 
			// lbPreview
			// 
			lbPreview.Dock = DockStyle.Top;
			lbPreview.Padding = new Padding(0, 0, 0, 4);
			lbPreview.AutoSize = true;
			lbPreview.Name = "lbPreview";
			lbPreview.Size = new Size(119, 13);
			lbPreview.TabIndex = 0;
			lbPreview.Text = "&Preview code changes:";
			// 
			// edPreview
			// 
			edPreview.Dock = DockStyle.Fill;
			edPreview.Padding = new Padding(0, 4, 0, 0);
			edPreview.BackColor = System.Drawing.SystemColors.HotTrack;
			edPreview.Location = new System.Drawing.Point(0, 21);
			edPreview.Size = new System.Drawing.Size(100, 100);
			edPreview.Name = "edPreview";
			edPreview.TabIndex = 2;
			// 
			// lbRename
			// 
			lbRename.Dock = DockStyle.Top;
			lbRename.Padding = new Padding(0, 0, 0, 4);
			lbRename.AutoSize = true;
			lbRename.Location = new System.Drawing.Point(0, 0);
			lbRename.Name = "lbRename";
			lbRename.Size = new System.Drawing.Size(96, 13);
			lbRename.TabIndex = 0;
			lbRename.Text = "&Rename '{0}' to '{1}':";
			// 
			// tvChanges
			// 
			tvChanges.Dock = System.Windows.Forms.DockStyle.Fill;
			tvChanges.AutoEdit = false;
			tvChanges.CheckStates = Crownwood.DotNetMagic.Controls.CheckStates.TriState;
			tvChanges.FocusNode = null;
			tvChanges.HotBackColor = System.Drawing.Color.Empty;
			tvChanges.HotForeColor = System.Drawing.Color.Empty;
			tvChanges.IgnoreEnsureDisplayedH = true;
			tvChanges.Infotips = false;
			tvChanges.LabelEdit = false;
			tvChanges.Location = new System.Drawing.Point(0, 17);
			tvChanges.Name = "tvChanges";
			tvChanges.SelectedNode = null;
			tvChanges.TabIndex = 1;
			tvChanges.AfterSelect += tvChanges_AfterSelect;
			// 
			// btApply
			// 
			btApply.Margin = new Padding(0, 0, 8, 0);
			btApply.Location = new System.Drawing.Point(335, 544);
			btApply.Name = "btApply";
			btApply.TabIndex = 3;
			btApply.Click += btApply_Click;
			// 
			// btCancel
			// 
			btCancel.Margin = new Padding(0);
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Name = "btCancel";
			btCancel.Size = new Size(75, 23);
			btCancel.TabIndex = 4;
			// 
			// pnSplitBacking
			// 
			pnSplitBacking.Dock = DockStyle.Fill;
			pnSplitBacking.Margin = new Padding(0);
			pnSplitBacking.Padding = new Padding(0);
			pnSplitBacking.AutoSize = true;
			pnSplitBacking.Name = "pnSplitBacking";
			pnSplitBacking.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			pnSplitBacking.Controls.Add(splitContainer);
			// 
			// splitContainer
			// 
			splitContainer.Margin = new Padding(0);
			splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			splitContainer.Location = new System.Drawing.Point(0, 0);
			splitContainer.Name = "splitContainer";
			splitContainer.Horizontal = false;
			splitContainer.SplitterPosition = 250;
			splitContainer.TabIndex = 0;
			splitContainer.Panel1.Controls.Add(tvChanges);
			splitContainer.Panel1.Controls.Add(lbRename);
			splitContainer.Panel2.Controls.Add(edPreview);
			splitContainer.Panel2.Controls.Add(lbPreview);
			// 
			// waitControl
			// 
			waitControl.Active = true;
			waitControl.AutoSize = true;
			waitControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			waitControl.Cursor = Cursors.WaitCursor;
			waitControl.Description = "Initializing...";
			waitControl.DrawBorder = true;
			waitControl.Location = new System.Drawing.Point(182, 291);
			waitControl.Margin = new Padding(0);
			waitControl.Name = "waitControl";
			waitControl.Padding = new Padding(1);
			waitControl.Anchor = AnchorStyles.None;
			waitControl.TabIndex = 0;
			waitControl.Visible = true;
			// 
			// PreviewForm
			// 
			Padding = new Padding(8);
			ClientSize = new System.Drawing.Size(513, 582);
			KeyPreview = true;
			HelpButton = true;
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(220, 280);
			Name = "RefactorPreviewForm";
			Text = "Preview Changes - Rename";

			KeyDown += RefactorPreviewForm_KeyDown;
			pnButtons.ResumeLayout(false);
			pnButtons.PerformLayout();
			splitContainer.ResumeLayout(false);
			splitContainer.PerformLayout();
			pnSplitBacking.ResumeLayout(false);
			pnSplitBacking.PerformLayout();
			tlpLayout.ResumeLayout(false);
			tlpLayout.PerformLayout();
			Controls.Add(waitControl);
			ResumeLayout();
		}

		/// <summary>
		/// Replaces the designer texts with resource strings.
		/// </summary>
		private void InitializeStrings()
		{
			lbPreview.Text = ZalbeLiaRes.RenamePreviewForm_lbPreview_Text;
			lbRename.Text = ZalbeLiaRes.RenamePreviewForm_lbRename_Text;
			Text = ZalbeLiaRes.RenamePreviewForm_this_Text;
			waitControl.Description = ZalbeLiaRes.RenamePreviewForm_waitControl_Description;
		}
		#endregion

		#region Form's controls event handlers

		private void btApply_Click(object sender, EventArgs e)
		{
			Apply();
		}

		private void tvChanges_AfterSelect(TreeControl tc, NodeEventArgs e)
		{
			AfterSelect(e.Node);
		}

		/// <summary>
		/// KeyPreview is on, so the form receives this key before the focused control.
		/// </summary>
		private void RefactorPreviewForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Tab)
			{
				// The form handles Tab itself so focus moves to the next control, or the previous
				// one with Shift, and the key is not passed on.
				ProcessTabKey(!e.Shift);
				e.Handled = true;
			}
		}

		private void previewEditor_KeyDown(object sender, KeyEventArgs e)
		{
			// Fires only for Ctrl+C with no other modifier.
			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
			{
				IClipboardUser copyable = previewEditor as IClipboardUser;
				if (copyable != null)
					copyable.Copy();
			}
		}
		
		private void tvChanges_KeyDown(object sender, KeyEventArgs e)
		{
			// Toggling Checked raises AfterCheck, which starts the full cascade.
			if (e.KeyCode == Keys.Space && tvChanges.SelectedNode != null)
				tvChanges.SelectedNode.Checked = !tvChanges.SelectedNode.Checked;
		}

		/// <summary>
		/// Blocks re-entry, because the cascade sets CheckState on other nodes and that would raise
		/// AfterCheck again.
		/// </summary>
		private bool supressCheckStateChanges = false;

		/// <summary>
		/// Order matters: the list is cleared, the state is pushed down and then up, and the
		/// collected items are rewritten in the finally block before the compound action is closed.
		/// That way all edits land together even if a step throws.
		/// </summary>
		private void tvChanges_AfterCheck(TreeControl tc, NodeEventArgs e)
		{
			if (supressCheckStateChanges)
				return;

			supressCheckStateChanges = true;

			try
			{
				tvChanges.SelectedNode = e.Node;

				previewEditor.StartCompoundAction(string.Empty);
				
				BeginUpdateAfterCheck();
				UpdateChildrenCheckState(e.Node);
				UpdateNodeCheckState(e.Node.Parent);

				// Refreshes the preview for the clicked node through the same path as a selection
				// change.
				tvChanges.OnAfterSelect(e.Node);
			}
			finally
			{
				supressCheckStateChanges = false;

				EndUpdateAfterCheck();
				
				previewEditor.FinishCompoundAction();
			}
		}

		#endregion

		#region Properties

		public string ShortcutContext
		{
			get { return "TextEditor"; }
		}

		#endregion

		#region ICommandTarget Members 

		/// <inheritdoc />
		public Shell.CommandStatus InvokeCommand(ICommand command, object instance)
		{
			// Commands are routed only through the chain built by GetCommandTargetChain.
			return Shell.ServiceManager.Commands.InvokeCommand(command, instance, GetCommandTargetChain());
		}

		/// <inheritdoc />
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			// Registering handlers on this dialog is not supported.
			throw new InvalidOperationException();
		}

		/// <inheritdoc />
		public Shell.CommandStatus UpdateCommand(ICommand command, object instance)
		{
			return Shell.ServiceManager.Commands.UpdateCommand(command, instance, GetCommandTargetChain());
		}

		private IList<ICommandTarget> GetCommandTargetChain()
		{
			List<ICommandTarget> result = new List<ICommandTarget>();

			// If edPreview does not implement ICommandTarget, the chain is empty.
			ICommandTarget commandTarget = edPreview as ICommandTarget;
			if (commandTarget != null)
				result.Add(commandTarget);

			return result;
		}


		#endregion
    }


    /// <summary>
	/// Displaying highlightened lines with offsets
	/// </summary>
	internal sealed class HighlightNodeVC : DefaultNodeVC
	{
		#region Local variables
		/// <summary>
		/// Shared by all instances for both measuring and drawing, so tab stops are reset before
		/// each use.
		/// </summary>
		private static readonly StringFormat stringFormat;
		private readonly Color highLightBackColor;
		#endregion

		#region Construction & Destruction
		static HighlightNodeVC()
		{
			stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Near;
			stringFormat.LineAlignment = StringAlignment.Center;
		}

		/// <summary>
		/// Without a visual style service, the system control light color is used.
		/// </summary>
		public HighlightNodeVC()
		{
			IVisualStyleService styleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (styleService != null)
				highLightBackColor = styleService.GetColor(SkinColors.HighlightSoft);
			else
				highLightBackColor = SystemColors.ControlLight;
		}
		#endregion

		#region overrides
		public override Size GetCheckSize(TreeControl tc, Node n)
		{
			// A node with no tag and no children gets no checkbox.
			if (n.Tag == null && n.Nodes.Count == 0) // to draw a checkbox only for top level nodes and nodes with children
				return Size.Empty;

			return base.GetCheckSize(tc, n);
		}

		public override Size GetTextSize(TreeControl tc, Node n, Graphics g)
		{
			// The tab width is the width of eight spaces. A trailing dot is measured and its own
			// width subtracted, because MeasureString ignores trailing spaces.
			stringFormat.SetTabStops(0, new float[] { (int)(g.MeasureString("        .", n.NodeFont).Width - g.MeasureString(".", n.NodeFont).Width) });

			SizeF size = g.MeasureString(n.Text, n.NodeFont, Int32.MaxValue, stringFormat);

			// The height is 1.25 times the font height. For example, a font height of 16 gives 20.
			return new Size((int)(size.Width + 1), (int)(n.NodeFont.Height * 1.25));// This "+ 1" is important. For some reason we draw the node text like "Sdk..." sometimes. 
		}

		/// <summary>
		/// Item nodes other than roots draw their source line, filling the area behind the matched
		/// span.
		/// </summary>
		public override void DrawText(TreeControl tc, Node n, Graphics g, Rectangle rect, int hotLeft)
		{
			IRefactorItem refactorItem = n.Tag as IRefactorItem;
			if (refactorItem == null || IsRootNode(tc, n))
			{
				base.DrawText(tc, n, g, rect, hotLeft);
				return;
			}

			string text = PrepareText(refactorItem.MatchTextLine);

			// We remove any whitespaces to correspond info from Address property
			int removedLength = 0;
			// Counts the leading spaces and tabs so the Address column can be shifted. For
			// example, "    SELECT x" with Left 11 and 4 removed gives startIndex 7, the x in
			// "SELECT x".
			while(removedLength < text.Length && (text[removedLength] == ' ' || text[removedLength] == '\t'))
				removedLength++;

			text = text.Trim();
			int startIndex = refactorItem.Address.TextSpan.Left - removedLength;
			int length = refactorItem.Address.TextSpan.Size.Width;

			Color defaultForeColor = n.ForeColor;
			var filler = new SolidBrush(highLightBackColor);
			// When selected, the whole row gets the highlight colour and the match is filled with
			// the tree background instead.
			if (n.IsSelected)
			{
				g.FillRectangle(filler, rect);
				filler.Color = tc.BackColor;
			}

			stringFormat.SetTabStops(0, new float[] { (int)(g.MeasureString("        .", n.NodeFont).Width - g.MeasureString(".", n.NodeFont).Width) });

			// False positives for LMR are possible - don't want to get an exception about start index being greater than length
			if (startIndex + length <= text.Length)
			{
				stringFormat.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(startIndex, length) });

				Region[] regions = g.MeasureCharacterRanges(text, n.NodeFont, rect, stringFormat);
				// Only one character range is measured, so only the first region is filled.
				g.FillRectangle(filler, regions[0].GetBounds(g));
				foreach (Region region in regions)
					region.Dispose();
			}

			using (var brush = new SolidBrush(defaultForeColor))
				g.DrawString(text, n.NodeFont, brush, rect, stringFormat);

			filler.Dispose();
		}

		#endregion
		
		internal static string PrepareText(string text)
		{
			// Empty entries are dropped, so leading blank lines are skipped. If every line is
			// empty, the text is kept as is.
			string[] lines = text.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
			if (lines != null && lines.Length > 0)
				text = lines[0];

			// 196 characters plus " ..." gives exactly 200.
			if (text.Length > 200)
				text = text.Substring(0, 196) + " ...";
			return text;
		}
	}
}
