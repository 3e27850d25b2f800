/*
 * Tree node for the tables list that wraps one ICompletionItem. Its parent link is fixed at
 * construction and is null for a root, while the check state, visibility, expansion, loaded flag,
 * nesting level, associated OnEj table, and both the full and the filtered child lists can change.
 * Children stay null until SetChildren is called, and the level is stored as given rather than
 * computed from the parent.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ind8
{
	internal class TablesListNode
	{
		private List<TablesListNode> children;
		private CheckState checkState;
		private readonly Devart.SytaTor.ICompletionItem item;
		private readonly TablesListNode parent;
		private bool isExpanded;
		private bool isLoaded;
		private int level;
		private OnEj table;
		private List<TablesListNode> filteredChildren;
		public TablesListNode(Devart.SytaTor.ICompletionItem completionItem) : this(completionItem, null) {
		}
		/// <summary>
		/// Although it is declared between the constructors, this field initializer still applies
		/// to nodes built by either one.
		/// </summary>
		private bool isVisible = true;
		public TablesListNode(Devart.SytaTor.ICompletionItem completionItem, TablesListNode parentNode){
			item = completionItem;
			parent = parentNode;
		}
		public CheckState GetCheckState() {
			return checkState;
		}
		public void SetCheckState(CheckState value) {
			checkState = value;
		}
		public bool IsVisible() {
			return isVisible;
		}
		public void SetVisible(bool value) {
			isVisible = value;
		}
		public Devart.SytaTor.ICompletionItem GetItem() {
			return item;
		}
		public TablesListNode GetParent() {
			return parent;
		}
		public bool IsExpanded() {
			return isExpanded;
		}
		public void SetExpanded(bool value) {
			isExpanded = value;
		}
		public bool IsLoaded() {
			return isLoaded;
		}
		public void SetLoaded(bool value) {
			isLoaded = value;
		}
		public int GetLevel() {
			return level;
		}
		public void SetLevel(int value) {
			level = value;
		}
		public OnEj GetTable() {
			return table;
		}
		public void SetTable(OnEj value) {
			table = value;
		}
		public List<TablesListNode> GetFilteredChildren() {
			return filteredChildren;
		}
		public void SetFilteredChildren(List<TablesListNode> value) {
			filteredChildren = value;
		}
		public List<TablesListNode> GetChildren() {
			return children;
		}
		public void SetChildren(List<TablesListNode> value) {
			children = value;
			// Replacing the children calls inE5(false) on the node's table, if it has one; the
			// list is kept by reference, not copied.
			if (GetTable() != null){
				GetTable().inE5(false);
			}
		}
	}
}
