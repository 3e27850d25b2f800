/*
 * A wizard page that shows user settings as a checkable tree, for both export and import. For
 * export the tree is built on reload from the user-settings service. For import the user picks a
 * file with Browse; its entries are merged with the known settings, and nodes whose category is
 * not in the file are hidden. Checking a node copies its state to its descendants, recomputes its
 * ancestors, and enables Next (export) or Ok (import). SaveState gathers the checked, visible
 * nodes that have a category into "WizardPropertyUserSettings".
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using System.Drawing;
using Devart.Shell;

namespace Devart.Shell.Wizards
{
	internal class SettingsSelectionPage : WizardPage
	{
		/// <summary>
		/// Set while OnNodeChecked runs, so any nested call made during it returns at once.
		/// </summary>
		private bool suppressCheckStateChanges;
		/// <summary>
		/// Set while TryInitSettingsTree builds the tree, so the initial check of the root leaves
		/// the wizard buttons alone.
		/// </summary>
		private bool suppressButtonStateUpdate;
		/// <summary>
		/// Entries read from the import file and merged in btnBrowse_Click. SetNodeVisibility reads
		/// this list on import, so it must be assigned before the tree is built.
		/// </summary>
		private List<UserSettingInfo> settings;

		#region designer

		DevExpress.XtraTreeList.TreeList tcSettings;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn;
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.LabelControl lbDescription;
		private DevExpress.XtraEditors.LabelControl lbSettingsDescription;
		private DevExpress.XtraEditors.LabelControl lbHelpSelect;
		private TableLayoutPanel tlpLayout;

		#endregion

		public SettingsSelectionPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
			InitializeStrings();
			// Both labels stay hidden until a node with a non-empty description is focused or
			// checked.
			lbDescription.Visible = false;
			lbSettingsDescription.Visible = false;

			IVisualStyleService styleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (styleService != null)
				lbHelpSelect.BackColor = styleService.GetColor(SkinColors.SkinColor);

			// OnResize later makes this label a child of the tree and centres it there.
			Controls.Add(lbHelpSelect);
		}

		/// <summary>
		/// ORs Visible over every node in the tree, so an empty tree gives false.
		/// </summary>
		private bool HasVisibleNode()
		{
			bool result = false;
			tcSettings.NodesIterator.DoOperation(delegate(TreeListNode node)
			{
				result |= node.Visible;
			});
			return result;
		}
		/// <summary>
		/// Adds a synthetic root at position 0 under parent -1 and hangs the service's nodes below
		/// it. Returns false, with nothing checked, when no node is visible, for example an import
		/// file with no known category. Otherwise it checks the root, which checks every node.
		/// </summary>
		private bool TryInitSettingsTree()
		{
			suppressButtonStateUpdate = true;
			try
			{
				tcSettings.Nodes.Clear();
				// The cast to the concrete service gives access to RootNode.
				UserSettingsService svc = (UserSettingsService)ServiceManager.GetService<IUserSettingsService>();
				UserSettingNode root = new UserSettingNode(ShellSR.AllSettings, ShellSR.UserSettings_UserSettingsDescription, 0);
				TreeListNode node = tcSettings.AppendNode(new object[] { root.DisplayName, root.Position }, -1, root);
				foreach (UserSettingNode setting in svc.RootNode.SubNodes)
					ArrangeNode(setting, node.Id);

				// Runs after ArrangeNode has set each node's own visibility, so parents left with
				// no visible descendant are hidden too.
				if ((ActionType)Wizard.GetProperty("WizardPropertyActionType") == ActionType.Import)
					RemoveEmptyNodes(node);

				if (!HasVisibleNode())
					return false;

				tcSettings.ExpandAll();
				tcSettings.SetNodeCheckState(tcSettings.Nodes[0], CheckState.Checked);
				// Called explicitly to push the root's state down and show its description.
				OnNodeChecked(tcSettings.Nodes[0]);
				return true;
			}
			finally
			{
				suppressButtonStateUpdate = false;
			}
		}
		/// <summary>
		/// Post-order walk. A parent ends up visible only if at least one child is visible, which
		/// overrides its own category result. Nodes without children keep whatever
		/// SetNodeVisibility gave them.
		/// </summary>
		private void RemoveEmptyNodes(TreeListNode node)
		{
			if (!node.HasChildren)
				return;

			bool isVisible = false;
			foreach (TreeListNode n in node.Nodes)
			{
				RemoveEmptyNodes(n);
				isVisible |= n.Visible;
			}

			node.Visible = isVisible;
		}
		/// <summary>
		/// Children are appended before this node's visibility is set. The two values fill the text
		/// column and the hidden colOrder column, which sorts ascending.
		/// </summary>
		private void ArrangeNode(UserSettingNode settingsNode, int parentNodeId)
		{
			TreeListNode node = tcSettings.AppendNode(new object[] { settingsNode.DisplayName, settingsNode.Position }, parentNodeId, settingsNode);
			foreach (UserSettingNode subNode in settingsNode.SubNodes)
			{
				ArrangeNode(subNode, node.Id);
			}

			if ((ActionType)Wizard.GetProperty("WizardPropertyActionType") == ActionType.Import)
				SetNodeVisibility(node);
		}
		/// <summary>
		/// Nodes without a category are grouping nodes and stay visible. Other nodes are visible
		/// only when some imported entry has the same category. Returns true only for grouping
		/// nodes.
		/// </summary>
		private bool SetNodeVisibility(TreeListNode node)
		{
			UserSettingNode settingNode = (UserSettingNode)node.Tag;
			bool forceUndeletable = true;
			bool isVisible = true;
			if (!string.IsNullOrEmpty(settingNode.Setting.Category))
			{
				isVisible = false;
				forceUndeletable = false;
				foreach (UserSettingInfo info in settings)
				{
					if (info.Category == settingNode.Setting.Category)
					{
						isVisible = true;
						break;
					}
				}
			}
			node.Visible = isVisible;
			return forceUndeletable;
		}
		/// <summary>
		/// Depth-first. Grouping nodes contribute nothing, but their children are still visited.
		/// </summary>
		private void InitSettings(List<UserSettingInfo> settings, TreeListNode node)
		{
			UserSettingNode settingNode = (UserSettingNode)node.Tag;
			if (node.Checked && node.Visible && !string.IsNullOrEmpty(settingNode.Setting.Category))
				settings.Add(settingNode.Setting);

			foreach (TreeListNode child in node.Nodes)
				InitSettings(settings, child);
		}

		/// <summary>
		/// Copies the state to every descendant, hidden ones included.
		/// </summary>
		private void UpdateChildrenCheckState(TreeListNode parentNode)
		{
			foreach (TreeListNode child in parentNode.Nodes)
			{
				child.CheckState = parentNode.CheckState;
				UpdateChildrenCheckState(child);
			}
		}
		/// <summary>
		/// Hidden children are ignored. With two or more visible children the result is
		/// Indeterminate if they are mixed, otherwise their common state. With exactly one visible
		/// child its state is copied, and with none the result is Unchecked. The walk then repeats
		/// on each ancestor up to the root. Example: children Checked, hidden, Indeterminate gives
		/// count 2 with both flags set, so Indeterminate.
		/// </summary>
		private void UpdateNodeCheckState(TreeListNode node)
		{
			if (node == null)
				return;

			bool hasCheckedChild = false;
			bool hasUncheckedChild = false;
			int count = 0;
			CheckState state = CheckState.Unchecked;
			foreach (TreeListNode child in node.Nodes)
			{
				if (!child.Visible)
					continue;
				if (child.CheckState == CheckState.Checked)
					hasCheckedChild = true;
				else if (child.CheckState == CheckState.Unchecked)
					hasUncheckedChild = true;
				else if (child.CheckState == CheckState.Indeterminate)
				{
					hasCheckedChild = true;
					hasUncheckedChild = true;
				}
				if (child.Visible)
				{
					count++;
					state = child.CheckState;
				}
				// Once the result is already Indeterminate, the remaining children cannot change
				// it.
				if (hasCheckedChild && hasUncheckedChild && count > 1)
					break;
			}
			if (count > 1)
			{
				if (hasCheckedChild && hasUncheckedChild)
					node.CheckState = CheckState.Indeterminate;
				else if (hasCheckedChild)
					node.CheckState = CheckState.Checked;
				else if (hasUncheckedChild)
					node.CheckState = CheckState.Unchecked;
			}
			else
				node.CheckState = state;

			UpdateNodeCheckState(node.ParentNode);
		}

		/// <summary>
		/// Passing false disables Ok and shows the help label on top of the tree. Passing true,
		/// after a file has loaded, does the reverse.
		/// </summary>
		private void SetImportView(bool enable)
		{
			Wizard.SetButtonsState(WizardButtons.Ok, enable);
			lbHelpSelect.Visible = !enable;
			lbDescription.Visible = enable;
			if (!enable)
				lbHelpSelect.BringToFront();
		}
		/// <summary>
		/// Order matters: descendants are updated before ancestors are recomputed from them.
		/// </summary>
		private void OnNodeChecked(TreeListNode node)
		{
			if (suppressCheckStateChanges)
				return;

			suppressCheckStateChanges = true;
			try
			{
				tcSettings.SetFocusedNode(node);
				UpdateChildrenCheckState(node);
				UpdateNodeCheckState(node.ParentNode);

				lbSettingsDescription.Text = ((UserSettingNode)node.Tag).Description;
				lbDescription.Visible = lbSettingsDescription.Visible = !string.IsNullOrEmpty(lbSettingsDescription.Text);

				if (!suppressButtonStateUpdate)
				{
					// Climbs while unchecked. Buttons are enabled if this node or any ancestor is
					// checked or partly checked. Example: unchecking the last checked leaf leaves
					// every ancestor up to the root Unchecked, so the buttons are disabled.
					while (node.ParentNode != null && node.CheckState == CheckState.Unchecked)
						node = node.ParentNode;

					UpdateButtonsState(node.CheckState != CheckState.Unchecked);
				}
			}
			finally
			{
				suppressCheckStateChanges = false;
			}
		}

		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);
			ActionType actionType = (ActionType)Wizard.GetProperty("WizardPropertyActionType");

			// Enabled on reload, on an empty tree, or when the root is not fully unchecked.
			UpdateButtonsState(reload || tcSettings.Nodes.Count == 0 || tcSettings.Nodes[0].CheckState != CheckState.Unchecked);

			if (actionType == ActionType.Import && tcSettings.Nodes.Count == 0)
			{
				btnBrowse.Visible = true;
				// Comes after UpdateButtonsState, so Ok stays disabled until a file is loaded.
				SetImportView(false);
			}
			if (!reload)
				return;

			if (actionType == ActionType.Export)
			{
				Caption = ShellSR.PageSettingsSelectionCaptionExport;
				Description = ShellSR.PageSettingsSelectionDescriptionExport;
			}
			else
			{
				Caption = ShellSR.PageSettingsSelectionCaptionImport;
				Description = ShellSR.PageSettingsSelectionDescriptionImport;
			}

			// For import the tree waits for a file chosen with Browse.
			if (actionType != ActionType.Import)
				TryInitSettingsTree();
		}
		public override void SaveState()
		{
			base.SaveState();

			//check whether TreeList has already been initialized
			if (tcSettings.Nodes.Count > 0)
			{
				List<UserSettingInfo> settings = new List<UserSettingInfo>();
				foreach (TreeListNode node in tcSettings.Nodes)
					InitSettings(settings, node);
				Wizard.SetProperty("WizardPropertyUserSettings", settings);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			if (lbHelpSelect != null)
			{
				lbHelpSelect.Parent = tcSettings;
				// Integer centring. A 318x261 tree and a 216x13 label give the location (51, 124).
				lbHelpSelect.Location = new Point(tcSettings.Width / 2 - lbHelpSelect.Width / 2, tcSettings.Height / 2 - lbHelpSelect.Height / 2);
			}
			base.OnResize(e);
		}
		private void tcSettings_AfterSelect(object sender, NodeEventArgs e)
		{
			// Runs whenever a node gains focus.
			lbSettingsDescription.Text = ((UserSettingNode)e.Node.Tag).Description;
			lbDescription.Visible = lbSettingsDescription.Visible = !string.IsNullOrEmpty(lbSettingsDescription.Text);
		}
		private void tcSettings_AfterCheck(object sender, NodeEventArgs e)
		{
			OnNodeChecked(e.Node);
		}

		/// <summary>
		/// Any other action type leaves the buttons as they are.
		/// </summary>
		private void UpdateButtonsState(bool enable)
		{
			ActionType actionType = (ActionType)Wizard.GetProperty("WizardPropertyActionType");
			if (actionType == ActionType.Export)
			{
				Wizard.SetButtonsState(WizardButtons.Next, enable);
				Wizard.SetButtonsState(WizardButtons.Ok, false);
			}
			else if (actionType == ActionType.Import)
			{
				Wizard.SetButtonsState(WizardButtons.Next, false);
				Wizard.SetButtonsState(WizardButtons.Ok, enable);
			}
		}
		/// <summary>
		/// On cancel nothing changes. The dialog stores the chosen folder and file name in wizard
		/// properties, which are read back here. If no node of the file is visible afterwards, a
		/// MessageException naming the path is thrown.
		/// </summary>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			UserSettingsWizard parent = (UserSettingsWizard)Wizard;
			string lastPath = ((object)Wizard.GetProperty("WizardPropertySettingsPath")).ToString();
			if (!parent.ShowSettingsDialog(DialogType.OpenDialog, lastPath, null))
				return;

			string folder = (string)Wizard.GetProperty("WizardPropertyNewSettingsPath");
			string file = (string)Wizard.GetProperty("WizardPropertyNewSettingsFileName");

			string fullPath = Path.Combine(folder, file);
			settings = UserSettingsManager.GetSettingsFromFile(fullPath);

			List<UserSettingInfo> userSettings = (List<UserSettingInfo>)((UserSettingsService)ServiceManager.GetService<IUserSettingsService>()).Settings;
			MergeSettings(settings, userSettings);
			if (!TryInitSettingsTree())
				throw new MessageException(string.Format(CultureInfo.CurrentCulture, ShellSR.UserSettingsInvalidFileContent, fullPath), false);
			SetImportView(true);
		}

		/// <summary>
		/// Each file entry is replaced in place by the first known setting whose category equals it
		/// or lists it as obsolete. Entries with no match stay as they were read.
		/// </summary>
		private static void MergeSettings(List<UserSettingInfo> currentSettings, List<UserSettingInfo> allSettings)
		{
			for (int i = 0; i < currentSettings.Count; ++i)
			{
				UserSettingInfo match = allSettings.Find(info => info.Category == currentSettings[i].Category || info.IsObsoleteCategory(currentSettings[i].Category));
				if (!UserSettingInfo.IsEmpty(match))
					currentSettings[i] = match;
			}
		}
		private void btnOrder_Click(object sender, System.EventArgs e)
		{
			// Shows the order column that the designer hides.
			colOrder.Visible = true;
		}
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.treeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tcSettings = new DevExpress.XtraTreeList.TreeList();
			this.colOrder = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.lbHelpSelect = new DevExpress.XtraEditors.LabelControl();
			this.lbDescription = new DevExpress.XtraEditors.LabelControl();
			this.lbSettingsDescription = new DevExpress.XtraEditors.LabelControl();
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			this.btnBrowse = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.tcSettings)).BeginInit();
			this.tlpLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeListColumn
			// 
			this.treeListColumn.FieldName = "treeListColumn";
			this.treeListColumn.MinWidth = 32;
			this.treeListColumn.Name = "treeListColumn";
			this.treeListColumn.Visible = true;
			this.treeListColumn.VisibleIndex = 0;
			// 
			// tcSettings
			// 
			this.tcSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tcSettings.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn,
            this.colOrder});
			this.tcSettings.Location = new System.Drawing.Point(0, 0);
			this.tcSettings.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.tcSettings.Name = "tcSettings";
			this.tcSettings.OptionsBehavior.Editable = false;
			this.tcSettings.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.tcSettings.OptionsView.ShowCheckBoxes = true;
			this.tcSettings.OptionsView.ShowColumns = false;
			this.tcSettings.OptionsView.ShowFocusedFrame = false;
			this.tcSettings.OptionsView.ShowHorzLines = false;
			this.tcSettings.OptionsView.ShowIndicator = false;
			this.tcSettings.OptionsView.ShowVertLines = false;
			this.tlpLayout.SetRowSpan(this.tcSettings, 2);
			this.tcSettings.Size = new System.Drawing.Size(318, 261);
			this.tcSettings.TabIndex = 0;
			this.tcSettings.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.None;
			this.tcSettings.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tcSettings_AfterSelect);
			this.tcSettings.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tcSettings_AfterCheck);
			// 
			// colOrder
			// 
			this.colOrder.Name = "colOrder";
			this.colOrder.SortOrder = System.Windows.Forms.SortOrder.Ascending;
			this.colOrder.VisibleIndex = 1;
			this.colOrder.Visible = false;
			// 
			// lbHelpSelect
			// 
			this.lbHelpSelect.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.lbHelpSelect.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbHelpSelect.Location = new System.Drawing.Point(100, 94);
			this.lbHelpSelect.Name = "lbHelpSelect";
			this.lbHelpSelect.Size = new System.Drawing.Size(216, 13);
			this.lbHelpSelect.TabIndex = 6;
			this.lbHelpSelect.Text = "Click 'Browse...' button to select settings file.";
			this.lbHelpSelect.Visible = false;
			// 
			// lbDescription
			// 
			this.lbDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDescription.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.lbDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbDescription.Location = new System.Drawing.Point(326, 0);
			this.lbDescription.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new System.Drawing.Size(68, 16);
			this.lbDescription.TabIndex = 3;
			this.lbDescription.Text = "Description:";
			// 
			// lbSettingsDescription
			// 
			this.lbSettingsDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbSettingsDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.lbSettingsDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbSettingsDescription.Location = new System.Drawing.Point(326, 20);
			this.lbSettingsDescription.Margin = new System.Windows.Forms.Padding(0);
			this.lbSettingsDescription.Name = "lbSettingsDescription";
			this.lbSettingsDescription.Size = new System.Drawing.Size(161, 0);
			this.lbSettingsDescription.TabIndex = 5;
			this.lbSettingsDescription.UseMnemonic = false;
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 67.11409F));
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 32.88591F));
			this.tlpLayout.Controls.Add(this.btnBrowse, 0, 2);
			this.tlpLayout.Controls.Add(this.lbDescription, 1, 0);
			this.tlpLayout.Controls.Add(this.tcSettings, 0, 0);
			this.tlpLayout.Controls.Add(this.lbSettingsDescription, 1, 1);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Location = new System.Drawing.Point(32, 32);
			this.tlpLayout.Margin = new System.Windows.Forms.Padding(0);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 3;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.Size = new System.Drawing.Size(487, 292);
			this.tlpLayout.TabIndex = 6;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(0, 269);
			this.btnBrowse.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 6;
			this.btnBrowse.Text = "B&rowse ...";
			this.btnBrowse.Visible = false;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// SettingsSelectionPage
			// 
			this.Controls.Add(this.tlpLayout);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "SettingsSelectionPage";
			this.Padding = new System.Windows.Forms.Padding(32);
			this.Size = new System.Drawing.Size(551, 356);
			((System.ComponentModel.ISupportInitialize)(this.tcSettings)).EndInit();
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.ResumeLayout(false);

		}

		DevExpress.XtraEditors.SimpleButton btnBrowse;
		private DevExpress.XtraTreeList.Columns.TreeListColumn colOrder;

		private void InitializeStrings()
		{
			// Replaces the designer texts with resource strings.
			this.lbDescription.Text = ShellRes.SettingsSelectionPage_lbDescription_Text;
			this.lbHelpSelect.Text = ShellRes.SettingsSelectionPage_lbHelpSelect_Text;

			this.btnBrowse.Text = ShellRes.SettingsSelectionPage_btnBrowse_Text;
		}
	}
}
