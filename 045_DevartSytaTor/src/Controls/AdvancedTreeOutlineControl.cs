/*
 * Hosts a document outline tree under a toolbar row with a refresh button, an automatic-refresh
 * toggle and a filter box, all driven by the IOutlineAdvanced given to the constructor. Outline
 * events swap the tree for an error message, and the outline's supported refresh modes decide
 * which buttons are enabled. The automatic-refresh preference sits in a static field shared by all
 * instances. It is read from the current user's registry while synchronized, changed by the
 * toggle, and written back when the IDE closes or a control is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Devart.Shell;
using Devart.Shell.Controls;
using Microsoft.Win32;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor.Controls
{
    public class AdvancedTreeOutlineControl : CustomUserControl
    {
        /// <summary>
        /// Synchronized means the preference must be read from the registry before use. Auto and
        /// Manual are in-memory values that the next save writes, returning the state to
        /// Synchronized.
        /// </summary>
        private enum SettingsState
        {
            Auto,
            Manual,
            Synchronized
        }

        private FilterControl filterableControl;
        private TreeOutlineControl treeOutlineControl;
        private TableLayoutPanel tlpMainLayout;
        private Panel pnMain;
        private Label messageLabel;
        private CheckButton btAutoRefresh;
        private SimpleButton btRefresh;
        private LabelControl labelControl;
        private IOutlineAdvanced myOutline;

        /// <summary>
        /// Starting at Synchronized makes the first InitializeActions call load the preference from
        /// the registry.
        /// </summary>
        private static SettingsState settingsState = SettingsState.Synchronized;

        public AdvancedTreeOutlineControl(IOutlineAdvanced outline)
        {
            // Must be assigned before InitializeComponent, which passes it to the
            // TreeOutlineControl constructor.
            myOutline = outline;
            InitializeComponent();

            InitializeResources();
            InitializeShell();
            InitializeActions();

            ServiceManager.Shell.IdeClosing += Shell_IdeClosing;
            // On dispose, the handler is unhooked from the shell and any unsaved preference is
            // written.
            this.Disposed += delegate
                {
                    ServiceManager.Shell.IdeClosing -= Shell_IdeClosing;
                    if (settingsState != SettingsState.Synchronized)
                        SaveAutoRefreshModeIfPossible();
                };
        }

        public void SynchronizeDocumentOutline()
        {
            treeOutlineControl.SynchronizeDocumentOutline();
            treeOutlineControl.Focus();
        }

        private void Shell_IdeClosing(ref bool allow)
        {
            if (settingsState != SettingsState.Synchronized)
                SaveAutoRefreshModeIfPossible();
        }

        private void LoadAutoRefreshModeIfPossible()
        {
            RegistryKey key = null;

            try
            {
                // Defaults to Manual, so a missing key, a zero value or a failed read leaves
                // automatic refresh off; a stored 1 gives Auto.
                settingsState = SettingsState.Manual;
                key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Tool Windows\DocumentOutline");
                if (key != null && (int)key.GetValue("AutoRefresh", 0) != 0)
                    settingsState = SettingsState.Auto;
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
            }
            finally
            {
                if (key != null)
                    key.Close();
            }
        }

        private void SaveAutoRefreshModeIfPossible()
        {
            RegistryKey key = null;

            try
            {
                // CreateSubKey opens the key, or creates it when absent.
                key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Tool Windows\DocumentOutline");
                if (key != null)
                    key.SetValue("AutoRefresh", settingsState == SettingsState.Auto ? 1 : 0);
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
            }
            finally
            {
                // Set in finally, so even after a failed write the next InitializeActions reloads
                // from the registry.
                settingsState = SettingsState.Synchronized;

                if (key != null)
                    key.Close();
            }
        }

        private void InitializeShell()
        {
            myOutline.OutlineChanged += delegate(object sender, OutlineChangedEventArgs e)
                {
                    // A non-empty error replaces the tree with the message and clears the status
                    // bar, such as the refreshing text set by btRefresh_Click.
                    if (!string.IsNullOrEmpty(e.ErrorMessage))
                    {
                        messageLabel.Text = e.ErrorMessage;
                        treeOutlineControl.Visible = false;
                        messageLabel.Visible = true;

                        ServiceManager.StatusBar.SetText(String.Empty);
                    }
                    else
                    {
                        if (!treeOutlineControl.Visible)
                        {
                            treeOutlineControl.Visible = true;
                            messageLabel.Visible = false;
                        }
                    }
                };
            myOutline.RefreshModeChanged += outline =>
            {
                InitializeActions();
            };
        }

        private void InitializeActions()
        {
            // Loads only when Synchronized, so a choice made with the toggle is kept until it is
            // saved.
            if (settingsState == SettingsState.Synchronized)
                LoadAutoRefreshModeIfPossible();

            bool enabled = settingsState == SettingsState.Auto;
            // Setting Checked raises btAutoRefresh_CheckedChanged, which passes the value to
            // myOutline.AutoRefresh; the comparison avoids raising it when nothing changes.
            if (enabled != btAutoRefresh.Checked)
                btAutoRefresh.Checked = enabled;

            // SupportedRefreshMode is read as bit flags, each enabling one button; with None both
            // are disabled and the tree is emptied.
            btRefresh.Enabled = ((myOutline.SupportedRefreshMode & RefreshMode.ActiveNodeRefresh) != 0);
            btAutoRefresh.Enabled = ((myOutline.SupportedRefreshMode & RefreshMode.AutoRefresh) != 0);

            if (myOutline.SupportedRefreshMode == RefreshMode.None)
                treeOutlineControl.Nodes.Clear();
        }

        private void treeOutlineControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only a plain Enter navigates; marking it handled keeps the tree from also acting on
            // the key.
            if (e.Modifiers == Keys.None && e.KeyCode == Keys.Return)
            {
                myOutline.Navigate(myOutline.ActiveNode);
                e.Handled = true;
            }
        }

        private void btAutoRefresh_CheckedChanged(object sender, EventArgs e)
        {
            CheckButton button = (CheckButton)sender;
            // Recording the choice here makes it the value saved later, e.g. checking sets Auto
            // and a save writes 1.
            settingsState = button.Checked ? SettingsState.Auto : SettingsState.Manual;

            myOutline.AutoRefresh = this.btAutoRefresh.Checked;
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            // The handler removes itself after the next TreeUpdated, clearing this status bar
            // message.
            treeOutlineControl.TreeUpdated += treeOutlineControl_TreeUpdated;

            ServiceManager.StatusBar.SetText(SR.DocumentOutlineRefreshingMessage);
            myOutline.Refresh(true, true);
        }

        private void filterableControl_ApplyFilter(object sender, Shell.EventArgs<string> e)
        {
            treeOutlineControl.Filter = e.Value;
        }

        void treeOutlineControl_TreeUpdated(object sender, EventArgs e)
        {
            ServiceManager.StatusBar.SetText(String.Empty);
            treeOutlineControl.TreeUpdated -= treeOutlineControl_TreeUpdated;
        }

        private void InitializeResources()
        {
            this.btAutoRefresh.ToolTip = UIRes.AdvancedTreeOutlineControl_btAutoRefresh_ToolTip;
            this.btRefresh.ToolTip = UIRes.AdvancedTreeOutlineControl_btRefresh_ToolTip;
        }

        private void AdvancedTreeOutlineControl_VisibleChanged(object sender, EventArgs e)
        {
            // Re-applies refresh mode and button states whenever the control is shown.
            if (Visible)
                InitializeActions();
        }

        private void pnMain_GotFocus(object sender, EventArgs e)
        {
            treeOutlineControl.Focus();
        }

        /// <summary>
        /// Row 0 is 30 pixels high with the two buttons and the filter, which takes the remaining
        /// width; row 1 holds pnMain across all three columns, where the message label and tree
        /// both fill the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.btAutoRefresh = new CheckButton();
            this.btRefresh = new SimpleButton();
            this.messageLabel = new Label();
            this.labelControl = new LabelControl();
            this.treeOutlineControl = new TreeOutlineControl(myOutline);
            this.pnMain = new Panel();
            this.tlpMainLayout = new TableLayoutPanel();
            this.filterableControl = new FilterControl();
            this.tlpMainLayout.SuspendLayout();
            this.pnMain.SuspendLayout();
            this.SuspendLayout();

            this.btAutoRefresh.AllowFocus = false;
            this.btAutoRefresh.Anchor = AnchorStyles.None;
            this.btAutoRefresh.Name = "btAutoRefresh";
            this.btAutoRefresh.Size = new Size(21, 21);
            this.btAutoRefresh.TabIndex = 2;
            this.btAutoRefresh.Text = "";
            this.btAutoRefresh.ToolTip = "Toggle automatic refresh";
            this.btAutoRefresh.ImageLocation = ImageLocation.MiddleLeft;
            this.btAutoRefresh.ImageList = ServiceManager.Images.ImageList;
            this.btAutoRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(81);
            this.btAutoRefresh.CheckedChanged += btAutoRefresh_CheckedChanged;

            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Size = new Size(21, 21);
            this.btRefresh.Anchor = AnchorStyles.None;
            this.btRefresh.AllowFocus = false;
            this.btRefresh.TabIndex = 3;
            this.btRefresh.TabStop = false;
            this.btRefresh.Text = "";
            this.btRefresh.ToolTip = "Refresh";
            this.btRefresh.ImageLocation = ImageLocation.MiddleLeft;
            this.btRefresh.ImageList = ServiceManager.Images.ImageList;
            this.btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(53);
            this.btRefresh.Click += btRefresh_Click;

            this.filterableControl.Name = "filterableControl";
            this.filterableControl.Dock = DockStyle.Fill;
            this.filterableControl.ApplyFilter += filterableControl_ApplyFilter;

            this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.messageLabel.Location = new Point(0, 32);
            this.messageLabel.Size = new Size(this.pnMain.Width, this.pnMain.Height - 32);
            this.messageLabel.Dock = DockStyle.Fill;
            this.messageLabel.AutoSize = false;
            this.messageLabel.Text = String.Empty;
            this.messageLabel.Visible = false;

            this.treeOutlineControl.Dock = DockStyle.Fill;
            this.treeOutlineControl.Location = new Point(0, 24);
            this.treeOutlineControl.Size = new Size(244, 520);
            this.treeOutlineControl.TabStop = true;
            this.treeOutlineControl.KeyDown += treeOutlineControl_KeyDown;

            this.pnMain.Controls.Add(this.messageLabel);
            this.pnMain.Controls.Add(this.treeOutlineControl);
            this.pnMain.Dock = DockStyle.Fill;
            this.pnMain.Name = "pnMain";
            this.pnMain.GotFocus += pnMain_GotFocus;

            this.tlpMainLayout.Name = "tlpMainLayout";
            this.tlpMainLayout.Dock = DockStyle.Fill;
            this.tlpMainLayout.RowCount = 2;
            this.tlpMainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tlpMainLayout.RowStyles.Add(new RowStyle());
            this.tlpMainLayout.ColumnCount = 3;
            this.tlpMainLayout.ColumnStyles.Add(new ColumnStyle());
            this.tlpMainLayout.ColumnStyles.Add(new ColumnStyle());
            this.tlpMainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpMainLayout.Controls.Add(this.btRefresh, 0, 0);
            this.tlpMainLayout.Controls.Add(this.btAutoRefresh, 1, 0);
            this.tlpMainLayout.Controls.Add(this.filterableControl, 2, 0);
            this.tlpMainLayout.Controls.Add(this.pnMain, 0, 1);
            this.tlpMainLayout.SetColumnSpan(this.pnMain, this.tlpMainLayout.ColumnCount);

            this.Controls.Add(this.tlpMainLayout);
            this.Name = "AdvancedTreeOutlineControl";
            this.Size = new Size(150, 100);
            this.VisibleChanged += AdvancedTreeOutlineControl_VisibleChanged;
            this.tlpMainLayout.ResumeLayout(false);
            this.pnMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
