/*
 * A tool window that shows the output service's panes in one read-only text editor, showing only
 * the active pane at a time. The constructor builds the toolbar, a toggle item per pane and a
 * context menu, then subscribes to the output window's ActivePaneChanged and OutputAdded events.
 * On a pane switch the editor text is replaced from that pane's StringBuilder; new output is
 * appended only when it targets the active pane. Each OutputPane keeps its own text, a caret
 * position, a flag for whether the caret follows new output, and a map from line index to error
 * used by Go To Error and double-click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.UI;
using DevExpress.XtraBars;

namespace Devart.Shell.Studio
{
    [ToolWindow(Id = "34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3",
                ImageId = 24,
                Name = "OutputCaption",
                Resource = typeof(ShellSR),
                Feature = "Output")]
	internal class OutputControl : ToolWindowControlWithToolbar,
		IClipboardUser, ITextSearchProvider
	{
		/// <summary>
		/// Stays null when no text editor service is available; the constructor's hookup block is
		/// then skipped.
		/// </summary>
		ITextEditor outputControl;

		public OutputControl()
		{
			#region Designer

			// InitDesigner sets the Clear All caption first; InitResources must run after it so
			// the resource caption replaces it.
			InitDesigner();

			#endregion

			InitResources();

			InitializeEditor();

			HelpKeyword = CommonHelpKeywords.Output;

            // The image list is assigned before CreatePanes so that the image indexes set on the
            // pane items resolve against it.
            barManager.Images = ServiceManager.Images.ImageList;
            btnClearAll.ImageIndex = ServiceManager.Images.GetImageIndex(51);

            CreatePanes();

            barManager.SetPopupContextMenu(barDockControlTop, contextTabMenu);

			if (outputControl != null)
			{
				ICommandBar popupMenu = ServiceManager.CommandBars["PopupPlainTextEditor"];
				// InitializeEditor cleared this property; here it is set to the shared plain-text
				// popup menu instead.
				outputControl.SetProperty("PopupMenuBar", popupMenu);
				RegisterCommandHandlers();
                if (outputControl.HelpContext != null)
                    outputControl.HelpContext.Keywords[0] = new HelpKeyword(CommonHelpKeywords.Output, HelpKeywordUsage.C);

				OutputWindow outputWin = ServiceManager.Output as OutputWindow;
                outputWin.ActivePaneChanged += new EventHandler(OnActivePaneChanged);
				outputWin.OutputAdded += new OutputEventHandler(OnOutputAdded);
                CommandHelper.AddCommandsFilter(outputControl);
			}
		}

        /// <summary>
        /// Unsubscribes from the output window through TryGetService, so disposal still completes
        /// if the service is gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                OutputWindow outputWin = ServiceManager.TryGetService<IOutputService>() as OutputWindow;
                if (outputWin != null)
                {
                    outputWin.ActivePaneChanged -= new EventHandler(OnActivePaneChanged);
                    outputWin.OutputAdded -= new OutputEventHandler(OnOutputAdded);
                }

                if (barManager != null)
                {
                    barManager.Dispose();
                    barManager = null;
                }

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

		protected virtual void RegisterCommandHandlers()
		{
            // Cut and Paste get only a status handler, which hides them; this window exposes copy
            // only.
            RegisterCommandHandlers("Cut", "Standard", null, new CommandHandler(this.OnMenuCopyCutClick_UpdateStatus));
			RegisterCommandHandlers("Paste", "Standard", null, new CommandHandler(this.OnMenuCopyCutClick_UpdateStatus));
            RegisterCommandHandlers("ClearAll", "Standard", new CommandHandler(this.OnClearAll_Execute), new CommandHandler(this.OnClickClearAll_UpdateStatus));
            RegisterCommandHandlers("GoToError", "Standard", new CommandHandler(this.OnMenuGoToError_Execute), new CommandHandler(this.OnCLickGoToError_UpdateStatus));
		}

		public int ItemCount
		{
			get
			{
				// The search members forward to the editor when it implements ITextSearchProvider;
				// with no such target the count is 0.
				if (SearchTarget == null) return 0;
				return SearchTarget.ItemCount;
			}
		}

		public ITextSearchProvider NextTarget
		{
			get
			{
				ITextSearchProvider provider = outputControl as ITextSearchProvider;
				if (provider == null) return null;
				return provider.NextTarget;
			}
		}

		public ITextSearchProvider SearchTarget
		{
			get
			{
				ITextSearchProvider provider = outputControl as ITextSearchProvider;
				if (provider == null) return null;
				return provider.SearchTarget;
			}
		}

		public bool CanCopy
		{
			get
			{
				IClipboardUser cu = outputControl as IClipboardUser;
				// Copy is offered only while the editor is the focused child control.
				if (cu == null || this.ActiveControl != outputControl)
					return false;
				return cu.CanCopy;
			}
		}

		public bool CanCut
		{
			get
			{
				return false;
			}
		}

		public bool CanPaste
		{
			get
			{
				return false;
			}
		}

		public void Copy()
		{
			IClipboardUser cu = outputControl as IClipboardUser;
			if (cu != null)
				cu.Copy();
		}

		public void Cut()
		{
		}

		public void Paste()
		{
		}

        private void SetActivePaneOnToolbar(string paneName)
        {
            // Only BarCheckItem links are touched, so the Clear All button keeps its state. The
            // matching pane item is checked and forced visible, since a pane can become active
            // while hidden from the toolbar.
            foreach (LinkPersistInfo li in toolBar.LinksPersistInfo)
            {
                BarCheckItem item = li.Item as BarCheckItem;
                if (item != null)
                {
                    if (item.Name == paneName)
                    {
                        item.Checked = true;
                        item.Visibility = BarItemVisibility.Always;
                    }
                    else
                        item.Checked = false; 
                }
            }
        }

		private int GetSelectedLine()
		{
			// The caret's Y value is the line index that serves as the key into a pane's Errors
			// map.
			return outputControl.CaretPosition.Y;
		}

        /// <summary>
        /// Does nothing when the active pane is not an OutputPane or the line has no recorded
        /// error.
        /// </summary>
        private void GoToError(int line)
        {
            OutputPane pane = ((OutputWindow)ServiceManager.Output)[ServiceManager.Output.ActivePane] as OutputPane;
            if (pane == null)
                return;
            if (pane.Errors.ContainsKey(line))
            {
                ((ErrorListWindow)ServiceManager.ErrorList).NavigateToError(pane.Errors[line]);
            }
        }

        private bool CanGoToError(int line)
        {
            OutputPane pane = ((OutputWindow)ServiceManager.Output)[ServiceManager.Output.ActivePane] as OutputPane;
            if (pane == null)
                return false;
            IError error = pane.Errors.ContainsKey(line) ? pane.Errors[line] : null;
            // An error with no provider counts as navigable; otherwise its provider decides.
            return error != null && (error.ErrorProvider == null || error.ErrorProvider.CanNavigate(error));
        }

	    private void CreatePanes()
		{
			// Each pane gets a toolbar check item (Tag = the pane) and a context menu check button
			// (Tag = that toolbar item). Both share the pane's Name, the menu one with a "Menu"
			// suffix.
			foreach (OutputPane pane in ((OutputWindow)ServiceManager.Output).Panes)
			{
				BarCheckItem item = new BarCheckItem(this.barManager);
				item.Caption = pane.Caption;
				item.PaintStyle = BarItemPaintStyle.CaptionGlyph;
                // A negative pane image index means no image (-1); otherwise it is mapped through
                // the shared image list.
                if (pane.ImageIndex >= 0)
                    item.ImageIndex = ServiceManager.Images.GetImageIndex(pane.ImageIndex);
                else
                    item.ImageIndex = -1;

				item.Name = pane.Name;
				item.ItemClick += new ItemClickEventHandler(OnPaneClick);

				this.toolBar.LinksPersistInfo.Add(new LinkPersistInfo(item, true));

				item.Tag = pane;
				if (pane.Visible)
                    item.Visibility = BarItemVisibility.Always;
				else
					item.Visibility = BarItemVisibility.Never;
				item.Alignment = BarItemLinkAlignment.Left;

				BarButtonItem btn = new BarButtonItem(contextTabMenu.Manager, pane.Caption);
				btn.Name = pane.Name + "Menu";
				btn.Tag = item;
				btn.ButtonStyle = BarButtonStyle.Check;
				btn.ItemClick += new ItemClickEventHandler(OnPaneContextMenuClick);

				contextTabMenu.LinksPersistInfo.Add(new LinkPersistInfo(btn));
			}

            // Clear All is added after the loop, so its link comes after every pane item in
            // LinksPersistInfo.
            this.barManager.Items.Add(this.btnClearAll);
            this.toolBar.LinksPersistInfo.Add(new LinkPersistInfo(this.btnClearAll, true));
        }

        private void InitializeEditor()
        {
            ITextEditorService textEditors = ServiceManager.TextEditors;
            if(textEditors != null)
            {
                // The editor is created without syntax highlighting and configured both as a
                // Control and through the property interface.
                Control c = textEditors.CreateEditor(TextEditorType.NoSyntax) as Control;
			
                c.Dock = DockStyle.Fill;
			    c.Font = VisualStyleConstants.FontMonotype;
			    c.Name = "edOutput";
			    c.Size = new System.Drawing.Size(148, 148);
			    c.TabIndex = 0;
                ((IPropertyProvider)(object)c).SetProperty("AllowSplit", false);
			
			    outputControl = c as ITextEditor;
			    outputControl.ReadOnly = true;
                outputControl.SetProperty("PopupMenuBar", null);
                outputControl.SetProperty("BorderVisible", false);
                // Caret holding is enabled here; OnOutputAdded and the mouse handler decide when
                // the caret follows new lines.
                outputControl.SetProperty("HoldCaret", true);

                outputControl.MouseAction += new EventHandler<TextMouseEventArgs>(OnTextViewMouseAction);

			    this.SuspendLayout();
			    this.Controls.Add(c);
			    this.ResumeLayout(false);
            }
        }

		#region Designer

        private System.ComponentModel.IContainer components = null;

        private void InitDesigner()
        {
            this.components = new System.ComponentModel.Container();
            this.contextTabMenu = new DevExpress.XtraBars.PopupMenu();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
            this.SuspendLayout();

            this.contextTabMenu.Manager = barManager;
            this.contextTabMenu.Name = "contextTabMenu";
            this.contextTabMenu.BeforePopup += new CancelEventHandler(this.OnTabPopupMenu_BeforePopup);
            
            this.toolBar.OptionsBar.AllowQuickCustomization = false;
			this.toolBar.OptionsBar.DisableClose = true;
			this.toolBar.OptionsBar.DisableCustomization = true;
			this.toolBar.OptionsBar.DrawDragBorder = false;
			this.toolBar.OptionsBar.UseWholeRow = true;
			
            this.btnClearAll.Caption = "Clear All";
            this.btnClearAll.ItemClick += new ItemClickEventHandler(this.OnClearAll);
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.btnClearAll.Alignment = BarItemLinkAlignment.Right;
			
            this.Name = "OutputControl";

            this.HandleCreated += new EventHandler(this.OnControlCreated);
            this.Resize += new System.EventHandler(this.OnResize);
            
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
            this.ResumeLayout(false);
        }
        private DevExpress.XtraBars.BarButtonItem btnClearAll = new DevExpress.XtraBars.BarButtonItem();
        private DevExpress.XtraBars.PopupMenu contextTabMenu;

		private void InitResources()
		{
            this.btnClearAll.Caption = ShellRes.OutputControl_btnClearAll_Caption;
        }

		#endregion

        #region Command handlers and events

        private void OnMenuCopyCutClick_UpdateStatus(ICommand command, ref CommandStatus status, object sender)
        {
            command.Visible = false;
        }

		private void OnClickClearAll_UpdateStatus(ICommand command, ref CommandStatus status, object sender)
        {
            // Clear All is enabled only while the editor holds text.
            command.Enabled = !outputControl.IsEmpty;
            command.Visible = true;
        }

        private void OnClearAll_Execute(ICommand command, ref CommandStatus status, object sender)
        {
            // Clears only the active pane, not the other panes.
            ServiceManager.Output.Clear(ServiceManager.Output.ActivePane);
        }

        private void OnCLickGoToError_UpdateStatus(ICommand command, ref CommandStatus status, object sender)
        {
            command.Enabled = CanGoToError(GetSelectedLine());
            command.Visible = true;
        }

        private void OnMenuGoToError_Execute(ICommand command, ref CommandStatus status, object sender)
        {
            GoToError(GetSelectedLine());
        }

        private void OnResize(object sender, EventArgs e)
		{
			Control c = outputControl as Control;
			if (c != null)
				c.Refresh();
		}

		private void OnTabPopupMenu_BeforePopup(object sender, CancelEventArgs e)
		{
			foreach (BarButtonItemLink item in contextTabMenu.ItemLinks)
			{
                // The menu button's Tag is the toolbar item. Its name is looked up in
                // barManager.Items, and the button shows as down when that item is visible.
                item.Item.Down = (barManager.Items[((BarItem)item.Item.Tag).Name].Visibility == BarItemVisibility.Always);
			}
		}

		private void OnClearAll(object sender, ItemClickEventArgs e)
		{
            ServiceManager.Output.Clear(ServiceManager.Output.ActivePane);
        }

		private void OnPaneContextMenuClick(object sender, ItemClickEventArgs e)
		{
			// The clicked menu button's Tag is the pane's toolbar item, and that item's Tag is the
			// OutputPane.
			BarItem btn = e.Item.Tag as BarItem;
            // Counts every toolbar link whose item is visible, and Clear All's link is included in
            // the scan.
            int num = 0;
            foreach (LinkPersistInfo li in toolBar.LinksPersistInfo)
            {
                if (li.Item.Visibility == BarItemVisibility.Always)
                    num++;
            }
            // With a count of 2 and the clicked pane currently visible, the click returns without
            // hiding anything.
            if (num == 2 && btn.Visibility == BarItemVisibility.Always)
                return;
            if (btn.Visibility == BarItemVisibility.Always)
            {
                btn.Visibility = BarItemVisibility.Never;
                ((OutputPane)btn.Tag).Visible = false;
            }
            else
            {
                btn.Visibility = BarItemVisibility.Always;
                ((OutputPane)btn.Tag).Visible = true;
            }

            // When the active pane has just been hidden, the loop sets each remaining visible pane
            // item as active in turn, so the last one in toolbar order ends up active.
            if (btn.Name == ServiceManager.Output.ActivePane)
            {
                foreach (LinkPersistInfo li in toolBar.LinksPersistInfo)
                {
                    if (li.Item.Visibility == BarItemVisibility.Always && li.Item != btnClearAll)
                        ServiceManager.Output.ActivePane = li.Item.Name;
                }
            }
            else if (btn.Visibility == BarItemVisibility.Always)
                ServiceManager.Output.ActivePane = btn.Name;
		}

		private void OnPaneClick(object sender, ItemClickEventArgs e)
		{
			((BarCheckItem)e.Item).Checked = true;
			// Setting ActivePane raises ActivePaneChanged, which reloads the editor and updates
			// the toolbar checks.
			ServiceManager.Output.ActivePane = e.Item.Name;
		}

        private void OnTextViewMouseAction(object sender, TextMouseEventArgs e)
        {
            // A left double-click jumps to the error recorded for the caret's line, if any.
            if (e.Button == MouseButtons.Left && e.DoubleClick)
            {
                GoToError(GetSelectedLine());
            }
            else if (e.MouseAction == TextMouseAction.LeftButtonDown)
            {
                OutputPane pane = ((OutputWindow)ServiceManager.Output)[ServiceManager.Output.ActivePane] as OutputPane;
                // A click while the pane follows new output stores the clicked caret and turns
                // following off, so later appends leave the caret where the user put it.
                if (pane != null && pane.WasPreserveCaret)
                {
                    pane.CaretPosition = outputControl.CaretPosition;
                    pane.WasPreserveCaret = false;
                }
            }
        }

        private void OnControlCreated(object sender, EventArgs e)
        {
            // The active pane is loaded once the handle exists, so the editor shows existing
            // output when the window first appears.
            OnActivePaneChanged(this, EventArgs.Empty);
        }
        
        private void OnActivePaneChanged(object sender, EventArgs e)
		{
            OutputPane pane = ((OutputWindow)ServiceManager.Output)[ServiceManager.Output.ActivePane] as OutputPane;
		    if (pane == null) return;
            SetActivePaneOnToolbar(pane.Name);

			if (outputControl != null)
			{
                outputControl.Text = pane.Text.ToString();
				Point p = pane.CaretPosition;
                if (p.X == -1 && p.Y == -1)
                {
                    outputControl.CaretPosition = new Point(outputControl.CaretPosition.X, outputControl.LinesCount - 1);
                }
                else
                    outputControl.CaretPosition = p;
			}

        }

		/// <summary>
		/// Handles text written to any pane. The editor shows one pane at a time, so output for a
		/// pane that is not active is ignored here. The caret is recorded on the active pane
		/// afterwards.
		/// </summary>
		private void OnOutputAdded(object sender, OutputEventArgs e)
		{
            // Output can arrive after disposal because this handler is attached to the output
            // window.
            if (this.IsDisposed)
                return;
            if (!string.Equals(e.Pane, ServiceManager.Output.ActivePane))
                return;
            OutputPane pane = ((OutputWindow)ServiceManager.Output)[e.Pane] as OutputPane;
            if (!pane.WasPreserveCaret)
            {
                if (outputControl.CaretPosition.Y >= (outputControl.LinesCount - 1))
                    pane.WasPreserveCaret = true;
            }

			// A refresh reloads the whole pane text and moves to e.Line regardless of the flag. A
			// plain append moves the caret only while the pane is following.
			if (e.Refresh)
			{
				outputControl.Text = pane.Text.ToString();
                if(e.Line > -1)
				    outputControl.CaretPosition = new Point(outputControl.CaretPosition.X, e.Line);
			}
			else if(!string.IsNullOrEmpty(e.Text))
			{
                outputControl.AppendText(e.Text);
				if (e.Line > -1 && pane.WasPreserveCaret)
					outputControl.CaretPosition = new Point(outputControl.CaretPosition.X, e.Line);
			}
            // The caret is stored on the pane so it is restored when the pane becomes active
            // again.
            pane.CaretPosition = outputControl.CaretPosition;
        }
		#endregion
	}

    /// <summary>
    /// Holds one pane's buffered text, caret state and line-to-error map; the text is shown by
    /// OutputControl only while this pane is active.
    /// </summary>
    internal sealed class OutputPane : OutputWindow.Pane
    {
        private int length;
        private Point caretPosition;
        private StringBuilder text;
        /// <summary>
        /// Keys are editor line indexes, matched against the caret's Y value.
        /// </summary>
        private Dictionary<int, IError> errors;
        /// <summary>
        /// Starts true, so a new pane follows appended output until the user clicks in it.
        /// </summary>
        private bool preserveCaret = true;

        public OutputPane(OutputWindow window, string name, string caption, int imageIndex,
            int maxLinesInOutWin, bool visible, bool flush)
            : base(window, name, caption, imageIndex, maxLinesInOutWin, visible, flush)
        {
            text = new StringBuilder();
            errors = new Dictionary<int, IError>();
        }

        public StringBuilder Text
        {
            get { return text; }
        }

        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        public bool WasPreserveCaret
        {
            get { return preserveCaret; }
            set { preserveCaret = value; }
        }

        public Point CaretPosition
        {
            get { return caretPosition; }
            set { caretPosition = value; }
        }

        public Dictionary<int, IError> Errors
        {
            get { return errors; }
        }

        /// <summary>
        /// Resets the text, the Length counter and the errors. The caret position and the follow
        /// flag are left unchanged.
        /// </summary>
        public void OnClear()
        {
            Text.Length = 0;
            Length = 0;
            Errors.Clear();
        }
    }
}
