/*
 * Builds a popup where the user picks a column, function or operator, and inserts the chosen text
 * into the owning editor. Callers fill it through SetTables, SetFunctionCategories and
 * SetAggregateItems. The two filter combo boxes then drive column and function refills through
 * their SelectedIndexChanged handlers. Columns are cached per table display text in
 * columnsByTable, with an empty key holding the pooled list, and aggregate expressions are
 * appended only under the all-tables entry. Every pick, from either list or the operator buttons,
 * goes through OnItemSelected, which passes text to OwnerEdit and refocuses it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.Repository.Obsolete;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Drawing;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using VelneNo.Syntax.CodeCompletion;
using Wintellect.PowerCollections;
using DevExpress.XtraEditors;

namespace AkRO {
    internal class OperandEditorContainerControl : PopupContainerControl {
        /// <summary>
        /// showTables hides the table label, table filter and column list, and moves the function
        /// controls into column 0 so they can span both columns.
        /// </summary>
        internal OperandEditorContainerControl(Functions functions, Operators operators, string defaultTable, bool showTables) {
            this.defaultTable = defaultTable;
            this.functions = functions;
            // Takes the control's size at this point, before any child is added, as its minimum
            // size.
            base.MinimumSize = base.Size;
            base.Name = "OperandEditorContainerControl";
            DLabelControl tableLabel = new DLabelControl {
                Image = new ImageDescriptor(1009),
                Name = "lbTable",
                Text = global::Devart.SytaTor.QueryBuilderSR.OperandEditorContainerControl_lbTable_Text,
                Visible = showTables
            };

            this.tableFilter = new DComboBoxEdit {
                Name = "cbTableFilter",
                Visible = showTables
            };

            // Hiding the text editor means entries can only be picked from the list. The selected
            // text therefore always matches a columnsByTable key.
            this.tableFilter.Properties.TextEditStyle = TextEditStyles.HideTextEditor;

            this.tableFilter.SelectedIndexChanged += new EventHandler(this.OnTableFilterChanged);
            // Both list boxes and the operators control report to OnItemSelected, which tells them
            // apart by Name, so these names must stay distinct.
            this.columnsListBox = new OkdM {
                Name = "lbxColumns",
                Visible = showTables
            };

            this.columnsListBox.lkdY(new EventHandler<vk3z>(this.OnItemSelected));
            DLabelControl functionLabel = new DLabelControl {
                Image = new ImageDescriptor(1025),
                Name = "lbFunction",
                Text = global::Devart.SytaTor.QueryBuilderSR.OperandEditorContainerControl_lbFunction_Text
            };

            this.functionFilter = new DComboBoxEdit {
                Name = "cbFunctionFilter"
            };

            this.functionFilter.Properties.TextEditStyle = TextEditStyles.HideTextEditor;

            this.functionFilter.SelectedIndexChanged += new EventHandler(this.OnFunctionFilterChanged);
            this.functionsListBox = new OkdM {
                Name = "lbxFunctions"
            };

            this.functionsListBox.lkdY(new EventHandler<vk3z>(this.OnItemSelected));
            this.operatorsControl = new OperatorsControl {
                Name = "ccOperators"
            };

            this.operatorsControl.OperatorClicked += new EventHandler<EventArgs<string>>(this.OnItemSelected);
            DTableLayoutPanel layoutPanel = new DTableLayoutPanel {
                Name = "tlpLayout",
                Padding = Paddings.DefaultPadding
            };

            // Two equal-width columns. Rows 2 and 3 are styled explicitly: the lists take all
            // remaining height and the operator buttons get a fixed 40 pixels.
            layoutPanel.InitColumnStyles(2, new ValueTuple<int, ColumnStyle>[]
            {
                new ValueTuple<int, ColumnStyle>(0, new ColumnStyle(SizeType.Percent, 50f)),
                new ValueTuple<int, ColumnStyle>(1, new ColumnStyle(SizeType.Percent, 50f))
            });
            layoutPanel.InitRowStyles(4, new ValueTuple<int, RowStyle>[]
            {
                new ValueTuple<int, RowStyle>(2, new RowStyle(SizeType.Percent, 100f)),
                new ValueTuple<int, RowStyle>(3, new RowStyle(SizeType.Absolute, 40f))
            });
            layoutPanel.SuspendLayout();
            layoutPanel.Controls.Add(tableLabel, 0, 0);
            // With tables hidden, the function controls move to column 0 and are widened below to
            // span both columns.
            layoutPanel.Controls.Add(functionLabel, showTables ? 1 : 0, 0);
            layoutPanel.Controls.Add(this.tableFilter, 0, 1);
            layoutPanel.Controls.Add(this.functionFilter, showTables ? 1 : 0, 1);
            layoutPanel.Controls.Add(this.columnsListBox, 0, 2);
            layoutPanel.Controls.Add(this.functionsListBox, showTables ? 1 : 0, 2);
            // The operator buttons always sit in the bottom row across both columns.
            layoutPanel.Controls.Add(this.operatorsControl, 0, 3);
            layoutPanel.SetColumnSpan(this.operatorsControl, 2);
            if (!showTables) {
                layoutPanel.SetColumnSpan(functionLabel, 2);
                layoutPanel.SetColumnSpan(this.functionFilter, 2);
                layoutPanel.SetColumnSpan(this.functionsListBox, 2);
            }
            layoutPanel.ResumeLayout();

            base.Controls.Add(layoutPanel);
            this.operatorsControl.SetOperators(operators.ExpressionOperators);
            this.InitializeToolTips();
        }

        /// <summary>
        /// Rebuilds the table filter and column cache. For tables Orders and Customers with
        /// defaultSelection equal to Customers' identifier, the combo holds [all tables, Orders,
        /// Customers] and index 2 is selected.
        /// </summary>
        public void SetTables(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> tables, string defaultSelection) {
            // Entry 0 of the combo is the all-tables item, so table positions start at 1.
            int index = 1;
            int selectedIndex = 0;
            bool hasDefaultSelection = !string.IsNullOrEmpty(defaultSelection);
            this.columnsByTable.Clear();

            this.tableFilter.Properties.Items.Clear();

            this.tableFilter.Properties.Items.Add(global::Devart.SytaTor.QueryBuilderSR.AllTables);

            // With no tables, no empty key is stored, so FillColumns leaves the column list empty.
            // RefreshColumns is called directly when the index is already 0, because no change
            // event would fire.
            if (tables == null || tables.Count == 0) {
                if (this.tableFilter.SelectedIndex == selectedIndex) {
                    this.RefreshColumns();
                } else {
                    this.tableFilter.SelectedIndex = selectedIndex;
                }
                return;
            }
            List<ColumnSourceInfo> list = new List<ColumnSourceInfo>();
            foreach (KeyValuePair<ITableSourceInfo, List<ColumnSourceInfo>> keyValuePair in tables) {
                string displayText = keyValuePair.Key.DisplayText;
                this.tableFilter.Properties.Items.Add(displayText);
                // Dictionary.Add throws ArgumentException if two tables share a DisplayText.
                this.columnsByTable.Add(displayText, keyValuePair.Value);
                list.AddRange(keyValuePair.Value);
                // If several identifiers match, the last one wins; with no match, the all-tables
                // entry stays selected.
                if (hasDefaultSelection && keyValuePair.Key.Identifier == defaultSelection) {
                    selectedIndex = index;
                }
                index++;
            }
            // The sort is stable, so equal column names keep the dictionary's enumeration order;
            // string.Compare here is culture-sensitive.
            Algorithms.StableSortInPlace<ColumnSourceInfo>(list, delegate (ColumnSourceInfo lhs, ColumnSourceInfo rhs) {
                return string.Compare(lhs.ColumnName, rhs.ColumnName);
            });
            // The empty key holds the all-tables view; FillColumns maps combo index 0 to it.
            this.columnsByTable.Add(string.Empty, list);
            // Changing the index raises OnTableFilterChanged, which refreshes the columns. The
            // direct call below runs only when the index is unchanged, so the list is never filled
            // twice.
            if (this.tableFilter.SelectedIndex != selectedIndex) {
                this.tableFilter.SelectedIndex = selectedIndex;
                return;
            }
            this.RefreshColumns();
        }

        /// <summary>
        /// Entry 0 is the all-functions item. Selecting it lets OnFunctionFilterChanged fill the
        /// list with an empty category.
        /// </summary>
        public void SetFunctionCategories(SelectClauseType type) {

            this.functionFilter.Properties.Items.Clear();

            this.functionFilter.Properties.Items.Add(global::Devart.SytaTor.QueryBuilderSR.AllFunctions);

            foreach (string item in this.functions.GetCategories(type)) {
                this.functionFilter.Properties.Items.Add(item);
            }
            this.functionFilter.SelectedIndex = 0;
        }

        public void SetAggregateItems(SelectItemCollection items, SqlGenerator sqlGenerator) {
            // Removes the previous call's aggregate texts from the list by value before
            // rebuilding, so repeated calls do not pile up copies.
            while (this.aggregateItems.Count > 0) {

                this.columnsListBox.Items.Remove(this.aggregateItems[0]);
                this.aggregateItems.RemoveAt(0);
            }

            foreach (SelectListItem selectListItem in items) {
                // Only compound select items whose expression yields an aggregate function
                // qualify; every other item is skipped.
                if (selectListItem.ExpressionType == global::Devart.SytaTor.ExpressionType.Compound && selectListItem.Statement.ExtractAggregateFunction(((CompoundExpression)selectListItem).Expression) != null) {
                    string text = sqlGenerator.Generate(((CompoundExpression)selectListItem).Expression, false);

                    // The text shows at once only in the all-tables view. It is always stored so
                    // RefreshColumns can append it again when that view returns.
                    if ((string)this.tableFilter.SelectedItem == global::Devart.SytaTor.QueryBuilderSR.AllTables) {
                        this.columnsListBox.Items.Add(text);
                    }
                    this.aggregateItems.Add(text);
                }
            }
        }

        /// <summary>
        /// One controller serves both lists. HTML text is allowed because OnGetActiveObjectInfo
        /// formats titles with the html format, and tips appear or reappear after 600 ms.
        /// </summary>
        private void InitializeToolTips() {
            ToolTipController toolTipController = new ToolTipController {
                AllowHtmlText = true,
                InitialDelay = 600,
                ShowShadow = true,
                ReshowDelay = 600
            };
            toolTipController.GetActiveObjectInfo += this.OnGetActiveObjectInfo;
            ((DevExpress.XtraEditors.BaseControl)this.columnsListBox).ToolTipController = toolTipController;
            ((DevExpress.XtraEditors.BaseControl)this.functionsListBox).ToolTipController = toolTipController;
        }

        private void FillColumns() {
            int selectedIndex = this.tableFilter.SelectedIndex;
            // Index 0 reads the pooled list under the empty key. Any other index uses the item
            // text, which is the table's DisplayText key.
            string key = (selectedIndex == 0) ? string.Empty : this.tableFilter.SelectedItem.ToString();

            ((DevExpress.XtraEditors.BaseListBoxControl)this.columnsListBox).BeginUpdate();
            // EndUpdate sits in finally so the list resumes drawing even if filling throws or the
            // early return runs. An unknown key leaves the list cleared.
            try {
                this.columnsListBox.Items.Clear();
                List<ColumnSourceInfo> list;
                if (this.columnsByTable.TryGetValue(key, out list)) {
                    foreach (ColumnSourceInfo columnSourceInfo in list) {
                        // Only the pooled view adds the source name, since columns from different
                        // tables are mixed there.
                        List<string> parts = this.GetColumnDisplayParts(columnSourceInfo, key == string.Empty);

                        this.columnsListBox.Items.Add(new akd4(parts, " "));
                    }

                    return;
                }
            } finally {
                ((DevExpress.XtraEditors.BaseListBoxControl)this.columnsListBox).EndUpdate();
            }
        }

        /// <summary>
        /// The alias wins over the column name. In the all-tables view, a column with alias Total
        /// gets a second part: its sufficient source name wrapped in parentheses.
        /// </summary>
        private List<string> GetColumnDisplayParts(ColumnSourceInfo source, bool isAll) {
            List<string> list = new List<string>();
            string text = source.ColumnName;
            if (!string.IsNullOrEmpty(source.ColumnAlias)) {
                text = source.ColumnAlias;
            }
            list.Add(text);
            if (isAll) {
                list.Add(string.Format("({0})", source.GetSufficientSourceName(this.defaultTable, false)));
            }
            return list;
        }

        /// <summary>
        /// Consecutive declarations with the same name and identical parameter text collapse to one
        /// entry. If SUBSTRING(str, start) appears twice in a row, only the first is listed, while
        /// a following SUBSTRING(str, start, len) is kept.
        /// </summary>
        private void FillFunctions(string category) {
            ((DevExpress.XtraEditors.BaseListBoxControl)this.functionsListBox).BeginUpdate();
            try {
                this.functionsListBox.Items.Clear();
                List<IDeclaration> declarations = this.functions.GetFunctions(category);
                string name = null;
                string parameters = null;
                // The foreach casts each IDeclaration to Declaration, so any other implementation
                // throws InvalidCastException.
                foreach (Declaration declaration in declarations) {

                    // A new name resets the remembered parameter text, so duplicates are detected
                    // only within a run of the same name.
                    if (name != declaration.Name) {
                        name = declaration.Name;
                        parameters = null;
                    }
                    List<string> list = new List<string> {
                        name
                    };
                    FunctionDeclaration functionDeclaration = declaration as FunctionDeclaration;
                    if (functionDeclaration != null && !functionDeclaration.NoArguments) {
                        string text = OperandEditorContainerControl.FormatParameters(functionDeclaration, false);
                        if (parameters == text) {
                            continue;
                        }

                        parameters = text;
                        list.Add(parameters);
                    } else {
                        // No-argument functions and other declarations show the bare name and
                        // clear the remembered parameters.
                        parameters = null;
                    }

                    akd4 item = new akd4(list, " ");
                    // Jkdm attaches the declaration to the item; OnItemSelected casts the result
                    // of Fkd0 back to FunctionDeclaration.
                    item.Jkdm(declaration);

                    this.functionsListBox.Items.Add(item);
                }
            } finally {
                ((DevExpress.XtraEditors.BaseListBoxControl)this.functionsListBox).EndUpdate();
            }
        }

        /// <summary>
        /// Aggregates are appended after the columns. OnItemSelected depends on this order to tell
        /// an aggregate from a column by position.
        /// </summary>
        private void RefreshColumns() {
            this.FillColumns();
            if ((string)this.tableFilter.SelectedItem == global::Devart.SytaTor.QueryBuilderSR.AllTables) {
                foreach (string item in this.aggregateItems) {
                    this.columnsListBox.Items.Add(item);
                }
            }
        }

        private void OnGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e) {
            ToolTipControlInfo toolTipControlInfo = new ToolTipControlInfo();
            ListBoxControl listBoxControl = e.SelectedControl as ListBoxControl;
            if (listBoxControl != null) {
                int index = listBoxControl.IndexFromPoint(e.ControlMousePosition);
                // Over empty space e.Info stays unset, so no tooltip appears.
                if (index < 0) {
                    return;
                }
                bool isColumn = this.columnsListBox == listBoxControl;
                object item = listBoxControl.GetItem(index);
                toolTipControlInfo.Object = item;
                toolTipControlInfo.Title = string.Format("{0:html}", item);
                toolTipControlInfo.Text = (isColumn ? global::Devart.SytaTor.QueryBuilderSR.ToolTipDoubleClickColumn : global::Devart.SytaTor.QueryBuilderSR.ToolTipDoubleClickFunction);
                toolTipControlInfo.ToolTipImage = (isColumn ? QkV9.UkVT() : QkV9.mkVB());
            }
            // Outside a ListBoxControl, an empty info object is assigned.
            e.Info = toolTipControlInfo;
        }

        /// <summary>
        /// Turns a pick into insert text. A function with parameters str and start yields
        /// "SUBSTRING ($str$, $start$)" with hasParameters true. A column yields its sufficient
        /// name, an aggregate its generated SQL, and an operator its own string.
        /// </summary>
        private void OnItemSelected(object sender, EventArgs e) {
            string text;
            bool hasParameters = false;
            Control control = (Control)sender;
            if (control.Name == this.functionsListBox.Name) {
                // The selected function item must carry a FunctionDeclaration; the cast throws
                // otherwise.
                FunctionDeclaration functionDeclaration = (FunctionDeclaration)((akd4)((vk3z)e).okdl).Fkd0();
                text = (functionDeclaration.NoArguments ? functionDeclaration.Name : 
                    string.Format("{0} {1}", functionDeclaration.Name, OperandEditorContainerControl.FormatParameters(functionDeclaration, true)));
                // A function that is not marked NoArguments but has no parameters produces "NAME
                // ()" with hasParameters false.
                hasParameters = (functionDeclaration.Parameters != null && functionDeclaration.Parameters.Count > 0);
            } else if (control.Name == this.columnsListBox.Name) {
                vk3z args = (vk3z)e;
                // Index 0, or no selection at all, reads the pooled list; other indexes use the
                // combo text as the table key.
                List<ColumnSourceInfo> list = this.columnsByTable[(this.tableFilter.SelectedIndex <= 0) ? string.Empty : this.tableFilter.Text];
                // Positions below the column count are columns. Later positions are the aggregate
                // strings RefreshColumns appended, read from okdl.
                if (args.Ikdo < list.Count) {
                    text = list[args.Ikdo].GetSufficientName(this.defaultTable, true);
                } else {
                    text = (string)args.okdl;
                }
            } else if (control.Name == this.operatorsControl.Name) {
                text = ((EventArgs<string>)e).Value;
            } else {
                // Any sender other than the three known controls is rejected.
                throw new InvalidOperationException();
            }
            ((MkBZ)this.OwnerEdit).OkBI(text, hasParameters);
            this.OwnerEdit.Focus();
        }

        /// <summary>
        /// Parameters str and start give "($str$, $start$)" as placeholders or "(str, start)"
        /// otherwise. Null or empty parameters give "()".
        /// </summary>
        private static string FormatParameters(FunctionDeclaration function, bool asPlaceholders) {
            StringBuilder stringBuilder = new StringBuilder();
            if (function.Parameters != null) {
                for (int i = 0; i < function.Parameters.Count; i++) {
                    string text = ((IList<IParameterMember>)function.Parameters)[i].Name;
                    if (asPlaceholders) {
                        stringBuilder.AppendFormat("${0}$", text);
                    } else {
                        stringBuilder.Append(text);
                    }
                    // Adds a separator after every parameter except the last.
                    if (i != function.Parameters.Count - 1) {
                        stringBuilder.Append(", ");
                    }
                }
            }
            return string.Format("({0})", stringBuilder.ToString());
        }

        private void OnTableFilterChanged(object sender, EventArgs e) {
            this.RefreshColumns();
        }

        private void OnFunctionFilterChanged(object sender, EventArgs e) {
            // The first entry maps to an empty category for all functions; any other entry passes
            // its category text.
            this.FillFunctions((this.functionFilter.SelectedIndex == 0) ? string.Empty : this.functionFilter.SelectedItem.ToString());
        }

        private readonly string defaultTable;

        /// <summary>
        /// Generated SQL of the aggregate select items. Kept so they can be re-appended on refresh
        /// and removed on the next SetAggregateItems.
        /// </summary>
        private readonly List<string> aggregateItems = new List<string>();

        private readonly Functions functions;

        private readonly DComboBoxEdit functionFilter;

        private readonly DComboBoxEdit tableFilter;

        private readonly OperatorsControl operatorsControl;

        /// <summary>
        /// Keyed by table DisplayText, plus an empty key for every column sorted by name.
        /// </summary>
        private readonly Dictionary<string, List<ColumnSourceInfo>> columnsByTable = new Dictionary<string, List<ColumnSourceInfo>>();

        private readonly OkdM columnsListBox;

        private readonly OkdM functionsListBox;
    }
}
