/*
 * Presents a two-list editor for either the GROUP BY or the ORDER BY list of the query builder's
 * current select statement, chosen once from the editor type given to the constructor. Synchronize
 * rebuilds both lists from the statement: the left list offers select-list items and FROM-source
 * columns not yet in the chosen clause, and the right list shows the clause's current entries.
 * Buttons, double-clicks and keys do not edit the list boxes themselves; they build Action
 * requests and hand them to the query builder, and list contents change only through Clear and
 * Synchronize. UpdateButtons keeps button enablement and the sort icon in step with the selections
 * and the expression box.
 */
using Devart;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.Shell;
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.QueryBuilder.Editors
{
	internal class GroupEditor : StatementEditor
	{
		/// <summary>
		/// Typed names for the integer enum values this editor passes to Action constructors;
		/// changing a number changes which action is requested.
		/// </summary>
		private const ActionType AddGroupExpressionAction = (ActionType)31;

		private const ActionType AddOrderExpressionAction = (ActionType)32;

		private const ActionType AddOrderColumnAction = (ActionType)7;

		private const ActionType AddGroupColumnAction = (ActionType)8;

		private const ActionType RemoveExpressionAction = (ActionType)41;

		private const ActionType ChangeOrderAction = (ActionType)42;

		private const ActionType ChangeSortOrderAction = (ActionType)34;

		/// <summary>
		/// Expression kinds read by IsColumnExpression and FillGrouping.
		/// </summary>
		private const ExpressionType WildcardExpression = (ExpressionType)4;

		private const ExpressionType ConstExpression = (ExpressionType)1;

		private const ExpressionType ReferenceExpression = (ExpressionType)2;

		/// <summary>
		/// AscendingOrder is both the default for newly added ORDER BY columns and the value
		/// compared against to pick the sort icon and the toggle target.
		/// </summary>
		private const OrderType AscendingOrder = (OrderType)2;

		private const OrderType DescendingOrder = (OrderType)1;

		/// <summary>
		/// Clause kinds passed to FindGroupListItem to check whether a select-list item is already
		/// in the chosen clause.
		/// </summary>
		private const SelectClauseType GroupListClause = (SelectClauseType)5;

		private const SelectClauseType OrderListClause = (SelectClauseType)6;

		private const LabelAutoSizeMode LabelSizeMode = (LabelAutoSizeMode)2;

		/// <summary>
		/// SetMode runs after InitializeComponent because it writes to controls created there, and
		/// after LocalizeComponent so its clause-specific heading replaces the localized grouping
		/// label text.
		/// </summary>
		public GroupEditor(QueryBuilderControl c, EditorType e) : base(c, e)
		{
			this.InitializeComponent();
			this.LocalizeComponent();
			this.SetMode((e == EditorType.GroupBy) ? GroupEditorMode.GroupBy : GroupEditorMode.OrderBy);
			this.Font = VisualStyleConstants.FontUI;
			this.verticalScrollWidth = UnsafeNativeMethods.GetSystemMetrics(2) - 10;
			// All six buttons share one image list; each then picks its own index from it.
			this.addColumnButton.ImageList = (this.removeButton.ImageList = (this.moveUpButton.ImageList = (this.moveDownButton.ImageList = (this.addExpressionButton.ImageList = (this.sortButton.ImageList = ServiceManager.Images.ImageList)))));
			this.addColumnButton.ImageIndex = ServiceManager.Images.GetImageIndex(53);
			this.removeButton.ImageIndex = ServiceManager.Images.GetImageIndex(52);
			this.moveUpButton.ImageIndex = ServiceManager.Images.GetImageIndex(55);
			this.moveDownButton.ImageIndex = ServiceManager.Images.GetImageIndex(54);
			this.addExpressionButton.ImageIndex = ServiceManager.Images.GetImageIndex(1911);
			this.sortButton.ImageIndex = ServiceManager.Images.GetImageIndex(1101);
			// The sort button starts with the ascending tooltip; UpdateButtons switches it per
			// selected entry.
			this.sortButton.ToolTip = DbStringsRes.SortAscCmdToolTip;
		}

		protected override void Dispose(bool c)
		{
			if (c && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(c);
		}

		public GroupEditorMode Mode
		{
			get
			{
				return this.mode;
			}
		}

		/// <summary>
		/// The synchronizing flag makes UpdateButtons return early while Clear and the fill methods
		/// change items and selection, which raise SelectedIndexChanged; buttons are updated once
		/// at the end. The expression box and label stay disabled unless UpdateButtons finds a
		/// statement with at least one FROM item.
		/// </summary>
		public override void Synchronize()
		{
			this.expressionLabel.Enabled = false;
			this.expressionEdit.Enabled = false;
			this.synchronizing = true;
			this.Clear();
			this.FillColumns();
			this.FillGrouping();
			this.synchronizing = false;
			this.UpdateButtons();
			this.Update();
		}

		/// <summary>
		/// Each clear step saves its list's selected index before emptying it, so the following
		/// fill can restore the selection position.
		/// </summary>
		public override void Clear()
		{
			this.ClearColumns();
			this.ClearGrouping();
		}

		/// <summary>
		/// In GroupBy mode the image indices stay 0, but the sort button is hidden and
		/// UpdateButtons reads them only in OrderBy mode.
		/// </summary>
		private void SetMode(GroupEditorMode c)
		{
			this.mode = c;
			this.sortButton.Visible = (c == GroupEditorMode.OrderBy);
			if (c == GroupEditorMode.OrderBy)
			{
				this.groupingLabel.Text = QueryBuilderSR.GroupEditorOrderBy;
			}
			else
			{
				this.groupingLabel.Text = QueryBuilderSR.GroupEditorGroupBy;
			}
			if (c == GroupEditorMode.OrderBy)
			{
				this.ascendingImageIndex = ServiceManager.Images.GetImageIndex(1101);
				this.descendingImageIndex = ServiceManager.Images.GetImageIndex(1100);
			}
		}

		/// <summary>
		/// Null counts as a column: FillColumns passes FROM columns through an as-cast, so a column
		/// object that is not a SelectListItem arrives as null and is accepted. Only wildcard and
		/// constant select items are rejected.
		/// </summary>
		private static bool IsColumnExpression(SelectListItem c)
		{
			return c == null || (c.ExpressionType != WildcardExpression && c.ExpressionType != ConstExpression);
		}

		private void ClearColumns()
		{
			this.columnsSelectedIndex = this.columnsListBox.SelectedIndex;
			this.columnsListBox.Items.Clear();
		}

		/// <summary>
		/// Builds the left list in two sections: select-list items not already in the chosen
		/// clause, that are column expressions and, in GroupBy mode, for which ExtractExpression
		/// returns null; then FROM columns that are column expressions, not referenced by the
		/// clause and not linked to a select-list item.
		/// </summary>
		private void FillColumns()
		{
			SelectClauseType c = (this.Mode == GroupEditorMode.GroupBy) ? GroupListClause : OrderListClause;
			ExpressionCollection<GroupListItem> expressionCollection = (this.Mode == GroupEditorMode.GroupBy) ? base.SelectStatement.GroupList : base.SelectStatement.OrderList;
			if (base.SelectStatement != null)
			{
				bool flag = false;
				bool flag2 = false;
				foreach (SelectListItem selectListItem in base.SelectStatement.SelectList)
				{
					flag = (base.SelectStatement.FindGroupListItem(selectListItem, c, false) != null);
					flag2 = (this.Mode == GroupEditorMode.GroupBy && StatementManipulations.ExtractExpression(selectListItem, true, false) != null);
					bool flag3 = GroupEditor.IsColumnExpression(selectListItem);
					if (!flag && flag3 && !flag2)
					{
						this.columnsListBox.Items.Add(new GroupEditorItem(selectListItem, base.SelectStatement.FindFromListItem(selectListItem), this.mode, this.queryBuilder, false));
					}
				}
				if (this.columnsListBox.Items.Count > 0)
				{
					// Empty-string separator, added only when the first section has items.
					// UpdateButtons disables the add button while it is selected because its text
					// length is 0, and addColumnButton_Click ignores it because the
					// GroupEditorItem cast yields null.
					this.columnsListBox.Items.Add("");
				}
				foreach (FromListItem fromListItem in base.SelectStatement.FromList)
				{
					foreach (object obj in fromListItem.Columns)
					{
						if (GroupEditor.IsColumnExpression(obj as SelectListItem))
						{
							if (expressionCollection.FindReference(obj, true) == null)
							{
								if (!this.IsLinkedToSelectList(obj, fromListItem))
								{
									this.columnsListBox.Items.Add(new GroupEditorItem(obj, fromListItem, this.mode, this.queryBuilder, false));
								}
							}
						}
					}
				}
			}
			// Restores the saved index if still in range; e.g. saved 5 with only 3 items now falls
			// back to 0, and an empty list keeps no selection.
			if (this.columnsSelectedIndex >= 0 && this.columnsSelectedIndex < this.columnsListBox.Items.Count)
			{
				this.columnsListBox.SelectedIndex = this.columnsSelectedIndex;
				return;
			}
			if (this.columnsListBox.Items.Count > 0)
			{
				this.columnsListBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// True when some select-list item references column c and that item appears in the FROM
		/// item's Links.
		/// </summary>
		private bool IsLinkedToSelectList(object c, FromListItem e)
		{
			foreach (SelectListItem selectListItem in base.SelectStatement.SelectList)
			{
				if (selectListItem.Reference == c && e.Links.Contains(selectListItem))
				{
					return true;
				}
			}
			return false;
		}

		private void ClearGrouping()
		{
			this.groupingSelectedIndex = this.groupingListBox.SelectedIndex;
			this.groupingListBox.Items.Clear();
		}

		/// <summary>
		/// Wraps each clause entry in a GroupEditorItem with true as last argument, where
		/// FillColumns passes false. Reference entries use their matching select-list item when
		/// FindSelectListItem finds one, else their Reference; other kinds get a null object.
		/// SetGroupListItem attaches the entry that the remove, move and sort handlers and
		/// UpdateButtons read back.
		/// </summary>
		private void FillGrouping()
		{
			foreach (GroupListItem groupListItem in (this.mode == GroupEditorMode.GroupBy) ? base.SelectStatement.GroupList : base.SelectStatement.OrderList)
			{
				GroupEditorItem item = null;
				if (groupListItem.ExpressionType == ReferenceExpression)
				{
					SelectListItem selectListItem = base.SelectStatement.FindSelectListItem(groupListItem);
					if (selectListItem != null)
					{
						item = new GroupEditorItem(selectListItem, base.SelectStatement.FindFromListItem(selectListItem), this.mode, this.queryBuilder, true);
					}
					else
					{
						item = new GroupEditorItem(groupListItem.Reference, base.SelectStatement.FindFromListItem(groupListItem), this.mode, this.queryBuilder, true);
					}
				}
				else
				{
					item = new GroupEditorItem(null, base.SelectStatement.FindFromListItem(groupListItem), this.mode, this.queryBuilder, true);
				}
				item.SetGroupListItem(groupListItem);
				this.groupingListBox.Items.Add(item);
			}
			if (this.groupingSelectedIndex >= 0 && this.groupingSelectedIndex < this.groupingListBox.Items.Count)
			{
				this.groupingListBox.SelectedIndex = this.groupingSelectedIndex;
				return;
			}
			if (this.groupingListBox.Items.Count > 0)
			{
				this.groupingListBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// With three grouping entries and index 2 selected: remove is enabled, move up is enabled
		/// (2 &gt;= 1), move down is disabled (2 is not &lt; 2). With no selection (-1) all three
		/// are disabled.
		/// </summary>
		private void UpdateButtons()
		{
			if (this.synchronizing)
			{
				return;
			}
			int selectedIndex = this.columnsListBox.SelectedIndex;
			this.addColumnButton.Enabled = (selectedIndex >= 0 && this.columnsListBox.Items[selectedIndex].ToString().Length > 0);
			selectedIndex = this.groupingListBox.SelectedIndex;
			this.removeButton.Enabled = (selectedIndex >= 0);
			this.moveUpButton.Enabled = (selectedIndex >= 1);
			this.moveDownButton.Enabled = (selectedIndex >= 0 && selectedIndex < this.groupingListBox.Items.Count - 1);
			// Any order other than AscendingOrder is shown with the descending icon and tooltip.
			if (this.mode == GroupEditorMode.OrderBy)
			{
				this.sortButton.Enabled = (selectedIndex >= 0);
				if (selectedIndex >= 0)
				{
					if ((this.groupingListBox.SelectedItem as GroupEditorItem).GetGroupListItem().Order == AscendingOrder)
					{
						this.sortButton.ImageIndex = this.ascendingImageIndex;
						this.sortButton.ToolTip = DbStringsRes.SortAscCmdToolTip;
					}
					else
					{
						this.sortButton.ImageIndex = this.descendingImageIndex;
						this.sortButton.ToolTip = DbStringsRes.SortDescCmdToolTip;
					}
				}
			}
			// The expression box needs at least one FROM item; when disabled its text is cleared,
			// so the add button also stays disabled.
			if (base.SelectStatement != null)
			{
				this.expressionEdit.Enabled = (base.SelectStatement.FromList.Count > 0);
				if (!this.expressionEdit.Enabled)
				{
					this.expressionEdit.Text = string.Empty;
				}
				this.addExpressionButton.Enabled = (this.expressionEdit.Enabled && this.expressionEdit.Text.Length > 0);
				this.expressionLabel.Enabled = this.expressionEdit.Enabled;
			}
		}

		private void AddExpressionFromEditor()
		{
			this.AddExpression(this.expressionEdit.Text);
		}

		/// <summary>
		/// The expression text is the payload with a null target expression; unlike the other
		/// requests, this goes to queryBuilder.DoAction rather than the base DoAction.
		/// </summary>
		private void AddExpression(string c)
		{
			Action<string> action;
			if (this.Mode == GroupEditorMode.GroupBy)
			{
				action = new Action<string>(AddGroupExpressionAction, (Expression)null, c, this.queryBuilder);
			}
			else
			{
				action = new Action<string>(AddOrderExpressionAction, (Expression)null, c, this.queryBuilder);
			}
			this.queryBuilder.DoAction(action);
		}

		/// <summary>
		/// ORDER BY columns are requested as ascending; GROUP BY columns carry an empty-string
		/// payload.
		/// </summary>
		private void AddSelectListItem(SelectListItem c)
		{
			if (this.Mode == GroupEditorMode.OrderBy)
			{
				base.DoAction<OrderType>(new Action<OrderType>(AddOrderColumnAction, c, AscendingOrder, this.queryBuilder));
				return;
			}
			base.DoAction<string>(new Action<string>(AddGroupColumnAction, c, string.Empty, this.queryBuilder));
		}

		/// <summary>
		/// Four columns: two 50% list columns, each followed by an auto-sized button column. Row 4
		/// takes the spare height; the columns list spans rows 1 to 6, the grouping list rows 1 to
		/// 4, with the expression label and box below it in rows 5 and 6. Texts set here are
		/// replaced by LocalizeComponent and SetMode, and the editor's own KeyDown is routed to
		/// groupingListBox_KeyDown.
		/// </summary>
		protected void InitializeComponent()
		{
			this.components = new Container();
			this.layoutPanel = new TableLayoutPanel();
			this.removeButton = new SimpleButton();
			this.addExpressionButton = new SimpleButton();
			this.expressionEdit = new TextEdit();
			this.groupingListBox = new ListBoxControl();
			this.columnsListBox = new ListBoxControl();
			this.addColumnButton = new SimpleButton();
			this.columnsLabel = new LabelControl();
			this.groupingLabel = new LabelControl();
			this.expressionLabel = new LabelControl();
			this.moveDownButton = new SimpleButton();
			this.moveUpButton = new SimpleButton();
			this.sortButton = new SimpleButton();
			this.layoutPanel.SuspendLayout();
			base.SuspendLayout();
			this.columnsLabel.AutoSizeMode = LabelSizeMode;
			this.columnsLabel.Margin = new Padding(4);
			this.columnsLabel.Name = "lbColumns";
			this.columnsLabel.Size = new Size(47, 14);
			this.columnsLabel.TabIndex = 0;
			this.columnsLabel.Text = "&Columns";
			this.layoutPanel.SetRowSpan(this.columnsListBox, 6);
			this.columnsListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.columnsListBox.Margin = new Padding(4);
			this.columnsListBox.Name = "lbxColumns";
			this.columnsListBox.Size = new Size(144, 127);
			this.columnsListBox.TabIndex = 1;
			this.columnsListBox.MouseDown += this.columnsListBox_MouseDown;
			this.columnsListBox.SelectedIndexChanged += this.listBox_SelectedIndexChanged;
			this.columnsListBox.KeyDown += this.columnsListBox_KeyDown;
			this.addColumnButton.Enabled = false;
			this.addColumnButton.Margin = new Padding(4, 12, 4, 0);
			this.addColumnButton.Name = "btMoveRight";
			this.addColumnButton.Size = new Size(24, 24);
			this.addColumnButton.TabIndex = 2;
			this.addColumnButton.TabStop = false;
			this.addColumnButton.ToolTip = "Add Column";
			this.addColumnButton.Click += this.addColumnButton_Click;
			this.removeButton.Enabled = false;
			this.removeButton.Margin = new Padding(4);
			this.removeButton.Name = "btMoveLeft";
			this.removeButton.Size = new Size(24, 24);
			this.removeButton.TabIndex = 3;
			this.removeButton.TabStop = false;
			this.removeButton.ToolTip = "Remove Column";
			this.removeButton.Click += this.removeButton_Click;
			this.groupingLabel.AutoSizeMode = LabelSizeMode;
			this.groupingLabel.Margin = new Padding(4);
			this.groupingLabel.Name = "lbGrouping";
			this.groupingLabel.Size = new Size(63, 14);
			this.groupingLabel.TabIndex = 4;
			this.groupingLabel.Text = "Grouped By";
			this.layoutPanel.SetRowSpan(this.groupingListBox, 4);
			this.groupingListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupingListBox.Margin = new Padding(4);
			this.groupingListBox.Name = "lbxGrouping";
			this.groupingListBox.Size = new Size(144, 84);
			this.groupingListBox.TabIndex = 5;
			this.groupingListBox.KeyDown += this.groupingListBox_KeyDown;
			this.groupingListBox.MouseDown += this.groupingListBox_MouseDown;
			this.groupingListBox.SelectedIndexChanged += this.listBox_SelectedIndexChanged;
			this.moveDownButton.Enabled = false;
			this.moveDownButton.Margin = new Padding(4, 4, 0, 4);
			this.moveDownButton.Name = "btMoveDown";
			this.moveDownButton.Size = new Size(24, 24);
			this.moveDownButton.TabIndex = 7;
			this.moveDownButton.TabStop = false;
			this.moveDownButton.ToolTip = "Move Down";
			this.moveDownButton.Click += this.moveDownButton_Click;
			this.moveUpButton.Enabled = false;
			this.moveUpButton.Margin = new Padding(4, 12, 0, 4);
			this.moveUpButton.Name = "btMoveUp";
			this.moveUpButton.Size = new Size(24, 24);
			this.moveUpButton.TabIndex = 6;
			this.moveUpButton.TabStop = false;
			this.moveUpButton.ToolTip = "Move Up";
			this.moveUpButton.Click += this.moveUpButton_Click;
			this.sortButton.Enabled = false;
			this.sortButton.Margin = new Padding(4, 4, 0, 4);
			this.sortButton.Name = "btSort";
			this.sortButton.Size = new Size(24, 24);
			this.sortButton.TabIndex = 8;
			this.sortButton.TabStop = false;
			this.sortButton.Visible = false;
			this.sortButton.Click += this.sortButton_Click;
			this.expressionLabel.AutoSizeMode = LabelSizeMode;
			this.expressionLabel.Margin = new Padding(4);
			this.expressionLabel.Name = "lbExpression";
			this.expressionLabel.Size = new Size(58, 14);
			this.expressionLabel.TabIndex = 9;
			this.expressionLabel.Text = "&Expression";
			this.expressionEdit.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.expressionEdit.Enabled = false;
			this.expressionEdit.Margin = new Padding(4);
			this.expressionEdit.Name = "edExpression";
			this.expressionEdit.Size = new Size(144, 20);
			this.expressionEdit.TabIndex = 10;
			this.expressionEdit.Text = "";
			this.expressionEdit.TextChanged += this.expressionEdit_TextChanged;
			this.expressionEdit.KeyDown += this.expressionEdit_KeyDown;
			this.addExpressionButton.BackColor = SystemColors.Control;
			this.addExpressionButton.Enabled = false;
			this.addExpressionButton.Margin = new Padding(4, 0, 0, 4);
			this.addExpressionButton.Name = "btAdd";
			this.addExpressionButton.Size = new Size(24, 24);
			this.addExpressionButton.TabIndex = 11;
			this.addExpressionButton.TabStop = false;
			this.addExpressionButton.ToolTip = "Add Expression";
			this.addExpressionButton.Click += this.addExpressionButton_Click;
			this.layoutPanel.AutoSize = true;
			this.layoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.layoutPanel.ColumnCount = 4;
			this.layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.layoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.layoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.layoutPanel.Controls.Add(this.columnsLabel, 0, 0);
			this.layoutPanel.Controls.Add(this.groupingLabel, 2, 0);
			this.layoutPanel.Controls.Add(this.columnsListBox, 0, 1);
			this.layoutPanel.Controls.Add(this.addColumnButton, 1, 1);
			this.layoutPanel.Controls.Add(this.groupingListBox, 2, 1);
			this.layoutPanel.Controls.Add(this.moveUpButton, 3, 1);
			this.layoutPanel.Controls.Add(this.removeButton, 1, 2);
			this.layoutPanel.Controls.Add(this.moveDownButton, 3, 2);
			this.layoutPanel.Controls.Add(this.sortButton, 3, 3);
			this.layoutPanel.Controls.Add(this.expressionLabel, 2, 5);
			this.layoutPanel.Controls.Add(this.expressionEdit, 2, 6);
			this.layoutPanel.Controls.Add(this.addExpressionButton, 3, 6);
			this.layoutPanel.Dock = DockStyle.Fill;
			this.layoutPanel.Location = new Point(0, 0);
			this.layoutPanel.Margin = new Padding(0);
			this.layoutPanel.Name = "tlpLayout";
			this.layoutPanel.Padding = new Padding(8);
			this.layoutPanel.RowCount = 7;
			this.layoutPanel.RowStyles.Add(new RowStyle());
			this.layoutPanel.RowStyles.Add(new RowStyle());
			this.layoutPanel.RowStyles.Add(new RowStyle());
			this.layoutPanel.RowStyles.Add(new RowStyle());
			this.layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.layoutPanel.RowStyles.Add(new RowStyle());
			this.layoutPanel.RowStyles.Add(new RowStyle());
			this.layoutPanel.Size = new Size(373, 209);
			this.layoutPanel.TabIndex = 0;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScroll = true;
			base.Controls.Add(this.layoutPanel);
			base.Name = "GroupEditor";
			base.Size = new Size(364, 160);
			this.KeyDown += this.groupingListBox_KeyDown;
			this.layoutPanel.ResumeLayout(false);
			this.layoutPanel.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// The sort button's tooltip is not set here; the constructor and UpdateButtons set it.
		/// </summary>
		private void LocalizeComponent()
		{
			this.columnsLabel.Text = QueryBuilderRes.GroupEditor_lbColumns_Text;
			this.groupingLabel.Text = QueryBuilderRes.GroupEditor_lbGrouping_Text;
			this.expressionLabel.Text = QueryBuilderRes.GroupEditor_lbExpression_Text;
			this.addColumnButton.ToolTip = QueryBuilderRes.GroupEditor_btMoveRight_ToolTip;
			this.removeButton.ToolTip = QueryBuilderRes.GroupEditor_btMoveLeft_ToolTip;
			this.moveDownButton.ToolTip = QueryBuilderRes.GroupEditor_btMoveDown_ToolTip;
			this.moveUpButton.ToolTip = QueryBuilderRes.GroupEditor_btMoveUp_ToolTip;
			this.addExpressionButton.ToolTip = QueryBuilderRes.GroupEditor_btAdd_ToolTip;
		}

		/// <summary>
		/// A select-list item is added as an item only when it belongs to the query builder's
		/// current select statement; anything else, including a plain FROM column, is added as the
		/// text from GetExpressionText. OperationCanceledException is swallowed so a cancelled add
		/// raises nothing. Focus moves to the grouping list when the columns list has no items.
		/// </summary>
		private void addColumnButton_Click(object c, EventArgs e)
		{
			int selectedIndex = this.columnsListBox.SelectedIndex;
			GroupEditorItem item = this.columnsListBox.Items[selectedIndex] as GroupEditorItem;
			if (item != null)
			{
				try
				{
					if (item.GetSelectListItem() != null && item.GetSelectListItem().Statement == this.queryBuilder.CurrentSelectStatement)
					{
						this.AddSelectListItem(item.GetSelectListItem());
					}
					else
					{
						this.AddExpression(item.GetExpressionText());
					}
				}
				catch (OperationCanceledException)
				{
				}
			}
			if (this.columnsListBox.Items.Count == 0)
			{
				this.groupingListBox.Select();
			}
		}

		/// <summary>
		/// Reached only while the button is enabled, i.e. with a grouping entry selected, so the
		/// cast and GetGroupListItem have an item to read.
		/// </summary>
		private void removeButton_Click(object c, EventArgs e)
		{
			GroupListItem groupListItem = (this.groupingListBox.SelectedItem as GroupEditorItem).GetGroupListItem();
			base.DoAction<string>(new Action<string>(RemoveExpressionAction, groupListItem, (string)null, this.queryBuilder));
			if (this.groupingListBox.Items.Count == 0)
			{
				this.columnsListBox.Select();
			}
		}

		/// <summary>
		/// Selection moves to the destination slot first; items are then read by their original
		/// indices, which a selection change leaves in place. E.g. with index 2 selected, selection
		/// becomes 1 and entries 1 and 2 are passed as target and payload.
		/// </summary>
		private void moveUpButton_Click(object c, EventArgs e)
		{
			int selectedIndex = this.groupingListBox.SelectedIndex;
			this.groupingListBox.SelectedIndex = selectedIndex - 1;
			base.DoAction<GroupListItem>(new Action<GroupListItem>(ChangeOrderAction, (this.groupingListBox.Items[selectedIndex - 1] as GroupEditorItem).GetGroupListItem(), (this.groupingListBox.Items[selectedIndex] as GroupEditorItem).GetGroupListItem(), this.queryBuilder));
		}

		/// <summary>
		/// Mirror of moveUpButton_Click with the entry below; the button is enabled only when one
		/// exists.
		/// </summary>
		private void moveDownButton_Click(object c, EventArgs e)
		{
			int selectedIndex = this.groupingListBox.SelectedIndex;
			this.groupingListBox.SelectedIndex = selectedIndex + 1;
			base.DoAction<GroupListItem>(new Action<GroupListItem>(ChangeOrderAction, (this.groupingListBox.Items[selectedIndex + 1] as GroupEditorItem).GetGroupListItem(), (this.groupingListBox.Items[selectedIndex] as GroupEditorItem).GetGroupListItem(), this.queryBuilder));
		}

		/// <summary>
		/// Toggles: ascending becomes descending, and any other order becomes ascending.
		/// </summary>
		private void sortButton_Click(object c, EventArgs e)
		{
			GroupListItem groupListItem = (this.groupingListBox.SelectedItem as GroupEditorItem).GetGroupListItem();
			base.DoAction<OrderType>(new Action<OrderType>(ChangeSortOrderAction, groupListItem, (groupListItem.Order == AscendingOrder) ? DescendingOrder : AscendingOrder, this.queryBuilder));
		}

		/// <summary>
		/// Clearing the text raises TextChanged, and UpdateButtons then disables the add button
		/// again.
		/// </summary>
		private void addExpressionButton_Click(object c, EventArgs e)
		{
			this.AddExpressionFromEditor();
			this.expressionEdit.Text = string.Empty;
		}

		/// <summary>
		/// Enter adds only under the same conditions that enable the add button.
		/// </summary>
		private void expressionEdit_KeyDown(object c, KeyEventArgs e)
		{
			if (this.expressionEdit.Enabled && this.expressionEdit.Text.Length > 0 && e.KeyData == Keys.Return)
			{
				this.AddExpressionFromEditor();
				this.expressionEdit.Text = string.Empty;
			}
		}

		private void listBox_SelectedIndexChanged(object c, EventArgs e)
		{
			this.UpdateButtons();
		}

		private void expressionEdit_TextChanged(object c, EventArgs e)
		{
			this.UpdateButtons();
		}

		/// <summary>
		/// Only a left double-click inside the selected item's rectangle counts, so double-clicking
		/// blank space or the separator does nothing.
		/// </summary>
		private void columnsListBox_MouseDown(object c, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks == 2 && this.addColumnButton.Enabled && this.columnsListBox.GetItemRectangle(this.columnsListBox.SelectedIndex).Contains(e.X, e.Y))
			{
				this.addColumnButton.PerformClick();
			}
		}

		private void groupingListBox_MouseDown(object c, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks == 2 && this.removeButton.Enabled && this.groupingListBox.GetItemRectangle(this.groupingListBox.SelectedIndex).Contains(e.X, e.Y))
			{
				this.removeButton.PerformClick();
			}
		}

		/// <summary>
		/// Left or Delete removes, Ctrl+Up and Ctrl+Down reorder, and Right is swallowed; this
		/// handler also serves the editor's own KeyDown.
		/// </summary>
		private void groupingListBox_KeyDown(object c, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
			case Keys.Left:
			case Keys.Delete:
				if (this.removeButton.Enabled)
				{
					this.removeButton.PerformClick();
					e.Handled = true;
				}
				return;
			case Keys.Right:
				e.Handled = true;
				return;
			case Keys.Up:
				if (e.Control && this.moveUpButton.Enabled)
				{
					this.moveUpButton.PerformClick();
					e.Handled = true;
				}
				return;
			case Keys.Down:
				if (e.Control && this.moveDownButton.Enabled)
				{
					this.moveDownButton.PerformClick();
					e.Handled = true;
				}
				return;
			}
		}

		/// <summary>
		/// Right adds the selected column; Left is swallowed.
		/// </summary>
		private void columnsListBox_KeyDown(object c, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Left)
			{
				e.Handled = true;
				return;
			}
			if (e.KeyCode == Keys.Right && this.addColumnButton.Enabled)
			{
				this.addColumnButton.PerformClick();
				e.Handled = true;
			}
		}

		private IContainer components;

		private TableLayoutPanel layoutPanel;

		private SimpleButton removeButton;

		private SimpleButton addExpressionButton;

		private TextEdit expressionEdit;

		private ListBoxControl groupingListBox;

		private ListBoxControl columnsListBox;

		private SimpleButton addColumnButton;

		private LabelControl columnsLabel;

		private LabelControl groupingLabel;

		private LabelControl expressionLabel;

		private SimpleButton moveDownButton;

		private SimpleButton moveUpButton;

		private SimpleButton sortButton;

		/// <summary>
		/// Fixed by SetMode in the constructor; selects which clause every fill and request uses.
		/// </summary>
		private GroupEditorMode mode;

		/// <summary>
		/// True only inside Synchronize; suppresses UpdateButtons during rebuilds.
		/// </summary>
		private bool synchronizing;

		private int verticalScrollWidth;

		/// <summary>
		/// Selection positions saved by the clear methods and restored by the fill methods.
		/// </summary>
		private int groupingSelectedIndex;

		private int columnsSelectedIndex;

		/// <summary>
		/// Icon indices for the sort button, set only in OrderBy mode.
		/// </summary>
		private int ascendingImageIndex;

		private int descendingImageIndex;
	}
}
