/*
 * Hosts a tabbed editor for the query builder's current statement, with one StatementEditor per
 * tab page. The constructor creates all nine pages and their editors once, then keeps only the
 * pages listed for the current statement type in statementPages. OnStatementChanged swaps the page
 * set when the statement type changes and synchronizes the selected editor right away. Other
 * editors are only flagged NeedsUpdate and are synchronized when their page is next selected.
 * Switching tabs first commits the current editor and is cancelled if that fails. Help contexts
 * are built per page, and their priorities follow focus, the selected page and operand editing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraTab;

namespace B9 {
	/// <summary>
	/// Represents a tabbed SQL statement editor.
	/// </summary>
	internal class L9J : UserControl {
		#region Fields

		#region Controls
		private Devart.Shell.Controls.TabControl tabControl;

		//tabpages
		private XtraTabPage tpSelection;
		private XtraTabPage tpWhere;
		private XtraTabPage tpJoins;
		private XtraTabPage tpGroupBy;
		private XtraTabPage tpHaving;
		private XtraTabPage tpOrderBy;
		private XtraTabPage tpInsert;
		private XtraTabPage tpInsertResult;
		private XtraTabPage tpUpdate;
		private Panel pnMinimalWidth;
		private IContainer components;

		#endregion
		/// <summary>
		/// Query builder
		/// </summary>
		private QueryBuilderControl queryBuilderControl;
		/// <summary>
		/// pages
		/// </summary>
		private Dictionary<XtraTabPage, StatementEditor> editors;
		/// <summary>
		/// Statement pages
		/// </summary>
		private Dictionary<DesignStatementType, List<XtraTabPage>> statementPages;
		/// <summary>
		/// Help context
		/// </summary>
		private ListDictionary helpContexts;
		/// <summary>
		/// Statement type whose page set is currently in the tab control. It changes only in
		/// OnStatementChanged, after UpdateTabPages finishes, so while pages are being swapped it
		/// still holds the old type.
		/// </summary>
		private DesignStatementType shownStatementType;

		#endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="L9J"/> class.
		/// </summary>
		/// <param name="queryBuilder"></param>
		public L9J(l9X queryBuilder) {
			InitializeComponent();
			// Runs after InitializeComponent because it overwrites the designer's page texts with
			// resource strings, and the pages must already exist.
			InitializeComponent_QueryBuilderResources();
			queryBuilderControl = queryBuilder.QueryBuilder;
			queryBuilderControl.HelpContextCreated += new EventHandler(OnHelpContextCreated);
			queryBuilder.sK5(new EventHandler<StatementChangedEventArgs>(OnStatementChanged));
			Font = VisualStyleConstants.FontUI;
			tabControl.PaintStyleName = CustomPaintStyles.TopBorderTabPaintStyle;
			editors = new Dictionary<XtraTabPage, StatementEditor>();
			// Each Tag holds the editor type that CreatePages instantiates. Where and Having share
			// WhereEditor, and GroupBy and OrderBy share M4; CreatePages tells them apart by
			// passing an EditorType.
			tpSelection.Tag = typeof(h9s);
			tpJoins.Tag = typeof(JoinEditor);
			tpWhere.Tag = typeof(WhereEditor);
			tpHaving.Tag = typeof(WhereEditor);
			tpGroupBy.Tag = typeof(M4);
			tpOrderBy.Tag = typeof(M4);
			tpInsert.Tag = typeof(YA);
			tpInsertResult.Tag = typeof(InsertResultsEditor);
			tpUpdate.Tag = typeof(Q9c);
			//items
			statementPages = new Dictionary<DesignStatementType, List<XtraTabPage>>();
			// Each list gives the pages, in tab order, that UpdateTabPages shows for a statement
			// type. A page can sit in several lists; tpWhere is in four of the five.
			statementPages.Add(DesignStatementType.Select, new List<XtraTabPage>(new XtraTabPage[] { tpSelection, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy }));
			statementPages.Add(DesignStatementType.Delete, new List<XtraTabPage>(new XtraTabPage[] { tpWhere }));
			statementPages.Add(DesignStatementType.Update, new List<XtraTabPage>(new XtraTabPage[] { tpUpdate, tpWhere }));
			statementPages.Add(DesignStatementType.Insert, new List<XtraTabPage>(new XtraTabPage[] { tpInsert }));
			statementPages.Add(DesignStatementType.InsertSelect, new List<XtraTabPage>(new XtraTabPage[] { tpInsertResult, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy }));

			// CreatePages walks the tab control while all nine pages are still in it, so every
			// page gets an editor. Later lookups in editors depend on this, including lookups for
			// pages that are removed next.
			CreatePages();
			//remove unnecessary pages
			List<XtraTabPage> selectPages = statementPages[DesignStatementType.Select];
			// Walks backwards so that RemoveAt does not shift indices that are still to be
			// visited. Only the six Select pages remain.
			for (int i = tabControl.TabPages.Count - 1; i >= 0; i--) {
				if (!selectPages.Contains(tabControl.TabPages[i]))
					tabControl.TabPages.RemoveAt(i);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
				// Pages removed from the tab control are disposed here through statementPages. A
				// page in several lists is reached more than once, and the IsDisposed check skips
				// the repeats.
				foreach (List<XtraTabPage> pages in statementPages.Values) {
					foreach (XtraTabPage page in pages) {
						if (!page.IsDisposed)
							page.Dispose();
					}
				}
			}
			base.Dispose(disposing);
		}

		#region Properties
		private StatementEditor SelectedEditor {
			// Looks up the editor of the selected page. This works for any page because
			// CreatePages gave every page an editor.
			get { return editors[tabControl.SelectedTabPage]; }
		}
		#endregion

		#region Public Methods
		public bool NavigateValue(Expression expr) {
			ShowEditor();

			// For column or star expressions, the page is chosen by statement type, and the
			// expression's position in its clause collection becomes the grid column to activate.
			SelectClauseType type = expr.SelectClauseType;
			switch (type) {
				case SelectClauseType.Column:
				case SelectClauseType.Star:
					switch (expr.Statement.StatementType) {
						case DesignStatementType.Insert:
							tabControl.SelectedTabPage = tpInsert;
							break;
						case DesignStatementType.InsertSelect:
							tabControl.SelectedTabPage = tpInsertResult;
							break;
						case DesignStatementType.Update:
							tabControl.SelectedTabPage = tpUpdate;
							break;
						case DesignStatementType.Select:
							tabControl.SelectedTabPage = tpSelection;
							// In a Select, a star entry is looked up in the Column clause, so the
							// index found is its position among the selected columns.
							type = SelectClauseType.Column;
							break;
					}
					int index = ((IExpressionCollection)expr.Statement[type]).IndexOf(expr);
					((GridEditor)editors[tabControl.SelectedTabPage]).ActivateColumn(index);
					return true;
				case SelectClauseType.Where:
					tabControl.SelectedTabPage = tpWhere;
					return true;
				case SelectClauseType.GroupBy:
					tabControl.SelectedTabPage = tpGroupBy;
					return true;
				case SelectClauseType.Join:
					tabControl.SelectedTabPage = tpJoins;
					((JoinEditor)editors[tpJoins]).Navigate(expr);
					return true;
				case SelectClauseType.Having:
					tabControl.SelectedTabPage = tpHaving;
					return true;
				case SelectClauseType.OrderBy:
					tabControl.SelectedTabPage = tpOrderBy;
					return true;
			}
			// Only clause types not handled above end here and report false.
			return false;
		}
		/// <summary>
		/// Applies pending changes
		/// </summary>
		/// <returns></returns>
		public bool CommitChanges() {
			// The selected editor's result decides the tab switch: tabControl_SelectedPageChanging
			// cancels the switch when this returns false.
			return SelectedEditor.ApplyChanges();
		}
		#endregion
		#region Methods

		/// <summary>
		/// Activates this control
		/// </summary>
		public void ShowEditor() {
			if (!Visible)
				Show();
			Select();
			Focus();
		}
		/// <summary>
		/// Two constructor shapes are used. WhereEditor and M4 pages get (queryBuilderControl,
		/// EditorType); every other page gets (queryBuilderControl) only.
		/// </summary>
		private void CreatePages() {
			foreach (XtraTabPage page in tabControl.TabPages) {
				EditorType type = EditorType.Selection;
				object[] parameters = new object[] { queryBuilderControl };
				if (page == tpHaving || page == tpWhere) {
					type = page == tpWhere ? EditorType.Where : EditorType.Having;
					parameters = new object[] { queryBuilderControl, type };
				} else if (page == tpGroupBy || page == tpOrderBy) {
					type = page == tpGroupBy ? EditorType.GroupBy : EditorType.OrderBy;
					parameters = new object[] { queryBuilderControl, type };
				}
				var editor = Activator.CreateInstance((Type)page.Tag, parameters) as StatementEditor;

				editors.Add(page, editor);
				editor.Dock = DockStyle.Fill;
				editor.Name = "selectionEditor";
				editor.TabIndex = 0;
				page.Controls.Add(editor);
				// Passed true only if a statement is already loaded when the pages are built.
				p92.tPi(page, queryBuilderControl.CurrentStatement != null);

				// Only EX editors raise operand-edit events, and these move their help sub-context
				// between Higher and Highest.
				if (editor is EX) {
					((EX)editor).OperandEditActivated += new EventHandler(OnOperandEditActivated);
					((EX)editor).OperandEditClosed += new EventHandler(OnOperandEditClosed);
				}
			}
		}

		/// <summary>
		/// Rebuilt from scratch each time the query builder raises HelpContextCreated. If focus is
		/// inside this control, the selected page's context is raised to Topmost.
		/// </summary>
		private void UpdateHelpContexts() {
			helpContexts = new ListDictionary();
			CreateHelpContext(tpSelection, DbHelpKeywords.QueryEditorSelectionTab);
			CreateHelpContext(tpJoins, DbHelpKeywords.QueryEditorJoinsTab);
			CreateHelpContext(tpWhere, DbHelpKeywords.QueryEditorWhereTab);
			CreateHelpContext(tpHaving, DbHelpKeywords.QueryEditorHavingTab);
			CreateHelpContext(tpGroupBy, DbHelpKeywords.QueryEditorGroupByTab);
			CreateHelpContext(tpOrderBy, DbHelpKeywords.QueryEditorOrderByTab);
			CreateHelpContext(tpInsert, DbHelpKeywords.QueryEditorInsertTab);
			CreateHelpContext(tpInsertResult, DbHelpKeywords.QueryEditorInsertResultsTab);
			CreateHelpContext(tpUpdate, DbHelpKeywords.QueryEditorUpdateTab);
			if (ContainsFocus)
				((IHelpContext)helpContexts[tabControl.SelectedTabPage]).Priority = HelpContextPriority.Topmost;
		}
		private void CreateHelpContext(XtraTabPage page, string keyword) {
			IHelpService service = ServiceManager.Help;
			// Without a help service no contexts are added. ListDictionary then returns null for
			// every page, which the Enter and Leave handlers check for.
			if (service != null) {
				IHelpContext context = service.CreateEmptyHelpContext();
				context.Keywords.Add(new HelpKeyword(keyword));
				helpContexts.Add(page, context);
				queryBuilderControl.HelpContext.SubContexts.Add(context);
				// This operand-edit context is the only sub-context added here, so it is index 0,
				// which the operand-edit handlers change.
				if (editors[page] is EX) {
					IHelpContext editorContext = service.CreateEmptyHelpContext();
					editorContext.Keywords.Add(new HelpKeyword(DbHelpKeywords.QueryEditorOperandEdit));
					editorContext.Priority = HelpContextPriority.Higher;
					context.SubContexts.Add(editorContext);
				}
			}
		}

		private void OnHelpContextCreated(object sender, EventArgs e) {
			UpdateHelpContexts();
		}
		private void UpdateTabPages() {
			// Pages other than the selected one are removed inside one suspended update. The
			// selected page goes last, and then the new type's list is appended in its stored
			// order.
			var items = statementPages[queryBuilderControl.CurrentStatementType];
			//hide all tab pages ... to avoid scrolling
			int selectedIndex = tabControl.SelectedTabPageIndex;
			tabControl.SuspendLayout();
			tabControl.BeginUpdate();
			try {
				for (int i = tabControl.TabPages.Count - 1; i >= 0; i--) {
					if (selectedIndex != i)
						tabControl.TabPages.RemoveAt(i);
				}
			} finally {
				tabControl.EndUpdate();
				tabControl.ResumeLayout();
			}

			//read control
			tabControl.TabPages.RemoveAt(0);
			tabControl.TabPages.AddRange(items.ToArray());
		}

		#endregion
		#region Designer
		/// <summary>
		/// pnMinimalWidth is 450 pixels wide and anchored top-left. With AutoScroll on and
		/// tabControl docked to fill, a narrower control shows a horizontal scroll bar instead of
		/// squeezing the tabs.
		/// </summary>
		private void InitializeComponent() {
			tabControl = new Devart.Shell.Controls.TabControl();
			tpSelection = new XtraTabPage();
			tpJoins = new XtraTabPage();
			tpWhere = new XtraTabPage();
			tpGroupBy = new XtraTabPage();
			tpHaving = new XtraTabPage();
			tpOrderBy = new XtraTabPage();
			tpInsert = new XtraTabPage();
			tpInsertResult = new XtraTabPage();
			tpUpdate = new XtraTabPage();
			pnMinimalWidth = new Panel();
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
			// 
			// tabControl
			// 
			tabControl.Dock = DockStyle.Fill;
			tabControl.Name = "tabControl";
			tabControl.SelectedTabPageIndex = 0;
			tabControl.Size = new Size(456, 185);
			tabControl.TabIndex = 2;
			tabControl.TabPages.AddRange(new XtraTabPage[] {
			tpSelection,
			tpJoins,
			tpWhere,
			tpGroupBy,
			tpHaving,
			tpOrderBy,
			tpInsert,tpInsertResult,tpUpdate});
			tabControl.SelectedPageChanging += new TabPageChangingEventHandler(tabControl_SelectedPageChanging);
			tabControl.SelectedPageChanged += new TabPageChangedEventHandler(tabControl_SelectedPageChanged);
			// 
			// tpSelection
			// 
			tpSelection.Location = new Point(0, 25);
			tpSelection.Name = "tpSelection";
			tpSelection.Size = new Size(456, 160);
			tpSelection.TabIndex = 0;
			tpSelection.Text = "&Selection";
			// 
			// tpJoins
			// 
			tpJoins.Location = new Point(0, 25);
			tpJoins.Name = "tpJoins";
			tpJoins.Size = new Size(456, 160);
			tpJoins.TabIndex = 2;
			tpJoins.Text = "&Joins";
			// 
			// tpWhere
			// 
			tpWhere.Location = new Point(0, 25);
			tpWhere.Name = "tpWhere";
			tpWhere.Size = new Size(456, 160);
			tpWhere.TabIndex = 1;
			tpWhere.Text = "&Where";
			// 
			// tpGroupBy
			// 
			tpGroupBy.Location = new Point(0, 25);
			tpGroupBy.Name = "tpGroupBy";
			tpGroupBy.Size = new Size(456, 160);
			tpGroupBy.TabIndex = 3;
			tpGroupBy.Text = "&Group By";
			// 
			// tpHaving
			// 
			tpHaving.Location = new Point(0, 25);
			tpHaving.Name = "tpHaving";
			tpHaving.Size = new Size(456, 160);
			tpHaving.TabIndex = 4;
			tpHaving.Text = "&Having";
			// 
			// tpOrderBy
			// 
			tpOrderBy.Location = new Point(0, 25);
			tpOrderBy.Name = "tpOrderBy";
			tpOrderBy.Size = new Size(456, 160);
			tpOrderBy.TabIndex = 5;
			tpOrderBy.Text = "&Order By";
			// 
			// tpInsert
			// 
			tpInsert.Location = new Point(0, 25);
			tpInsert.Name = "tpInsert";
			tpInsert.Size = new Size(456, 160);
			tpInsert.TabIndex = 10;
			tpInsert.Text = "&Insert";
			// 
			// tpInsertResult
			// 
			tpInsertResult.Location = new Point(0, 25);
			tpInsertResult.Name = "tpInsertResult";
			tpInsertResult.Size = new Size(456, 160);
			tpInsertResult.TabIndex = 10;
			tpInsertResult.Text = "&Select to";
			// 
			// tpUpdate
			// 
			tpUpdate.Location = new Point(0, 25);
			tpUpdate.Name = "tpUpdate";
			tpUpdate.Size = new Size(456, 160);
			tpUpdate.TabIndex = 0;
			tpUpdate.Text = "&Update";
			// 
			// pnMinimalWidth
			// 
			pnMinimalWidth.Name = "pnMinimalWidth";
			pnMinimalWidth.Size = new Size(450, 2);
			pnMinimalWidth.Anchor = AnchorStyles.Left | AnchorStyles.Top;
			pnMinimalWidth.Location = new Point(0, 0);
			//
			// TabbedQueryEditor
			// 
			Controls.AddRange(new Control[] { tabControl, pnMinimalWidth });
			Name = "TabbedQueryEditor";
			Size = new Size(456, 185);
			AutoScroll = true;
			Enter += TabbedQueryEditor_Enter;
			Leave += TabbedQueryEditor_Leave;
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
		#endregion

		#region Resources
		private void InitializeComponent_QueryBuilderResources() {
			tpSelection.Text = QueryBuilderRes.TabbedQueryEditor_tpSelection_Text;
			tpJoins.Text = QueryBuilderRes.TabbedQueryEditor_tpJoins_Text;
			tpWhere.Text = QueryBuilderRes.TabbedQueryEditor_tpWhere_Text;
			tpGroupBy.Text = QueryBuilderRes.TabbedQueryEditor_tpGroupBy_Text;
			tpHaving.Text = QueryBuilderRes.TabbedQueryEditor_tpHaving_Text;
			tpOrderBy.Text = QueryBuilderRes.TabbedQueryEditor_tpOrderBy_Text;
			tpInsert.Text = QueryBuilderRes.TabbedQueryEditor_tpInsert_Text;
			tpUpdate.Text = QueryBuilderRes.TabbedQueryEditor_tpUpdate_Text;
			tpInsertResult.Text = QueryBuilderRes.TabbedQueryEditor_tpInsertResult_Text;
		}
		#endregion

		#region Events
		/// <summary>
		/// Gives the selected page's help context top priority while focus is inside this control.
		/// Leave restores Default.
		/// </summary>
		private void TabbedQueryEditor_Enter(object sender, EventArgs e) {
			//this is called when new class is initializing, so tabControl is not created
			if (helpContexts != null && tabControl.SelectedTabPage != null) {
				IHelpContext context = (IHelpContext)helpContexts[tabControl.SelectedTabPage];
				if (context != null)
					context.Priority = HelpContextPriority.Topmost;
			}
		}
		private void TabbedQueryEditor_Leave(object sender, EventArgs e) {
			//this is called when new class is initializing, so tabControl is not created
			if (helpContexts != null && tabControl.SelectedTabPage != null) {
				IHelpContext context = (IHelpContext)helpContexts[tabControl.SelectedTabPage];
				if (context != null)
					context.Priority = HelpContextPriority.Default;
			}
		}
		private void tabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e) {
			//initial value of that page is set in this thread, so I need to handle backward synchronization
			if (e.Page == null || queryBuilderControl != null && shownStatementType != queryBuilderControl.CurrentStatementType)
				return;//be sure to be activated only by user in user interface
			// Lazy synchronization: editors that OnStatementChanged flagged are synchronized when
			// first shown, and the flag is then cleared.
			if (e.Page.Tag != null && queryBuilderControl.CurrentStatement != null && editors[e.Page].NeedsUpdate) {
				editors[e.Page].Synchronize();
				editors[e.Page].NeedsUpdate = false;
			}
			//swap helps
			if (ContainsFocus && helpContexts != null) {
				// Moves Topmost help priority from the previous page to the new one, but only
				// while focus is inside this control.
				if (e.PrevPage != null) ((IHelpContext)helpContexts[e.PrevPage]).Priority = HelpContextPriority.Default;
				((IHelpContext)helpContexts[e.Page]).Priority = HelpContextPriority.Topmost;
			}
		}
		private void tabControl_SelectedPageChanging(object sender, TabPageChangingEventArgs e) {
			if (e.Page == null) return;
			if (e.PrevPage != null) {
				// The first selection has no previous page and is never cancelled. Later switches
				// are cancelled when the current editor cannot apply its changes.
				e.Cancel = !CommitChanges();
			}
		}
		/// <summary>
		/// Computes three flags from the current statement and passes one per page to p92.tPi.
		/// Worked example: for a Select with one FROM table and no columns, select is true and
		/// column is false, so GroupBy, OrderBy, Having and Where get true, while Selection and
		/// Joins get !updateb, which is true.
		/// </summary>
		private void OnStatementChanged(object sender, StatementChangedEventArgs e) {
			if (queryBuilderControl.CurrentStatement == null) return;
			bool select = false, column = false, updateb = false;
			if (queryBuilderControl.CurrentStatementType == DesignStatementType.Select || queryBuilderControl.CurrentStatementType == DesignStatementType.InsertSelect) {
				SelectStatement selectStmt = queryBuilderControl.CurrentSelectStatement;
				select = selectStmt.FromList.Count > 0;
				column = selectStmt.SelectList.Count > 0;
				var insertStmt = queryBuilderControl.CurrentStatement as InsertStatement;
				// updateb is true only for an InsertSelect whose target table is not set. In that
				// case tpInsertResult and tpJoins get false.
				updateb = queryBuilderControl.CurrentStatementType == DesignStatementType.InsertSelect && insertStmt != null && insertStmt.TargetTable == null;
			} else {
				// Insert statements leave column false. Delete and Update set it only when a Table
				// clause is present.
				column = queryBuilderControl.CurrentStatement.StatementType == DesignStatementType.Delete || queryBuilderControl.CurrentStatement.StatementType == DesignStatementType.Update;
				column &= queryBuilderControl.CurrentStatement[SelectClauseType.Table] != null;
			}
			// The type is recorded in finally, so a failed page swap is not retried on the next
			// change.
			if (shownStatementType != queryBuilderControl.CurrentStatementType) {
				try {
					UpdateTabPages();
				}
				finally {
					shownStatementType = queryBuilderControl.CurrentStatementType;
				}
			}
			SelectedEditor.Synchronize();
			// Every editor except the selected one is cleared and flagged for lazy
			// resynchronization in tabControl_SelectedPageChanged.
			foreach (XtraTabPage page in tabControl.TabPages) {
				if (editors[page] != SelectedEditor) {
					editors[page].NeedsUpdate = true;
					editors[page].Clear();
				}
				if (page == tpGroupBy || page == tpOrderBy || page == tpHaving) {
					p92.tPi(page, select);
				} else if (page == tpWhere) {
					p92.tPi(page, select | column);
				} else if (page == tpInsert) {
					p92.tPi(page, !queryBuilderControl.CurrentStatement.IsEmpty);
				} else {
					p92.tPi(page, !updateb);
				}
			}
		}
		/// <summary>
		/// Raises the sender page's operand-edit help context to Highest. The page is found as the
		/// editor's Parent, which CreatePages set.
		/// </summary>
		void OnOperandEditActivated(object sender, EventArgs e) {
			if (helpContexts != null) {
				var context = helpContexts[((StatementEditor)sender).Parent] as IHelpContext;
				if (context != null) {
					var editorContext = context.SubContexts;
					if (editorContext != null && editorContext.Count > 0)
						editorContext[0].Priority = HelpContextPriority.Highest;
				}
			}
		}
		void OnOperandEditClosed(object sender, EventArgs e) {
			if (helpContexts != null) {
				var context = helpContexts[((StatementEditor)sender).Parent] as IHelpContext;
				if (context != null) {
					var editorContext = context.SubContexts;
					if (editorContext != null && editorContext.Count > 0)
						editorContext[0].Priority = HelpContextPriority.Higher;
				}
			}
		}

		#endregion
	}
}
