/*
 * Edits either the GROUP BY list or the ORDER BY list of the query builder's current select
 * statement, using two list boxes: candidate columns on the left and the current group or order
 * items on the right, plus a box for typing a free expression. Synchronize rebuilds both lists
 * from SelectStatement and keeps each list's selected position where it can. While it runs, a flag
 * stops button-state updates, and it refreshes the buttons once at the end. Buttons, double-clicks
 * and keys never change the lists directly. They build Action objects (add, remove, exchange, set
 * order, add expression) and pass them to the query builder. UpdateEditorState derives which
 * buttons are enabled from the current selections, and OnResize lays the controls out in
 * proportion to the editor's size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.Common;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell.Controls;

using DevExpress.Utils;
using DevExpress.XtraEditors;

using System.Collections.Generic;

using Devart.SytaTor;
using Devart.SytaTor.QueryBuilder;
using Devart.Diagram;

using ActionType = Devart.SytaTor.LanguageService.StatementExpressions.ActionType;

namespace uydpXtPdMKtdBTFHtAF
{
    internal class GroupEditor : StatementEditor
    {
        /// <summary>
        /// Index passed to GetSystemMetrics; in the Win32 API, 2 asks for the width of a vertical
        /// scroll bar.
        /// </summary>
        private const int SM_CXVSCROLL = 2;

        private IContainer m_components;
        private SimpleButton btMoveLeft;
        private SimpleButton btAdd;
        private TextEdit edExpression;
        private ListBoxControl lbxGrouping;
        private ListBoxControl lbxColumns;
        private SimpleButton btMoveRight;
        private LabelControl lbColumns;
        private LabelControl lbGrouping;
        private LabelControl lbExpression;
        private SimpleButton btMoveDown;
        private SimpleButton btMoveUp;
        private SimpleButton btSort;
        /// <summary>
        /// Chosen once in the constructor. It decides which statement list is read and written and
        /// which action types are sent.
        /// </summary>
        private GroupEditorModes.GroupEditorMode m_editorType;
        private ToolTip toolTip;
        /// <summary>
        /// True only while Synchronize rebuilds the lists. Clearing and refilling the list boxes
        /// raises SelectedIndexChanged, and this flag makes UpdateEditorState ignore those calls.
        /// </summary>
        private bool m_synchronizing;
        private int m_scrollBarWidth;
        /// <summary>
        /// Selection saved by ClearGrouping just before the list is emptied, so
        /// SynchronizeSelecting can restore it after refilling.
        /// </summary>
        private int m_groupingSelectedIndex;
        /// <summary>
        /// Selection saved by ClearColumns just before the list is emptied, so SynchronizeGrouping
        /// can restore it after refilling.
        /// </summary>
        private int m_columnsSelectedIndex;
        /// <summary>
        /// Sort-button images, loaded only in OrderBy mode. UpdateEditorState switches between them
        /// to match the selected item's order.
        /// </summary>
        private Bitmap m_descendingImage;
        private Bitmap m_ascendingImage;

        public GroupEditor(QueryBuilderControl queryBuilder, EditorType editorType) : base(queryBuilder, editorType)
        {
            InitializeComponent();
            LocalizeUI();
            // EditorType.GroupBy maps to GroupBy mode, and any other editor type maps to OrderBy.
            // This runs after LocalizeUI, so the mode-specific caption replaces the generic
            // grouping label text.
            this.SetGroupEditorType((editorType == EditorType.GroupBy) ? GroupEditorModes.GroupEditorMode.GroupBy : GroupEditorModes.GroupEditorMode.OrderBy);
            this.Font = Devart.Shell.VisualStyleConstants.FontUI;
            m_scrollBarWidth = UnsafeNativeMethods.GetSystemMetrics(SM_CXVSCROLL) - 10;

            // Each button image is a clone of the bitmap returned by the image service. Making
            // Fuchsia transparent therefore changes only this copy, not the shared image.
            btAdd.Image = (System.Drawing.Image)((System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(1334).Clone());
            ((System.Drawing.Bitmap)btAdd.Image).MakeTransparent(Color.Fuchsia);

            btMoveRight.Image = (System.Drawing.Image)((System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(65).Clone());
            ((System.Drawing.Bitmap)btMoveRight.Image).MakeTransparent(Color.Fuchsia);
            btMoveDown.Image = (System.Drawing.Image)((System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(66).Clone());
            ((System.Drawing.Bitmap)btMoveDown.Image).MakeTransparent(Color.Fuchsia);
            btMoveUp.Image = (System.Drawing.Image)((System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(67).Clone());
            ((System.Drawing.Bitmap)btMoveUp.Image).MakeTransparent(Color.Fuchsia);
            btMoveLeft.Image = (System.Drawing.Image)((System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(64).Clone());
            ((System.Drawing.Bitmap)btMoveLeft.Image).MakeTransparent(Color.Fuchsia);
            btSort.Image = (System.Drawing.Image)((System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(1300).Clone());
            ((System.Drawing.Bitmap)btSort.Image).MakeTransparent(Color.Fuchsia);
            toolTip.SetToolTip(btSort, DbStringsRes.SortAscCmdToolTip);
        }

        /// <summary>
        /// m_components owns the tooltip created in InitializeComponent, so disposing it here also
        /// releases the tooltip.
        /// </summary>
        protected override void Dispose(bool e)
        {
            if (e && (m_components != null))
            {
                m_components.Dispose();
            }

            base.Dispose(e);
        }

        public GroupEditorModes.GroupEditorMode GetMode()
        {
            return m_editorType;
        }

        /// <summary>
        /// The order matters. Clear saves both selected indices before emptying the lists, and the
        /// two fill methods restore them. The expression controls are disabled first so they stay
        /// disabled if there is no statement, because UpdateEditorState only re-enables them when
        /// SelectStatement is not null.
        /// </summary>
        public override void Synchronize()
        {
            lbExpression.Enabled = false;
            edExpression.Enabled = false;
            m_synchronizing = true;
            Clear();
            SynchronizeGrouping();
            SynchronizeSelecting();
            m_synchronizing = false;
            UpdateEditorState();
            this.Update();
        }

        public override void Clear()
        {
            ClearColumns();
            ClearGrouping();
        }

        /// <summary>
        /// Base setup can resize the control before InitializeComponent has created the child
        /// controls. The null check on lbColumns skips layout in that case.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            SuspendLayout();

            base.OnResize(e);

            if (lbColumns == null)
            {
                ResumeLayout(false);
                return;
            }

            // The editor is never laid out smaller than 260 by 140. At the designer size of 364 by
            // 160, each list is (364-16-12-2*24)/2 = 144 wide. The move buttons then sit at
            // 8+144+4 = 156, the grouping list at 156+24+4 = 184, and the right-hand buttons at
            // 184+144+4 = 332, which matches the designer positions.
            int width = Width > 260 ? Width : 260;
            int height = Height > 140 ? Height : 140;

            int areaWidth;
            lbxGrouping.Width = areaWidth = edExpression.Width = (width - 16 - 12 - btAdd.Width * 2) / 2;
            lbxColumns.Width = areaWidth;
            int left;
            btMoveRight.Left = left = lbxColumns.Left + lbxColumns.Width + 4;
            btMoveLeft.Left = left;
            lbxGrouping.Left = left = lbExpression.Left = edExpression.Left = btMoveRight.Left + btMoveRight.Width + 4;
            lbGrouping.Left = left;
            btMoveDown.Left = left = btSort.Left = btAdd.Left = lbxGrouping.Left + lbxGrouping.Width + 4;
            btMoveUp.Left = left;
            
            lbxColumns.Height = height - lbxColumns.Top - 8;
            // The grouping list shrinks to leave room below it for the expression label and box.
            // At height 160 it is 160-24-21-32 = 83 high, the label top is 24+83+8 = 115, and the
            // box top is 160-21-8 = 131.
            lbxGrouping.Height = height - lbxGrouping.Top - edExpression.Height - 32;
            lbExpression.Top = lbxGrouping.Top + lbxGrouping.Height + 8;
            edExpression.Top = height - edExpression.Height - 8;
            btAdd.Top = height - btAdd.Height - 8;
            ResumeLayout();
            PerformLayout();
        }

        private void SetGroupEditorType(GroupEditorModes.GroupEditorMode editorType)
        {
            m_editorType = editorType;
            // The sort button and the two order images exist only in OrderBy mode.
            // UpdateEditorState reads the images only in that mode.
            btSort.Visible = (editorType == GroupEditorModes.GroupEditorMode.OrderBy);            
            if (editorType == GroupEditorModes.GroupEditorMode.OrderBy)
            {
                lbGrouping.Text = QueryBuilderSR.GroupEditorOrderBy;
            }
            else
            {
                lbGrouping.Text = QueryBuilderSR.GroupEditorGroupBy;
            }

            if (editorType == GroupEditorModes.GroupEditorMode.OrderBy)
            {
                m_descendingImage = (System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(1300).Clone();
                m_descendingImage.MakeTransparent(Color.Fuchsia);
                m_ascendingImage = (System.Drawing.Bitmap)Devart.Shell.ServiceManager.Images.GetImage(1301).Clone();
                m_ascendingImage.MakeTransparent(Color.Fuchsia);
            }
        }

        /// <summary>
        /// A null item counts as groupable, so any from-list column that is not a SelectListItem
        /// (where the 'as' cast yields null) passes this test. Only Star and NullValue select items
        /// are excluded.
        /// </summary>
        private static bool IsGroupable(SelectListItem item)
        {
            return ((item == null) || ((item.ExpressionType != ExpressionType.Star) && (item.ExpressionType != ExpressionType.NullValue)));
        }

        private void ClearColumns()
        {
            m_columnsSelectedIndex = lbxColumns.SelectedIndex;
            lbxColumns.Items.Clear();
        }

        /// <summary>
        /// Fills the left-hand list with candidates. First come select-list entries not yet in the
        /// target list. In GroupBy mode, entries for which ExtractExpression returns a value are
        /// also left out. Next comes an empty-string separator, added only if at least one select
        /// entry was added. Last come from-list columns that are not already referenced by the
        /// target list and are not already shown through a linked select entry.
        /// </summary>
        private void SynchronizeGrouping()
        {
            SelectClauseType selectClauseType = (GetMode() == GroupEditorModes.GroupEditorMode.GroupBy) ? SelectClauseType.GroupList : SelectClauseType.OrderList;
            if (SelectStatement != null)
            {
                ExpressionCollection<GroupListItem> groupItems = (GetMode() == GroupEditorModes.GroupEditorMode.GroupBy ? SelectStatement.GroupList : SelectStatement.OrderList);

                foreach (SelectListItem selectListItem in SelectStatement.SelectList)
                {
                    bool containsInGroupList = SelectStatement.FindGroupListItem(selectListItem, selectClauseType, false) != null;
                    bool isAggregate = (GetMode() == GroupEditorModes.GroupEditorMode.GroupBy) && (StatementManipulations.ExtractExpression(selectListItem, true, false) != null);
                    bool isSelectable = IsGroupable(selectListItem);
                    if (!containsInGroupList && isSelectable && !isAggregate)
                    {
                        lbxColumns.Items.Add(new EditorItems.EditorItem(selectListItem, SelectStatement.FindFromListItem(selectListItem), m_editorType, queryBuilder, false));
                    }
                }

                if (lbxColumns.Items.Count > 0)
                {
                    // The separator's ToString is empty, so UpdateEditorState keeps btMoveRight
                    // disabled while it is selected. btMoveRight_Click ignores it because it is
                    // not an EditorItem.
                    lbxColumns.Items.Add("");
                }

                foreach (FromListItem fromItem in SelectStatement.FromList)
                {
                    foreach (object column in fromItem.Columns)
                    {
                        if (IsGroupable(column as SelectListItem) && (groupItems.FindReference(column, true) == null) && !IsColumnSelected(column, fromItem))
                        {
                            lbxColumns.Items.Add(new EditorItems.EditorItem(column, fromItem, m_editorType, queryBuilder, false));
                        }
                    }
                }
            }

            // A saved index that still fits is reused. Otherwise, including the -1 saved when
            // nothing was selected, the first row is selected. For example, a saved index of 5
            // with 3 rows selects row 0.
            if ((m_columnsSelectedIndex >= 0) && (m_columnsSelectedIndex < lbxColumns.Items.Count))
            {
                lbxColumns.SelectedIndex = m_columnsSelectedIndex;
            }
            else if (lbxColumns.Items.Count > 0)
            {
                lbxColumns.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns true when a select-list entry points at this same column object and the from
        /// item's Links contains that entry. Such a column is already offered through its select
        /// entry.
        /// </summary>
        private bool IsColumnSelected(object column, FromListItem fromItem)
        {
            foreach (SelectListItem selectItem in SelectStatement.SelectList)
            {
                if ((selectItem.Reference == column) && fromItem.Links.Contains(selectItem))
                {
                    return true;
                }
            }

            return false;
        }

        private void ClearGrouping()
        {
            m_groupingSelectedIndex = lbxGrouping.SelectedIndex;
            lbxGrouping.Items.Clear();
        }

        private void SynchronizeSelecting()
        {
            // With no current select statement there is nothing to list.
            if (SelectStatement != null)
            foreach (GroupListItem item in ((this.m_editorType == GroupEditorModes.GroupEditorMode.GroupBy) ? SelectStatement.GroupList : SelectStatement.OrderList))
            {
                EditorItems.EditorItem groupColumn = null;
                // GroupSort items are shown through their matching select-list entry when one
                // exists, and through their raw Reference otherwise. Any other expression type
                // gets a null column and only its from item.
                if (item.ExpressionType == ExpressionType.GroupSort)
                {
                    SelectListItem foundedItem = SelectStatement.FindSelectListItem(item);
                    if (foundedItem != null)
                    {
                        groupColumn = new EditorItems.EditorItem(foundedItem, SelectStatement.FindFromListItem(foundedItem), m_editorType, queryBuilder, true);
                    }
                    else
                    {
                        groupColumn = new EditorItems.EditorItem(item.Reference, SelectStatement.FindFromListItem(item), m_editorType, queryBuilder, true);
                    }
                }
                else
                {
                    groupColumn = new EditorItems.EditorItem(null,SelectStatement.FindFromListItem(item),m_editorType,queryBuilder,true);
                }

                // Every row keeps its GroupListItem. The remove, exchange and sort handlers read
                // it back to build their actions.
                groupColumn.SetGroupItem(item);
                lbxGrouping.Items.Add(groupColumn);
            }

            if ((m_groupingSelectedIndex >= 0) && (m_groupingSelectedIndex < lbxGrouping.Items.Count))
            {
                lbxGrouping.SelectedIndex = m_groupingSelectedIndex;
            }
            else if (lbxGrouping.Items.Count > 0)
            {
                lbxGrouping.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Derives button states from the two selections. With three grouping rows and index 2
        /// selected, Up is enabled (2 &gt;= 1) and Down is not (2 &lt; 2 is false). Nothing happens
        /// while m_synchronizing is set, because Synchronize calls this once after both lists are
        /// complete.
        /// </summary>
        private void UpdateEditorState()
        {
            if (m_synchronizing)
            {
                return;
            }

            int selectedIndex = lbxColumns.SelectedIndex;
            btMoveRight.Enabled = (selectedIndex >= 0) && ((lbxColumns.Items[selectedIndex]).ToString().Length > 0);

            selectedIndex = lbxGrouping.SelectedIndex;
            btMoveLeft.Enabled = (selectedIndex >= 0);
            btMoveUp.Enabled = (selectedIndex >= 1);
            btMoveDown.Enabled = (selectedIndex >= 0) && (selectedIndex < (lbxGrouping.Items.Count - 1));

            if (m_editorType == GroupEditorModes.GroupEditorMode.OrderBy)
            {
                btSort.Enabled = (selectedIndex >= 0);
                if (selectedIndex >= 0)
                {
                    // The image reflects the current order. The tooltip names the order a click
                    // will switch to: Desc shows the ascending tip, and anything else shows the
                    // descending tip.
                    if ((lbxGrouping.SelectedItem as EditorItems.EditorItem).GetGroupItem().Order == OrderType.Desc)
                    {
                        btSort.Image = m_descendingImage;
                        toolTip.SetToolTip(btSort, DbStringsRes.SortAscCmdToolTip);
                    }
                    else
                    {
                        btSort.Image = m_ascendingImage;
                        toolTip.SetToolTip(btSort, DbStringsRes.SortDescCmdToolTip);
                    }
                }
            }

            if (SelectStatement != null)
            {
                // Free expressions are allowed only when the statement has at least one from-list
                // item. When they are not allowed, any typed text is dropped so it cannot be added
                // later.
                edExpression.Enabled = (SelectStatement.FromList.Count > 0);
                if (!edExpression.Enabled)
                {
                    edExpression.Text = string.Empty;
                }

                btAdd.Enabled = edExpression.Enabled && (edExpression.Text.Length > 0);
                lbExpression.Enabled = edExpression.Enabled;
            }
        }

        private void AddEditorExpression()
        {
            AddExpression(this.edExpression.Text);
        }

        /// <summary>
        /// Sends the raw text as an AddGroupExpression or AddOrderExpression action, chosen by
        /// mode, with no target item. The query builder interprets the expression.
        /// </summary>
        private void AddExpression(string expression)
        {
            Devart.SytaTor.QueryBuilder.Action<string> action;
            if (this.GetMode() == GroupEditorModes.GroupEditorMode.GroupBy)
            {
                action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.AddGroupExpression, null, expression, string.Empty, queryBuilder);
            }
            else
            {
                action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.AddOrderExpression, null, expression, string.Empty, queryBuilder);
            }

            queryBuilder.DoAction(action);
        }

        private void AddColumn(SelectListItem item)
        {
            if (GetMode() == GroupEditorModes.GroupEditorMode.OrderBy)
            {
                // A column added to ORDER BY starts with OrderType.Desc. The sort button toggles
                // it afterwards.
                this.DoAction<OrderType>(new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.AddOrder, item, OrderType.Desc, string.Empty, queryBuilder));
            }
            else
            {
                this.DoAction<string>(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.AddGroup, item, string.Empty, string.Empty, queryBuilder));
            }
        }

        /// <summary>
        /// Builds the controls at the default 364 by 160 layout, which OnResize reproduces. The
        /// grouping list shares the columns list's SelectedIndexChanged handler, and the editor's
        /// own KeyDown is routed to the grouping list's key handler. The mouse-down handlers act as
        /// double-click handlers.
        /// </summary>
        protected void InitializeComponent()
        {
            this.m_components = new System.ComponentModel.Container();
            this.btMoveLeft = new DevExpress.XtraEditors.SimpleButton();
            this.btAdd = new DevExpress.XtraEditors.SimpleButton();
            this.edExpression = new DevExpress.XtraEditors.TextEdit();
            this.lbxGrouping = new DevExpress.XtraEditors.ListBoxControl();
            this.lbxColumns = new DevExpress.XtraEditors.ListBoxControl();
            this.btMoveRight = new DevExpress.XtraEditors.SimpleButton();
            this.lbColumns = new DevExpress.XtraEditors.LabelControl();
            this.lbGrouping = new DevExpress.XtraEditors.LabelControl();
            this.lbExpression = new DevExpress.XtraEditors.LabelControl();
            this.btMoveDown = new DevExpress.XtraEditors.SimpleButton();
            this.btMoveUp = new DevExpress.XtraEditors.SimpleButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.m_components);
            this.btSort = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // lbColumns
            // 
            this.lbColumns.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbColumns.Location = new System.Drawing.Point(8, 8);
            this.lbColumns.Name = "lbColumns";
            this.lbColumns.Size = new System.Drawing.Size(47, 14);
            this.lbColumns.TabIndex = 0;
            this.lbColumns.Text = "&Columns";
            // 
            // lbxColumns
            // 
            this.lbxColumns.Location = new System.Drawing.Point(8, 24);
            this.lbxColumns.Name = "lbxColumns";
            this.lbxColumns.Size = new System.Drawing.Size(144, 127);
            this.lbxColumns.TabIndex = 1;
            this.lbxColumns.MouseDown += new System.Windows.Forms.MouseEventHandler(this.unlbxColumns_DoubleClick);
            this.lbxColumns.SelectedIndexChanged += new System.EventHandler(this.lbxColumns_SelectedIndexChanged);
            this.lbxColumns.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxColumns_KeyDown);
            // 
            // btMoveRight
            // 
            this.btMoveRight.BackColor = System.Drawing.SystemColors.Control;
            this.btMoveRight.Enabled = false;
            this.btMoveRight.Location = new System.Drawing.Point(156, 32);
            this.btMoveRight.Name = "btMoveRight";
            this.btMoveRight.Size = new System.Drawing.Size(24, 24);
            this.btMoveRight.TabIndex = 2;
            this.btMoveRight.TabStop = false;
            this.btMoveRight.Click += new System.EventHandler(this.btMoveRight_Click);
            // 
            // btMoveLeft
            // 
            this.btMoveLeft.BackColor = System.Drawing.SystemColors.Control;
            this.btMoveLeft.Enabled = false;
            this.btMoveLeft.Location = new System.Drawing.Point(156, 60);
            this.btMoveLeft.Name = "btMoveLeft";
            this.btMoveLeft.Size = new System.Drawing.Size(24, 24);
            this.btMoveLeft.TabIndex = 3;
            this.btMoveLeft.TabStop = false;
            this.btMoveLeft.Click += new System.EventHandler(this.btMoveLeft_Click);
            // 
            // lbGrouping
            // 
            this.lbGrouping.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbGrouping.Location = new System.Drawing.Point(184, 8);
            this.lbGrouping.Name = "lbGrouping";
            this.lbGrouping.Size = new System.Drawing.Size(63, 14);
            this.lbGrouping.TabIndex = 4;
            this.lbGrouping.Text = "Grouped By";
            // 
            // lbxGrouping
            // 
            this.lbxGrouping.Location = new System.Drawing.Point(184, 24);
            this.lbxGrouping.Name = "lbxGrouping";
            this.lbxGrouping.Size = new System.Drawing.Size(144, 84);
            this.lbxGrouping.TabIndex = 5;
            this.lbxGrouping.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxGrouping_KeyDown);
            this.lbxGrouping.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbxGrouping_DoubleClick);
            this.lbxGrouping.SelectedIndexChanged += new System.EventHandler(this.lbxColumns_SelectedIndexChanged);
            // 
            // btMoveDown
            // 
            this.btMoveDown.BackColor = System.Drawing.SystemColors.Control;
            this.btMoveDown.Enabled = false;
            this.btMoveDown.Location = new System.Drawing.Point(332, 52);
            this.btMoveDown.Name = "btMoveDown";
            this.btMoveDown.Size = new System.Drawing.Size(24, 24);
            this.btMoveDown.TabIndex = 7;
            this.btMoveDown.TabStop = false;
            this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            // 
            // btMoveUp
            // 
            this.btMoveUp.BackColor = System.Drawing.SystemColors.Control;
            this.btMoveUp.Enabled = false;
            this.btMoveUp.Location = new System.Drawing.Point(332, 24);
            this.btMoveUp.Name = "btMoveUp";
            this.btMoveUp.Size = new System.Drawing.Size(24, 24);
            this.btMoveUp.TabIndex = 6;
            this.btMoveUp.TabStop = false;
            this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            // 
            // btSort
            // 
            this.btSort.BackColor = System.Drawing.SystemColors.Control;
            this.btSort.Enabled = false;
            this.btSort.Location = new System.Drawing.Point(332, 80);
            this.btSort.Name = "btSort";
            this.btSort.Size = new System.Drawing.Size(24, 24);
            this.btSort.TabIndex = 8;
            this.btSort.TabStop = false;
            this.btSort.Visible = false;
            this.btSort.Click += new System.EventHandler(this.btSort_Click);
            // 
            // lbExpression
            // 
            this.lbExpression.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbExpression.Location = new System.Drawing.Point(184, 114);
            this.lbExpression.Name = "lbExpression";
            this.lbExpression.Size = new System.Drawing.Size(58, 14);
            this.lbExpression.TabIndex = 9;
            this.lbExpression.Text = "&Expression";
            // 
            // edExpression
            // 
            this.edExpression.Enabled = false;
            this.edExpression.Location = new System.Drawing.Point(184, 130);
            this.edExpression.Name = "edExpression";
            this.edExpression.Size = new System.Drawing.Size(144, 21);
            this.edExpression.TabIndex = 10;
            this.edExpression.Text = "";
            this.edExpression.TextChanged += new System.EventHandler(this.edExpression_TextChanged);
            this.edExpression.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edExpression_KeyDown);
            // 
            // btAdd
            // 
            this.btAdd.BackColor = System.Drawing.SystemColors.Control;
            this.btAdd.Enabled = false;
            this.btAdd.Location = new System.Drawing.Point(332, 128);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(24, 24);
            this.btAdd.TabIndex = 11;
            this.btAdd.TabStop = false;
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // toolTip
            // 
            this.toolTip.SetToolTip(this.btMoveLeft, "Remove Column");
            this.toolTip.SetToolTip(this.btAdd, "Add Expression");
            this.toolTip.SetToolTip(this.btMoveRight, "Add Column");
            this.toolTip.SetToolTip(this.btMoveDown, "Move Down");
            this.toolTip.SetToolTip(this.btMoveUp, "Move Up");
            // 
            // GroupEditor
            // 
            this.AutoScroll = true;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btSort,
            this.btMoveUp,
            this.btMoveDown,
            this.lbxColumns,
            this.lbxGrouping,
            this.edExpression,
            this.btAdd,
            this.btMoveLeft,
            this.btMoveRight,
            this.lbColumns,
            this.lbGrouping,
            this.lbExpression});
            this.Name = "GroupEditor";
            this.Size = new System.Drawing.Size(364, 160);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxGrouping_KeyDown);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Replaces the designer's literal captions and tooltips with resource strings. The
        /// grouping caption is overwritten afterwards by SetGroupEditorType according to the mode.
        /// </summary>
        private void LocalizeUI()
        {
            lbColumns.Text = QueryBuilderRes.GroupEditor_lbColumns_Text;
            lbGrouping.Text = QueryBuilderRes.GroupEditor_lbGrouping_Text;
            lbExpression.Text = QueryBuilderRes.GroupEditor_lbExpression_Text;
            
            this.toolTip.SetToolTip(this.btMoveLeft, QueryBuilderRes.GroupEditor_toolTip_SetToolTip_btMoveLeft);
            this.toolTip.SetToolTip(this.btAdd, QueryBuilderRes.GroupEditor_toolTip_SetToolTip_btAdd);
            this.toolTip.SetToolTip(this.btMoveRight, QueryBuilderRes.GroupEditor_toolTip_SetToolTip_btMoveRight);
            this.toolTip.SetToolTip(this.btMoveDown, QueryBuilderRes.GroupEditor_toolTip_SetToolTip_btMoveDown);
            this.toolTip.SetToolTip(this.btMoveUp, QueryBuilderRes.GroupEditor_toolTip_SetToolTip_btMoveUp);
        }



        /// <summary>
        /// A row whose select-list entry belongs to the query builder's current select statement is
        /// added as a column reference. Any other row, such as a plain from-list column, is added
        /// as expression text. A non-EditorItem row, such as the separator, does nothing.
        /// </summary>
        private void btMoveRight_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = this.lbxColumns.SelectedIndex;
            EditorItems.EditorItem item = this.lbxColumns.Items[selectedIndex] as EditorItems.EditorItem;
            if (item != null)
            {
                try
                {
                    if (item.GetSelectListItem() != null && item.GetSelectListItem().Statement == this.queryBuilder.CurrentSelectStatement)
                    {
                        AddColumn(item.GetSelectListItem());
                    }
                    else
                    {
                        AddExpression(item.GetExpression());
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
            // When no candidates remain, focus moves to the grouping list so keyboard handling
            // continues there.
            if (this.lbxColumns.Items.Count == 0)
            {
                this.lbxGrouping.Select();
            }
        }

        /// <summary>
        /// Sends RemoveGroup for the selected row's GroupListItem. If the grouping list is then
        /// empty, focus returns to the columns list.
        /// </summary>
        private void btMoveLeft_Click(object sender, System.EventArgs e)
        {
            GroupListItem groupItem = (this.lbxGrouping.SelectedItem as EditorItems.EditorItem).GetGroupItem();

            this.DoAction<string>(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.RemoveGroup, groupItem, null, string.Empty, queryBuilder));
            
            if (this.lbxGrouping.Items.Count == 0)
            {
                this.lbxColumns.Select();
            }
        }

        /// <summary>
        /// Moves the selection up first, then exchanges the two neighbours. With index 2 selected,
        /// the selection becomes 1 and items 1 and 2 are swapped. The next ClearGrouping therefore
        /// saves the moved item's new position.
        /// </summary>
        private void btMoveUp_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = this.lbxGrouping.SelectedIndex;
            this.lbxGrouping.SelectedIndex = selectedIndex - 1;
            this.DoAction<GroupListItem>(new Devart.SytaTor.QueryBuilder.Action<GroupListItem>(ActionType.ExchangeGroup, (lbxGrouping.Items[selectedIndex - 1]as EditorItems.EditorItem).GetGroupItem(), (lbxGrouping.Items[selectedIndex] as EditorItems.EditorItem).GetGroupItem(), string.Empty, queryBuilder));
        }

        /// <summary>
        /// Mirror of btMoveUp_Click. With index 0 selected, the selection becomes 1 and items 1 and
        /// 0 are swapped.
        /// </summary>
        private void btMoveDown_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = this.lbxGrouping.SelectedIndex;
            this.lbxGrouping.SelectedIndex = selectedIndex + 1;
            this.DoAction<GroupListItem>(new Devart.SytaTor.QueryBuilder.Action<GroupListItem>(ActionType.ExchangeGroup, (lbxGrouping.Items[selectedIndex + 1] as EditorItems.EditorItem).GetGroupItem(), (lbxGrouping.Items[selectedIndex] as EditorItems.EditorItem).GetGroupItem(), string.Empty, queryBuilder));
        }

        private void btSort_Click(object sender, System.EventArgs e)
        {
            GroupListItem item = (this.lbxGrouping.SelectedItem as EditorItems.EditorItem).GetGroupItem();
            // Toggles the order: Desc becomes Asc, and any other value becomes Desc.
            this.DoAction<OrderType>(new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.SetGroupOrder, item, (item.Order == OrderType.Desc) ? OrderType.Asc : OrderType.Desc, string.Empty, queryBuilder));
        }

        private void btAdd_Click(object sender, System.EventArgs e)
        {
            AddEditorExpression();
            // Clearing the text raises TextChanged. That runs UpdateEditorState, which disables
            // btAdd until new text is typed.
            this.edExpression.Text = string.Empty;
        }

        private void edExpression_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter adds the text only when the box is enabled and not empty, the same conditions
            // that enable btAdd.
            if (this.edExpression.Enabled && (this.edExpression.Text.Length > 0) && (e.KeyData == Keys.Return))
            {
                AddEditorExpression();
                this.edExpression.Text = string.Empty;
            }
        }
        
        private void lbxColumns_SelectedIndexChanged(object sender, System.EventArgs e)
        {
			this.UpdateEditorState();
        }

        private void edExpression_TextChanged(object sender, System.EventArgs e)
        {
			this.UpdateEditorState();
        }

        /// <summary>
        /// Wired to MouseDown, and reacts only on the second left click. The click must fall inside
        /// the selected row's rectangle, so double-clicking the empty area below the rows does
        /// nothing.
        /// </summary>
        private void unlbxColumns_DoubleClick(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && (e.Clicks == 2) && this.btMoveRight.Enabled && this.lbxColumns.GetItemRectangle(this.lbxColumns.SelectedIndex).Contains(e.X,e.Y))
            {
                this.btMoveRight.PerformClick();
            }
        }

        private void lbxGrouping_DoubleClick(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && (e.Clicks == 2) && this.btMoveLeft.Enabled && this.lbxGrouping.GetItemRectangle(this.lbxGrouping.SelectedIndex).Contains(e.X,e.Y))
            {
                this.btMoveLeft.PerformClick();
            }
        }

        /// <summary>
        /// Right is swallowed, and Ctrl+Up and Ctrl+Down reorder rows. Left and Delete remove the
        /// selected row when btMoveLeft is enabled. In every other case the key is left unhandled
        /// for the list box's default behaviour.
        /// </summary>
        private void lbxGrouping_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Right:
                    e.Handled = true;
                    return;

                case Keys.Up:
                    if (e.Control && this.btMoveUp.Enabled)
                    {
                        this.btMoveUp.PerformClick();
                        e.Handled = true;
                        return;
                    }
                    break;

                case Keys.Down:
                    if (e.Control && this.btMoveDown.Enabled)
                    {
                        this.btMoveDown.PerformClick();
                        e.Handled = true;
                    }
                    break;

                case Keys.Left:
                case Keys.Delete:
                    if (this.btMoveLeft.Enabled)
                    {
                        this.btMoveLeft.PerformClick();
                        e.Handled = true;
                        return;
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Mirror of lbxGrouping_KeyDown. Left is always swallowed, and Right adds the selected
        /// candidate when btMoveRight is enabled.
        /// </summary>
        private void lbxColumns_KeyDown(object sender, KeyEventArgs e)
        {
            Keys keyCode = e.KeyCode;
            if (keyCode != Keys.Left)
            {
                if (keyCode == Keys.Right)
                {
                    if (this.btMoveRight.Enabled)
                    {
                        this.btMoveRight.PerformClick();
                        e.Handled = true;
                    }
                    return;
                }
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
