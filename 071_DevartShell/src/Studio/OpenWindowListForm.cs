/*
 * Shows a modal list of the shell's open windows and lets the user activate, save or close them.
 * CreateList fills the list from ServiceManager.Windows and stores each window in its row's Tag.
 * The button handlers read the selected rows through that Tag. UpdateButtons is re-run after every
 * selection change and every save or close, so the buttons always match the current selection.
 * When Activate is used, the dialog closes with OK and the chosen window is exposed through
 * WindowToActivate for the caller.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Collections.Generic;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

namespace Devart.Shell.Studio
{
	internal class OpenWindowListForm : SizeableDialog
	{
		private SimpleButton btActivate;
		private SimpleButton btSave;
		private SimpleButton btCloseWindow;
		private SimpleButton btClose;
		private ColumnHeader clName;
		private ColumnHeader clPath;
		private SkinableListView listView;
		private SimpleButton btHelp;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set only by btActivate_Click. It stays null if the dialog is closed any other way, so
        /// callers must check it before activating.
        /// </summary>
        private IWindow windowToActivate;

        #region Constructor, disposing

        public OpenWindowListForm()
		{
            useRegistrySaving = true;
            LayoutInfo = LayoutInfo.AnchorToBottom | LayoutInfo.AnchorToTop | LayoutInfo.AnchorToRight;
            
            InitializeComponent();

            // Must run after InitializeComponent, because it needs the buttons created there. It
            // replaces their literal captions with resource strings.
            this.InitializeStrings();

            this.Font = VisualStyleConstants.FontUI;

            // fix column
			this.listView.Columns[0].Fixed = FixedStyle.Left;

			// Runs after the columns exist, because every row gets a second sub-item for the path
			// column.
			this.CreateList();
            HelpKeyword = CommonHelpKeywords.WindowList;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #endregion

		#region Public Property
		public IWindow WindowToActivate
		{
			get { return this.windowToActivate; }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Rebuilds the rows from scratch inside BeginUpdate/EndUpdate. The finally block ends the
		/// update batch even if a window property throws.
		/// </summary>
		private void CreateList()
		{
			this.listView.BeginUpdate();
			try
			{
				this.listView.Items.Clear();

                foreach (IWindow w in ServiceManager.Windows)
                {
                    string caption = w.Caption;
                    string path = string.Empty;

                    // A tool window is listed only if it is both tabbed and visible. Standalone
                    // windows are never listed. Every other window is treated as a document window
                    // and shown under its document's name.
                    IToolWindow toolWindow = w as IToolWindow;
                    if (toolWindow != null)
                    {
                        if (!toolWindow.Tabbed)
                        {
                            continue;
                        }

                        if (!toolWindow.Visible)
                        {
                            continue;
                        }
                    }
                    else if (w is IStandaloneWindow)
                    {
                        continue;
                    }
                    else
                    {
                        IDocument document = ((IDocumentWindow)w).Document;
                        caption = document.Name;
                        if (document is IPersistFileFormat)
                        {
                            // The path column shows the moniker with the trailing name cut off.
                            // For example, moniker "C:\Proj\a.sql" with name "a.sql" gives
                            // "C:\Proj\". If the moniker does not end with the name, the whole
                            // moniker is shown.
                            path = document.Moniker.EndsWith(caption) ? document.Moniker.Substring(0, document.Moniker.Length - caption.Length) : document.Moniker;
                        }
                    }

                    SkinableListViewItem newItem = this.listView.Items.Add(caption);
                    newItem.SubItems.Add(new SkinableListViewSubItem() { Text = path });
                    // Preselects the row of the currently active window, so the dialog opens on
                    // it.
                    newItem.Selected = object.ReferenceEquals(ServiceManager.Windows.ActiveWindow, w);
                    // The window reference stored here is what every button handler reads back
                    // from the selected rows.
                    newItem.Tag = w;
				}

                if (!this.listView.Focused)
				{
					this.listView.Focus();
				}
			}
			finally
			{
				this.listView.EndUpdate();
			}
		}

		/// <summary>
		/// Activate needs exactly one selected row. Close Window(s) needs at least one.
		/// </summary>
		private void UpdateButtons()
		{
			int selectedItems = this.listView.SelectedItems.Count;

			this.btActivate.Enabled = selectedItems == 1;
			this.btCloseWindow.Enabled = selectedItems > 0;
			// Save becomes enabled if any selected document is modified, or is a new file-backed
			// document. The state is reset to false before the selected items are checked.
			if(selectedItems > 0)
			{
				this.btSave.Enabled = false;
				foreach(SkinableListViewItem item in this.listView.SelectedItems)
				{
					if (item.Tag is IDocumentWindow)
					{
						IDocument document = ((IDocumentWindow)item.Tag).Document;
						this.btSave.Enabled = this.btSave.Enabled || (document != null 
							&& (document.Modified
							|| (document is IPersistFileFormat) && document.IsNew));
					}
				}
			}
			else
			{
				this.btSave.Enabled = false;
			}
		}

		#endregion

		#region Event Handlers

		private void InitializeComponent()
		{
            this.listView = new SkinableListView();
            this.clName = new System.Windows.Forms.ColumnHeader();
            this.clPath = new System.Windows.Forms.ColumnHeader();

            this.btActivate = new DevExpress.XtraEditors.SimpleButton();
            this.btSave = new DevExpress.XtraEditors.SimpleButton();
            this.btCloseWindow = new DevExpress.XtraEditors.SimpleButton();
            this.btClose = new DevExpress.XtraEditors.SimpleButton();
            this.btHelp = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            new DevExpress.XtraGrid.Columns.GridColumn()
                                    {
                                        Caption = ShellRes.OpenWindowListForm_clName_Text,
                                        MinWidth = 150,
                                        Visible = true,
                                        FieldName = "Name"
                                    },
            new DevExpress.XtraGrid.Columns.GridColumn()
            {
                Caption = ShellRes.OpenWindowListForm_clPath_Text,
                MinWidth = 222,
                Visible = true
            }});
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.Location = new System.Drawing.Point(8, 8);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(376, 264);
            this.listView.TabIndex = 0;
            this.listView.HideSelection = false;
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.EnableColumnMenu = false;
            // 
            // btActivate
            // 
            this.btActivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btActivate.Enabled = false;
            this.btActivate.Location = new System.Drawing.Point(392, 8);
            this.btActivate.Name = "btActivate";
            this.btActivate.Size = new System.Drawing.Size(104, 25);
            this.btActivate.TabIndex = 1;
            this.btActivate.Click += new System.EventHandler(this.btActivate_Click);
            this.btActivate.Text = "&Activate";
            // 
            // btSave
            // 
            this.btSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btSave.Enabled = false;
            this.btSave.Location = new System.Drawing.Point(392, 40);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(104, 25);
            this.btSave.TabIndex = 2;
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            this.btSave.Text = "&Save";
            // 
            // btCloseWindow
            // 
            this.btCloseWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCloseWindow.Enabled = false;
            this.btCloseWindow.Location = new System.Drawing.Point(392, 80);
            this.btCloseWindow.Name = "btCloseWindow";
            this.btCloseWindow.Size = new System.Drawing.Size(104, 25);
            this.btCloseWindow.TabIndex = 3;
            this.btCloseWindow.Click += new System.EventHandler(this.btCloseWindow_Click);
            this.btCloseWindow.Text = "&Close Window(s)";
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btClose.Location = new System.Drawing.Point(392, 278);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(104, 25);
            this.btClose.TabIndex = 4;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            this.btClose.Text = "Close";
            // 
            // btHelp
            // 
            this.btHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btHelp.Location = new System.Drawing.Point(8, 278);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(75, 25);
            this.btHelp.TabIndex = 5;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            this.btHelp.Text = "Help";
            // 
            // CancelButton
            // 
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(506, 309);
            this.ShowInTaskbar = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		this.btHelp,
																		this.btClose,
																		this.btCloseWindow,
																		this.btSave,
																		this.btActivate,
																		this.listView});
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(310, 220);
            this.Name = "OpenWindowListForm";
            this.Text = "Windows";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
		}

		private void InitializeStrings()
		{
			this.btActivate.Text = ShellRes.OpenWindowListForm_btActivate_Text;
            this.btSave.Text = ShellRes.OpenWindowListForm_btSave_Text;
            this.btCloseWindow.Text = ShellRes.OpenWindowListForm_btCloseWindow_Text;
            this.btClose.Text = ShellRes.OpenWindowListForm_btClose_Text;
            this.btHelp.Text = ShellRes.OpenWindowListForm_btHelp_Text;
            this.Text = ShellRes.OpenWindowListForm_this_Text;
		}

		private void btClose_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void btCloseWindow_Click(object sender, System.EventArgs e)
		{
            this.listView.BeginUpdate();
            try
            {
                int i;
                // Only document windows contribute documents here. They are all closed in one
                // CloseDocuments call, and its result decides whether the selected tool windows
                // are closed too.
                List<IDocument> documents = new List<IDocument>();
                IList<SkinableListViewItem> list = this.listView.SelectedItems;
                for(i = 0; i < list.Count; i++)
				{
                    IDocumentWindow documentWindow = list[i].Tag as IDocumentWindow;
                    if (documentWindow != null)
                    {
                        documents.Add(documentWindow.Document);
                    }
				}
                bool needCloseToolWindow = ServiceManager.Documents.CloseDocuments(documents, SaveOptions.None);

                // Remembers the last selected index before rows are removed, so a nearby row can
                // be reselected afterwards.
                int selectedIndex = listView.SelectedIndices[listView.SelectedIndices.Count - 1];
				for (i = list.Count - 1; i >= 0; i--)
				{
                    IDocumentWindow documentWindow = list[i].Tag as IDocumentWindow;
                    if (documentWindow != null)
                    {
                        // A document window whose Document is null after the close call is taken
                        // to be closed, and its row is dropped. Rows whose document is still
                        // present stay in the list.
                        if (documentWindow.Document == null)
                        {
                            this.listView.Items.RemoveAt(this.listView.SelectedIndices[i]);
                        }
                    }
                    else if ((list[i].Tag as IToolWindow) != null && needCloseToolWindow)
                    {
                        ((list[i].Tag as IToolWindow)).Close();
                        this.listView.Items.RemoveAt(this.listView.SelectedIndices[i]);
                    }
                }

				// If rows remain but none is selected, the remembered index is clamped to the last
				// row and selected. For example, index 4 with 3 rows left selects row 2.
				if (this.listView.Items.Count > 0 && listView.SelectedItems.Count == 0)
				{
                    if (selectedIndex >= this.listView.Items.Count)
					{
                        selectedIndex = this.listView.Items.Count - 1;
					}
                    this.listView.Items[selectedIndex].Selected = true;
				}
			}
			finally
			{
				this.listView.EndUpdate();
			}
			this.UpdateButtons();
		}

		/// <summary>
		/// Saves the selected documents in list order and stops at the first null document or
		/// failed save. Later rows are then left unsaved and unrefreshed.
		/// </summary>
		private void btSave_Click(object sender, System.EventArgs e)
		{
			int i;
			IDocumentService documents = ServiceManager.Documents;
			for(i = 0; i < listView.SelectedItems.Count; i++)
			{
				if (!(listView.SelectedItems[i].Tag is IToolWindow))
				{
					IDocument document = ((IDocumentWindow)listView.SelectedItems[i].Tag).Document;
					if (document == null || !documents.SaveDocument(document, SaveOptions.None, null))
					{
						break;
					}
					// After a successful save, the caption and path are read again from the
					// document and written into the row. The path uses the same trimming as
					// CreateList.
					string s = document.Window.Caption;
					string p;
					if (document is IPersistFileFormat)
					{
						p = document.Moniker.EndsWith(document.Name) ? document.Moniker.Substring(0, document.Moniker.Length - document.Name.Length) : document.Moniker;
					}
					else
					{
						p = "";
					}
					listView.SelectedItems[i].Text = s;
					listView.SelectedItems[i].SubItems[1].Text = p;
				}
			}
			this.UpdateButtons();
		}

		/// <summary>
		/// Setting DialogResult closes the modal dialog. The selected row is read from index 0,
		/// since Activate is enabled only when exactly one row is selected.
		/// </summary>
		private void btActivate_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.windowToActivate = listView.SelectedItems[0].Tag as IWindow;
		}

		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			this.btActivate.PerformClick();
		}

		private void listView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Enter is consumed only when activation is possible. Otherwise the key press
				// passes through unchanged.
				if (this.btActivate.Enabled)
				{
					e.SuppressKeyPress = true;
					this.btActivate.PerformClick();
				}
			}
		}

		private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateButtons();
		}

		private void btHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}


		#endregion
	}
}
