/*
 * Edits either the GROUP BY or the ORDER BY list of the query builder's current select statement,
 * as a DevExpress panel with a candidate list on the left and the clause list on the right.
 * Synchronize empties both list boxes and rebuilds them from SelectStatement. Each right-hand
 * entry carries its GroupListItem in Tag so the handlers can find it again. User gestures
 * (buttons, double-clicks, arrow keys, the expression box) never edit the list boxes themselves;
 * they build Action objects and pass them to queryBuilder.DoAction or the inherited DoAction.
 * UpdateControls recomputes which buttons are enabled from the current selections and does nothing
 * while a rebuild is in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using DevExpress.XtraEditors;
using Devart.SytaTor.Resources;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	internal class GroupEditor : StatementEditor
	{
		private IContainer components;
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
		/// Set only through SetStyle from the constructor; it chooses between GroupList and
		/// OrderList everywhere and decides whether the sort button exists.
		/// </summary>
		private GroupEditorStyle _style;
		/// <summary>
		/// True while Synchronize rebuilds the lists, because clearing items and setting
		/// SelectedIndex raise SelectedIndexChanged, which would otherwise run UpdateControls
		/// against half-built lists.
		/// </summary>
		private bool _updating = false;
		private int _Interval;
		/// <summary>
		/// Captured just before a list is cleared, so a rebuild can reselect the same position if
		/// it is still in range.
		/// </summary>
		private int _savedColumnsIndex;
		private int _savedGroupingIndex;
		/// <summary>
		/// Image indices for the sort button; assigned only in OrderBy mode.
		/// </summary>
		private int _imageAsc;
		private int _imageDesc;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GroupEditor(QueryBuilderControl queryBuilder, EditorType editorType)
			: base(queryBuilder, editorType)
		{
			// InitializeComponent must come first because the next calls set properties on the
			// controls it creates. SetStyle runs after UserLocalizations, so its mode-specific
			// caption replaces the lbGrouping text set there.
			InitializeComponent();
			UserLocalizations();
			SetStyle(editorType == EditorType.GroupBy ? GroupEditorStyle.GroupBy : GroupEditorStyle.OrderBy);
			this.Font = VisualStyleConstants.FontUI;
			_Interval = (UnsafeNativeMethods.GetSystemMetrics(2) - 10);
			// Every button uses the shell's shared image list, so the ImageIndex values below and
			// in UpdateControls index into that list.
			btMoveRight.ImageList = btMoveLeft.ImageList =
				btMoveDown.ImageList = btMoveUp.ImageList =
				btAdd.ImageList = btSort.ImageList = ServiceManager.Images.ImageList;
			btMoveRight.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Forward);
			btMoveLeft.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Backward);
			btMoveUp.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Up);
			btMoveDown.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Down);
			btAdd.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Add);
			// Starts as ascending; UpdateControls switches the image and tooltip to match the
			// selected item's order.
			btSort.ImageIndex = ServiceManager.Images.GetImageIndex(ImageIndexes.Asc);
			btSort.ToolTip = DbStringsRes.SortAscCmdToolTip;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UserLocalizations()
		{
			lbColumns.Text = QueryBuilderRes.GroupEditor_lbColumns_Text;
			lbGrouping.Text = QueryBuilderRes.GroupEditor_lbGrouping_Text;
			lbExpression.Text = QueryBuilderRes.GroupEditor_lbExpression_Text;
			btMoveRight.ToolTip = QueryBuilderRes.GroupEditor_btMoveRight_ToolTip;
			btMoveLeft.ToolTip = QueryBuilderRes.GroupEditor_btMoveLeft_ToolTip;
			btMoveDown.ToolTip = QueryBuilderRes.GroupEditor_btMoveDown_ToolTip;
			btMoveUp.ToolTip = QueryBuilderRes.GroupEditor_btMoveUp_ToolTip;
			btAdd.ToolTip = QueryBuilderRes.GroupEditor_btAdd_ToolTip;
		}

		public GroupEditorStyle Style
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _style; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetStyle(GroupEditorStyle value)
		{
			_style = value;
			btSort.Visible = (value == GroupEditorStyle.OrderBy);
			if (value == GroupEditorStyle.OrderBy)
				lbGrouping.Text = QueryBuilderSR.GroupEditorOrderBy;
			else
				lbGrouping.Text = QueryBuilderSR.GroupEditorGroupBy;
			if (value == GroupEditorStyle.OrderBy)
			{
				_imageAsc = ServiceManager.Images.GetImageIndex(ImageIndexes.Asc);
				_imageDesc = ServiceManager.Images.GetImageIndex(ImageIndexes.Desc);
			}
		}

		/// <summary>
		/// Disables the expression label and box up front; UpdateControls enables them again only
		/// if the statement has at least one from-list item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Synchronize()
		{
			this.lbExpression.Enabled = false;
			this.edExpression.Enabled = false;
			_updating = true;

			// Clear must run before the refresh calls, because it is what saves the selected
			// indices they restore.
			this.Clear();
			RefreshColumns();
			RefreshGrouping();

			_updating = false;

			// Runs once after _updating is reset, so button states reflect the finished lists.
			UpdateControls();
			this.Update();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Clear()
		{
			ClearColumns();
			ClearGrouping();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnResize(EventArgs e)
		{
			this.SuspendLayout();
			base.OnResize(e);
			// Guards against resize events that arrive before InitializeComponent has created the
			// controls.
			if (lbColumns == null)
			{
				this.ResumeLayout(false);
				return;
			}

			int width = this.Width > 260 ? this.Width : 260;
			int height = this.Height > 140 ? this.Height : 140;

			// Two list widths share what is left after margins and two button columns. With width
			// 364 and 24-pixel buttons: (364-16-12-48)/2 = 144, so the move buttons sit at 8+144+4
			// = 156, the right column at 184 and the side buttons at 332, which matches the
			// designer layout.
			lbxColumns.Width = lbxGrouping.Width = edExpression.Width = (width - 16 - 12 - btAdd.Width * 2) / 2;
			btMoveLeft.Left = btMoveRight.Left = lbxColumns.Left + lbxColumns.Width + 4;
			lbGrouping.Left = lbxGrouping.Left = lbExpression.Left = edExpression.Left = btMoveRight.Left + btMoveRight.Width + 4;
			btMoveUp.Left = btMoveDown.Left = btSort.Left = btAdd.Left = lbxGrouping.Left + lbxGrouping.Width + 4;

			// With height 160 the column list becomes 128 high, the grouping list 83, the
			// expression label goes to 115 and the expression box to 131.
			lbxColumns.Height = height - lbxColumns.Top - 8;
			lbxGrouping.Height = height - lbxGrouping.Top - edExpression.Height - 32;
			lbExpression.Top = lbxGrouping.Top + lbxGrouping.Height + 8;
			edExpression.Top = height - edExpression.Height - 8;
			btAdd.Top = height - btAdd.Height - 8;

			this.ResumeLayout();
			this.PerformLayout();
		}
		
		/// <summary>
		/// Null stands for any column object that is not a SelectListItem, so plain from-list
		/// columns always pass; only Glue and Link select items are left out.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsRefsNeededEx(SelectListItem select)
		{
			return select == null || (select.ExpressionType != ExpressionType.Glue && select.ExpressionType != ExpressionType.Link);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ClearColumns()
		{
			_savedColumnsIndex = this.lbxColumns.SelectedIndex;
			this.lbxColumns.Items.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshColumns()
		{
			SelectClauseType clause = ((this.Style == GroupEditorStyle.GroupBy) ? SelectClauseType.GroupList : SelectClauseType.OrderList);
			if (SelectStatement != null)
			{
				ExpressionCollection<GroupListItem> list = (this.Style == GroupEditorStyle.GroupBy) ? SelectStatement.GroupList : SelectStatement.OrderList;
				// A select-list item is offered only if it is not already in the clause, needs
				// references, and, in GroupBy mode only, ExtractExpression returns null for it.
				foreach (SelectListItem select in SelectStatement.SelectList)
				{
					bool inGroup = SelectStatement.FindGroupListItem(select, clause, false) != null;
					bool isFunction = (this.Style == GroupEditorStyle.GroupBy) && (StatementManipulations.ExtractExpression(select, true, false) != null);
					bool needsRefs = IsRefsNeededEx(select);
					if (!inGroup && needsRefs && !isFunction)
						lbxColumns.Items.Add(new ColumnListItem(select, SelectStatement.FindFromListItem(select), Style, queryBuilder, false));
				}

				// An empty-string separator between select items and from-list columns, added only
				// when the first group is non-empty. UpdateControls keeps move-right disabled on
				// it because its text length is zero.
				if (lbxColumns.Items.Count > 0)
					lbxColumns.Items.Add(string.Empty);
				
				foreach (FromListItem from in SelectStatement.FromList)
				{
					foreach (object obj in from.Columns)
					{
						// A from-list column is skipped when the clause already references it or
						// when a select item in that from item's Links points to it.
						if (IsRefsNeededEx(obj as SelectListItem) &&
							list.FindReference(obj, true) == null &&
							!LinkReferencedInSelectList(obj, from))
							lbxColumns.Items.Add(new ColumnListItem(obj, from, Style, queryBuilder, false));
					}
				}
			}

			// The saved selection is reused only if still in range; otherwise the first item is
			// selected, and an empty list keeps no selection.
			if (_savedColumnsIndex >= 0 && _savedColumnsIndex < this.lbxColumns.Items.Count)
			{
				this.lbxColumns.SelectedIndex = _savedColumnsIndex;
				return;
			}

			if (lbxColumns.Items.Count > 0)
				this.lbxColumns.SelectedIndex = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LinkReferencedInSelectList(object link, FromListItem from)
		{
			foreach (SelectListItem select in SelectStatement.SelectList)
			{
				if ((select.Reference == link) && (from.Links.Contains(select)))
					return true;
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ClearGrouping()
		{
			_savedGroupingIndex = this.lbxGrouping.SelectedIndex;
			this.lbxGrouping.Items.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshGrouping()
		{
			// With no current select statement there is nothing to list.
			if (SelectStatement != null)
			foreach (GroupListItem group in (this.Style == GroupEditorStyle.GroupBy) ? SelectStatement.GroupList : SelectStatement.OrderList)
			{
				ColumnListItem item = null;
				// Const entries are shown through their matching select item, or through
				// group.Reference if there is none. All other entries get a null column and only
				// their from item.
				if (group.ExpressionType == ExpressionType.Const)
				{
					SelectListItem select = SelectStatement.FindSelectListItem(group);
					if (select != null)
						item = new ColumnListItem(select, SelectStatement.FindFromListItem(select), Style, queryBuilder, true);	
					else
						item = new ColumnListItem(group.Reference, SelectStatement.FindFromListItem(group), Style, queryBuilder, true);
				}
				else 
				{
					item = new ColumnListItem(null, SelectStatement.FindFromListItem(group), Style, queryBuilder, true);
				}
				// Tag is what the remove, swap and sort handlers read to get the GroupListItem
				// back.
				item.Tag = group;
				lbxGrouping.Items.Add(item);
			}
			if (_savedGroupingIndex >= 0 && _savedGroupingIndex < this.lbxGrouping.Items.Count)
			{
				this.lbxGrouping.SelectedIndex = _savedGroupingIndex;
				return;
			}
			if (this.lbxGrouping.Items.Count > 0)
				this.lbxGrouping.SelectedIndex = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateControls()
		{
			if (_updating)
				return;

			int colIndex = this.lbxColumns.SelectedIndex;
			// Move-right needs a selected candidate with non-empty text, which excludes the
			// separator row.
			btMoveRight.Enabled = colIndex >= 0 && lbxColumns.Items[colIndex].ToString().Length > 0;

			int groupIndex = this.lbxGrouping.SelectedIndex;
			btMoveLeft.Enabled = groupIndex >= 0;
			// Up needs a row above the selection and down a row below. With 3 items and index 2,
			// up is enabled and down is not.
			btMoveUp.Enabled = groupIndex >= 1;
			btMoveDown.Enabled = groupIndex >= 0 && groupIndex < this.lbxGrouping.Items.Count - 1;
			if (Style == GroupEditorStyle.OrderBy)
			{
				btSort.Enabled = groupIndex >= 0;
				if (groupIndex >= 0)
				{
					// Reads the order stored on the tagged GroupListItem, so the button shows the
					// direction a click would change.
					if ((this.lbxGrouping.SelectedItem as ColumnListItem).Tag.Order == OrderType.Ascending)
					{
						btSort.ImageIndex = _imageAsc;
						btSort.ToolTip = DbStringsRes.SortAscCmdToolTip;
					}
					else
					{
						btSort.ImageIndex = _imageDesc;
						btSort.ToolTip = DbStringsRes.SortDescCmdToolTip;
					}
				}
			}
			if (SelectStatement != null)
			{
				// Free expressions are allowed only when the statement has from-list items;
				// disabling also clears any typed text.
				edExpression.Enabled = SelectStatement.FromList.Count > 0;
				if (!edExpression.Enabled)
					edExpression.Text = string.Empty;
				btAdd.Enabled = edExpression.Enabled && edExpression.Text.Length > 0;
				lbExpression.Enabled = edExpression.Enabled;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DoAddExpression()
		{
			AddExpression(edExpression.Text);
		}

		/// <summary>
		/// Target is null and the typed text goes in as the value; the style picks the group or the
		/// order action type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddExpression(string expression)
		{
			Action<string> action;
			if (this.Style == GroupEditorStyle.GroupBy)
				action = new Action<string>(ActionType.AddGroupExpression, null, expression, string.Empty, queryBuilder);
			else
				action = new Action<string>(ActionType.AddOrderExpression, null, expression, string.Empty, queryBuilder);
			queryBuilder.DoAction(action);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DoAdd(SelectListItem target)
		{
			// New ORDER BY entries always start ascending.
			if (this.Style == GroupEditorStyle.OrderBy)
				this.DoAction<OrderType>(new Action<OrderType>(ActionType.AddOrder, target, OrderType.Ascending, string.Empty, queryBuilder));
			else
				this.DoAction<string>(new Action<string>(ActionType.AddGroup, target, string.Empty, string.Empty, queryBuilder));
		}

		#region Designer Generated Code

		/// <summary>
		/// The editor's own KeyDown is also wired to lbxGrouping_KeyDown, so those shortcuts work
		/// when the panel itself has focus.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void InitializeComponent()
		{
			components = new System.ComponentModel.Container();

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
			this.btSort = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();

			this.lbColumns.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbColumns.Location = new System.Drawing.Point(8, 8);
			this.lbColumns.Name = "lbColumns";
			this.lbColumns.Size = new System.Drawing.Size(47, 14);
			this.lbColumns.TabIndex = 0;
			this.lbColumns.Text = "&Columns";

			this.lbxColumns.Location = new System.Drawing.Point(8, 24);
			this.lbxColumns.Name = "lbxColumns";
			this.lbxColumns.Size = new System.Drawing.Size(144, 127);
			this.lbxColumns.TabIndex = 1;
			this.lbxColumns.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbxColumns_MouseDown);
			this.lbxColumns.SelectedIndexChanged += new System.EventHandler(this.Listbox_SelectedIndexChanged);
			this.lbxColumns.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxColumns_KeyDown);

			this.btMoveRight.Enabled = false;
			this.btMoveRight.Location = new System.Drawing.Point(156, 32);
			this.btMoveRight.Name = "btMoveRight";
			this.btMoveRight.Size = new System.Drawing.Size(24, 24);
			this.btMoveRight.TabIndex = 2;
			this.btMoveRight.TabStop = false;
			this.btMoveRight.ToolTip = "Add Column";
			this.btMoveRight.Click += new System.EventHandler(this.btMoveRight_Click);

			this.btMoveLeft.Enabled = false;
			this.btMoveLeft.Location = new System.Drawing.Point(156, 60);
			this.btMoveLeft.Name = "btMoveLeft";
			this.btMoveLeft.Size = new System.Drawing.Size(24, 24);
			this.btMoveLeft.TabIndex = 3;
			this.btMoveLeft.TabStop = false;
			this.btMoveLeft.ToolTip = "Remove Column";
			this.btMoveLeft.Click += new System.EventHandler(this.btMoveLeft_Click);

			this.lbGrouping.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbGrouping.Location = new System.Drawing.Point(184, 8);
			this.lbGrouping.Name = "lbGrouping";
			this.lbGrouping.Size = new System.Drawing.Size(63, 14);
			this.lbGrouping.TabIndex = 4;
			this.lbGrouping.Text = "Grouped By";

			this.lbxGrouping.Location = new System.Drawing.Point(184, 24);
			this.lbxGrouping.Name = "lbxGrouping";
			this.lbxGrouping.Size = new System.Drawing.Size(144, 84);
			this.lbxGrouping.TabIndex = 5;
			this.lbxGrouping.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxGrouping_KeyDown);
			this.lbxGrouping.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbxGrouping_MouseDown);
			this.lbxGrouping.SelectedIndexChanged += new System.EventHandler(this.Listbox_SelectedIndexChanged);

			this.btMoveDown.Enabled = false;
			this.btMoveDown.Location = new System.Drawing.Point(332, 52);
			this.btMoveDown.Name = "btMoveDown";
			this.btMoveDown.Size = new System.Drawing.Size(24, 24);
			this.btMoveDown.TabIndex = 7;
			this.btMoveDown.TabStop = false;
			this.btMoveDown.ToolTip = "Move Down";
			this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);

			this.btMoveUp.Enabled = false;
			this.btMoveUp.Location = new System.Drawing.Point(332, 24);
			this.btMoveUp.Name = "btMoveUp";
			this.btMoveUp.Size = new System.Drawing.Size(24, 24);
			this.btMoveUp.TabIndex = 6;
			this.btMoveUp.TabStop = false;
			this.btMoveUp.ToolTip = "Move Up";
			this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);

			this.btSort.Enabled = false;
			this.btSort.Location = new System.Drawing.Point(332, 80);
			this.btSort.Name = "btSort";
			this.btSort.Size = new System.Drawing.Size(24, 24);
			this.btSort.TabIndex = 8;
			this.btSort.TabStop = false;
			btSort.Visible = false;
			this.btSort.Click += new System.EventHandler(this.btSort_Click);

			this.lbExpression.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbExpression.Location = new System.Drawing.Point(184, 114);
			this.lbExpression.Name = "lbExpression";
			this.lbExpression.Size = new System.Drawing.Size(58, 14);
			this.lbExpression.TabIndex = 9;
			this.lbExpression.Text = "&Expression";

			this.edExpression.Enabled = false;
			this.edExpression.Location = new System.Drawing.Point(184, 130);
			this.edExpression.Name = "edExpression";
			this.edExpression.Size = new System.Drawing.Size(144, 21);
			this.edExpression.TabIndex = 10;
			this.edExpression.Text = "";
			this.edExpression.TextChanged += new System.EventHandler(this.edExpression_TextChanged);
			this.edExpression.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edExpression_KeyDown);

			this.btAdd.BackColor = System.Drawing.SystemColors.Control;
			this.btAdd.Enabled = false;
			this.btAdd.Location = new System.Drawing.Point(332, 128);
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new System.Drawing.Size(24, 24);
			this.btAdd.TabIndex = 11;
			this.btAdd.TabStop = false;
			this.btAdd.ToolTip = "Add Expression";
			this.btAdd.Click += new System.EventHandler(this.btAdd_Click);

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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btMoveRight_Click(object sender, System.EventArgs e)
		{
			int index = this.lbxColumns.SelectedIndex;
			// The separator is a string, so the cast yields null and nothing is added.
			ColumnListItem item = lbxColumns.Items[index] as ColumnListItem;
			if (item != null)
			{
				try
				{
					// A select item belonging to the current statement is added by reference;
					// anything else is added as expression text built by CreateGliText.
					if (item.SelectItem != null && (item.SelectItem.Statement == queryBuilder.CurrentSelectStatement))
						DoAdd(item.SelectItem);
					else
						AddExpression(item.CreateGliText());
				}
				catch (OperationCanceledException) { }
			}
			// If no candidates remain after the action, focus moves to the grouping list.
			if (lbxColumns.Items.Count == 0)
				this.lbxGrouping.Select();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btMoveLeft_Click(object sender, System.EventArgs e)
		{
			// Reachable by button, double-click or key only while btMoveLeft is enabled, which
			// requires a selected row.
			GroupListItem group = (lbxGrouping.SelectedItem as ColumnListItem).Tag;
			DoAction<string>(new Action<string>(ActionType.DeleteGroupItem, group, null, string.Empty, queryBuilder));
			if (lbxGrouping.Items.Count == 0)
				this.lbxColumns.Select();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btMoveUp_Click(object sender, System.EventArgs e)
		{
			// The selection moves before the swap. If the action causes a rebuild, the restored
			// saved index then still points at the moved item. Example: index 2 selects row 1,
			// then rows 1 and 2 swap.
			int index = this.lbxGrouping.SelectedIndex;
			this.lbxGrouping.SelectedIndex = index - 1;
			DoAction<GroupListItem>(new Action<GroupListItem>(ActionType.SwapGroups, (lbxGrouping.Items[index - 1] as ColumnListItem).Tag, (lbxGrouping.Items[index] as ColumnListItem).Tag, string.Empty, queryBuilder));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btMoveDown_Click(object sender, System.EventArgs e)
		{
			int index = this.lbxGrouping.SelectedIndex;
			this.lbxGrouping.SelectedIndex = index + 1;
			DoAction<GroupListItem>(new Action<GroupListItem>(ActionType.SwapGroups, (lbxGrouping.Items[index + 1] as ColumnListItem).Tag, (lbxGrouping.Items[index] as ColumnListItem).Tag, string.Empty, queryBuilder));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btSort_Click(object sender, System.EventArgs e)
		{
			GroupListItem group = (lbxGrouping.SelectedItem as ColumnListItem).Tag;
			// Sends the opposite of the item's current order.
			DoAction<OrderType>(new Action<OrderType>(ActionType.ToggleOrder, group, 
				group.Order == OrderType.Ascending ? 
				OrderType.Descending : 
				OrderType.Ascending, string.Empty, queryBuilder));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btAdd_Click(object sender, System.EventArgs e)
		{
			DoAddExpression();
			// Clearing the box raises TextChanged, which disables btAdd again.
			this.edExpression.Text = string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void edExpression_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Uses the same conditions as btAdd's enablement, so Enter cannot add an empty or
			// disallowed expression.
			if (edExpression.Enabled && (edExpression.Text.Length > 0) && (e.KeyData == Keys.Enter))
			{
				DoAddExpression();
				this.edExpression.Text = string.Empty;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Listbox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void edExpression_TextChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void lbxColumns_MouseDown(object sender, MouseEventArgs e)
		{
			// Acts only on a double-click inside the selected row's rectangle, and goes through
			// PerformClick so the button's rules apply.
			if (e.Button == MouseButtons.Left && e.Clicks == 2 && btMoveRight.Enabled)
				if (lbxColumns.GetItemRectangle(lbxColumns.SelectedIndex).Contains(e.X, e.Y))
					btMoveRight.PerformClick();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void lbxGrouping_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks == 2 && btMoveLeft.Enabled)
				if (lbxGrouping.GetItemRectangle(lbxGrouping.SelectedIndex).Contains(e.X, e.Y))
					btMoveLeft.PerformClick();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void lbxGrouping_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Right is swallowed because nothing moves further right. Ctrl+Up and Ctrl+Down
			// reorder. Left or Delete removes the entry.
			switch (e.KeyCode)
			{
				case Keys.Right:
					e.Handled = true;
					break;
				case Keys.Up:
					if (e.Control && btMoveUp.Enabled)
					{
						btMoveUp.PerformClick();
						e.Handled = true;
					}
					break;
				case Keys.Down:
					if (e.Control && btMoveDown.Enabled)
					{
						btMoveDown.PerformClick();
						e.Handled = true;
					}
					break;
				case Keys.Left:
				case Keys.Delete:
					if (this.btMoveLeft.Enabled)
					{
						this.btMoveLeft.PerformClick();
						e.Handled = true;
					}
					break;
				default:
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void lbxColumns_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Left is swallowed; Right adds the selected candidate when that is allowed.
			switch (e.KeyCode)
			{
				case Keys.Left:
					e.Handled = true;
					break;
				case Keys.Right:
					if (this.btMoveRight.Enabled)
					{
						this.btMoveRight.PerformClick();
						e.Handled = true;
					}
					break;
				default:
					break;
			}
		}

		#endregion
	}
}
