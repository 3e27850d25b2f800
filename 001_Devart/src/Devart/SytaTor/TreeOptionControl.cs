using System;
using System.Collections.Generic;
using Crownwood.DotNetMagic.Controls;
using System.ComponentModel;
using System.Reflection;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
	/// <summary>
	/// Contains option tree and option description
	/// </summary>
	public class TreeOptionControl : BaseOptionsControl
	{
		private RichTextBox edDecription;
		private string pageId;
		private string groupId;
		private System.Type samples;
		private OptionGroup optionGroup;
		private IContainer components;

		private SplitContainer splitContainer;
		private OptionTreeControl tree;

		private string helpKeyword;
		List<string> pageOptions;
		private Dictionary<string, OptionTreeNode> nodesPaths = new Dictionary<string, OptionTreeNode>();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pageId">Control id</param>
		/// <param name="groupId">Option group id</param>
		/// <param name="helpKeyword">Help keyword</param>
		/// <param name="samples">Class containing options descriptions</param>
		public TreeOptionControl(string pageId, string groupId, string helpKeyword, System.Type samples)
		{
			this.InitializeComponent();

			this.Name = this.pageId = pageId;
			this.groupId = groupId;
			this.samples = samples;
			this.helpKeyword = helpKeyword;

			WinUtils.FixFPU();
			this.edDecription.Font = new Font("Courier New", 10.0f);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				// Removes only the handler added by InitializePageOptions; the check skips this
				// when no handler is set.
				if (tree.NodeStateChange != null)
					tree.NodeStateChange -= new EventHandler(TreeNodeStateChanged);
			}
			base.Dispose(disposing);
		}

		public override string HelpKeyword
		{
			get
			{
				return this.helpKeyword;
			}
		}

		/// <summary>
		/// Return <c>true</c> to specify that option page contains resetable options.
		/// </summary>
		public override bool CanResetPageDefaults
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets id of option group editable on page.
		/// </summary>
		public override string OptionGroupId
		{
			get { return groupId; }
		}

		/// <summary>
		/// Gets collection containing page option ids
		/// </summary>
		public override IEnumerable<string> PageOptions
		{
			get
			{
				if (pageOptions == null)
				{
					InitializePageOptions(ServiceManager.Options.GetOptionGroup(this.groupId));
				}
				return this.pageOptions;
			}
		}

		/// <summary>
		/// Copy options from specified group to page controls. Called from BaseOptionsControl.UpdateFromGroup().
		/// </summary>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			UpdateFromOptionGroup(group);
		}

		/// <summary>
		/// Load data from start edit group operation to controls.
		/// </summary>
		public override void LoadToControls()
		{
			this.optionGroup = (OptionGroup)ServiceManager.Options.StartEditGroup(this.groupId);
			InitializePageOptions(this.optionGroup);
		}
		/// <summary>
		/// Apply changes with last call of ServiceManager.Options.FinishEditGroup(true).
		/// </summary>
		public override void ApplyChanges()
		{
			this.tree.ProcessNodesState(this.optionGroup);
			ServiceManager.Options.FinishEditGroup(this.groupId, true);
		}
		/// <summary>
		/// Discard changes with last call of ServiceManager.Options.FinishEditGroup(false).
		/// </summary>
		public override void DiscardChanges()
		{
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(this.groupId, false);
		}

		#region Initialize option page from option group info

		private static void GetOptionAttributes(MemberInfo memberInfo, out CategoryAttribute catAttr,
			out GroupAttribute groupAttr, out RadioAttribute radioAttr, out StringResourceAttribute strAttr)
		{
			catAttr = null; groupAttr = null; radioAttr = null; strAttr = null;
			object[] atts = Attribute.GetCustomAttributes(memberInfo, true);
			foreach (object attr in atts)
			{
				if (attr is CategoryAttribute)
					catAttr = (CategoryAttribute)attr;
				else if (attr is GroupAttribute)
					groupAttr = (GroupAttribute)attr;
				else if (attr is RadioAttribute)
					radioAttr = (RadioAttribute)attr;
				else if (attr is StringResourceAttribute)
					strAttr = (StringResourceAttribute)attr;
			}
		}

		private OptionInfo FindOptionById(OptionGroupInfo groupInfo, string id)
		{
			OptionInfo foundInfo = null;
			foreach (OptionInfo oi in groupInfo.Options)
				if (oi.Id == id)
				{
					foundInfo = oi;
					break;
				}
			return foundInfo;
		}

		private void UpdateNodes(NodeCollection col, IOptionGroup opts, OptionGroupInfo groupInfo)
		{
			if (col == null || col.Count == 0)
				return;

			foreach (OptionTreeNode node in col)
			{
				if (!string.IsNullOrEmpty(node.OptionId))
				{
					OptionInfo optInfo = this.FindOptionById(groupInfo, node.OptionId);
					// Assumes every node's OptionId exists in the group type; a missing id gives a
					// null optInfo and throws.
					InitializeNodeValue(node, optInfo.MemberInfo, opts);
				}
				UpdateNodes(node.Nodes, opts, groupInfo);
			}
		}

		private void UpdateFromOptionGroup(IOptionGroup opts)
		{
			OptionGroupInfo groupInfo = OptionGroupInfo.FromType(opts.GetType());
			// Selection is saved and restored because UpdateNodes changes check states, which can
			// fire selection changes in the tree.
			List<Node> selected = new List<Node>();
			foreach (Node node in tree.SelectedNodes)
				selected.Add(node);
			UpdateNodes(tree.Nodes, opts, groupInfo);
			tree.ClearSelection();
			foreach (Node node in selected)
				tree.SelectNode(node, false, true);
		}

		private void InitializePageOptions(IOptionGroup opts)
		{
			this.tree.Nodes.Clear();
			this.nodesPaths.Clear();
			this.pageOptions = new List<string>();

			OptionGroupInfo groupInfo = OptionGroupInfo.FromType(opts.GetType());
			foreach (OptionInfo oi in groupInfo.Options)
			{
				CategoryAttribute cattr; GroupAttribute gattr; RadioAttribute rattr; StringResourceAttribute sattr;
				GetOptionAttributes(oi.MemberInfo, out cattr, out gattr, out rattr, out sattr);
				// Only options whose Category matches this page's id appear here; options without
				// a CategoryAttribute are skipped entirely.
				if (cattr == null || cattr.Category != this.pageId)
					continue;
				this.pageOptions.Add(oi.Id);
				OptionTreeNode node = new OptionTreeNode();
				node.OptionId = oi.Id;
				InitializeNodeName(node, sattr);
				InitializeNodeGroup(node, gattr);
				InitializeNodeRadio(node, rattr, opts);
				// Must run after InitializeNodeRadio, because enum values check a child node by
				// index and those children are created there.
				InitializeNodeValue(node, oi.MemberInfo, opts);
				// Nodes already placed under a group folder or added by AddEditableValues have a
				// TreeControl, so only ungrouped plain options go to the root here.
				if (node.TreeControl == null)
					this.tree.Nodes.Add(node);
			}
			this.tree.AutoEdit = false;
			// Subscribed once per page initialization; InitializePageOptions runs again on each
			// LoadToControls, and each run adds another handler without removing the earlier one.
			this.tree.NodeStateChange += this.TreeNodeStateChanged;
			this.tree.ExpandAll();

			this.tree.NodeEventResponce = true;
			this.tree.IgnoreEnsureDisplayedH = true;
			if (this.tree.Nodes.Count > 0)
				this.tree.SelectedNode = this.tree.FocusNode = this.tree.Nodes[0];
		}

		/// <summary>
		/// Initialize node name based on option name attribute
		/// </summary>
		/// <param name="node">Node to initialize</param>
		/// <param name="strAttr">String resourse attribute defining node's name source</param>
		private void InitializeNodeName(OptionTreeNode node, StringResourceAttribute strAttr)
		{
			if (strAttr == null)
				return;
			node.Text = strAttr.GetValue();
		}

		/// <summary>
		/// Initialize node's group related attributes based on GroupAttribute
		/// </summary>
		/// <param name="node">Node to initialize</param>
		/// <param name="groupAttr">GroupAttribute with group parameters</param>
		private void InitializeNodeGroup(OptionTreeNode node, GroupAttribute groupAttr)
		{
			if (groupAttr == null)
				return;
			node.RelatedIndex = groupAttr.Index;
			OptionTreeNode parent = null;
			if (groupAttr.Path != null)
			{
				// A path is resolved only once; later options with the same path reuse the cached
				// folder node, so shared folders are not duplicated.
				if (this.nodesPaths.ContainsKey(groupAttr.Path))
					parent = this.nodesPaths[groupAttr.Path];
				else
					parent = ResolveNodePath(groupAttr.ResourceClassType, groupAttr.Path);
			}
			AddNode(node, parent);
		}

		private void AddNode(OptionTreeNode node, OptionTreeNode parent)
		{
			NodeCollection col = (parent != null) ? parent.Nodes : this.tree.Nodes;
			int index = this.FindNodeIndex(node, (parent != null) ? parent.Nodes : this.tree.Nodes);
			// FindNodeIndex returns -1 only for an empty collection, and otherwise at most Count,
			// so the second test never holds for its results.
			if (index == -1 || index > col.Count)
				col.Add(node);
			else
				col.Insert(index, node);
		}

		/// <summary>
		/// Binary search by RelatedIndex, assuming siblings are already in ascending order; it
		/// returns the insertion position, e.g. indexes {1,4} and node 3 give 1.
		/// </summary>
		private int FindNodeIndex(OptionTreeNode node, NodeCollection col)
		{
			if (col.Count == 0)
				return -1;
			int min = 0, max = col.Count - 1, ix;
			while (min <= max)
			{
				ix = (min + max) / 2;
				OptionTreeNode foundNode = (OptionTreeNode)col[ix];
				if (node.RelatedIndex < foundNode.RelatedIndex)
					max = ix - 1;
				else if (node.RelatedIndex > foundNode.RelatedIndex)
					min = ix + 1;
				else
					return ix;
			}
			// When nothing matches, min is the first position whose index is greater, keeping the
			// siblings sorted after insertion.
			return min;
		}

		/// <summary>
		/// Initialize node as radiogroup according to RadioAttribute
		/// </summary>
		/// <param name="node">Node to initialize</param>
		/// <param name="radioAttr">RadioAttribute containing rdioitem paramters </param>
		private void InitializeNodeRadio(OptionTreeNode node, RadioAttribute radioAttr, IOptionGroup opts)
		{
			if (radioAttr == null)
				return;
			node.FolderView = true;
			AddEditableValues(node, radioAttr.ResourceClassType, radioAttr.Values, NodeCheckStates.Radio, opts);
		}

		/// <summary>
		/// Get name of radio option by its property name 
		/// </summary>
		/// <param name="resClassType">Resclass containing option name data</param>
		/// <param name="optionName">Property name</param>
		/// <returns>Option name</returns>
		private string GetRadioOptionName(System.Type resClassType, string optionName)
		{
			// Names are read from static non-public properties of the resource class; a missing
			// property makes InvokeMember throw.
			const BindingFlags flags = BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.NonPublic;
			return (string)resClassType.InvokeMember(optionName, flags, null, null, null);
		}

		/// <summary>
		/// Initilize node value by specifiec option value 
		/// </summary>
		/// <param name="node">Node to initialize</param>
		/// <param name="member">Option value declarator</param>
		private void InitializeNodeValue(OptionTreeNode node, MemberInfo member, IOptionGroup opts)
		{
			node.Tag = member.Name;
			Type memberType;
			FieldInfo fieldInfo = member as FieldInfo;
			if (fieldInfo != null)
				memberType = fieldInfo.FieldType;
			else
				memberType = ((PropertyInfo)member).PropertyType;
			if (memberType == typeof(bool))
			{
				node.CheckStates = NodeCheckStates.TwoStateCheck;
				node.Checked = (bool)opts.GetValue(member.Name);
			}
			else if (memberType.BaseType == typeof(Enum))
			{
				// The enum value is used as a child index, so enum members must be numbered 0..n-1
				// in the same order as the RadioAttribute values; any other value throws.
				int ix = (int)opts.GetValue(member.Name);
				node.Nodes[ix].Checked = true;
			}
		}

		/// <summary>
		/// Resolve node path to the specified option name and create Nodes if it's necessary
		/// </summary>
		/// <param name="resClass">Type containing option name data</param>
		/// <param name="path">Option path, option names are separated by \ and may have number option index in []</param>
		/// <returns>Last folder node in the path (node will be created if it was not found)</returns>
		private OptionTreeNode ResolveNodePath(System.Type resClass, string path)
		{
			// Each segment becomes a folder node nested under the previous one, reusing a folder
			// already created for the same leading segments, e.g. "A[2]\B"
			// gives folder A with RelatedIndex 2 containing folder B.
			string[] optStrs = path.Split('\\');
			OptionTreeNode lastNode = null;
			string prefix = null;
			for (int i = 0; i < optStrs.Length; i++)
			{
				string value = optStrs[i];
				prefix = (i == 0) ? value : prefix + "\\" + value;
				OptionTreeNode cached;
				if (this.nodesPaths.TryGetValue(prefix, out cached))
				{
					lastNode = cached;
					continue;
				}
				// Splitting "Name[3]" on both brackets gives {"Name", "3", ""}, so part 1 is the
				// order number.
				string[] valueParts = value.Split('[', ']');
				OptionTreeNode node = new OptionTreeNode(this.GetRadioOptionName(resClass, valueParts[0]));
				if (valueParts.Length >= 2) // with order number
					node.RelatedIndex = Convert.ToInt32(valueParts[1]);
				node.FolderView = true;
				AddNode(node, (i == 0) ? null : lastNode);
				lastNode = node;
				// Each new folder is cached under its leading path, including the full path.
				this.nodesPaths.Add(prefix, lastNode);
			}
			return lastNode;
		}

		/// <summary>
		/// Add nodes for editable values specified
		/// </summary>
		/// <param name="node">Node to add editable values</param>
		/// <param name="resClass">Class containing editable option name data</param>
		/// <param name="values">Collection of editable option value pairs data.
		/// Key is editable option key name, Value is editable option value name.
		/// For check box option type value name is unuseful.</param>
		/// <param name="checkType">Check type for editable valued - radio button or check box</param>
		private void AddEditableValues(OptionTreeNode node, System.Type resClass, Dictionary<string, string> values, NodeCheckStates checkType,
			IOptionGroup opts)
		{
			if (node.TreeControl == null)
				tree.Nodes.Add(node);
			OptionTreeNode subNode;
			string valueName;
			foreach (string key in values.Keys)
			{
				subNode = new OptionTreeNode(GetRadioOptionName(resClass, key));
				valueName = values[key];
				// A null value name marks a plain check item; otherwise the item edits another
				// option, whose current value is shown after " = ".
				if (valueName != null) // non-check box
				{
					subNode.EditableValueID = valueName;
					subNode.EditableValue = opts.GetValue(valueName);
					subNode.Text = subNode.Text + " = " + subNode.EditableValue.ToString();
					subNode.ShowButton = true;
				}
				subNode.Tag = key;
				subNode.CheckStates = checkType;
				node.Nodes.Add(subNode);
			}
		}

		#endregion

		#region Handling option node state and updating option's discription

		private void TreeNodeStateChanged(object sender, EventArgs args)
		{
			TreeNodeEventArgs treeNodeArgs = (TreeNodeEventArgs)args;
			this.edDecription.Text = this.ResolveDescription(
				(string)treeNodeArgs.Tag, treeNodeArgs.CheckState || this.tree.SelectedNode.CheckStates == NodeCheckStates.Radio);
		}
		/// <summary>
		/// Get description for specified option
		/// </summary>
		/// <param name="optionName">Option name</param>
		/// <param name="state">If true its a TabPage selection description, else - its a checkbox value</param>
		/// <returns>Option description</returns>
		private string ResolveDescription(string optionName, bool state)
		{
			// A null tag comes from folder nodes, which share one generic description.
			if (optionName == null)
				return SR.GroupNodeDescription;
			if (!state)
				optionName += false.ToString(CultureInfo.InvariantCulture);
			const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
			PropertyInfo prop = samples.GetProperty(optionName, flags);
			if (prop != null)
				return prop.GetValue(null, flags, null, null, null).ToString();
			// Options without a description property show an empty pane.
			return "";
		}
		#endregion

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.tree = new OptionTreeControl();
			this.edDecription = new RichTextBox();
			this.splitContainer = new SplitContainer();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// tree
			// 
			this.AllowDrop = false;
			this.tree.Dock = DockStyle.Fill;
			this.tree.FocusNode = null;
			this.tree.HotBackColor = Color.Empty;
			this.tree.HotForeColor = Color.Empty;
			this.tree.Location = new Point(0, 0);
			this.tree.Name = "tree";
			this.tree.NodeEventResponce = false;
			this.tree.NodeStateChange = null;
			this.tree.SelectedNode = null;
			this.tree.SelectedNoFocusBackColor = SystemColors.Control;
			this.tree.Size = new Size(409, 155);
			this.tree.TabIndex = 0;
			// 
			// edDecription
			// 
			this.edDecription.Dock = DockStyle.Fill;
			this.edDecription.Location = new Point(0, 0);
			this.edDecription.Multiline = true;
			this.edDecription.Name = "edDecription";
			this.edDecription.ReadOnly = true;
			this.edDecription.Size = new Size(409, 154);
			this.edDecription.TabIndex = 1;
			this.edDecription.ScrollBars = RichTextBoxScrollBars.Both;
			this.edDecription.WordWrap = false;
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = DockStyle.Fill;
			this.splitContainer.Location = new Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.tree);
			this.splitContainer.Panel1.RightToLeft = RightToLeft.No;
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.edDecription);
			this.splitContainer.Size = new Size(409, 311);
			this.splitContainer.SplitterDistance = 155;
			this.splitContainer.SplitterWidth = 2;
			this.splitContainer.TabIndex = 2;
			// 
			// TreeWithDescriptionControl
			// 
			this.AutoSize = true;
			this.Controls.Add(this.splitContainer);
			this.Name = "TreeWithDescriptionControl";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.Panel2.PerformLayout();
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
