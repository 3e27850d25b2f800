using DevExpress.XtraBars.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace QueryBuilderSupport
{
	internal class TabbedQueryEditor : UserControl
	{
		private Devart.SytaTor.Controls.TabPane tabControl;

		private TabNavigationPage tpSelection;

		private TabNavigationPage tpWhere;

		private TabNavigationPage tpJoins;

		private TabNavigationPage tpGroupBy;

		private TabNavigationPage tpHaving;

		private TabNavigationPage tpOrderBy;

		private TabNavigationPage tpInsert;

		private TabNavigationPage tpInsertResult;

		private TabNavigationPage tpUpdate;

		/// <summary>
		/// A 450-pixel-wide strip anchored top-left, with AutoScroll on, gives a horizontal
		/// scrollbar when the control is narrower.
		/// </summary>
		private Panel pnMinimalWidth;

		private IContainer components;

		private QueryBuilderControl queryBuilder;

		private Dictionary<TabNavigationPage, StatementEditor> editors;

		private Dictionary<DesignStatementType, List<TabNavigationPage>> statementPages;

		private ListDictionary helpContexts;

		private DesignStatementType currentStatementType;

		private StatementEditor CurrentEditor
		{
			get
			{
				// Every page has an editor, but a null SelectedPage makes the dictionary lookup
				// throw.
				return editors[tabControl.SelectedPage];
			}
		}

		public TabbedQueryEditor(bWL owner)
		{
			InitializeComponent();
			// Runs after InitializeComponent so that resource texts replace the designer texts.
			LocalizeComponent();
			queryBuilder = owner.QueryBuilder;
			queryBuilder.HelpContextCreated += OnHelpContextCreated;
			owner.tcR(OnStatementChanged);
			this.Font = VisualStyleConstants.FontUI;
			editors = new Dictionary<TabNavigationPage, StatementEditor>();
			// Tag holds the editor type that CreateEditors instantiates. Pages sharing a type get
			// an EditorType argument to tell them apart.
			tpSelection.Tag = typeof(lmU);
			tpJoins.Tag = typeof(JoinEditor);
			tpWhere.Tag = typeof(WhereEditor);
			tpHaving.Tag = typeof(WhereEditor);
			tpGroupBy.Tag = typeof(mXG);
			tpOrderBy.Tag = typeof(mXG);
			tpInsert.Tag = typeof(ask);
			tpInsertResult.Tag = typeof(InsertResultsEditor);
			tpUpdate.Tag = typeof(qle);
			statementPages = new Dictionary<DesignStatementType, List<TabNavigationPage>>();
			statementPages.Add((DesignStatementType)1, new List<TabNavigationPage>(new TabNavigationPage[6] { tpSelection, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy }));
			statementPages.Add((DesignStatementType)4, new List<TabNavigationPage>(new TabNavigationPage[1] { tpWhere }));
			statementPages.Add((DesignStatementType)3, new List<TabNavigationPage>(new TabNavigationPage[2] { tpUpdate, tpWhere }));
			statementPages.Add((DesignStatementType)2, new List<TabNavigationPage>(new TabNavigationPage[1] { tpInsert }));
			statementPages.Add((DesignStatementType)5, new List<TabNavigationPage>(new TabNavigationPage[6] { tpInsertResult, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy }));
			// Must run while all nine pages are still in tabControl.Pages, so that pages removed
			// below still get an editor.
			CreateEditors();
			List<TabNavigationPage> list = statementPages[(DesignStatementType)1];
			// Walk backwards so removing a page does not shift the pages still to be visited. Only
			// the type 1 pages stay; the rest are detached but keep their editors.
			for (int num = tabControl.Pages.Count - 1; num >= 0; num--)
			{
				if (!list.Contains((TabNavigationPage)tabControl.Pages[num]))
				{
					tabControl.Pages.Remove(tabControl.Pages[num]);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Detached pages are no longer children of the tab control, so they are disposed
				// through statementPages. A page such as tpWhere sits in several lists, hence the
				// IsDisposed check.
				foreach (List<TabNavigationPage> value in statementPages.Values)
				{
					foreach (TabNavigationPage item in value)
					{
						if (!item.IsDisposed)
						{
							item.Dispose();
						}
					}
				}
			}
			base.Dispose(disposing);
		}

		public bool NavigateTo(Expression expression)
		{
			Activate();
			SelectClauseType selectClauseType = expression.SelectClauseType;
			switch (selectClauseType)
			{
			case SelectClauseType.SingleValue:
			case SelectClauseType.Values:
				switch (expression.Statement.StatementType)
				{
				case (DesignStatementType)2:
					tabControl.SelectedPage = tpInsert;
					break;
				case (DesignStatementType)3:
					tabControl.SelectedPage = tpUpdate;
					break;
				case (DesignStatementType)5:
					tabControl.SelectedPage = tpInsertResult;
					break;
				case (DesignStatementType)1:
					tabControl.SelectedPage = tpSelection;
					// For type 1, both clause types are looked up in the SingleValue list.
					selectClauseType = SelectClauseType.SingleValue;
					break;
				}
				int index = expression.Statement[selectClauseType].IndexOf(expression);
				((GridEditor)editors[tabControl.SelectedPage]).ActivateColumn(index);
				return true;
			case SelectClauseType.Where:
				tabControl.SelectedPage = tpWhere;
				return true;
			case SelectClauseType.OrderBy:
				tabControl.SelectedPage = tpOrderBy;
				return true;
			case SelectClauseType.Join:
				tabControl.SelectedPage = tpJoins;
				((JoinEditor)editors[tpJoins]).Navigate(expression);
				return true;
			case SelectClauseType.Having:
				tabControl.SelectedPage = tpHaving;
				return true;
			case SelectClauseType.GroupBy:
				tabControl.SelectedPage = tpGroupBy;
				return true;
			}
			return false;
		}

		public bool ApplyChanges()
		{
			return CurrentEditor.ApplyChanges();
		}

		public void Activate()
		{
			if (!this.Visible)
			{
				Show();
			}
			Select();
			this.Focus();
		}

		private void CreateEditors()
		{
			foreach (TabNavigationPage item in tabControl.Pages)
			{
				object[] args;
				// The argument lists must match a constructor of the Tag type, or CreateInstance
				// throws.
				if (item == tpHaving || item == tpWhere)
				{
					args = new object[2]
					{
						queryBuilder,
						(item != tpWhere) ? EditorType.Having : EditorType.Where
					};
				}
				else if (item == tpGroupBy || item == tpOrderBy)
				{
					args = new object[2]
					{
						queryBuilder,
						(item != tpOrderBy) ? EditorType.GroupBy : EditorType.OrderBy
					};
				}
				else
				{
					args = new object[1] { queryBuilder };
				}
				StatementEditor statementEditor = Activator.CreateInstance(item.Tag as Type, args) as StatementEditor;
				editors.Add(item, statementEditor);
				statementEditor.Dock = DockStyle.Fill;
				statementEditor.Name = "selectionEditor";
				statementEditor.TabIndex = 0;
				item.Controls.Add(statementEditor);
				// Editors start disabled when there is no statement yet; OnStatementChanged
				// enables them later.
				item.SetEditorEnabled(queryBuilder.CurrentStatement != null);
				if (statementEditor is QAu)
				{
					((QAu)statementEditor).OperandEditActivated += OnOperandEditActivated;
					((QAu)statementEditor).OperandEditClosed += OnOperandEditClosed;
				}
			}
		}

		private void CreateHelpContexts()
		{
			helpContexts = new ListDictionary();
			AddHelpContext(tpSelection, DbHelpKeywords.QueryEditorSelectionTab);
			AddHelpContext(tpJoins, DbHelpKeywords.QueryEditorJoinsTab);
			AddHelpContext(tpWhere, DbHelpKeywords.QueryEditorWhereTab);
			AddHelpContext(tpHaving, DbHelpKeywords.QueryEditorHavingTab);
			AddHelpContext(tpGroupBy, DbHelpKeywords.QueryEditorGroupByTab);
			AddHelpContext(tpOrderBy, DbHelpKeywords.QueryEditorOrderByTab);
			AddHelpContext(tpInsert, DbHelpKeywords.QueryEditorInsertTab);
			AddHelpContext(tpInsertResult, DbHelpKeywords.QueryEditorInsertResultsTab);
			AddHelpContext(tpUpdate, DbHelpKeywords.QueryEditorUpdateTab);
			// Enter has already fired when focus is inside, so the selected page's context is
			// raised here.
			if (this.ContainsFocus && helpContexts[tabControl.SelectedPage] != null)
			{
				((IHelpContext)helpContexts[tabControl.SelectedPage]).Priority = HelpContextPriority.Normal;
			}
		}

		private void AddHelpContext(TabNavigationPage page, string keyword)
		{
			IHelpService help = ServiceManager.Help;
			if (help == null)
			{
				return;
			}
			IHelpContext val = help.CreateEmptyHelpContext();
			val.Keywords.Add(new HelpKeyword(keyword));
			helpContexts.Add(page, val);
			queryBuilder.HelpContext.SubContexts.Add(val);
			// The operand-edit context must be the first sub-context, because the operand handlers
			// change SubContexts[0].
			if (editors[page] is QAu)
			{
				IHelpContext val2 = help.CreateEmptyHelpContext();
				val2.Keywords.Add(new HelpKeyword(DbHelpKeywords.QueryEditorOperandEdit));
				val2.Priority = HelpContextPriority.Low;
				val.SubContexts.Add(val2);
			}
		}

		private void OnHelpContextCreated(object sender, EventArgs e)
		{
			CreateHelpContexts();
		}

		private void RenewTabPages()
		{
			tabControl.RenewTabPages(statementPages[queryBuilder.CurrentStatementType]);
		}

		private void InitializeComponent()
		{
			tabControl = new Devart.SytaTor.Controls.TabPane();
			tpSelection = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpJoins = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpWhere = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpGroupBy = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpHaving = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpOrderBy = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpInsert = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpInsertResult = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			tpUpdate = new DevExpress.XtraBars.Navigation.TabNavigationPage();
			pnMinimalWidth = new System.Windows.Forms.Panel();
			tabControl.SuspendLayout();
			tpSelection.SuspendLayout();
			tpJoins.SuspendLayout();
			tpWhere.SuspendLayout();
			tpGroupBy.SuspendLayout();
			tpHaving.SuspendLayout();
			tpOrderBy.SuspendLayout();
			tpInsert.SuspendLayout();
			tpInsertResult.SuspendLayout();
			tpUpdate.SuspendLayout();
			SuspendLayout();
			tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			tabControl.Name = "tabControl";
			tabControl.SelectedPageIndex = 0;
			tabControl.Size = new System.Drawing.Size(456, 185);
			tabControl.TabIndex = 2;
			tabControl.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[9] { tpSelection, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy, tpInsert, tpInsertResult, tpUpdate });
			tabControl.SelectedPageChanging += OnSelectedPageChanging;
			tabControl.SelectedPageChanged += OnSelectedPageChanged;
			tpSelection.Location = new System.Drawing.Point(0, 25);
			tpSelection.Name = "tpSelection";
			tpSelection.Size = new System.Drawing.Size(456, 160);
			tpSelection.TabIndex = 0;
			tpSelection.Text = "Selection";
			tpJoins.Location = new System.Drawing.Point(0, 25);
			tpJoins.Name = "tpJoins";
			tpJoins.Size = new System.Drawing.Size(456, 160);
			tpJoins.TabIndex = 2;
			tpJoins.Text = "Joins";
			tpWhere.Location = new System.Drawing.Point(0, 25);
			tpWhere.Name = "tpWhere";
			tpWhere.Size = new System.Drawing.Size(456, 160);
			tpWhere.TabIndex = 1;
			tpWhere.Text = "Where";
			tpGroupBy.Location = new System.Drawing.Point(0, 25);
			tpGroupBy.Name = "tpGroupBy";
			tpGroupBy.Size = new System.Drawing.Size(456, 160);
			tpGroupBy.TabIndex = 3;
			tpGroupBy.Text = "Group By";
			tpHaving.Location = new System.Drawing.Point(0, 25);
			tpHaving.Name = "tpHaving";
			tpHaving.Size = new System.Drawing.Size(456, 160);
			tpHaving.TabIndex = 4;
			tpHaving.Text = "Having";
			tpOrderBy.Location = new System.Drawing.Point(0, 25);
			tpOrderBy.Name = "tpOrderBy";
			tpOrderBy.Size = new System.Drawing.Size(456, 160);
			tpOrderBy.TabIndex = 5;
			tpOrderBy.Text = "Order By";
			tpInsert.Location = new System.Drawing.Point(0, 25);
			tpInsert.Name = "tpInsert";
			tpInsert.Size = new System.Drawing.Size(456, 160);
			tpInsert.TabIndex = 10;
			tpInsert.Text = "Insert";
			tpInsertResult.Location = new System.Drawing.Point(0, 25);
			tpInsertResult.Name = "tpInsertResult";
			tpInsertResult.Size = new System.Drawing.Size(456, 160);
			tpInsertResult.TabIndex = 10;
			tpInsertResult.Text = "Select to";
			tpUpdate.Location = new System.Drawing.Point(0, 25);
			tpUpdate.Name = "tpUpdate";
			tpUpdate.Size = new System.Drawing.Size(456, 160);
			tpUpdate.TabIndex = 0;
			tpUpdate.Text = "Update";
			pnMinimalWidth.Name = "pnMinimalWidth";
			pnMinimalWidth.Size = new System.Drawing.Size(450, 2);
			pnMinimalWidth.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			pnMinimalWidth.Location = new System.Drawing.Point(0, 0);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.AddRange(new System.Windows.Forms.Control[2] { tabControl, pnMinimalWidth });
			base.Name = "TabbedQueryEditor";
			base.Size = new System.Drawing.Size(456, 185);
			AutoScroll = true;
			this.Enter += TabbedQueryEditor_Enter;
			this.Leave += TabbedQueryEditor_Leave;
			tabControl.ResumeLayout(false);
			tpSelection.ResumeLayout(false);
			tpJoins.ResumeLayout(false);
			tpWhere.ResumeLayout(false);
			tpGroupBy.ResumeLayout(false);
			tpHaving.ResumeLayout(false);
			tpOrderBy.ResumeLayout(false);
			tpInsert.ResumeLayout(false);
			tpInsertResult.ResumeLayout(false);
			tpUpdate.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void LocalizeComponent()
		{
			tpSelection.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpSelection_Text;
			tpJoins.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpJoins_Text;
			tpWhere.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpWhere_Text;
			tpGroupBy.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpGroupBy_Text;
			tpHaving.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpHaving_Text;
			tpOrderBy.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpOrderBy_Text;
			tpInsert.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpInsert_Text;
			tpUpdate.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpUpdate_Text;
			tpInsertResult.Text = Devart.SytaTor.QueryBuilderRes.TabbedQueryEditor_tpInsertResult_Text;
		}

		private void TabbedQueryEditor_Enter(object sender, EventArgs e)
		{
			if (helpContexts != null && tabControl.SelectedPage != null)
			{
				IHelpContext val = (IHelpContext)helpContexts[tabControl.SelectedPage];
				if (val != null)
				{
					val.Priority = HelpContextPriority.Normal;
				}
			}
		}

		private void TabbedQueryEditor_Leave(object sender, EventArgs e)
		{
			if (helpContexts != null && tabControl.SelectedPage != null)
			{
				IHelpContext val = (IHelpContext)helpContexts[tabControl.SelectedPage];
				if (val != null)
				{
					val.Priority = HelpContextPriority.Disallowed;
				}
			}
		}

		private void OnOperandEditActivated(object sender, EventArgs e)
		{
			if (helpContexts != null)
			{
				// The editor's Parent is its page, which is the key in helpContexts.
				IHelpContext val = (IHelpContext)helpContexts[((StatementEditor)sender).Parent];
				if (val != null)
				{
					IList<IHelpContext> subContexts = val.SubContexts;
					if (subContexts != null && subContexts.Count > 0)
					{
						subContexts[0].Priority = HelpContextPriority.High;
					}
				}
			}
		}

		private void OnOperandEditClosed(object sender, EventArgs e)
		{
			if (helpContexts != null)
			{
				IHelpContext val = (IHelpContext)helpContexts[((StatementEditor)sender).Parent];
				if (val != null)
				{
					IList<IHelpContext> subContexts = val.SubContexts;
					if (subContexts != null && subContexts.Count > 0)
					{
						subContexts[0].Priority = HelpContextPriority.Low;
					}
				}
			}
		}

		private void OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
		{
			// A type mismatch means the tab set is being renewed, so page switches raised by
			// RenewTabPages neither synchronize editors nor touch help contexts.
			if (e.Page == null || (queryBuilder != null && currentStatementType != queryBuilder.CurrentStatementType))
			{
				return;
			}
			TabNavigationPage tabNavigationPage = (TabNavigationPage)e.Page;
			if (tabNavigationPage.Tag != null && queryBuilder.CurrentStatement != null && editors[tabNavigationPage].NeedsUpdate)
			{
				editors[tabNavigationPage].Synchronize();
				editors[tabNavigationPage].NeedsUpdate = false;
			}
			if (!this.ContainsFocus || helpContexts == null)
			{
				return;
			}
			if (e.OldPage != null && helpContexts[e.OldPage] != null)
			{
				((IHelpContext)helpContexts[e.OldPage]).Priority = HelpContextPriority.Disallowed;
			}
			if (helpContexts[e.Page] != null)
			{
				((IHelpContext)helpContexts[e.Page]).Priority = HelpContextPriority.Normal;
			}
		}

		private void OnSelectedPageChanging(object sender, SelectedPageChangingEventArgs e)
		{
			if (e.Page != null && e.OldPage != null)
			{
				// SelectedPage is still the old page here, so this applies the editor being left
				// and cancels the switch if that fails. It is skipped for the first selection or
				// when a page is removed.
				e.Cancel = !ApplyChanges();
			}
		}

		private void OnStatementChanged(object sender, StatementChangedEventArgs e)
		{
			if (queryBuilder.CurrentStatement == null)
			{
				return;
			}
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			// flag means the statement has FROM items, and flag2 means it has select items or, for
			// types 4 and 3, clause 8. flag3 means an insert-results statement with no target
			// table.
			if (queryBuilder.CurrentStatementType == (DesignStatementType)1 || queryBuilder.CurrentStatementType == (DesignStatementType)5)
			{
				SelectStatement currentSelectStatement = queryBuilder.CurrentSelectStatement;
				flag = currentSelectStatement.FromList.Count > 0;
				flag2 = currentSelectStatement.SelectList.Count > 0;
				InsertStatement insertStatement = queryBuilder.CurrentStatement as InsertStatement;
				flag3 = queryBuilder.CurrentStatementType == (DesignStatementType)5 && insertStatement != null && insertStatement.TargetTable == null;
			}
			else
			{
				flag2 = queryBuilder.CurrentStatement.StatementType == (DesignStatementType)4 || queryBuilder.CurrentStatement.StatementType == (DesignStatementType)3;
				flag2 &= queryBuilder.CurrentStatement[(SelectClauseType)8] != null;
			}
			if (currentStatementType != queryBuilder.CurrentStatementType)
			{
				try
				{
					RenewTabPages();
				}
				finally
				{
					// Set in finally so that a failed renewal still updates the type; until then
					// OnSelectedPageChanged ignores page switches.
					currentStatementType = queryBuilder.CurrentStatementType;
				}
			}
			// Only the visible editor is synchronized now. The others are cleared and marked, and
			// are synchronized the next time their page is selected.
			CurrentEditor.Synchronize();
			foreach (TabNavigationPage item in tabControl.Pages)
			{
				if (editors[item] != CurrentEditor)
				{
					editors[item].NeedsUpdate = true;
					editors[item].Clear();
				}
				// Group By, Order By and Having need a FROM list. Where also works with flag2
				// alone.
				if (item == tpGroupBy || item == tpOrderBy || item == tpHaving)
				{
					item.SetEditorEnabled(flag);
				}
				else if (item == tpWhere)
				{
					item.SetEditorEnabled(flag || flag2);
				}
				else if (item == tpInsert)
				{
					item.SetEditorEnabled(!queryBuilder.CurrentStatement.IsEmpty);
				}
				else
				{
					item.SetEditorEnabled(!flag3);
				}
			}
		}
	}
}
