/*
 * Shows a checkable tree of user settings built from registry subkeys under the wizard's
 * "UserSettings" path, and on SaveState turns the checked nodes into a UserSettingInfo list. For
 * export, the tree is rebuilt each time the page is entered. For import, the user first browses to
 * a settings file; its entries are merged with the registry ones, and the tree then hides category
 * nodes the file lacks. Checking a node pushes its state down to its descendants and recomputes
 * its ancestors, while two flags stop re-entry and early button updates. Each node's Tag holds a
 * NodeState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using Devart.Shell.Wizard;
using System.Security;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Devart.Shell.Wizards
{
	internal partial class SettingsSelectionPage : WizardPage
	{
		#region Private fields

		#region NodeState structure

		/// <summary>
		/// Per-node data kept in TreeListNode.Tag; Empty is the default value (null strings,
		/// Guid.Empty) that AppendNode fills in.
		/// </summary>
		private struct NodeState
		{
			public string Caption;
			public string Description;
			public string Category;
			public Guid ModuleId;
			/// <summary>
			/// Raw "ObsoleteCategories" registry value, parsed by
			/// UserSettingsManager.GetObsoleteCategories only when SaveState collects settings.
			/// </summary>
			public string OldCategoryNames;
			public static readonly NodeState Empty;
		}

		#endregion

		/// <summary>
		/// Set while OnNodeChecked runs, so any AfterCheckNode raised by its own CheckState changes
		/// returns at once instead of recursing.
		/// </summary>
		private bool suppressCheckStateChanges = false;
		/// <summary>
		/// Set by TryInitSettingsTree so that the initial check of the root leaves the wizard
		/// buttons alone.
		/// </summary>
		private bool suppressButtonStateUpdate = false;
		/// <summary>
		/// Settings read from the chosen file in btnBrowse_Click; SetNodeVisibility reads this list
		/// in import mode.
		/// </summary>
		private List<UserSettingInfo> settings;

		#endregion

		#region Constructors

		public SettingsSelectionPage(IWizard wizard)
            : base(wizard)
		{
			InitializeComponent();
			InitializeStrings();

			var service = ServiceManager.GetService<IVisualStyleService>();
			if (service != null)
				lbHelpSelect.BackColor = service.GetColor(SkinColors.PagesBackground);
			// The label is not part of tlpLayout; it sits directly on the page so it can overlay
			// the tree and be centred by OnResize.
			Controls.Add(lbHelpSelect);
		}

		#endregion

		#region Methods

		//returns true if at least one node is visible
		private bool HasVisibleNode()
		{
			// ORs Visible across every node the iterator visits, so one visible node anywhere
			// makes the result true.
			bool retVal = false;
			tcSettings.NodesIterator.DoOperation((node) =>
			{
				retVal |= node.Visible;
			});
			return retVal;
		}

		/// <summary>
		/// Returns false when nothing is visible, for example when the registry key is missing
		/// (ArrangeNode appends nothing) or no category in an imported file matches.
		/// </summary>
		private bool TryInitSettingsTree()
		{
			suppressButtonStateUpdate = true;
			try
			{
				tcSettings.Nodes.Clear();
				string path = Wizard.GetProperty("UserSettings").ToString();
				using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(path))
					ArrangeNode(rootKey);
				if (!HasVisibleNode())
					return false;
				tcSettings.ExpandAll();
				// OnNodeChecked is called directly so the root's Checked state is pushed down to
				// all descendants.
				tcSettings.SetNodeCheckState(tcSettings.Nodes[0], CheckState.Checked);
				OnNodeChecked(tcSettings.Nodes[0]);				
			}
			finally
			{
				suppressButtonStateUpdate = false;
			}
			return true;
		}

		/// <summary>
		/// Depth-first: appends the key's node, then one child node per subkey; -1 makes a root
		/// node. In import mode a node without a category is shown afterwards only if at least one
		/// child is visible. So a group whose two categories are both missing from the file is
		/// hidden.
		/// </summary>
		private void ArrangeNode(RegistryKey key, int parentNodeId = -1)
		{
			if (key == null)
				return;
			TreeListNode node = AppendNode(key, parentNodeId);
			// A null node (bad ModuleId, or ModuleId without Category) drops the whole subtree,
			// because its subkeys are never visited.
			if (node == null)
				return;
			bool changeNodeVisibility = false;
			if ((ActionType)Wizard.GetProperty("WizardPropertyActionType") == ActionType.Import)
				changeNodeVisibility = SetNodeVisibility(node);
			foreach (string keyName in key.GetSubKeyNames())
				using (RegistryKey subKey = key.OpenSubKey(keyName))
					ArrangeNode(subKey, node.Id);

			if (changeNodeVisibility)
			{
				bool visibility = false;
				//checking child nodes
				foreach (TreeListNode childNode in node.Nodes)
					if (childNode.Visible)
					{
						visibility = true;
						break;
					}
				node.Visible = visibility;
			}
		}

		/// <summary>
		/// A category node is visible only if some file entry has the same ModuleId and Category.
		/// The return value tells ArrangeNode whether to recompute visibility from the children,
		/// which happens only for nodes with no category.
		/// </summary>
		private bool SetNodeVisibility(TreeListNode node)
		{
			var nodeState = (NodeState)node.Tag;
			bool saveNodeVisibility = true;
			bool visibility = true;
			if (!string.IsNullOrEmpty(nodeState.Category))
			{
				//shift visibility to false while node is not in settings file
				visibility = false;
				//don't save node visibility, because we need to check visibility of child nodes
				saveNodeVisibility = false;
				//checking node in settings
				foreach (UserSettingInfo setting in settings)
					if (setting.ModuleId == nodeState.ModuleId && setting.Category == nodeState.Category)
					{
						visibility = true;
						break;
					}
			}
			//setting visibility
			node.Visible = visibility;
			return saveNodeVisibility;
		}

		/// <summary>
		/// A ModuleId that is not a valid GUID is traced and the node is skipped. Caption and
		/// description come from GetStringResource, with the key's last path segment passed as the
		/// third argument (e.g. "...\\Settings\\Editor" gives "Editor").
		/// </summary>
		private TreeListNode AppendNode(RegistryKey key, int parentNodeId = -1)
		{
			NodeState nodeState = NodeState.Empty;
			nodeState.Category = (string)key.GetValue("Category", null);
			nodeState.OldCategoryNames = (string)key.GetValue("ObsoleteCategories", null);
			string id = (string)key.GetValue("ModuleId", null);
			if (!string.IsNullOrEmpty(id))
				try
				{
					nodeState.ModuleId = new Guid(id);
				}
				catch (FormatException exception)
				{
					ServiceManager.TraceException(nodeState, exception);
					return null; //don't append node
				}
			//don't append category node without 'ModuleId' to treeview
			if (string.IsNullOrEmpty(nodeState.Category) && nodeState.ModuleId != Guid.Empty)
				return null;
			string keyName = Path.GetFileName(key.Name);
			nodeState.Caption = Common.Utils.MiscUtils.GetStringResource(key, "Caption", keyName);
			nodeState.Description = Common.Utils.MiscUtils.GetStringResource(key, "Description", keyName);
			return tcSettings.AppendNode(new object[] { nodeState.Caption }, parentNodeId, nodeState);
		}

		/// <summary>
		/// Pre-order walk that adds one entry per checked, visible node with a category. Nodes
		/// without a category add nothing, but their children are still visited.
		/// </summary>
		private void InitSettings(List<UserSettingInfo> settings, TreeListNode node)
		{
			var state = (NodeState)node.Tag;
			//if node is checked and visible
			if (node.Checked && node.Visible && state.Category != null)
			{
				var setting = new UserSettingInfo(state.ModuleId, state.Category);
				setting.ObsoleteCategories = UserSettingsManager.GetObsoleteCategories(state.OldCategoryNames);
				settings.Add(setting);
			}
			//process child nodes
			foreach (TreeListNode childNode in node.Nodes)
				InitSettings(settings, childNode);
		}

		/// <summary>
		/// Copies the parent's state to every descendant, hidden ones included.
		/// </summary>
		private void UpdateChildrenCheckState(TreeListNode parentNode)
		{
			foreach (TreeListNode childNode in parentNode.Nodes)
			{
				childNode.CheckState = parentNode.CheckState;
				UpdateChildrenCheckState(childNode);
			}
		}

		/// <summary>
		/// Only visible children count. Checked plus Unchecked gives Indeterminate; a single
		/// visible child's state is copied; no visible children gives Unchecked. The walk then
		/// repeats up to the root.
		/// </summary>
		private void UpdateNodeCheckState(TreeListNode node)
		{
			if (node == null)
				return;
			bool hasChecked = false;
			bool hasUnchecked = false;
			int nodeCount = 0;
			CheckState state = CheckState.Unchecked;
			foreach (TreeListNode childNode in node.Nodes)
			{
				if (!childNode.Visible)
					continue;
				//check node state
				if (childNode.CheckState == CheckState.Checked)
					hasChecked = true;
				else if (childNode.CheckState == CheckState.Unchecked)
					hasUnchecked = true;
				else if (childNode.CheckState == CheckState.Indeterminate)
				{
					hasChecked = true;
					hasUnchecked = true;
				}
				//count child nodes
				if (childNode.Visible)
				{
					++nodeCount;
					state = childNode.CheckState;
				}
				// Once the state is known to be mixed over two or more visible children, more
				// children cannot change the result.
				if (hasChecked && hasUnchecked && nodeCount > 1)
					break;
			}
			//set node state
			if (nodeCount > 1)
			{
				if (hasChecked && hasUnchecked)
					node.CheckState = CheckState.Indeterminate;
				else if (hasChecked)
					node.CheckState = CheckState.Checked;
				else if (hasUnchecked)
					node.CheckState = CheckState.Unchecked;
			}
			else
				node.CheckState = state;

			//update parrent nodes
			UpdateNodeCheckState(node.ParentNode);
		}

		/// <summary>
		/// false shows the centred browse prompt, hides the description caption and disables the
		/// wizard's Browse button; true reverses this.
		/// </summary>
		private void SetImportView(bool enable)
		{
			Wizard.SetButtonsState(WizardButtons.Browse, enable);
			lbHelpSelect.Visible = !enable;
			lbDescription.Visible = enable;
			if (!enable)
				lbHelpSelect.BringToFront();
		}

		private void OnNodeChecked(TreeListNode node)
		{
			if (suppressCheckStateChanges)
				return;
			suppressCheckStateChanges = true;
			try
			{
				// Focusing the node also fires AfterFocusNode, which updates the description.
				tcSettings.SetFocusedNode(node);
				UpdateChildrenCheckState(node);
				UpdateNodeCheckState(node.ParentNode);
				lbSettingsDescription.Text = ((NodeState)node.Tag).Description;
				if (!suppressButtonStateUpdate)
				{
					// Climbs to the nearest ancestor that is not Unchecked, or to the root. If an
					// unchecked leaf has a checked sibling, the Indeterminate parent keeps the
					// buttons enabled; if everything is unchecked, the root is reached and they
					// are disabled.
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

        #endregion

        #region BaseWizardPage

        protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);
			var actionType = (ActionType)Wizard.GetProperty("WizardPropertyActionType");
			// Enabled on reload, when the tree is empty, or when the root is checked or partly
			// checked.
			UpdateButtonsState(reload || tcSettings.Nodes.Count == 0 || tcSettings.Nodes[0].CheckState != CheckState.Unchecked);
			if (actionType == ActionType.Import && tcSettings.Nodes.Count == 0)
			{
				btnBrowse.Visible = true;
				SetImportView(false);
			}

			//reload shows that we arrive at this page from other page. Do nothing
			if (!reload)
				return;
			switch (actionType)
			{
				case ActionType.Export:
					Caption = ShellSR.PageSettingsSelectionCaptionExport;
					Description = ShellSR.PageSettingsSelectionDescriptionExport;
					break;
				default:
                    Caption = ShellSR.PageSettingsSelectionCaptionImport;
                    Description = ShellSR.PageSettingsSelectionDescriptionImport;
					break;
			}
			// Export rebuilds the tree on every reload, which discards earlier check choices;
			// import waits for btnBrowse_Click.
			if (actionType != ActionType.Import)
				TryInitSettingsTree();
		}

		public override void SaveState()
		{
			base.SaveState();
			// With an empty tree the property is left as it was.
			if (tcSettings.Nodes.Count != 0)
			{
				var settings = new List<UserSettingInfo>();
				InitSettings(settings, tcSettings.Nodes[0]);
				Wizard.SetProperty("WizardPropertyUserSettings", settings);
			}
		}

		#endregion

		#region Controls EventHandlers
		protected override void OnResize(EventArgs e)
		{
			if (lbHelpSelect != null)
			{
				//move label with invitation
				lbHelpSelect.Location = new System.Drawing.Point(tcSettings.Width / 2 - lbHelpSelect.Width / 2, tcSettings.Height / 2 - lbHelpSelect.Height / 2);
			}
			base.OnResize(e);
		}

		private void tcSettings_AfterSelect(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
		{
			lbSettingsDescription.Text = ((NodeState)e.Node.Tag).Description;
		}

		private void tcSettings_AfterCheck(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
		{
			OnNodeChecked(e.Node);
		}

		/// <summary>
		/// Export: Next follows enable and Browse is off. Import: Next is off and Browse follows
		/// enable. Other action types change nothing.
		/// </summary>
		private void UpdateButtonsState(bool enable)
		{
			var actionType = (ActionType)Wizard.GetProperty("WizardPropertyActionType");
			switch (actionType)
			{
				case ActionType.Export:
					Wizard.SetButtonsState(WizardButtons.Next, enable);
					Wizard.SetButtonsState(WizardButtons.Browse, false);
					break;
				case ActionType.Import:
					Wizard.SetButtonsState(WizardButtons.Next, false);
					Wizard.SetButtonsState(WizardButtons.Browse, enable);
					break;
			}
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			UserSettingsWizard wizardControl = (UserSettingsWizard)Wizard;
			string initPath = Wizard.GetProperty("WizardPropertySettingsPath").ToString();
			// If the dialog is cancelled, nothing changes.
			if (!wizardControl.ShowSettingsDialog(DialogType.OpenDialog, initPath, null))
				return;
			string settingsPath = (string)Wizard.GetProperty("WizardPropertyNewSettingsPath");
			string settingsFileName = (string)Wizard.GetProperty("WizardPropertyNewSettingsFileName");
			string settingsFile = Path.Combine(settingsPath, settingsFileName);
			string path = (string)Wizard.GetProperty("UserSettings");
			settings = UserSettingsManager.GetSettingsFromFile(settingsFile);
			var newSettings = UserSettingsManager.GetSettingsFromRegistry(Registry.LocalMachine.OpenSubKey(path));
			// File entries are swapped for their registry counterparts before the tree is built,
			// so SetNodeVisibility compares against current ModuleIds and category names.
			MergeSettings(settings, newSettings);
			if (TryInitSettingsTree())
				SetImportView(true);
			else
				throw new MessageException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.UserSettingsInvalidFileContent, settingsFile), false);
		}

		/// <summary>
		/// Each file entry is replaced in place by the first registry entry whose Category equals
		/// it or lists it as obsolete. For example, "Old" becomes the registry entry "New" that
		/// names "Old" as obsolete. The count never changes, and entries with no match stay as they
		/// are.
		/// </summary>
		private static void MergeSettings(List<UserSettingInfo> currentSettings, List<UserSettingInfo> allSettings)
		{
			for (int i = 0; i < currentSettings.Count; ++i)
			{
				UserSettingInfo newSettingInfo = allSettings.Find(
					delegate(UserSettingInfo info)
					{
						return info.Category == currentSettings[i].Category ||
							info.IsObsoleteCategory(currentSettings[i].Category);
					});
				if (!UserSettingInfo.IsEmpty(newSettingInfo))
					currentSettings[i] = newSettingInfo;
			}
		}
		#endregion
	}
}
