/*
 * Shows a modal dialog for editing a collection of data parameters in a grid. Each row has an
 * include check box, a read-only name and a value that is edited through a popup memo box. The
 * static Show builds the form around a view model made from the passed collection and shows it
 * over the main window. It asks the view model to accept the edits only when the user closes the
 * dialog with OK. The whole layout is built in code: a table with three columns and two rows, with
 * the grid spanning the top row and the OK and Cancel buttons in the last two cells of the bottom
 * row.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using Devart.Windows.Forms.XtraGrid;
using Devart.Windows.Forms.XtraGrid.Views.Grid;
using Devart.Shell.UI.XtraEditors;
using System.Data;

namespace Devart.SytaTor.Documents.ParametersEditor
{
    public class ParametersEditorForm : SizeableDialog
    {
        /// <summary>
        /// Built from the collection passed to Show; the grid binds to it and SaveChanges commits
        /// through it.
        /// </summary>
        private readonly DynamicSqlParametersViewModel viewModel;

        public static (DialogResult DialogResult, bool Changed) Show(IDataParameterCollection parameters)
        {
            // The form is disposed when the block ends, but SaveChanges still runs inside the
            // block, while the view model is alive.
            using (var owner = new ParametersEditorForm(parameters))
            {
                var result = owner.ShowDialog(ServiceManager.MainWindow);

                // Because && short-circuits, SaveChanges is never called on Cancel, so Changed is
                // true only for OK plus a successful AcceptChanges.
                return (result, result == DialogResult.OK && owner.SaveChanges());
            }
        }

        private ParametersEditorForm(IDataParameterCollection parameters)
        {
            viewModel = new DynamicSqlParametersViewModel(parameters);

            Name = "ParametersEditorForm";
            Text = ProviderRes.ParametersEditorForm_this_Text;
            ClientSize = new System.Drawing.Size(400, 200);
            // Read after ClientSize is set, so the window cannot be shrunk below its starting 400
            // by 200 client area plus frame.
            MinimumSize = Size;

            // Layout is suspended until the matching ResumeLayout below, so adding the controls
            // does not trigger repeated layout passes.
            SuspendLayout();

            var container = new DTableLayoutPanel
                            {
                                Padding = Paddings.DefaultPadding
                            };

            // Three columns are declared and the first gets the 100 percent style, so it takes up
            // the spare width beside the buttons.
            container.InitColumnStyles(3, (0, new ColumnStyle(SizeType.Percent, 100)));
            // Row 0 stretches so that the grid gets the height, and row 1 holds the buttons.
            container.InitRowStyles(2, (0, new RowStyle(SizeType.Percent, 100)));

            container.SuspendLayout();

            var grid = new DGridControl
                       {
                           Name = "gcParameters"
                       };

            var view = new DGridView
                       {
                           Name = "gvParameters",
                           GridControl = grid
                       };

            grid.MainView = view;

            view.OptionsView.ShowIndicator = false;
            view.OptionsView.ShowGroupPanel = false;
            view.OptionsMenu.ShowAutoFilterRowItem = false;
            view.OptionsCustomization.AllowFilter = false;
            view.OptionsCustomization.AllowColumnMoving = false;

            // The field names "Included", "Name" and "Text" must match properties of the rows
            // bound at the end of the constructor, or the cells stay empty.
            var colIncluded = view.Columns.AddVisible("Included", ProviderRes.ParametersEditorForm_colIncluded_Caption);
            colIncluded.Name = "colIncluded";
            // A fixed width of 20 that the user cannot resize; word trimming lets the header
            // caption wrap rather than cut.
            colIncluded.Width = 20;
            colIncluded.AppearanceHeader.TextOptions.Trimming = DevExpress.Utils.Trimming.Word;
            colIncluded.OptionsColumn.FixedWidth = true;
            colIncluded.OptionsColumn.AllowSize = false;
            colIncluded.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;

            var colName = view.Columns.AddVisible("Name", ProviderRes.ParametersEditorForm_colName_Caption);
            colName.Name = "colName";
            // Read-only and not focusable, so keyboard navigation skips the name cell.
            colName.OptionsColumn.AllowEdit = false;
            colName.OptionsColumn.AllowFocus = false;

            // A multi-line editor docked to fill the popup, so long values can be edited more
            // easily than in a single-line cell.
            var meValue = new DMemoEdit
                            {
                                Name = "meValue",
                                Dock = DockStyle.Fill
                            };

            var popup = new PopupContainerControl
                        {
                            Name = "popupContainer"
                        };

            popup.Controls.Add(meValue);

            // AutoHeight off keeps the row height fixed, and the Standard text style still lets
            // the user type straight into the cell without opening the popup.
            var riValue = new RepositoryItemPopupContainerEdit
                          {
                              Name = "riValue",
                              PopupControl = popup,
                              AutoHeight = false,
                              ShowPopupCloseButton = false,
                              TextEditStyle = TextEditStyles.Standard
                          };

            // When the popup closes with a result, the cell takes the memo's text as its new
            // value.
            riValue.QueryResultValue += (s, e) => e.Value = meValue.Text;
            // Before the popup opens, the memo is loaded from the focused cell's editor; a null
            // value becomes an empty string.
            riValue.QueryPopUp += (s, e) => meValue.Text = view.ActiveEditor.EditValue?.ToString() ?? string.Empty;

            // The item is registered with the grid before it is assigned as the value column's
            // editor.
            grid.RepositoryItems.Add(riValue);

            var colValue = view.Columns.AddVisible("Text", ProviderRes.ParametersEditorForm_colValue_Caption);
            colValue.Name = "colValue";
            colValue.ColumnEdit = riValue;

            var ok = new DSimpleButton
                     {
                         Name = "btOk",
                         DialogResult = DialogResult.OK,
                         Text = ProviderRes.ParametersEditorForm_btOk_Text
                     };

            // With AcceptButton set, pressing Enter on the form acts as OK, which is the only path
            // that leads to SaveChanges.
            AcceptButton = ok;

            var cancel = new DSimpleButton
                         {
                             Name = "btCancel",
                             DialogResult = DialogResult.Cancel,
                             Text = ProviderRes.ParametersEditorForm_btCancel_Text
                         };

            CancelButton = cancel;

            // The grid has no explicit cell, so it goes to row 0, column 0 and spans all three
            // columns; the buttons go to columns 1 and 2 of row 1.
            container.SetColumnSpan(grid, container.ColumnCount);
            container.Controls.Add(grid);
            container.Controls.Add(ok, 1, 1);
            container.Controls.Add(cancel, 2, 1);

            container.ResumeLayout();

            Controls.Add(container);

            ResumeLayout();

            // The data source is bound last, after the columns are defined, so the binding maps
            // onto those columns by field name.
            grid.DataSource = viewModel;
        }

        /// <summary>
        /// The boolean from AcceptChanges becomes the Changed value that Show returns.
        /// </summary>
        private bool SaveChanges() => viewModel.AcceptChanges();
    }
}
