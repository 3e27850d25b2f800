/*
 * Popup panel for an operand editor that offers three pick sources: table columns filtered by a
 * table combo, functions filtered by a category combo, and a row of operators. Callers feed it
 * through UpdateColumns, UpdateFunctions and UpdateAggregates, and the combos'
 * SelectedIndexChanged handlers rebuild the matching list. A double-click on a list row or a click
 * on an operator turns that item into text, which goes to OwnerEdit through
 * OperandEdit.InsertTextIntoEdit. Column lists live in m_columns, and aggregate texts live in
 * m_aggregates; aggregates are shown only in the all-tables view. Escape closes the popup, and Tab
 * from the last tab stop returns focus to the owner editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor;
using Devart.SytaTor.Repository.Obsolete;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using PowerCollections = Wintellect.PowerCollections;

namespace Devart.SytaTor.QueryBuilder
{
    using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
    public class OperandEditorContainerControl : PopupContainerControl
    {
        /// <summary>
        /// Win32 key-press message id; ProcessCmdKey acts only on this message and passes every
        /// other message to the base class.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;

        private string m_defaultDatabase;
        private Functions m_functions;
        private LanguageServiceBase m_languageService;
        /// <summary>
        /// Texts generated for aggregate select items, kept apart from m_columns so
        /// UpdateAggregates can remove the old ones by value and UpdateColumnsList can append them
        /// again after each rebuild.
        /// </summary>
        private List<string> m_aggregates = new List<string>();
        /// <summary>
        /// Column lists keyed by table display text, plus a String.Empty key for the merged
        /// all-tables list shown at combo index 0. Display texts must be unique, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        private Dictionary<string, List<ColumnSourceInfo>> m_columns = new Dictionary<string, List<ColumnSourceInfo>>();

        public OperandEditorContainerControl(Functions functions, Operators operators, 
            LanguageServiceBase languageService, string defaultDatabase, bool isColumnsAvailable)
        {
            // The controls must exist before localization and tooltip setup, which both touch
            // them.
            InitializeComponent();
            LocalizeComponents();
            InitializeToolTips();
            // Freezes the designer size (316x212) as the minimum, so the popup cannot shrink below
            // its layout.
            this.MinimumSize = this.Size;

            m_defaultDatabase = defaultDatabase;
            m_functions = functions;
            m_languageService = languageService;

            ccOperators.SetDataSource(operators.ExpressionOperators);

            // Only the column side is hidden when columns are unavailable; the function list and
            // operators stay visible.
            pbTable.Visible = lbTable.Visible = cbTableFilter.Visible = lbxColumns.Visible = isColumnsAvailable;
        }

        /// <summary>
        /// Index 0 of the combo is the all-tables entry, and tables follow in dictionary order, so
        /// table i sits at combo index i+1 (hence lastSelected starts at 1). The table whose
        /// Identifier equals activeTable becomes the selection; otherwise index 0 is selected. For
        /// example, with tables A, B, C and activeTable matching B, defaultSelected becomes 2.
        /// </summary>
        public void UpdateColumns(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> columns, string activeTable)
        {
            // clear all
            m_columns.Clear();
            cbTableFilter.Properties.Items.Clear();

            int lastSelected = 1;
            int defaultSelected = 0;
            bool isActiveTable = !string.IsNullOrEmpty(activeTable);
            cbTableFilter.Properties.Items.Add(QueryBuilderSR.AllTables);

            // if no tables available then clear combobox and listbox and return
            if (columns == null || columns.Count == 0)
            {
                // When the index already matches, assigning it would not change the selection, so
                // the list is refreshed directly. Otherwise the assignment raises
                // SelectedIndexChanged, which reaches UpdateColumnsList through
                // OnTableFilterChanged.
                if (cbTableFilter.SelectedIndex == defaultSelected)
                    UpdateColumnsList();
                else
                    cbTableFilter.SelectedIndex = defaultSelected;
                return;
            }

            // fill combobox with items from dictionary
            var allColumns = new List<ColumnSourceInfo>();
            foreach (var item in columns)
            {
                var tableDisplayText = item.Key.DisplayText;
                cbTableFilter.Properties.Items.Add(tableDisplayText);
                m_columns.Add(tableDisplayText, item.Value);
                allColumns.AddRange(item.Value);
                if (isActiveTable && item.Key.Identifier == activeTable)
                    defaultSelected = lastSelected;
                lastSelected++;
            }

            // Only the merged list is sorted; per-table lists keep the caller's order. A stable
            // sort keeps same-named columns from different tables in table order.
            PowerCollections.Algorithms.StableSortInPlace(allColumns,
                delegate(ColumnSourceInfo lhs, ColumnSourceInfo rhs)
                {
                    return String.Compare(lhs.ColumnName, rhs.ColumnName);
                });
            m_columns.Add(String.Empty, allColumns);

            if (cbTableFilter.SelectedIndex != defaultSelected)
                cbTableFilter.SelectedIndex = defaultSelected;
            else
                UpdateColumnsList();
        }

        /// <summary>
        /// The list is refilled with the categories valid for the clause type behind an
        /// all-functions entry. Selecting index 0 lets OnCategoryChanged load the functions with an
        /// empty category.
        /// </summary>
        public void UpdateFunctions(SelectClauseType clauseType)
        {
            cbFunctionFilter.Properties.Items.Clear();
            cbFunctionFilter.Properties.Items.Add(QueryBuilderSR.AllFunctions);
            foreach (var category in m_functions.GetCategories(clauseType))
                cbFunctionFilter.Properties.Items.Add(category);
            cbFunctionFilter.SelectedIndex = 0;
        }
        
        /// <summary>
        /// First undoes the previous call's additions, then collects each select item whose
        /// expression type is Unknown and that contains an aggregate function. Every generated text
        /// is remembered, but it is shown right away only when the all-tables entry is selected.
        /// </summary>
        public void UpdateAggregates(SelectItemCollection selectItems, SqlGenerator generator)
        {
            // clear the previous calculated list of aggregates
            while (m_aggregates.Count > 0)
            {
                lbxColumns.Items.Remove(m_aggregates[0]);
                m_aggregates.RemoveAt(0);
            }

            foreach (var selectItem in selectItems)
            {
                if (selectItem.ExpressionType == ExpressionType.Unknown &&
                    selectItem.Statement.ExtractAggregateFunction(selectItem.Expression) != null)
                {
                    var result = generator.Generate(selectItem.Expression, false);

                    // add an aggregate function to list view in case of all table columns
                    if ((string)cbTableFilter.SelectedItem == QueryBuilderSR.AllTables)
                        lbxColumns.Items.Add(result);
                    m_aggregates.Add(result);
                }
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN)
            {
                // WParam carries the virtual-key code of the pressed key.
                if(msg.WParam.ToInt32() == (int)Keys.Escape)
                {
                    OwnerEdit.ClosePopup();
                    return true;
                }

                if (msg.WParam.ToInt32() == (int)Keys.Tab)
                {
                    // Tab is consumed only when ProcessTab moved focus out; otherwise normal tab
                    // navigation inside the popup continues.
                    if (ProcessTab())
                        return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void InitializeToolTips()
        {
            // One controller serves both lists and the operator grid, with a 600 ms initial and
            // reshow delay; OnToolTipInformation builds the content.
            var toolTipContoller = new ToolTipController();
            toolTipContoller.ShowShadow = true;
            toolTipContoller.AllowHtmlText = true;
            toolTipContoller.InitialDelay = toolTipContoller.ReshowDelay = 600;
            toolTipContoller.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(OnToolTipInformation);
            lbxColumns.ToolTipController = toolTipContoller;
            lbxFunctions.ToolTipController = toolTipContoller;
            ccOperators.ToolTipController = toolTipContoller;
        }

        /// <summary>
        /// Rebuilds the column list from m_columns for the current combo entry, and leaves the list
        /// empty when the key is absent. The source name is added as a second cell only in the
        /// all-tables view, where columns from several tables are mixed.
        /// </summary>
        private void OnFilterChanged()
        {
            // get the table source name from combobox and list items for it from dictionary
            var itemKey = cbTableFilter.SelectedIndex == 0 ? String.Empty : cbTableFilter.SelectedItem.ToString();
            
            lbxColumns.BeginUpdate();
            try
            {
                lbxColumns.Items.Clear();
                List<ColumnSourceInfo> columnDescriptions;
                if (m_columns.TryGetValue(itemKey, out columnDescriptions))
                {
                    foreach (var column in columnDescriptions)
                    {
                        var subItems = GetSubItemsDescription(column, itemKey == String.Empty);
                        lbxColumns.Items.Add(new ListViewItem(subItems.ToArray(), " "));
                    }
                }
            }
            finally
            {
                lbxColumns.EndUpdate();
            }
        }

        /// <summary>
        /// Returns the row cells for one column. The alias wins over the column name when it is
        /// non-empty; for example, column ID with alias Key in the all-tables view gives ["Key",
        /// "(source)"].
        /// </summary>
        private List<string> GetSubItemsDescription(ColumnSourceInfo column, bool hasSource)
        {
            var subItems = new List<string>();

            var columnName = column.ColumnName;
            if (!String.IsNullOrEmpty(column.ColumnAlias))
                columnName = column.ColumnAlias;
            subItems.Add(columnName);
            if (hasSource)
                subItems.Add(String.Format("({0})",
                    column.GetSufficientSourceName(m_defaultDatabase, false)));

            return subItems;
        }

        /// <summary>
        /// Fills the function list for a category, where an empty string means all. Consecutive
        /// entries with the same name and the same formatted parameter list collapse into one row;
        /// for example, two SUBSTR(str, pos) entries give one row, while SUBSTR(str, pos, len) is
        /// kept. Only the previous row is compared, so duplicates are dropped only when
        /// GetFunctions returns them next to each other.
        /// </summary>
        private void OnCategoryChangedHandle(string category)
        {
            lbxFunctions.BeginUpdate();
            try
            {
                lbxFunctions.Items.Clear();
                var list = m_functions.GetFunctions(category);

                string methodName = null;
                string methodArguments = null;
                foreach (var dec in list)
                {
                    var item = (Declaration)dec;

                    if (methodName != item.Name)
                    {
                        // if method had changed then reset list to set first
                        methodName = item.Name;
                        methodArguments = null;
                    }

                    var subItems = new List<string> { methodName };

                    var func = item as FunctionDeclaration;
                    if (func != null && !func.NoArguments)
                    {
                        var args = FormatMethodParameters(func, false);
                        // if methods have the same name and parameters they must not be added to list
                        if (methodArguments == args)
                            continue;

                        // if it has parameters add them to the second column
                        methodArguments = args;
                        subItems.Add(methodArguments);
                    }
                    else
                        methodArguments = null;

                    var item2 = new ListViewItem(subItems.ToArray(), " ");
                    // The declaration is kept on the row so OnItemDoubleClick can build the
                    // inserted text from it.
                    item2.Tag = item;
                    lbxFunctions.Items.Add(item2);
                }
            }
            finally
            {
                lbxFunctions.EndUpdate();
            }
        }

        /// <summary>
        /// Finds the largest TabIndex among direct children that are tab stops, and which direct
        /// child has focus. When the focused child holds that largest index, focus moves to
        /// OwnerEdit and true consumes the key; otherwise false leaves Tab to default handling.
        /// </summary>
        private bool ProcessTab()
        {
            // select enclosing editor control using the Tab key
            Control lastControl = null;
            int lastTabIndex = 0;
            foreach (Control tmpControl in this.Controls)
            {
                if (tmpControl.TabStop)
                    lastTabIndex = tmpControl.TabIndex < lastTabIndex ? lastTabIndex : tmpControl.TabIndex;
                if (tmpControl.Focused)
                    lastControl = tmpControl;
            }

            if (lastControl != null && lastControl.TabIndex == lastTabIndex)
            {
                SelectNextControl(this, true, false, true, true);
                OwnerEdit.Focus();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Aggregates are appended after the column rows, so their indexes are at least the column
        /// count; OnItemDoubleClick relies on this to tell them apart.
        /// </summary>
        private void UpdateColumnsList()
        {
            OnFilterChanged();
            // add aggregates in case of all table columns
            if ((string)cbTableFilter.SelectedItem == QueryBuilderSR.AllTables)
            {
                foreach (var agg in m_aggregates)
                    lbxColumns.Items.Add(agg);
            }
        }

        /// <summary>
        /// For a list, shows the item under the mouse with a column or function hint and icon. For
        /// the operator grid, shows the value of the cell under the mouse. Any other control gets
        /// an empty info object.
        /// </summary>
        private void OnToolTipInformation(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            ToolTipControlInfo info = new ToolTipControlInfo();
            var list = e.SelectedControl as ListBoxControl;
            if (list != null)
            {
                int index = list.IndexFromPoint(e.ControlMousePosition);
                // Returning before e.Info is set means no tooltip when the mouse is not over a
                // row.
                if (index < 0) 
                    return;

                bool isColumn = lbxColumns == list;
                var item = list.GetItem(index);
                info.Object = item;
                info.Title = string.Format("{0:html}", item);
                info.Text = isColumn ? QueryBuilderSR.ToolTipDoubleClickColumn : QueryBuilderSR.ToolTipDoubleClickFunction;
                info.ToolTipImage = isColumn ? QueryBuilderImages.ColumnIcon : QueryBuilderImages.FunctionIcon;
            } 
            else if (e.SelectedControl == ccOperators)
            {
                var view = ccOperators.DefaultView as GridView;
                var hitInfo = view.CalcHitInfo(e.ControlMousePosition);
                if (hitInfo.InRowCell)
                {
                    info.Text = QueryBuilderSR.ToolTipDoubleClickOperator;
                    // The cell value is read from the bound data row by the column's absolute
                    // index.
                    info.Object = view.GetDataRow(hitInfo.RowHandle)[hitInfo.Column.AbsoluteIndex];
                }
            }
            e.Info = info;
        }

        private void OnTableFilterChanged(object sender, EventArgs e)
        {
            UpdateColumnsList();
        }

        private void OnCategoryChanged(object sender, EventArgs e)
        {
            OnCategoryChangedHandle(cbFunctionFilter.SelectedIndex == 0 ? 
                string.Empty : cbFunctionFilter.SelectedItem.ToString());
        }

        /// <summary>
        /// Shared handler for both lists' DoubleClick and the operators' OperatorClicked events;
        /// the sender is identified by its Name. Any other sender throws.
        /// </summary>
        private void OnItemDoubleClick(object sender, EventArgs e)
        {
            var list = (Control)sender;
            var itemIdentifier = String.Empty;
            var itemHasArguments = false;

            if (list.Name == lbxFunctions.Name)
            {
                var method = (Devart.SytaTor.Repository.Obsolete.FunctionDeclaration)((ListViewItem)((IndexedEventArgs)e).Item).Tag;
                itemIdentifier = GetFormatedMethodParameters(method);
                // This flag is passed to InsertTextIntoEdit together with the text.
                itemHasArguments = method.Parameters != null && method.Parameters.Count > 0;
            } 
            else if (list.Name == lbxColumns.Name)
            {
                var item = (IndexedEventArgs)e;
                // SelectedIndex 0 or less maps to the merged list; otherwise the combo text equals
                // the selected display text, because its text editor is disabled.
                var columns = m_columns[cbTableFilter.SelectedIndex <= 0 ?
                    String.Empty : cbTableFilter.Text];
                // Indexes past the column list are aggregate rows added by UpdateColumnsList. For
                // example, with 5 columns and 2 aggregates, index 5 inserts the first aggregate
                // text as shown.
                if (item.Index < columns.Count)
                    itemIdentifier = columns[item.Index].GetSufficientName(m_defaultDatabase, true);
                else
                    itemIdentifier = (string)item.Item;
            }
            else if(list.Name == ccOperators.Name)
            {
                itemIdentifier = ((OperatorClickedEventArgs)e).DataRow.ToString();
            }
            else
                throw new System.NotImplementedException();


            ((OperandEdit)OwnerEdit).InsertTextIntoEdit(itemIdentifier, itemHasArguments);
            OwnerEdit.Focus();
        }

        /// <summary>
        /// Text inserted for a function: the bare name when it takes no arguments, otherwise the
        /// name, a space and the $-wrapped parameter list, as in SUBSTR ($str$, $pos$).
        /// </summary>
        private static string GetFormatedMethodParameters(Devart.SytaTor.Repository.Obsolete.FunctionDeclaration method)
        {
            if (method.NoArguments)
                return method.Name;
            return string.Format("{0} {1}", method.Name, FormatMethodParameters(method, true));
        }

        /// <summary>
        /// Joins parameter names with ", " inside parentheses; a null parameter list gives "()".
        /// The list display passes false to get the plain (str, pos) form, and insertion passes
        /// true to wrap each name in $ signs.
        /// </summary>
        private static string FormatMethodParameters(Devart.SytaTor.Repository.Obsolete.FunctionDeclaration method, bool isIndentArguments)
        {
            StringBuilder parameters = new StringBuilder();
            if (method.Parameters != null)
            {
                for (int i = 0; i < method.Parameters.Count; i++)
                {
                    string param = method.Parameters[i].Name;
                    if (isIndentArguments)
                        parameters.AppendFormat("${0}$", param);
                    else
                        parameters.Append(param);
                    if (i != method.Parameters.Count - 1)
                        parameters.Append(", ");
                }
            }
            return string.Format("({0})", parameters.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
 
            base.Dispose(disposing);
        }

		/// <summary>
		/// Four-column, four-row table layout. Row 0 holds the icons and labels, row 1 the combos,
		/// row 2 the lists (taking all remaining height), and row 3 the 26-pixel operator strip
		/// spanning all columns. The column and function sides each span two columns at 50 percent
		/// width.
		/// </summary>
		private void InitializeComponent()
		{
            this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pbTable = new System.Windows.Forms.PictureBox();
            this.lbTable = new DevExpress.XtraEditors.LabelControl();
            this.cbTableFilter = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbxColumns = new Devart.SytaTor.QueryBuilder.HintedListBoxControl();
            this.pbFunction = new System.Windows.Forms.PictureBox();
            this.lbFunction = new DevExpress.XtraEditors.LabelControl();
            this.cbFunctionFilter = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbxFunctions = new Devart.SytaTor.QueryBuilder.HintedListBoxControl();
            this.ccOperators = new Devart.SytaTor.QueryBuilder.OperatorsContainer();
            ((System.ComponentModel.ISupportInitialize)(this.ccOperators)).BeginInit();
            this.tlpLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbTable
            // 
            this.pbTable.Image = QueryBuilderImages.TableIcon;
            this.pbTable.Location = new System.Drawing.Point(0, 2);
            this.pbTable.Margin = new System.Windows.Forms.Padding(0, 0, 4, 4);
            this.pbTable.Name = "pbTable";
            this.pbTable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbTable.TabIndex = 3;
            this.pbTable.TabStop = false;
            // 
            // lbTable
            // 
            this.lbTable.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbTable.Margin = new System.Windows.Forms.Padding(0, 0, 4, 4);
            this.lbTable.Name = "lbTable";
            this.lbTable.Size = new System.Drawing.Size(34, 13);
            this.lbTable.TabIndex = 0;
            this.lbTable.Text = "&Table";
            // 
            // cbTableFilter
            // 
            this.tlpLayout.SetColumnSpan(this.cbTableFilter, 2);
            this.cbTableFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbTableFilter.Margin = new System.Windows.Forms.Padding(0, 0, 4, 4);
            this.cbTableFilter.Name = "cbTableFilter";
            this.cbTableFilter.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbTableFilter.Size = new System.Drawing.Size(151, 21);
            this.cbTableFilter.TabIndex = 1;
            this.cbTableFilter.SelectedIndexChanged += new System.EventHandler(this.OnTableFilterChanged);
            // 
            // lbxColumns
            // 
            this.tlpLayout.SetColumnSpan(this.lbxColumns, 2);
            this.lbxColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxColumns.Margin = new System.Windows.Forms.Padding(0, 0, 4, 4);
            this.lbxColumns.Name = "lbxColumns";
            this.lbxColumns.Size = new System.Drawing.Size(152, 134);
            this.lbxColumns.TabIndex = 2;
            this.lbxColumns.AddingColumn(false);
            this.lbxColumns.DoubleClick += new System.EventHandler<Devart.SytaTor.QueryBuilder.IndexedEventArgs>(this.OnItemDoubleClick);
            // 
            // pbFunction
            // 
            this.pbFunction.Image = QueryBuilderImages.FunctionIcon;
            this.pbFunction.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.pbFunction.Name = "pbFunction";
            this.pbFunction.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbFunction.TabIndex = 3;
            this.pbFunction.TabStop = false;
            // 
            // lbFunction
            // 
            this.lbFunction.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbFunction.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.lbFunction.Name = "lbFunction";
            this.lbFunction.Size = new System.Drawing.Size(48, 13);
            this.lbFunction.TabIndex = 0;
            this.lbFunction.Text = "&Function";
            // 
            // cbFunctionFilter
            // 
            this.tlpLayout.SetColumnSpan(this.cbFunctionFilter, 2);
            this.cbFunctionFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFunctionFilter.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.cbFunctionFilter.Name = "cbFunctionFilter";
            this.cbFunctionFilter.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbFunctionFilter.Size = new System.Drawing.Size(152, 21);
            this.cbFunctionFilter.TabIndex = 1;
            this.cbFunctionFilter.SelectedIndexChanged += new System.EventHandler(this.OnCategoryChanged);
            // 
            // lbxFunctions
            // 
            this.tlpLayout.SetColumnSpan(this.lbxFunctions, 2);
            this.lbxFunctions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxFunctions.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.lbxFunctions.Name = "lbxFunctions";
            this.lbxFunctions.Size = new System.Drawing.Size(152, 134);
            this.lbxFunctions.TabIndex = 2;
            this.lbxFunctions.AddingColumn(false);
            this.lbxFunctions.DoubleClick += new System.EventHandler<Devart.SytaTor.QueryBuilder.IndexedEventArgs>(this.OnItemDoubleClick);
            // 
            // ccOperators
            // 
            this.tlpLayout.SetColumnSpan(this.ccOperators, 4);
            this.ccOperators.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ccOperators.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.ccOperators.Name = "ccOperators";
            this.ccOperators.Size = new System.Drawing.Size(311, 26);
            this.ccOperators.TabIndex = 1;
            this.ccOperators.OperatorClicked += new System.EventHandler<Devart.SytaTor.QueryBuilder.OperatorClickedEventArgs>(this.OnItemDoubleClick);
            // 
            // tlpLayout
            // 
            this.tlpLayout.AutoSize = true;
            this.tlpLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpLayout.ColumnCount = 4;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpLayout.Controls.Add(this.pbTable, 0, 0);
            this.tlpLayout.Controls.Add(this.lbTable, 1, 0);
            this.tlpLayout.Controls.Add(this.pbFunction, 2, 0);
            this.tlpLayout.Controls.Add(this.lbFunction, 3, 0);
            this.tlpLayout.Controls.Add(this.cbTableFilter, 0, 1);
            this.tlpLayout.Controls.Add(this.cbFunctionFilter, 2, 1);
            this.tlpLayout.Controls.Add(this.lbxColumns, 0, 2);
            this.tlpLayout.Controls.Add(this.lbxFunctions, 2, 2);
            this.tlpLayout.Controls.Add(this.ccOperators, 0, 3);
            this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLayout.Location = new System.Drawing.Point(0, 0);
            this.tlpLayout.Margin = new System.Windows.Forms.Padding(0);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 4;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpLayout.Size = new System.Drawing.Size(316, 212);
            this.tlpLayout.TabIndex = 0;
            // 
            // OperandEditorContainerControl
            // 
            this.Controls.Add(this.tlpLayout);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimumSize = new System.Drawing.Size(316, 212);
            this.Size = new System.Drawing.Size(316, 212);
            ((System.ComponentModel.ISupportInitialize)(this.ccOperators)).EndInit();
            this.tlpLayout.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tlpLayout;
        private PictureBox pbTable;
        private LabelControl lbTable;
        private ComboBoxEdit cbTableFilter;
        private HintedListBoxControl lbxColumns;
        private PictureBox pbFunction;
        private LabelControl lbFunction;
        private ComboBoxEdit cbFunctionFilter;
        private HintedListBoxControl lbxFunctions;
        private OperatorsContainer ccOperators;

        /// <summary>
        /// Replaces the designer label texts with resource strings, so it must run after
        /// InitializeComponent, as the constructor does.
        /// </summary>
        private void LocalizeComponents()
        {
            lbTable.Text = QueryBuilderRes.OperandEditorContainerControl_lbTable_Text;
            lbFunction.Text = QueryBuilderRes.OperandEditorContainerControl_lbFunction_Text;
        }
    }
}
