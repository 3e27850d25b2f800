/*
 * Builds a dropdown panel for picking an operand, laid out in a two-column grid. It holds a table
 * filter with a column list, a function category filter with a function list, and an operator
 * strip. Callers supply data through UpdateColumns, UpdateFunctions and UpdateAliases, and the
 * filter combo boxes' SelectedIndexChanged handlers refill the lists. The columnsByTable
 * dictionary and the aggregateAliases list are shared between filling the column list and
 * resolving a chosen column entry back to its source. Choosing a column, function or operator goes
 * through OnItemChosen, which formats the text, hands it to the owning editor and returns focus to
 * it.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.Repository.Obsolete;
using Devart.Shell;
using Devart.Shell.Drawing;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Drawing;
using Devart.Windows.Forms.XtraEditors;
using Devart.Windows.Forms.XtraEditors.Utils;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using VelneNo.Syntax.CodeCompletion;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Wintellect.PowerCollections;

namespace QueryBuilderSupport
{
    /// <summary>
    /// A container control of an operand editor dropdown window.
    /// </summary>
    internal class OperandEditorContainerControl : PopupContainerControl
    {
        /// <summary>
        /// Table name passed to GetSufficientSourceName and GetSufficientName so that column text
        /// is made relative to the owner table.
        /// </summary>
        private readonly string ownerTableName;
        private readonly Functions functionProvider;

        /// <summary>
        /// Texts of the aggregate select items, kept apart from the columns so they can be removed
        /// and appended again whenever the column list is refilled.
        /// </summary>
        private readonly List<string> aggregateAliases = new List<string>();
        /// <summary>
        /// Columns keyed by table display text, plus the empty-string key that holds every column
        /// sorted by name for the all-tables entry.
        /// </summary>
        private readonly Dictionary<string, List<ColumnSourceInfo>> columnsByTable = new Dictionary<string, List<ColumnSourceInfo>>();
        private readonly DComboBoxEdit cbFunctionFilter;
        private readonly DComboBoxEdit cbTableFilter;
        private readonly g8o ccOperators;
        private readonly L4a lbxColumns;
        private readonly L4a lbxFunctions;

        /// <summary>
        /// Creates a new instance of the <see cref="OperandEditorContainerControl"/> class.
        /// </summary>
        internal OperandEditorContainerControl(Functions functions, Operators supportedOperators, string tableName, bool canUseColumns)
        {
            ownerTableName = tableName;
            functionProvider = functions;

            // Read before any child control is added, so the control's initial size becomes its
            // minimum size.
            MinimumSize = Size;

            Name = "OperandEditorContainerControl";

            var lbTable = new DLabelControl
            {
                Image = (ImageResource)new ImageDescriptor(1009),
                Name = "lbTable",
                Text = QueryBuilderSR.OperandEditorContainerControl_lbTable_Text,
                Visible = canUseColumns
            };

            cbTableFilter = new DComboBoxEdit
            {
                Name = "cbTableFilter",
                Visible = canUseColumns,
            };
            // Text editing is disabled so the filter can only be one of the listed entries, which
            // the handlers look up by index and text.
            cbTableFilter.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbTableFilter.SelectedIndexChanged += OnTableFilterSelectedIndexChanged;

            lbxColumns = new L4a
            {
                Name = "lbxColumns",
                Visible = canUseColumns
            };
            // OnItemChosen is handed to all three pickers, and it tells them apart by control
            // name.
            lbxColumns.k4U(OnItemChosen);

            var lbFunction = new DLabelControl
            {
                Image = (ImageResource)new ImageDescriptor(1025),
                Name = "lbFunction",
                Text = QueryBuilderSR.OperandEditorContainerControl_lbFunction_Text
            };

            cbFunctionFilter = new DComboBoxEdit
            {
                Name = "cbFunctionFilter"
            };
            cbFunctionFilter.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbFunctionFilter.SelectedIndexChanged += OnFunctionFilterSelectedIndexChanged;

            lbxFunctions = new L4a();
            lbxFunctions.Name = "lbxFunctions";
            lbxFunctions.k4U(OnItemChosen);

            ccOperators = new g8o
            {
                Name = "ccOperators"
            };
            ccOperators.G8C(OnItemChosen);

            var tlpLayout = new DTableLayoutPanel
            {
                Name = "tlpLayout",
                Padding = Paddings.DefaultPadding,
            };
            // Two equal columns: tables and columns on the left and functions on the right, or
            // functions across both columns when columns are not used.
            tlpLayout.InitColumnStyles(2,
                (0, new ColumnStyle(SizeType.Percent, 50)),
                (1, new ColumnStyle(SizeType.Percent, 50)));
            // Four rows: labels, filter combos, the lists filling the remaining height, and a
            // fixed 40-pixel row for the operators.
            tlpLayout.InitRowStyles(4,
                (2, new RowStyle(SizeType.Percent, 100)),
                (3, new RowStyle(SizeType.Absolute, 40))
            );

            tlpLayout.SuspendLayout();

            tlpLayout.Controls.Add(lbTable, 0, 0);
            // Without columns the function controls go to column 0, where the hidden table
            // controls also sit; the spans set below then give the function controls the full
            // width.
            tlpLayout.Controls.Add(lbFunction, canUseColumns ? 1 : 0, 0);

            tlpLayout.Controls.Add(cbTableFilter, 0, 1);
            tlpLayout.Controls.Add(cbFunctionFilter, canUseColumns ? 1 : 0, 1);

            tlpLayout.Controls.Add(lbxColumns, 0, 2);
            tlpLayout.Controls.Add(lbxFunctions, canUseColumns ? 1 : 0, 2);

            tlpLayout.Controls.Add(ccOperators, 0, 3);
            tlpLayout.SetColumnSpan(ccOperators, 2);

            if (!canUseColumns)
            {
                tlpLayout.SetColumnSpan(lbFunction, 2);
                tlpLayout.SetColumnSpan(cbFunctionFilter, 2);
                tlpLayout.SetColumnSpan(lbxFunctions, 2);
            }

            tlpLayout.ResumeLayout();
            Controls.Add(tlpLayout);

            // The operator strip receives the expression operators of the supported operators
            // here.
            ccOperators.v81(supportedOperators.ExpressionOperators);

            InitializeToolTips();
        }

        #region Updating the Tables and Columns lists
        /// <summary>
        /// Rebuilds the table filter and the per-table column lists, then selects the table whose
        /// Identifier equals tableFilter, or the all-tables entry when tableFilter is empty or
        /// matches no table. Example: tables A and B with a filter equal to B's identifier give the
        /// items [all tables, A, B] and select index 2. Two tables with the same display text make
        /// Dictionary.Add throw.
        /// </summary>
        public void UpdateColumns(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> columns, string tableFilter)
        {
            // Index 0 of the combo is the all-tables entry, so table entries start at 1.
            var index = 1;
            var selectIndex = 0;
            var useFilter = !string.IsNullOrEmpty(tableFilter);

            columnsByTable.Clear();
            cbTableFilter.Properties.Items.Clear();
            cbTableFilter.Properties.Items.Add(QueryBuilderSR.AllTables);

            // With no columns only the all-tables entry remains and columnsByTable stays empty, so
            // FillColumnsList finds nothing and only aggregate aliases can be listed.
            if ((columns == null) || (columns.Count == 0))
            {
                if (cbTableFilter.SelectedIndex == selectIndex)
                {
                    RefreshColumnsList();
                }
                else
                {
                    cbTableFilter.SelectedIndex = selectIndex;
                }

                return;
            }

            var list = new List<ColumnSourceInfo>();
            foreach (var kvPair in columns)
            {
                var key = kvPair.Key.DisplayText;
                cbTableFilter.Properties.Items.Add(key);
                columnsByTable.Add(key, kvPair.Value);
                list.AddRange(kvPair.Value);

                if (useFilter && (kvPair.Key.Identifier == tableFilter))
                {
                    selectIndex = index;
                }

                index++;
            }

            // A stable sort by column name keeps columns of equal name in table order;
            // string.Compare here is culture-sensitive.
            Algorithms.StableSortInPlace(list, (lhs, rhs) => string.Compare(lhs.ColumnName, rhs.ColumnName));
            columnsByTable.Add(string.Empty, list);

            // Setting a different SelectedIndex fires OnTableFilterSelectedIndexChanged, which
            // refreshes the list. When the index is already correct no event fires, so the refresh
            // is called directly.
            if (cbTableFilter.SelectedIndex != selectIndex)
            {
                cbTableFilter.SelectedIndex = selectIndex;
            }
            else
            {
                // As in the empty-input path, this refills and adds back the aggregate aliases.
                RefreshColumnsList();
            }
        }
        #endregion

        #region Updating the Functions list
        /// <summary>
        /// Refills the category combo with the all-functions entry followed by the categories for
        /// the given clause type, then selects the first entry; the change handler maps index 0 to
        /// the empty category.
        /// </summary>
        public void UpdateFunctions(SelectClauseType selectClauseType)
        {
            cbFunctionFilter.Properties.Items.Clear();
            cbFunctionFilter.Properties.Items.Add(QueryBuilderSR.AllFunctions);

            foreach (var text in functionProvider.GetCategories(selectClauseType))
            {
                cbFunctionFilter.Properties.Items.Add(text);
            }
            cbFunctionFilter.SelectedIndex = 0;
        }
        #endregion
        #region Updating the Aliases list
        /// <summary>
        /// Replaces the aggregate aliases. Each select item of Column type whose expression holds
        /// an aggregate function is generated to SQL text and recorded, but it is shown at once
        /// only when the all-tables filter is selected.
        /// </summary>
        public void UpdateAliases(SelectItemCollection selectItems, SqlGenerator generator)
        {
            //Remove previous one
            while (aggregateAliases.Count > 0)
            {
                // Removing by value takes the old alias texts out of the list box whether or not
                // they are currently shown.
                lbxColumns.Items.Remove(aggregateAliases[0]);
                aggregateAliases.RemoveAt(0);
            }

            foreach (var selectList in selectItems)
            {
                if ((selectList.ExpressionType == Devart.SytaTor.ExpressionType.Column) &&
                    (selectList.Statement.ExtractAggregateFunction(selectList.Expression) != null))
                {
                    var text = generator.Generate(selectList.Expression, false);
                    // Under any other filter the alias stays hidden until RefreshColumnsList
                    // appends it on a return to all tables.
                    if ((string)cbTableFilter.SelectedItem == QueryBuilderSR.AllTables)
                        lbxColumns.Items.Add(text);
                    aggregateAliases.Add(text);
                }
            }
        }
        #endregion

        /// <summary>
        /// One controller, with 600 ms show and reshow delays and HTML text allowed, serves both
        /// list boxes and builds its tips in OnGetActiveObjectInfo.
        /// </summary>
        private void InitializeToolTips()
        {
            var toolTipController = new ToolTipController
            {
                AllowHtmlText = true,
                InitialDelay = 600,
                ShowShadow = true,
                ReshowDelay = 600
            };
            toolTipController.GetActiveObjectInfo += OnGetActiveObjectInfo;

            lbxColumns.ToolTipController = toolTipController;
            lbxFunctions.ToolTipController = toolTipController;
        }

        private void FillColumnsList()
        {
            // Index 0 maps to the empty key, the combined sorted list; any other entry uses its
            // text as the table key.
            var text = (cbTableFilter.SelectedIndex == 0) ? string.Empty : cbTableFilter.SelectedItem.ToString();

            lbxColumns.BeginUpdate();
            try
            {
                lbxColumns.Items.Clear();
                if (columnsByTable.TryGetValue(text, out var list))
                {
                    foreach (var columnSource in list)
                    {
                        // Only the combined list adds the source name, because a single-table list
                        // needs no qualifier.
                        var item = GetColumnItemParts(columnSource, text == string.Empty);
                        lbxColumns.Items.Add(new y4D(item, " "));
                    }
                }
            }
            finally
            {
                lbxColumns.EndUpdate();
            }
        }

        /// <summary>
        /// Returns the display parts of a column: its alias if one is set, else its name, plus the
        /// source name in parentheses for the all-tables list. Example: column id with no alias and
        /// sufficient source name o gives ["id", "(o)"].
        /// </summary>
        private List<string> GetColumnItemParts(ColumnSourceInfo columnSource, bool fromAllTables)
        {
            var list = new List<string>();

            var text = columnSource.ColumnName;
            if (!string.IsNullOrEmpty(columnSource.ColumnAlias))
            {
                text = columnSource.ColumnAlias;
            }

            list.Add(text);
            if (fromAllTables)
            {
                list.Add($"({columnSource.GetSufficientSourceName(ownerTableName, false)})");
            }

            return list;
        }

        /// <summary>
        /// Lists the functions of a category, with one entry per distinct name and parameter list
        /// among consecutive declarations. text and item carry the previous declaration's name and
        /// formatted parameters so that a repeat can be skipped. Example: two consecutive SUM
        /// declarations both formatted as (expr) yield one entry, and a following SUM formatted as
        /// (expr, n) yields a second.
        /// </summary>
        private void FillFunctionsList(string category)
        {
            lbxFunctions.BeginUpdate();
            try
            {
                lbxFunctions.Items.Clear();
                var functions = functionProvider.GetFunctions(category);

                string text = null;
                string item = null;
                foreach (Declaration declaration in functions)
                {
                    // A new name clears the remembered parameter list, so only adjacent
                    // declarations of the same name are compared.
                    if (text != declaration.Name)
                    {
                        text = declaration.Name;
                        item = null;
                    }

                    var list = new List<string> { text };
                    if ((declaration is FunctionDeclaration functionDeclaration) && (!functionDeclaration.NoArguments))
                    {
                        var text2 = FormatParameters(functionDeclaration, false);
                        if (item == text2)
                        {
                            continue;
                        }

                        item = text2;
                        list.Add(item);
                    }
                    else
                    {
                        // Entries without parameters reset item, so an overload after them is
                        // never treated as a repeat of one before them.
                        item = null;
                    }

                    var item2 = new y4D(list, " ");
                    // The declaration is handed to the entry through B4V; OnItemChosen casts the
                    // result of P4v on the chosen entry back to FunctionDeclaration.
                    item2.B4V(declaration);
                    lbxFunctions.Items.Add(item2);
                }
            }
            finally
            {
                lbxFunctions.EndUpdate();
            }
        }

        /// <summary>
        /// Refills the columns and, for the all-tables filter only, appends the aggregate aliases
        /// after them; OnItemChosen depends on that order to tell a column from an alias by
        /// position.
        /// </summary>
        private void RefreshColumnsList()
        {
            FillColumnsList();

            if ((string)cbTableFilter.SelectedItem == QueryBuilderSR.AllTables)
            {
                foreach (var item in aggregateAliases)
                {
                    lbxColumns.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Builds the tooltip for the list item under the mouse, titled with the item under the
        /// html format and explaining the double-click action for a column or a function. Over
        /// empty space in a list box it returns without setting e.Info, and any other control gets
        /// an empty ToolTipControlInfo.
        /// </summary>
        private void OnGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            var toolTipControlInfo = new ToolTipControlInfo();
            if (e.SelectedControl is ListBoxControl listBox)
            {
                var index = listBox.IndexFromPoint(e.ControlMousePosition);
                if (index < 0)
                {
                    return;
                }

                var isColumnsListBox = lbxColumns == listBox;
                var item = listBox.GetItem(index);

                toolTipControlInfo.Object = item;
                toolTipControlInfo.Title = string.Format("{0:html}", item);
                toolTipControlInfo.Text = isColumnsListBox ? QueryBuilderSR.ToolTipDoubleClickColumn : QueryBuilderSR.ToolTipDoubleClickFunction;
                toolTipControlInfo.ToolTipImage = isColumnsListBox ? QueryBuilderImages.GetColumnImage() : QueryBuilderImages.GetFunctionImage();
            }

            e.Info = toolTipControlInfo;
        }

        /// <summary>
        /// Turns the chosen entry into text and passes it to the owner editor through f8Y, together
        /// with whether the cursor belongs in function arguments, then focuses the editor. An
        /// unrecognised sender throws NotImplementedException.
        /// </summary>
        private void OnItemChosen(object sender, EventArgs e)
        {
            var control = (Control)sender;
            string item;
            bool putCursorInFunctionArgs = false;
            if (control.Name == lbxFunctions.Name)
            {
                var functionDeclaration = (FunctionDeclaration)((y4D)((a4L)e).m4o).P4v();
                // Example: function F with parameters a and b gives "F ($a$, $b$)" and sets the
                // cursor flag; a function with NoArguments gives just "F".
                item = functionDeclaration.NoArguments ? functionDeclaration.Name : string.Format("{0} {1}", functionDeclaration.Name, FormatParameters(functionDeclaration, true));
                putCursorInFunctionArgs = (functionDeclaration.Parameters != null) && (functionDeclaration.Parameters.Count > 0);
            }
            else if (control.Name == lbxColumns.Name)
            {
                var args = (a4L)e;
                // The lookup key follows FillColumnsList: the empty key for the all-tables entry,
                // else the table text.
                var list = columnsByTable[(cbTableFilter.SelectedIndex <= 0) ? string.Empty : cbTableFilter.Text];
                // An args.j41 value below the column count picks that column and qualifies its
                // name against the owner table. Larger values fall on the aggregate aliases
                // appended after the columns, so the entry's own text is used.
                item = (args.j41 < list.Count) ? list[args.j41].GetSufficientName(ownerTableName, true) : (string)args.m4o;
            }
            else if (control.Name == ccOperators.Name)
            {
                item = ((EventArgs<string>)e).Value;
            }
            else
            {
                throw new NotImplementedException();
            }

            ((v83)OwnerEdit).f8Y(item, putCursorInFunctionArgs);
            OwnerEdit.Focus();
        }

        /// <summary>
        /// Formats parameter names in parentheses, separated by ", ", and wraps each name in $
        /// signs when cursor is set. Example: a and b give "(a, b)" or "($a$, $b$)", and null
        /// parameters give "()".
        /// </summary>
        private static string FormatParameters(FunctionDeclaration function, bool cursor)
        {
            var stringBuilder = new StringBuilder();

            IList<IParameterMember> parameters = function.Parameters;
            if (parameters != null)
            {
                for (int j = 0; j < parameters.Count; j++)
                {
                    var name = parameters[j].Name;
                    if (cursor)
                    {
                        stringBuilder.AppendFormat("${0}$", name);
                    }
                    else
                    {
                        stringBuilder.Append(name);
                    }

                    if (j != (parameters.Count - 1))
                    {
                        stringBuilder.Append(", ");
                    }
                }
            }

            return string.Format("({0})", stringBuilder);
        }

        private void OnTableFilterSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshColumnsList();
        }

        private void OnFunctionFilterSelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the all-functions entry and is passed as the empty category.
            FillFunctionsList(cbFunctionFilter.SelectedIndex == 0 ? string.Empty : cbFunctionFilter.SelectedItem.ToString());
        }
    }
}
