/*
 * Provides an options page for editing two linked tables: rows that pair a server pattern and a
 * database pattern with an environment category, and the list of environment categories with their
 * colours. LoadToControls opens an edit copy of the option group, reads the categories from the
 * category provider and fills both DataTables. ApplyChanges writes the categories back to the
 * provider and the match rows back to the group, and DiscardChanges restores the provider from a
 * snapshot taken at load. ValidateMatches and ValidateCategories collect per-cell errors into two
 * CellsToValidate lists, and the custom-draw, tooltip and focus code read from those lists.
 * LoadToControls must run before the apply, discard and validation methods, because they use the
 * group, the provider, the tables and the snapshot it sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Common.Category;
using Devart.Shell.Controls;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;

namespace Devart.SytaTor.ZalbeLia.Integration
{

    /// <summary>
    /// Options page with two grids: match rows (server, database, environment) on top and
    /// environment categories (name, colour) below, with add and remove buttons and a shared
    /// context menu for each grid.
    /// </summary>
    [OptionPage(Id = "TabsColor", Name = "TabsColorCaption", Resource = typeof(ZalbeLiaAddinSR), Feature = "TabsColorOptionsPage", Order = 80)]
    public class TabColorOptionsPage : BaseOptionsControl
    {
        /// <summary>
        /// Name shown for the placeholder category that match rows fall back to; ValidateCategories
        /// rejects it as a user category name.
        /// </summary>
        private const string NoneCategoryName = "None";
        /// <summary>
        /// These names are the DataTable column names, and PopulateColumns creates grid columns
        /// under the same names, so each lookup such as Columns[ServerColumnName] depends on them.
        /// </summary>
        private const string ServerColumnName = "Server";
        private const string DatabaseColumnName = "Database";
        private const string EnvironmentColumnName = "Environment";
        private const string CategoryIdColumnName = "Id";
        /// <summary>
        /// This name contains a space, and InitEditors indexes it by the literal "Environment
        /// Name", so both spellings must change together.
        /// </summary>
        private const string CategoryNameColumnName = "Environment Name";
        private const string CategoryColorColumnName = "Color";

        /// <summary>
        /// Shown for a match row whose server and database pair repeats an earlier row, compared
        /// case-insensitively.
        /// </summary>
        private const string ServerDuplicateMessage = "The match entered already exists. Enter a unique name.";
        private const string InvalidSymbolMessage = "Invalid symbol.";
        private const string EmptyNameMessage = "Name cannot be empty.";
        private const string NonUniqueNameMessage = "The name entered already exists. Enter a unique name.";

        /// <summary>
        /// Must match the group name passed to StartEditGroup and FinishEditGroup, and is also
        /// returned as OptionGroupId.
        /// </summary>
        private const string TabsColorOptionGroupName = "TabsColorOptions";

        /// <summary>
        /// Size in pixels of each colour swatch bitmap made by GetColorBox for the environment
        /// selector.
        /// </summary>
        private const int ColorButtonWidth = 26;
        private const int ColorButtonHeight = 10;

        /// <summary>
        /// One grid cell, identified by a column handle and a row handle, together with its error
        /// message.
        /// </summary>
        private class CellToValidate
        {
            private int columnHandle;
            private int rowHandle;
            private string errorText;

            /// <summary>
            /// Leaves errorText null; CellsToValidate.ErrorText then returns null for this cell,
            /// and the draw handlers treat null as no error.
            /// </summary>
            public CellToValidate(int columnHandle, int rowHandle)
            {
                this.columnHandle = columnHandle;
                this.rowHandle = rowHandle;
            }

            public CellToValidate(int columnHandle, int rowHandle, string errorText)
            {
                this.columnHandle = columnHandle;
                this.rowHandle = rowHandle;
                this.errorText = errorText;
            }

            public int ColumnHandle()
            {
                return columnHandle;
            }

            public int RowHandle()
            {
                return rowHandle;
            }

            public string ErrorText()
            {
                return errorText;
            }

            public void SetErrorText(string value)
            {
                errorText = value;
            }
        }

        /// <summary>
        /// Per-grid error list. SetErrorText keeps at most one entry for each (column, row) pair,
        /// and every lookup is a linear search of the list.
        /// </summary>
        private class CellsToValidate : IEnumerable<CellToValidate>
        {
            private readonly List<CellToValidate> cells = new List<CellToValidate>();

            /// <summary>
            /// Returns null when the cell has no entry, which the callers read as "cell is valid".
            /// </summary>
            public string ErrorText(int columnHandle, int rowHandle)
            {
                CellToValidate cell = Cell(columnHandle, rowHandle);
                return cell == null ? null : cell.ErrorText();
            }

            /// <summary>
            /// Inserts or overwrites. In ValidateMatches, a row whose empty server also repeats an
            /// earlier empty server first gets ServerDuplicateMessage and then EmptyNameMessage on
            /// the same cell, so the later message is the one kept.
            /// </summary>
            public void SetErrorText(int columnHandle, int rowHandle, string errorText)
            {
                CellToValidate cell = Cell(columnHandle, rowHandle);
                if (cell == null)
                    cells.Add(new CellToValidate(columnHandle, rowHandle, errorText));
                else
                    cell.SetErrorText(errorText);
            }

            /// <summary>
            /// BeforeApplyChanges accepts the page only when this is zero for both lists.
            /// </summary>
            public int Count => cells.Count;

            public void Clear()
            {
                cells.Clear();
            }

            /// <summary>
            /// Removes every entry at that position, so it also handles entries added through the
            /// constructor rather than SetErrorText.
            /// </summary>
            public void Remove(int columnHandle, int rowHandle)
            {
                cells.RemoveAll(cell => isTargetCell(cell, columnHandle, rowHandle));
            }

            public IEnumerator<CellToValidate> GetEnumerator()
            {
                return cells.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return cells.GetEnumerator();
            }

            /// <summary>
            /// Two cells are the same only when both handles are equal.
            /// </summary>
            private bool isTargetCell(CellToValidate cell, int columnHandle, int rowHandle)
            {
                return cell.ColumnHandle() == columnHandle && cell.RowHandle() == rowHandle;
            }

            /// <summary>
            /// Returns the first entry at that position, or null when there is none.
            /// </summary>
            private CellToValidate Cell(int columnHandle, int rowHandle)
            {
                return cells.Find(cell => isTargetCell(cell, columnHandle, rowHandle));
            }
        }

        /// <summary>
        /// Placeholder category for match rows that have no real environment: a transparent colour,
        /// a fixed Id, the reserved "None" name and a border shape. Its properties are computed, so
        /// every instance reports the same values.
        /// </summary>
        private class EnvironmentCategory : ICategory, ICloneable
        {
            public Color Color => Color.Transparent;

            public Guid Id => Guid.Empty;

            public string Name => NoneCategoryName;

            public CategoryShape Shape => CategoryShape.Border;

            /// <summary>
            /// MemberwiseClone gives a shallow copy; the class has no fields, so the copy reports
            /// the same values.
            /// </summary>
            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// Shared placeholder used three ways: as the default Environment value of new match rows,
        /// as the first item in the environment selector, and as the reserved name checked in
        /// ValidateCategories. ReplaceEnvironmentsByAll compares rows against instances by
        /// reference.
        /// </summary>
        private readonly ICategory noneCategory;

        /// <summary>
        /// Both reset flags are true together with the ResetPageToDefault override, which resets
        /// both the group and the category provider.
        /// </summary>
        public override bool CanResetPageDefaults => true;

        /// <summary>
        /// Gets the option group identifier associated with the options page.
        /// </summary>
        public override string OptionGroupId => TabsColorOptionGroupName;

        public override bool CustomResetPageDefault => true;

        /// <summary>
        /// Gets the Help keyword for the options page.
        /// </summary>
        public override string HelpKeyword => Constants.HideTabsColorMatchesForNonPremiumEditionsHtmlHelpTerm;

        /// <summary>
        /// Gets a value indicating whether the current Options page is available.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if current Options page is available; otherwise, <see langword="false"/>.
        /// </value>
        public override bool IsPageAvailable
        {
            // Always available in the standalone IDE; in other hosts it depends on the "TabsColor"
            // feature being available.
            get
            {
                if (ServiceManager.Shell.IdeType == IdeType.Standalone)
                    return true;

                return ServiceManager.Features.IsAvailable("TabsColor");
            }
        }

        /// <summary>
        /// If defined, this property returns a simple notification text which describes why the options page is not
        /// available. Used to notify users why the options page is not available.
        /// </summary>
        public override string NotificationText
        {
            // Text shown instead of the page when IsPageAvailable is false.
            get { return ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.SytaTorZalbeLia); }
        }

        /// <summary>
        /// Edit copy returned by StartEditGroup in LoadToControls. ApplyTabsColorMatchesChanges
        /// rewrites its matches, and FinishEditGroup then commits or drops it.
        /// </summary>
        private TabsColorOptionGroup group;
        /// <summary>
        /// Clones of the group's matches, so building the grid never holds the group's own match
        /// objects.
        /// </summary>
        private List<TabsColorOptionGroup.TabsColorMatch> matches;
        /// <summary>
        /// Errors for the match grid and the environment grid. Each is rebuilt from scratch by its
        /// validator and read by the custom draw, tooltip and FocusInvalidCell code.
        /// </summary>
        private readonly CellsToValidate serverCellsToValidate = new CellsToValidate();
        private readonly CellsToValidate environmentCellsToValidate = new CellsToValidate();
        /// <summary>
        /// Bound to the match grid; its rows are the values ApplyTabsColorMatchesChanges writes
        /// into the group.
        /// </summary>
        private DataTable matchesDataSource;
        /// <summary>
        /// Bound to the environment grid. Column positions are Id, name, colour, and handlers read
        /// them through ItemArray[0], [1] and [2].
        /// </summary>
        private DataTable categoriesDataSource;
        /// <summary>
        /// Copy of categoriesDataSource taken at the end of LoadToControls. DiscardChanges pushes
        /// it back into the provider, and ApplyEnvironmentCategoriesChanges removes rows from
        /// whichever table it receives.
        /// </summary>
        private DataTable categoriesOriginalDataSource;

        /// <summary>
        /// Stays null when no ICategoryService exists; the category methods then return early.
        /// </summary>
        private ICategoryProvider envProvider;
        /// <summary>
        /// Working list of categories shown in both grids. Edits change these objects in place, and
        /// they are cast to Category in gvEnvironmentGrid_CellValueChanged.
        /// </summary>
        private List<ICategory> categories;

        /// <summary>
        /// Buttons shown in the shared popup menu for the match grid and the environment grid;
        /// FillPopupMenu loads one list at a time.
        /// </summary>
        private readonly List<BarButtonItem> systemButtonsItems = new List<BarButtonItem>();
        private readonly List<BarButtonItem> environmentButtonsItems = new List<BarButtonItem>();
        /// <summary>
        /// Swatch images for the environment selector. UpdateEnvironmentsInEnvironmentGrid clears
        /// and refills it so that each image index lines up with the category's position.
        /// </summary>
        private readonly ImageCollection imageList = new ImageCollection();

        /// <summary>
        /// Order matters: the edit group must exist before the base load and UpdateFromGroup, and
        /// the snapshot must be taken after the category table is filled.
        /// </summary>
        public override void LoadToControls()
        {
            group = (TabsColorOptionGroup)ServiceManager.Options.StartEditGroup(TabsColorOptionGroupName);

            base.LoadToControls();

            var service = ServiceManager.GetService<ICategoryService>();

            // Without the category service, the method returns before the provider, the tables and
            // the snapshot are set.
            if (service == null)
                return;

            envProvider = service.GetCategoryProvider(Devart.Shell.Constants.SqlProviderId);

            UpdateFromGroup(group);

            // Taking the snapshot here, after UpdateFromGroup has filled the category table, is
            // what gives DiscardChanges the provider state as it was on load.
            categoriesOriginalDataSource = categoriesDataSource.Copy();
        }

        /// <summary>
        /// Categories are reloaded first because UpdateMatchesDataSource resolves each match's
        /// CategoryID against the categories list; in the other order, matches would be resolved
        /// against the previous list.
        /// </summary>
        public override void UpdateFromGroup(IOptionGroup @group)
        {
            base.UpdateFromGroup(@group);

            UpdateEnvironmentNamesInMatchesDataSource();
            UpdateMatchesDataSource();
        }

        /// <summary>
        /// Categories are written first, then the match rows; FinishEditGroup with true then
        /// commits the group edit.
        /// </summary>
        public override void ApplyChanges()
        {
            base.ApplyChanges();

            // This call removes the matched rows from categoriesDataSource, the table bound to the
            // environment grid.
            ApplyEnvironmentCategoriesChanges(categoriesDataSource);

            ApplyTabsColorMatchesChanges();

            ServiceManager.Options.FinishEditGroup(TabsColorOptionGroupName, true);
        }

        /// <summary>
        /// The group edit is dropped. The category provider is not part of that group, so it is
        /// rewritten separately from the snapshot taken in LoadToControls.
        /// </summary>
        public override void DiscardChanges()
        {
            base.DiscardChanges();

            ServiceManager.Options.FinishEditGroup(TabsColorOptionGroupName, false);

            //environment categories
            ApplyEnvironmentCategoriesChanges(categoriesOriginalDataSource);
        }

        /// <summary>
        /// Resets the option group through ResetPage and the category provider through
        /// ResetCategoryToDefault. It does not rebuild the tables itself.
        /// </summary>
        public override void ResetPageToDefault(IOptionGroup optionGroup)
        {
            ResetPage(optionGroup);
            ResetCategoryToDefault();
        }

        /// <summary>
        /// Both validators run before any check. The first invalid cell is then focused, and the
        /// base check runs only when both error lists are empty, because &amp;&amp; stops at the
        /// first false.
        /// </summary>
        public override bool BeforeApplyChanges(IWin32Window owner)
        {
            ValidateMatches();
            ValidateCategories();

            FocusInvalidCell();

            return serverCellsToValidate.Count == 0 && environmentCellsToValidate.Count == 0 && base.BeforeApplyChanges(owner);
        }

        /// <summary>
        /// Rebuilds serverCellsToValidate by checking every match row for a repeated server and
        /// database pair, an empty server and an empty database.
        /// </summary>
        private void ValidateMatches()
        {
            var usedMatches = new HashSet<string>();

            serverCellsToValidate.Clear();
            for (int row = 0; row < matchesDataSource.Rows.Count; row++)
            {
                DataRow currentRow = matchesDataSource.Rows[row];
                string server = currentRow[ServerColumnName].ToString();
                string database = currentRow[DatabaseColumnName].ToString();

                // The key is the lower-cased server followed by the lower-cased database. The
                // first row with a key is not flagged; for rows ("Srv","db") and ("srv","DB"),
                // only the second row gets the duplicate message, on its Server cell.
                if (!usedMatches.Add(server.ToLower() + database.ToLower())) //duplicated item
                    serverCellsToValidate.SetErrorText(gvTabColorMatchGrid.Columns[ServerColumnName].AbsoluteIndex, row, ServerDuplicateMessage);

                // Written to the same Server cell as the duplicate check, so an empty server
                // replaces a duplicate message on that row.
                if (server == string.Empty)
                    serverCellsToValidate.SetErrorText(gvTabColorMatchGrid.Columns[ServerColumnName].AbsoluteIndex, row, EmptyNameMessage);

                if (database == string.Empty)
                    serverCellsToValidate.SetErrorText(gvTabColorMatchGrid.Columns[DatabaseColumnName].AbsoluteIndex, row, EmptyNameMessage);
            }
        }

        /// <summary>
        /// Rebuilds environmentCellsToValidate. Names are compared exactly with the default string
        /// comparer, and only one message is kept per row because of the else-if chain.
        /// </summary>
        private void ValidateCategories()
        {
            var usedNames = new HashSet<string>();

            environmentCellsToValidate.Clear();
            for (int row = 0; row < categoriesDataSource.Rows.Count; row++)
            {
                string name = categoriesDataSource.Rows[row][CategoryNameColumnName].ToString();

                // A repeated name is reported before emptiness. For names "" and "", row 0 gets
                // EmptyNameMessage and row 1 gets NonUniqueNameMessage.
                if (!usedNames.Add(name)) //duplicated item
                    environmentCellsToValidate.SetErrorText(gvEnvironmentGrid.Columns[CategoryNameColumnName].AbsoluteIndex, row, NonUniqueNameMessage);
                else if (name == string.Empty)
                    environmentCellsToValidate.SetErrorText(gvEnvironmentGrid.Columns[CategoryNameColumnName].AbsoluteIndex, row, EmptyNameMessage);
                else if (name == noneCategory.Name)
                    environmentCellsToValidate.SetErrorText(gvEnvironmentGrid.Columns[CategoryNameColumnName].AbsoluteIndex, row, "The 'None' name is reserved. Please provide another one.");
            }
        }

        private void ResetPage(IOptionGroup @group)
        {
            base.ResetPageToDefault(@group);
            // Here group is the parameter, because @group and group name the same identifier, so
            // the defaults go to the group that was passed in.
            group.SetDefaults();
        }

        /// <summary>
        /// Works only when the provider is the concrete CategoryProvider; otherwise nothing is
        /// reset.
        /// </summary>
        private void ResetCategoryToDefault()
        {
            (envProvider as CategoryProvider)?.ResetToDefaults();
        }

        /// <summary>
        /// Replaces every match in the group with the current grid rows, in grid order.
        /// </summary>
        private void ApplyTabsColorMatchesChanges()
        {
            group.TabsColorMatches.Clear();

            foreach (DataRow row in matchesDataSource.Rows)
            {
                // The Environment column is typed object. A value that is not an ICategory gives
                // null, and the id then stays Guid.Empty.
                var category = row[EnvironmentColumnName] as ICategory;

                Guid categoryId = Guid.Empty;
                if (category != null)
                    categoryId = category.Id;

                // Server goes through ToString because its column is typed object, while Database
                // is a string column and is cast directly.
                string server = row[ServerColumnName].ToString();
                string database = (string)row[DatabaseColumnName];
                group.AddMatches(server, database, categoryId);
            }
        }

        #region Environment Categories

        /// <summary>
        /// Makes the provider equal to the given table, matching by Id. For provider {A, B} and
        /// table {A', C}: A is updated from A', B is removed, and C is added. Matched rows are
        /// removed from the table, so after the call the table holds only C.
        /// </summary>
        private void ApplyEnvironmentCategoriesChanges(DataTable dataSource)
        {
            if (envProvider == null)
                return;

            // Update or delete existent items
            foreach (ICategory category in envProvider.GetCategories())
            {
                // Matched by Guid Id, so renaming a category updates it rather than replacing it.
                DataRow match = findRow(category, dataSource);

                if (match != null)
                {
                    // Update items
                    var name = (string)match[CategoryNameColumnName];
                    var id = (Guid)match[CategoryIdColumnName];
                    var color = (Color)match[CategoryColorColumnName];

                    // Each written category gets the Border shape, whatever shape it had before.
                    var newCategory = new Category(id, name, CategoryShape.Border, color);

                    envProvider.Update(id, newCategory);

                    // The loop runs over the provider's categories and not over this table, so
                    // removing the row here does not disturb the loop.
                    dataSource.Rows.Remove(match);
                }
                else
                    // Delete items
                    envProvider.Remove(category);
            }

            // Add new items
            foreach (DataRow row in dataSource.Rows)
            {
                var name = (string)row[CategoryNameColumnName];
                // Rows with an empty name, such as one created by the add button and never named,
                // are not added to the provider.
                if (!string.IsNullOrEmpty(name))
                {
                    var id = (Guid)row[CategoryIdColumnName];
                    var color = (Color)row[CategoryColorColumnName];

                    var newCategory = new Category(id, name, CategoryShape.Border, color);

                    envProvider.Add(newCategory);
                }
            }
        }

        /// <summary>
        /// Linear search by Id; returns null when no row carries the category's Id.
        /// </summary>
        private DataRow findRow(ICategory category, DataTable dataSource)
        {
            foreach (DataRow row in dataSource.Rows)
                if ((Guid)row[CategoryIdColumnName] == category.Id)
                    return row;

            return null;
        }

        #endregion

        /// <summary>
        /// Rows.Add calls throughout the page pass server, database and environment by position, so
        /// the column order here is what those calls depend on. Server and Environment are typed
        /// object so the cells can hold combo values and ICategory instances.
        /// </summary>
        private void InitMatches()
        {
            // notice order
            matchesDataSource = new DataTable();
            matchesDataSource.Locale = CultureInfo.InvariantCulture;
            matchesDataSource.Columns.Add(ServerColumnName, typeof(object));
            matchesDataSource.Columns.Add(DatabaseColumnName, typeof(string));
            matchesDataSource.Columns.Add(EnvironmentColumnName, typeof(object));

            gvTabColorMatchGrid.BorderStyle = BorderStyles.Default;
            gvTabColorMatchGrid.OptionsSelection.MultiSelect = false;

            gcTabColorMatchGrid.DataSource = matchesDataSource;
            // Creates grid columns from the table columns; InitEditors looks columns up by name
            // and needs them to exist first.
            gvTabColorMatchGrid.PopulateColumns();
        }

        /// <summary>
        /// Columns are Id, name and colour in that order, because handlers read ItemArray[0], [1]
        /// and [2] and Rows.Add passes values by position.
        /// </summary>
        private void InitCategories()
        {
            categoriesDataSource = new DataTable();
            categoriesDataSource.Locale = CultureInfo.InvariantCulture;
            categoriesDataSource.Columns.Add(CategoryIdColumnName, typeof(Guid));
            categoriesDataSource.Columns.Add(new DataColumn(CategoryNameColumnName, typeof(string)));
            categoriesDataSource.Columns.Add(CategoryColorColumnName, typeof(object));

            gvEnvironmentGrid.CustomizationHelpKeyword = null;
            gvEnvironmentGrid.BorderStyle = BorderStyles.Default;
            gvEnvironmentGrid.OptionsSelection.MultiSelect = false;

            gcEnvironmentGrid.DataSource = categoriesDataSource;
            gvEnvironmentGrid.PopulateColumns();
        }

        /// <summary>
        /// Needs the columns created by InitMatches and InitCategories. It assigns an editor and a
        /// caption to each column.
        /// </summary>
        private void InitEditors()
        {
            var serverEditor = new RepositoryItemTextEdit();

            gvTabColorMatchGrid.Columns["Server"].ColumnEdit = serverEditor;

            environmentCombo = new RepositoryItemComboBox();
            // The connection service is cast to ICollection, and its items become the choices of
            // the Server combo.
            environmentCombo.Items.AddRange((ICollection)ServiceManager.GetService<IDataConnectionService>());

            // The last assignment wins, so the Server column ends up with the combo; serverEditor
            // is still added to components below and is disposed with them.
            gvTabColorMatchGrid.Columns["Server"].ColumnEdit = environmentCombo;
            gvTabColorMatchGrid.Columns["Server"].OptionsFilter.AllowFilter = false;

            // One editor instance serves both the Database column and the environment name column;
            // ValidateOnEnterKey makes Enter run validation.
            databaseEditor = new RepositoryItemTextEdit
            {
                ValidateOnEnterKey = true
            };

            gvTabColorMatchGrid.Columns["Database"].ColumnEdit = databaseEditor;

            // The Id column stays in the table for matching by Id and is only hidden from view.
            gvEnvironmentGrid.Columns["Id"].Visible = false;
            gvEnvironmentGrid.Columns["Environment Name"].ColumnEdit = databaseEditor;

            // Editors created in code are added to components so that Dispose releases them.
            components.Add(databaseEditor);
            components.Add(serverEditor);

            // The Environment cells use the image combo whose items
            // UpdateEnvironmentsInEnvironmentGrid rebuilds from the categories.
            gvTabColorMatchGrid.Columns["Environment"].ColumnEdit = environmentImageSelector;

            //category color
            var colorEdit = new RepositoryItemColorEdit();
            colorEdit.ShowSystemColors = false;
            gvEnvironmentGrid.Columns[CategoryColorColumnName].ColumnEdit = colorEdit;

            components.Add(colorEdit);

            // Captions are display text only; code still looks up columns by their field names.
            gvTabColorMatchGrid.Columns["Server"].Caption = UIRes.TabColorOptionPage_columnServer_Caption;
            gvTabColorMatchGrid.Columns["Database"].Caption = UIRes.TabColorOptionPage_columnDatabase_Caption;
            gvTabColorMatchGrid.Columns["Environment"].Caption = UIRes.TabColorOptionPage_columnEnvironment_Caption;

            gvEnvironmentGrid.Columns["Environment Name"].Caption = UIRes.TabColorOptionPage_columnEnvironmentName_Caption;
            gvEnvironmentGrid.Columns["Color"].Caption = UIRes.TabColorOptionPage_columnColor_Caption;
        }

        /// <summary>
        /// Rebuilds the match table from clones of the group's matches. An empty group gives one
        /// default row ("*", "*", None). A match whose CategoryID is not in categories gets
        /// noneCategory.
        /// </summary>
        private void UpdateMatchesDataSource()
        {
            matches = new List<TabsColorOptionGroup.TabsColorMatch>(group.TabsColorMatches.Count);
            group.TabsColorMatches.ForEach(m => matches.Add((TabsColorOptionGroup.TabsColorMatch)m.Clone()));

            gvTabColorMatchGrid.BeginUpdate();

            // The table is cleared inside BeginUpdate, and EndUpdate in finally runs even if
            // adding a row throws.
            matchesDataSource.Clear();

            try
            {
                if (matches.Count == 0)
                    matchesDataSource.Rows.Add("*", "*", noneCategory);
                else
                    foreach (TabsColorOptionGroup.TabsColorMatch match in matches)
                    {
                        ICategory category = categories.FirstOrDefault(c => c.Id == match.CategoryID);

                        matchesDataSource.Rows.Add(match.ServerMatch, match.DatabaseMatch, category ?? noneCategory);
                    }
            }
            finally
            {
                gvTabColorMatchGrid.EndUpdate();
            }
        }

        /// <summary>
        /// Despite its name, this reloads the categories list and the category table from the
        /// provider, then rebuilds the environment selector items; it does nothing when the
        /// provider is null.
        /// </summary>
        private void UpdateEnvironmentNamesInMatchesDataSource()
        {
            if (envProvider == null)
                return;

            gvEnvironmentGrid.BeginUpdate();

            categoriesDataSource.Clear();
            // The images are cleared together with the rows so that image indices restart from 0.
            imageList.Clear();

            try
            {
                categories = envProvider.GetCategories().ToList();

                foreach (ICategory category in categories)
                    categoriesDataSource.Rows.Add(category.Id, category.Name, category.Color);

                UpdateEnvironmentsInEnvironmentGrid();
            }
            finally
            {
                gvEnvironmentGrid.EndUpdate();
            }
        }

        /// <summary>
        /// Case-insensitive check against categories, where categoryIndex is the edited category's
        /// position. For ["Dev","Prod"], the name "prod" at index 0 finds index 1, so it fails with
        /// NonUniqueNameMessage; at index 1 it passes.
        /// </summary>
        private bool ValidateEnvironmentName(string categoryName, int categoryIndex, out string errorText)
        {
            errorText = string.Empty;
            bool isValid = true;

            if (string.IsNullOrEmpty(categoryName))
            {
                isValid = false;
                errorText = EmptyNameMessage;
            }
            else
            {
                var targerCategory = categories.FirstOrDefault(c => c.Name.Equals(categoryName, StringComparison.InvariantCultureIgnoreCase));
                if (targerCategory != null// found source category
                    && categories.IndexOf(targerCategory) != categoryIndex)
                {
                    isValid = false;
                    errorText = NonUniqueNameMessage;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Checks the value being typed into one column against every other row, paired with the
        /// current row's value in the other column, ignoring case. For rows ("srv1","db") and
        /// focused ("srv2","DB"), typing "SRV1" into Server fails.
        /// </summary>
        private bool ValidateServerNameMatch(string rowValue, GridColumn column, out string errorText)
        {
            errorText = string.Empty;

            // Uses the focused row handle as an index into the table, which relies on the sorting
            // and filtering that InitializeComponent turns off.
            DataRow row = matchesDataSource.Rows[gvTabColorMatchGrid.FocusedRowHandle];
            string server = (string)row[ServerColumnName];
            string database = (string)row[DatabaseColumnName];

            if (object.Equals(column, gvTabColorMatchGrid.Columns["Server"]))
            {
                foreach (DataRow item in matchesDataSource.Rows)
                    if (item != row
                        && ((string)item[ServerColumnName]).Equals(rowValue, StringComparison.InvariantCultureIgnoreCase)
                        && ((string)item[DatabaseColumnName]).Equals(database, StringComparison.InvariantCultureIgnoreCase))
                    {
                        errorText = ServerDuplicateMessage;
                        return false;
                    }
            }
            else if (object.Equals(column, gvTabColorMatchGrid.Columns["Database"]))
            {
                foreach (DataRow item in matchesDataSource.Rows)
                    if (item != row
                        && ((string)item[DatabaseColumnName]).Equals(rowValue, StringComparison.InvariantCultureIgnoreCase)
                        && ((string)item[ServerColumnName]).Equals(server, StringComparison.InvariantCultureIgnoreCase))
                    {
                        errorText = ServerDuplicateMessage;
                        return false;
                    }
            }

            return true;
        }

        /// <summary>
        /// Appends a wildcard row linked to None, focuses it and opens the Server editor on it.
        /// </summary>
        private void AddMatchButtonClick(object sender, EventArgs e)
        {
            matchesDataSource.Rows.Add("*", "*", noneCategory);
            gvTabColorMatchGrid.FocusedRowHandle = matchesDataSource.Rows.Count - 1;

            ShowEditor();
        }

        private void RemoveMatchButtonClick(object sender, EventArgs e)
        {
            int focusedRow = gvTabColorMatchGrid.FocusedRowHandle;
            gvTabColorMatchGrid.DeleteSelectedRows();
            // Picks the row next to the deleted one. With 3 rows and row 2 deleted, RowCount
            // becomes 2, 2 > 2 is false, so row 1 is selected.
            gvTabColorMatchGrid.SelectRow(focusedRow > gvTabColorMatchGrid.RowCount ? focusedRow : focusedRow - 1);
        }

        /// <summary>
        /// Adds an unnamed environment with a random colour, then opens its name editor. At most
        /// one category with an empty name is allowed at a time.
        /// </summary>
        private void AddEnvironmentButtonClick(object sender, EventArgs e)
        {
            // check required column first
            if (!gvEnvironmentGrid.ValidateEditor())
                return;

            var rnd = new Random();
            // rnd.Next(139) returns 0 to 138, so the KnownColor value lies between 28 and 166.
            var category = new Category(Guid.NewGuid(), string.Empty, CategoryShape.Border, Color.FromKnownColor((KnownColor)(28 + rnd.Next(139))));

            gvEnvironmentGrid.BeginUpdate();
            bool environmentAdded = false;
            if (!categories.Any(c => c.Name == string.Empty))
            {
                categories.Add(category);
                categoriesDataSource.Rows.Add(category.Id, category.Name, category.Color);
                environmentAdded = true;
            }

            UpdateEnvironmentsInEnvironmentGrid();

            gvEnvironmentGrid.EndUpdate();
            gvEnvironmentGrid.FocusedRowHandle = categoriesDataSource.Rows.Count - 1;
            gvEnvironmentGrid.FocusedColumn = gvEnvironmentGrid.Columns[CategoryNameColumnName];
            gvEnvironmentGrid.ShowEditor();

            // When an unnamed environment already exists, no row is added; the last row's name
            // editor is opened and then validated instead.
            if (!environmentAdded)
                gvEnvironmentGrid.ValidateEditor();
        }

        /// <summary>
        /// Works only for a single selected row. It removes the category from the working list and
        /// the grid, and resets every match row that used it to None; the provider is changed only
        /// when ApplyChanges runs.
        /// </summary>
        private void RemoveEnvironmentButtonClick(object sender, EventArgs e)
        {
            int[] rows = gvEnvironmentGrid.GetSelectedRows();
            int focusedRow = gvEnvironmentGrid.FocusedRowHandle;

            if (rows.Count() == 1)
            {
                // find environment
                Guid id = (Guid)categoriesDataSource.Rows[rows[0]].ItemArray[0];
                // First throws if the row's Id has no matching category in the list.
                ICategory environment = categories.First(c => c.Id == id);

                // delete environment
                categories.Remove(environment);
                gvEnvironmentGrid.DeleteSelectedRows();
                UpdateEnvironmentsInEnvironmentGrid();

                // Runs after the selector is rebuilt, so the match rows are reset after the
                // removed category has gone from the choices.
                ReplaceEnvironmentsByAll(environment);

                gvEnvironmentGrid.SelectRow(focusedRow > gvEnvironmentGrid.RowCount ? focusedRow : focusedRow - 1);
            }
        }

        private void ShowEditor()
        {
            gvTabColorMatchGrid.FocusedColumn = gvTabColorMatchGrid.Columns["Server"];

            gvTabColorMatchGrid.ShowEditor();
        }

        /// <summary>
        /// Rebuilds the selector items: None first with image index -1, meaning no image, and then
        /// one item per category. Because imageList is cleared first, each category's image index
        /// equals its list position; two categories give None(-1), A(0), B(1).
        /// </summary>
        private void UpdateEnvironmentsInEnvironmentGrid()
        {
            environmentImageSelector.BeginUpdate();
            environmentCombo.BeginUpdate();

            try
            {
                environmentImageSelector.Items.Clear();
                imageList.Clear();

                // add "None" category
                environmentImageSelector.Items.Add(new ImageComboBoxItem(noneCategory.Name, noneCategory, -1));

                // add environments
                foreach (ICategory category in categories)
                {
                    imageList.AddImage(GetColorBox(category.Color));

                    var selectorItem = new ImageComboBoxItem(category.Name, category, imageList.Images.Count - 1);

                    environmentImageSelector.Items.Add(selectorItem);
                }
            }
            finally
            {
                environmentImageSelector.EndUpdate();
                environmentCombo.EndUpdate();
            }
        }

        /// <summary>
        /// Compares by reference, so only rows holding that exact instance are set back to
        /// noneCategory.
        /// </summary>
        private void ReplaceEnvironmentsByAll(ICategory removedElement)
        {
            foreach (DataRow item in matchesDataSource.Rows)
                if (removedElement == item[EnvironmentColumnName])
                    item[EnvironmentColumnName] = noneCategory;
        }

        /// <summary>
        /// Returns a new 26x10 bitmap holding a 21-pixel-wide block of the colour with a black
        /// border, inset 4 pixels from the left. The bitmap is stored in imageList.
        /// </summary>
        private Image GetColorBox(Color color)
        {
            var bmp = new Bitmap(ColorButtonWidth, ColorButtonHeight);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(new SolidBrush(color), 4, 0, 21, ColorButtonHeight - 1);
                g.DrawRectangle(Pens.Black, 4, 0, 21, ColorButtonHeight - 1);
            }

            return bmp;
        }

        private void gvMappingTabColor_ProcessGridKey(object sender, KeyEventArgs e)
        {
            var grid = sender as CustomGridControl;
            var gridView = grid.FocusedView as CustomGridView;

            // Delete removes the focused match only when no cell editor is open, so Delete inside
            // an editor still edits text; Handled stops the grid's own handling of the key.
            if (e.KeyData == Keys.Delete && gvTabColorMatchGrid.ActiveEditor == null)
            {
                RemoveMatchButtonClick(sender, e);

                e.Handled = true;
            }
        }

        /// <summary>
        /// The context menu items call the same handlers as the buttons, so menu and button
        /// behaviour stay the same.
        /// </summary>
        private void MiAddColorMatch_Click(object sender, ItemClickEventArgs e)
        {
            AddMatchButtonClick(sender, e);
        }

        private void MiRemoveColorMatch_Click(object sender, ItemClickEventArgs e)
        {
            RemoveMatchButtonClick(sender, e);
        }

        private void MiRenameColorMatch_Click(object sender, ItemClickEventArgs e)
        {
            ShowEditor();
        }

        private void miAddEnvironment_Click(object sender, ItemClickEventArgs e)
        {
            AddEnvironmentButtonClick(sender, e);
        }

        private void miRemoveEnvironment_Click(object sender, ItemClickEventArgs e)
        {
            RemoveEnvironmentButtonClick(sender, e);
        }

        /// <summary>
        /// Turns the wildcard text into a regular expression by replacing * with .* and doubling
        /// backslashes. The pattern is built only to see whether Regex throws, and the object is
        /// discarded. For example, "srv[" fails with InvalidSymbolMessage and "db*" passes; values
        /// that are not strings are not checked.
        /// </summary>
        private void gvMappingTabColor_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            string value = e.Value as string;
            if (value != null)
            {
                try
                {
                    Regex regex = new Regex(value.Replace("*", ".*").Replace("\\", @"\\"), RegexOptions.IgnoreCase);
                }
                catch
                {
                    e.Valid = false;
                    e.ErrorText = InvalidSymbolMessage;
                }
            }
        }

        /// <summary>
        /// Trims the Server and Database values. When trimming changes the value, it writes the
        /// trimmed value back and returns; that write fires this handler again with the equal
        /// value, which then reaches ValidateMatches.
        /// </summary>
        private void gvMappingTabColor_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column == gvTabColorMatchGrid.Columns[DatabaseColumnName] || e.Column == gvTabColorMatchGrid.Columns[ServerColumnName])
            {
                string value = (e.Value).ToString();
                string validValue = value.Trim();

                if (validValue != value)
                {
                    gvTabColorMatchGrid.SetRowCellValue(e.RowHandle, e.Column.Caption, validValue); // Server, DataBase, Enviroment

                    return;
                }
            }

            ValidateMatches();
        }

        /// <summary>
        /// Same Delete-key rule as the match grid, applied to environments.
        /// </summary>
        private void gvEnvironmentGrid_ProcessGridKey(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Delete && gvEnvironmentGrid.ActiveEditor == null)
            {
                RemoveEnvironmentButtonClick(sender, e);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Resets the group to its defaults and rebuilds the match table; categories are left as
        /// they are.
        /// </summary>
        private void MiRevertColorMatch_Click(object sender, ItemClickEventArgs e)
        {
            ResetPage(group);
            UpdateMatchesDataSource();
        }

        /// <summary>
        /// Resets the provider and then reloads the category table and the selector from it.
        /// </summary>
        private void miResetToDefaultEnvironment_Click(object sender, ItemClickEventArgs e)
        {
            ResetCategoryToDefault();
            UpdateEnvironmentNamesInMatchesDataSource();
        }

        private void miRenameEnvironment_Click(object sender, ItemClickEventArgs e)
        {
            gvEnvironmentGrid.FocusedColumn = gvEnvironmentGrid.Columns[CategoryNameColumnName];
            gvEnvironmentGrid.ShowEditor();
        }

        /// <summary>
        /// Trims the name the same way the match grid does. Once the value is stable, it copies the
        /// name and colour onto the Category object, rebuilds the selector, revalidates, and
        /// refreshes the match grid so its Environment cells show the new name.
        /// </summary>
        private void gvEnvironmentGrid_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // ItemArray[0] is the Id because of the column order set in InitCategories; First
            // throws if no category has that Id.
            var id = (Guid)categoriesDataSource.Rows[e.RowHandle].ItemArray[0];

            // get category which is editing
            var editedCategory = (Category)categories.First(c => c.Id == id);

            var name = (string)categoriesDataSource.Rows[e.RowHandle].ItemArray[1];
            var validValue = name.Trim();

            if (validValue != name)
            {
                gvEnvironmentGrid.SetRowCellValue(e.RowHandle, CategoryNameColumnName, validValue); // Environment Name

                return;
            }

            // change edited category
            editedCategory.Name = name;
            editedCategory.Color = (Color)categoriesDataSource.Rows[e.RowHandle].ItemArray[2];

            UpdateEnvironmentsInEnvironmentGrid();
            ValidateCategories();

            gcTabColorMatchGrid.RefreshDataSource();
        }

        /// <summary>
        /// Both grids share one popup menu, so it is refilled with this grid's items each time
        /// before it is shown at the clicked point.
        /// </summary>
        private void gvEnvironmentGrid_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            FillPopupMenu(environmentButtonsItems);
            popupMenu.ShowPopup(barManager, gcEnvironmentGrid.PointToScreen(e.Point));
        }

        private void gvMappingTabColor_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            FillPopupMenu(systemButtonsItems);
            popupMenu.ShowPopup(barManager, gcTabColorMatchGrid.PointToScreen(e.Point));
        }

        /// <summary>
        /// Custom-draws only data cells (row handle of 0 or more) that have a non-empty error
        /// message; every other cell keeps the grid's normal painting.
        /// </summary>
        private void gvEnvironmentGrid_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            var cell = (GridCellInfo)e.Cell;

            if (cell.RowHandle < 0)
                return;

            if (environmentCellsToValidate.Count == 0)
                return;

            if (string.IsNullOrEmpty(environmentCellsToValidate.ErrorText(cell.Column.ColumnHandle, cell.RowHandle)))
                return;

            DrawErrorCell(e, cell);
        }

        private void gvMappingTabColor_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            var cell = (GridCellInfo)e.Cell;

            if (cell.RowHandle < 0)
                return;

            if (serverCellsToValidate.Count == 0)
                return;

            if (string.IsNullOrEmpty(serverCellsToValidate.ErrorText(cell.Column.ColumnHandle, cell.RowHandle)))
                return;

            DrawErrorCell(e, cell);
        }

        /// <summary>
        /// Gives each grid the tooltip text from its own error list.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl == gcTabColorMatchGrid)
            {
                ShowCellErrorToolTip(e, gcTabColorMatchGrid, serverCellsToValidate);
                return;
            }

            if (e.SelectedControl == gcEnvironmentGrid)
                ShowCellErrorToolTip(e, gcEnvironmentGrid, environmentCellsToValidate);
        }

        /// <summary>
        /// Sets a tooltip only when the mouse is over a data cell. The text is that cell's error
        /// message, which is null for a cell without an error.
        /// </summary>
        private static void ShowCellErrorToolTip(ToolTipControllerGetActiveObjectInfoEventArgs e, CustomGridControl grid, CellsToValidate cellsToValidate)
        {
            ToolTipControlInfo info = null;

            var view = grid.GetViewAt(e.ControlMousePosition) as GridView;
            if (view == null)
                return;

            GridHitInfo hitInfo = view.CalcHitInfo(e.ControlMousePosition);
            if (hitInfo.RowHandle >= 0 && hitInfo.HitTest == GridHitTest.RowCell)
            {
                // The key joins the hit-test name and the focused row handle, so the tooltip is
                // keyed to the focused row.
                string key = hitInfo.HitTest.ToString() + view.FocusedRowHandle.ToString();
                string text = cellsToValidate.ErrorText(hitInfo.Column.ColumnHandle, hitInfo.RowHandle);
                info = new ToolTipControlInfo(key, text);
            }

            if (info != null)
                e.Info = info;
        }

        /// <summary>
        /// Handled stops the default painting. The method fills the background, draws the error
        /// icon 5 pixels from the left and centred vertically, then draws the cell text after it.
        /// With bounds 100 wide and a 16-pixel icon, the text starts 5 pixels after the icon and is
        /// 74 wide.
        /// </summary>
        private void DrawErrorCell(RowCellCustomDrawEventArgs e, GridCellInfo cell)
        {
            e.Handled = true;
            e.Appearance.FillRectangle(e.Cache, e.Bounds);

            var iconBounds = new Rectangle(e.Bounds.Left + 5, e.Bounds.Top + (e.Bounds.Height - BaseEdit.DefaultErrorIcon.Height) / 2, BaseEdit.DefaultErrorIcon.Width, BaseEdit.DefaultErrorIcon.Height);
            e.Graphics.DrawImage(BaseEdit.DefaultErrorIcon, iconBounds);

            var textBounds = new Rectangle(iconBounds.Right + 5, e.Bounds.Top, e.Bounds.Width - iconBounds.Width - 10, e.Bounds.Height);
            e.Appearance.DrawString(e.Cache, cell.CellValue == null ? string.Empty : cell.CellValue.ToString(), textBounds);
        }

        /// <summary>
        /// Focuses the first recorded error in each grid, in insertion order. When both grids have
        /// errors, the environment grid is selected last and so keeps the focus.
        /// </summary>
        private void FocusInvalidCell()
        {
            if (serverCellsToValidate.Count > 0)
            {
                var cellToValidate = serverCellsToValidate.First();

                gcTabColorMatchGrid.Select();
                // Searches only visible columns, so an error on a hidden column moves the grid
                // selection but not the focused cell.
                foreach (GridColumn column in gvTabColorMatchGrid.VisibleColumns)
                    if (column.ColumnHandle == cellToValidate.ColumnHandle())
                    {
                        gvTabColorMatchGrid.FocusedColumn = column;
                        gvTabColorMatchGrid.FocusedRowHandle = cellToValidate.RowHandle();
                        break;
                    }
            }

            if (environmentCellsToValidate.Count > 0)
            {
                var cellToValidate = environmentCellsToValidate.First();

                gcEnvironmentGrid.Select();

                foreach (GridColumn column in gvEnvironmentGrid.VisibleColumns)
                {
                    if (column.ColumnHandle == cellToValidate.ColumnHandle())
                    {
                        gvEnvironmentGrid.FocusedColumn = column;
                        gvEnvironmentGrid.FocusedRowHandle = cellToValidate.RowHandle();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the whole bar manager's item collection before adding the given buttons, so only
        /// one grid's items are registered at a time.
        /// </summary>
        private void FillPopupMenu(List<BarButtonItem> items)
        {
            popupMenu.LinksPersistInfo.Clear();
            popupMenu.ItemLinks.Clear();
            barManager.Items.Clear();

            foreach (BarButtonItem item in items)
            {
                barManager.Items.Add(item);
                popupMenu.ItemLinks.Add(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the editors added in InitEditors together with the designer's
            // components.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tlpOptions = new TableLayoutPanel();
            ohSettings = new LabelControl();
            gcTabColorMatchGrid = new CustomGridControl();
            gvTabColorMatchGrid = new CustomGridView();
            barManager = new BarManager(components);
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            toolTipController = new DevExpress.Utils.ToolTipController(components);
            tlpColorButtons = new TableLayoutPanel();
            btnAddColorMatch = new DevExpress.XtraEditors.SimpleButton();
            btnRemoveColorMatch = new DevExpress.XtraEditors.SimpleButton();
            lbEnvironmentTitle = new LabelControl();
            tlpEnvironmentButtons = new TableLayoutPanel();
            btnAddEnvironment = new DevExpress.XtraEditors.SimpleButton();
            btnRemoveEnvironment = new DevExpress.XtraEditors.SimpleButton();
            gcEnvironmentGrid = new CustomGridControl();
            gvEnvironmentGrid = new CustomGridView();
            environmentImageSelector = new RepositoryItemImageComboBox();
            popupMenu = new PopupMenu(components);
            miAddColorMatch = new BarButtonItem();
            miRemoveColorMatch = new BarButtonItem();
            miRenameColorMatch = new BarButtonItem();
            miResetToDefaultColorMatch = new BarButtonItem();
            miAddEnvironment = new BarButtonItem();
            miRemoveEnvironment = new BarButtonItem();
            miRenameEnvironment = new BarButtonItem();
            miResetToDefaultEnvironment = new BarButtonItem();
            tlpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gcTabColorMatchGrid).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvTabColorMatchGrid).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            tlpColorButtons.SuspendLayout();
            tlpEnvironmentButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gcEnvironmentGrid).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvEnvironmentGrid).BeginInit();
            ((System.ComponentModel.ISupportInitialize)environmentImageSelector).BeginInit();
            ((System.ComponentModel.ISupportInitialize)popupMenu).BeginInit();
            SuspendLayout();
            // 
            // tlpOptions
            // 
            tlpOptions.AutoSize = true;
            tlpOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tlpOptions.ColumnCount = 2;
            tlpOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlpOptions.ColumnStyles.Add(new ColumnStyle());
            tlpOptions.Controls.Add(ohSettings, 0, 0);
            tlpOptions.Controls.Add(gcTabColorMatchGrid, 0, 1);
            tlpOptions.Controls.Add(tlpColorButtons, 1, 1);
            tlpOptions.Controls.Add(lbEnvironmentTitle, 0, 2);
            tlpOptions.Controls.Add(tlpEnvironmentButtons, 1, 3);
            tlpOptions.Controls.Add(gcEnvironmentGrid, 0, 3);
            tlpOptions.Dock = DockStyle.Fill;
            tlpOptions.Location = new System.Drawing.Point(0, 0);
            tlpOptions.Margin = new Padding(0);
            tlpOptions.Name = "tlpOptions";
            tlpOptions.Padding = new Padding(0, 0, 4, 0);
            tlpOptions.RowCount = 4;
            tlpOptions.RowStyles.Add(new RowStyle());
            tlpOptions.RowStyles.Add(new RowStyle());
            tlpOptions.RowStyles.Add(new RowStyle());
            tlpOptions.RowStyles.Add(new RowStyle());
            tlpOptions.Size = new System.Drawing.Size(465, 343);
            tlpOptions.TabIndex = 0;
            // 
            // ohSettings
            // 
            ohSettings.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            ohSettings.Appearance.Options.UseFont = true;
            ohSettings.AutoSizeMode = LabelAutoSizeMode.Vertical;
            tlpOptions.SetColumnSpan(ohSettings, 4);
            ohSettings.LineLocation = LineLocation.Bottom;
            ohSettings.LineVisible = true;
            ohSettings.Location = new System.Drawing.Point(0, 0);
            ohSettings.Margin = new Padding(0, 0, 0, 8);
            ohSettings.Name = "ohSettings";
            ohSettings.Size = new System.Drawing.Size(465, 13);
            ohSettings.TabIndex = 0;
            ohSettings.Text = "Environment Categories";
            ohSettings.ToolTip = "Assign environment category to the following servers and databases";
            // 
            // gcTabColorMatchGrid
            // 
            gcTabColorMatchGrid.CurrentPageOffset = 0;
            gcTabColorMatchGrid.Dock = DockStyle.Fill;
            gcTabColorMatchGrid.EditImmediatelly = false;
            gcTabColorMatchGrid.Location = new System.Drawing.Point(8, 21);
            gcTabColorMatchGrid.MainView = gvTabColorMatchGrid;
            gcTabColorMatchGrid.Margin = new Padding(8, 0, 0, 0);
            gcTabColorMatchGrid.MenuManager = barManager;
            gcTabColorMatchGrid.Name = "gcTabColorMatchGrid";
            gcTabColorMatchGrid.PopupMenu = null;
            gcTabColorMatchGrid.Size = new System.Drawing.Size(430, 140);
            gcTabColorMatchGrid.TabIndex = 1;
            gcTabColorMatchGrid.ToolTipController = toolTipController;
            gcTabColorMatchGrid.UseDisabledStatePainter = false;
            gcTabColorMatchGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvTabColorMatchGrid });
            gcTabColorMatchGrid.ProcessGridKey += new KeyEventHandler(gvMappingTabColor_ProcessGridKey);
            // 
            // gvTabColorMatchGrid
            // 
            gvTabColorMatchGrid.AllowEditorNullInput = false;
            gvTabColorMatchGrid.AllowReorderingDuringCustomization = false;
            gvTabColorMatchGrid.AlwaysShowHint = true;
            gvTabColorMatchGrid.BestFitMaxColumnsCount = 0;
            gvTabColorMatchGrid.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
            gvTabColorMatchGrid.DoubleClickSupressesClick = false;
            gvTabColorMatchGrid.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            gvTabColorMatchGrid.GridControl = gcTabColorMatchGrid;
            gvTabColorMatchGrid.KeepSelection = false;
            gvTabColorMatchGrid.Name = "gvTabColorMatchGrid";
            gvTabColorMatchGrid.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            gvTabColorMatchGrid.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            gvTabColorMatchGrid.OptionsBehavior.EditorShowMode = EditorShowMode.Click;
            gvTabColorMatchGrid.OptionsCustomization.AllowColumnMoving = false;
            gvTabColorMatchGrid.OptionsCustomization.AllowFilter = false;
            gvTabColorMatchGrid.OptionsCustomization.AllowGroup = false;
            gvTabColorMatchGrid.OptionsCustomization.AllowSort = false;
            gvTabColorMatchGrid.OptionsMenu.EnableColumnMenu = false;
            gvTabColorMatchGrid.OptionsMenu.EnableFooterMenu = false;
            gvTabColorMatchGrid.OptionsMenu.EnableGroupPanelMenu = false;
            gvTabColorMatchGrid.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            gvTabColorMatchGrid.OptionsMenu.ShowGroupSortSummaryItems = false;
            gvTabColorMatchGrid.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            gvTabColorMatchGrid.OptionsView.ShowGroupPanel = false;
            gvTabColorMatchGrid.OptionsView.ShowIndicator = false;
            gvTabColorMatchGrid.UseGdiPlusPainter = false;
            gvTabColorMatchGrid.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(gvMappingTabColor_CustomDrawCell);
            gvTabColorMatchGrid.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(gvMappingTabColor_PopupMenuShowing);
            gvTabColorMatchGrid.CellValueChanged += new CellValueChangedEventHandler(gvMappingTabColor_CellValueChanged);
            gvTabColorMatchGrid.ValidatingEditor += new BaseContainerValidateEditorEventHandler(gvMappingTabColor_ValidatingEditor);
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.MaxItemId = 0;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = barManager;
            barDockControlTop.Size = new System.Drawing.Size(465, 0);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 343);
            barDockControlBottom.Manager = barManager;
            barDockControlBottom.Size = new System.Drawing.Size(465, 0);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            barDockControlLeft.Manager = barManager;
            barDockControlLeft.Size = new System.Drawing.Size(0, 343);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(465, 0);
            barDockControlRight.Manager = barManager;
            barDockControlRight.Size = new System.Drawing.Size(0, 343);
            // 
            // toolTipController
            // 
            toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(toolTipController_GetActiveObjectInfo);
            // 
            // tlpColorButtons
            // 
            tlpColorButtons.AutoSize = true;
            tlpColorButtons.ColumnCount = 1;
            tlpColorButtons.ColumnStyles.Add(new ColumnStyle());
            tlpColorButtons.Controls.Add(btnAddColorMatch, 0, 0);
            tlpColorButtons.Controls.Add(btnRemoveColorMatch, 0, 1);
            tlpColorButtons.Location = new System.Drawing.Point(438, 21);
            tlpColorButtons.Margin = new Padding(0);
            tlpColorButtons.Name = "tlpColorButtons";
            tlpColorButtons.RowCount = 2;
            tlpColorButtons.RowStyles.Add(new RowStyle());
            tlpColorButtons.RowStyles.Add(new RowStyle());
            tlpColorButtons.Size = new System.Drawing.Size(27, 50);
            tlpColorButtons.TabIndex = 2;
            // 
            // btnAddColorMatch
            // 
            btnAddColorMatch.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            btnAddColorMatch.Location = new System.Drawing.Point(4, 0);
            btnAddColorMatch.Margin = new Padding(4, 0, 0, 4);
            btnAddColorMatch.Name = "btnAddColorMatch";
            btnAddColorMatch.Size = new System.Drawing.Size(23, 23);
            btnAddColorMatch.TabIndex = 2;
            btnAddColorMatch.ToolTip = "New Color Match";
            btnAddColorMatch.Click += new EventHandler(AddMatchButtonClick);
            // 
            // btnRemoveColorMatch
            // 
            btnRemoveColorMatch.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            btnRemoveColorMatch.Location = new System.Drawing.Point(4, 27);
            btnRemoveColorMatch.Margin = new Padding(4, 0, 0, 0);
            btnRemoveColorMatch.Name = "btnRemoveColorMatch";
            btnRemoveColorMatch.Size = new System.Drawing.Size(23, 23);
            btnRemoveColorMatch.TabIndex = 3;
            btnRemoveColorMatch.ToolTip = "Delete Color Match";
            btnRemoveColorMatch.Click += new EventHandler(RemoveMatchButtonClick);
            // 
            // lbEnvironmentTitle
            // 
            lbEnvironmentTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            lbEnvironmentTitle.Appearance.Options.UseFont = true;
            lbEnvironmentTitle.AutoSizeMode = LabelAutoSizeMode.Vertical;
            tlpOptions.SetColumnSpan(lbEnvironmentTitle, 2);
            lbEnvironmentTitle.LineLocation = LineLocation.Bottom;
            lbEnvironmentTitle.LineVisible = true;
            lbEnvironmentTitle.Location = new System.Drawing.Point(0, 169);
            lbEnvironmentTitle.Margin = new Padding(0, 8, 0, 8);
            lbEnvironmentTitle.Name = "lbEnvironmentTitle";
            lbEnvironmentTitle.Size = new System.Drawing.Size(465, 13);
            lbEnvironmentTitle.TabIndex = 4;
            lbEnvironmentTitle.Text = "Tabs Colors";
            lbEnvironmentTitle.ToolTip = "Assign tabs color to the following environment";
            // 
            // tlpEnvironmentButtons
            // 
            tlpEnvironmentButtons.AutoSize = true;
            tlpEnvironmentButtons.ColumnCount = 1;
            tlpEnvironmentButtons.ColumnStyles.Add(new ColumnStyle());
            tlpEnvironmentButtons.Controls.Add(btnAddEnvironment, 0, 0);
            tlpEnvironmentButtons.Controls.Add(btnRemoveEnvironment, 0, 1);
            tlpEnvironmentButtons.Location = new System.Drawing.Point(438, 190);
            tlpEnvironmentButtons.Margin = new Padding(0);
            tlpEnvironmentButtons.Name = "tlpEnvironmentButtons";
            tlpEnvironmentButtons.RowCount = 2;
            tlpEnvironmentButtons.RowStyles.Add(new RowStyle());
            tlpEnvironmentButtons.RowStyles.Add(new RowStyle());
            tlpEnvironmentButtons.Size = new System.Drawing.Size(27, 50);
            tlpEnvironmentButtons.TabIndex = 6;
            // 
            // btnAddEnvironment
            // 
            btnAddEnvironment.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            btnAddEnvironment.Location = new System.Drawing.Point(4, 0);
            btnAddEnvironment.Margin = new Padding(4, 0, 0, 4);
            btnAddEnvironment.Name = "btnAddEnvironment";
            btnAddEnvironment.Size = new System.Drawing.Size(23, 23);
            btnAddEnvironment.TabIndex = 6;
            btnAddEnvironment.ToolTip = "New Environment";
            btnAddEnvironment.Click += new EventHandler(AddEnvironmentButtonClick);
            // 
            // btnRemoveEnvironment
            // 
            btnRemoveEnvironment.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            btnRemoveEnvironment.Location = new System.Drawing.Point(4, 27);
            btnRemoveEnvironment.Margin = new Padding(4, 0, 0, 0);
            btnRemoveEnvironment.Name = "btnRemoveEnvironment";
            btnRemoveEnvironment.Size = new System.Drawing.Size(23, 23);
            btnRemoveEnvironment.TabIndex = 7;
            btnRemoveEnvironment.ToolTip = "Delete Environment";
            btnRemoveEnvironment.Click += new EventHandler(RemoveEnvironmentButtonClick);
            // 
            // gcEnvironmentGrid
            // 
            gcEnvironmentGrid.CurrentPageOffset = 0;
            gcEnvironmentGrid.Dock = DockStyle.Fill;
            gcEnvironmentGrid.EditImmediatelly = false;
            gcEnvironmentGrid.Location = new System.Drawing.Point(8, 190);
            gcEnvironmentGrid.MainView = gvEnvironmentGrid;
            gcEnvironmentGrid.Margin = new Padding(8, 0, 0, 0);
            gcEnvironmentGrid.MenuManager = barManager;
            gcEnvironmentGrid.Name = "gcEnvironmentGrid";
            gcEnvironmentGrid.PopupMenu = null;
            gcEnvironmentGrid.Size = new System.Drawing.Size(430, 153);
            gcEnvironmentGrid.TabIndex = 5;
            gcEnvironmentGrid.ToolTipController = toolTipController;
            gcEnvironmentGrid.UseDisabledStatePainter = false;
            gcEnvironmentGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvEnvironmentGrid });
            gcEnvironmentGrid.ProcessGridKey += new KeyEventHandler(gvEnvironmentGrid_ProcessGridKey);
            // 
            // gvEnvironmentGrid
            // 
            gvEnvironmentGrid.AllowEditorNullInput = false;
            gvEnvironmentGrid.AllowReorderingDuringCustomization = false;
            gvEnvironmentGrid.AlwaysShowHint = true;
            gvEnvironmentGrid.BestFitMaxColumnsCount = 0;
            gvEnvironmentGrid.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
            gvEnvironmentGrid.DoubleClickSupressesClick = false;
            gvEnvironmentGrid.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            gvEnvironmentGrid.GridControl = gcEnvironmentGrid;
            gvEnvironmentGrid.KeepSelection = false;
            gvEnvironmentGrid.Name = "gvEnvironmentGrid";
            gvEnvironmentGrid.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            gvEnvironmentGrid.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            gvEnvironmentGrid.OptionsBehavior.EditorShowMode = EditorShowMode.Click;
            gvEnvironmentGrid.OptionsCustomization.AllowColumnMoving = false;
            gvEnvironmentGrid.OptionsCustomization.AllowFilter = false;
            gvEnvironmentGrid.OptionsCustomization.AllowGroup = false;
            gvEnvironmentGrid.OptionsCustomization.AllowSort = false;
            gvEnvironmentGrid.OptionsMenu.EnableColumnMenu = false;
            gvEnvironmentGrid.OptionsMenu.EnableFooterMenu = false;
            gvEnvironmentGrid.OptionsMenu.EnableGroupPanelMenu = false;
            gvEnvironmentGrid.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            gvEnvironmentGrid.OptionsMenu.ShowGroupSortSummaryItems = false;
            gvEnvironmentGrid.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            gvEnvironmentGrid.OptionsView.ShowGroupPanel = false;
            gvEnvironmentGrid.OptionsView.ShowIndicator = false;
            gvEnvironmentGrid.UseGdiPlusPainter = false;
            gvEnvironmentGrid.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(gvEnvironmentGrid_CustomDrawCell);
            gvEnvironmentGrid.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(gvEnvironmentGrid_PopupMenuShowing);
            gvEnvironmentGrid.CellValueChanged += new CellValueChangedEventHandler(gvEnvironmentGrid_CellValueChanged);
            // 
            // environmentImageSelector
            // 
            environmentImageSelector.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            environmentImageSelector.Name = "environmentComboBox";
            // 
            // popupMenu
            // 
            popupMenu.Manager = barManager;
            popupMenu.Name = "popupMenu";
            // 
            // miAddColorMatch
            // 
            miAddColorMatch.Caption = "&New Color Match";
            miAddColorMatch.Id = 0;
            miAddColorMatch.Name = "miAddColorMatch";
            // 
            // miRemoveColorMatch
            // 
            miRemoveColorMatch.Caption = "&Delete Color Match";
            miRemoveColorMatch.Id = 1;
            miRemoveColorMatch.Name = "miRemoveColorMatch";
            // 
            // miRenameColorMatch
            // 
            miRenameColorMatch.Caption = "R&ename Color Match";
            miRenameColorMatch.Id = 2;
            miRenameColorMatch.Name = "miRenameColorMatch";
            // 
            // miResetToDefaultColorMatch
            // 
            miResetToDefaultColorMatch.Caption = "Rese&t To Default";
            miResetToDefaultColorMatch.Id = 3;
            miResetToDefaultColorMatch.Name = "miResetToDefaultColorMatch";
            // 
            // miAddEnvironment
            // 
            miAddEnvironment.Caption = "&New Environment";
            miAddEnvironment.Id = 0;
            miAddEnvironment.Name = "miAddEnvironment";
            // 
            // miRemoveEnvironment
            // 
            miRemoveEnvironment.Caption = "&Delete Environment";
            miRemoveEnvironment.Id = 1;
            miRemoveEnvironment.Name = "miRemoveEnvironment";
            // 
            // miRenameEnvironment
            // 
            miRenameEnvironment.Caption = "R&ename Environment";
            miRenameEnvironment.Id = 2;
            miRenameEnvironment.Name = "miRenameEnvironment";
            // 
            // miResetToDefaultEnvironment
            // 
            miResetToDefaultEnvironment.Caption = "Rese&t To Default";
            miResetToDefaultEnvironment.Id = 3;
            miResetToDefaultEnvironment.Name = "miResetToDefaultEnvironment";
            // 
            // TabColorOptionsPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Controls.Add(tlpOptions);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Name = "TabColorOptionsPage";
            Size = new System.Drawing.Size(465, 343);
            tlpOptions.ResumeLayout(false);
            tlpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)gcTabColorMatchGrid).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvTabColorMatchGrid).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            tlpColorButtons.ResumeLayout(false);
            tlpEnvironmentButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gcEnvironmentGrid).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvEnvironmentGrid).EndInit();
            ((System.ComponentModel.ISupportInitialize)environmentImageSelector).EndInit();
            ((System.ComponentModel.ISupportInitialize)popupMenu).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Replaces the designer's literal captions and tooltips with resource strings.
        /// </summary>
        private void ReinitializeComponent()
        {
            lbEnvironmentTitle.Text = MsZalbeLiaRes.TabColorOptionsPage_lbEnvironmentTitle_Text;
            btnAddColorMatch.ToolTip = MsZalbeLiaRes.TabColorOptionsPage_btnAddColorMatch_ToolTip;
            btnRemoveColorMatch.ToolTip = MsZalbeLiaRes.TabColorOptionsPage_btnRemoveColorMatch_ToolTip;
            btnAddEnvironment.ToolTip = MsZalbeLiaRes.TabColorOptionsPage_btnAddEnvironment_ToolTip;
            btnRemoveEnvironment.ToolTip = MsZalbeLiaRes.TabColorOptionsPage_btnRemoveEnvironment_ToolTip;
            miAddColorMatch.Caption = MsZalbeLiaRes.TabColorOptionsPage_miAddColorMatch_Caption;
            miRemoveColorMatch.Caption = MsZalbeLiaRes.TabColorOptionsPage_miRemoveColorMatch_Caption;
            miRenameColorMatch.Caption = MsZalbeLiaRes.TabColorOptionsPage_miRenameColorMatch_Caption;
            miResetToDefaultColorMatch.Caption = MsZalbeLiaRes.TabColorOptionsPage_miResetToDefaultColorMatch_Caption;
            miAddEnvironment.Caption = MsZalbeLiaRes.TabColorOptionsPage_miAddEnvironment_Caption;
            miRemoveEnvironment.Caption = MsZalbeLiaRes.TabColorOptionsPage_miRemoveEnvironment_Caption;
            miRenameEnvironment.Caption = MsZalbeLiaRes.TabColorOptionsPage_miRenameEnvironment_Caption;
            miResetToDefaultEnvironment.Caption = MsZalbeLiaRes.TabColorOptionsPage_miResetToDefaultEnvironment_Caption;
            ohSettings.Text = MsZalbeLiaRes.TabColorOptionsPage_ohSettings_Text;
            ohSettings.ToolTip = MsZalbeLiaRes.TabColorOptionsPage_ohSettings_ToolTip;
            lbEnvironmentTitle.ToolTip = MsZalbeLiaRes.TabColorOptionsPage_lbEnvironmentTitle_ToolTip;
        }
        #endregion

        /// <summary>
        /// Container of disposable components; Dispose releases everything added to it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tlpOptions;
        private TableLayoutPanel tlpColorButtons;
        private TableLayoutPanel tlpEnvironmentButtons;
        private LabelControl lbEnvironmentTitle;
        private CustomGridControl gcTabColorMatchGrid;
        private CustomGridView gvTabColorMatchGrid;
        private CustomGridControl gcEnvironmentGrid;
        private CustomGridView gvEnvironmentGrid;
        private SimpleButton btnAddColorMatch;
        private SimpleButton btnRemoveColorMatch;
        private SimpleButton btnAddEnvironment;
        private SimpleButton btnRemoveEnvironment;
        /// <summary>
        /// Editor for the Environment column; its items are rebuilt by
        /// UpdateEnvironmentsInEnvironmentGrid.
        /// </summary>
        private RepositoryItemImageComboBox environmentImageSelector;
        /// <summary>
        /// Shared by the Database column and the environment name column.
        /// </summary>
        private RepositoryItemTextEdit databaseEditor;
        private BarManager barManager;
        private PopupMenu popupMenu;
        private BarButtonItem miAddColorMatch;
        private BarButtonItem miRemoveColorMatch;
        private BarButtonItem miRenameColorMatch;
        private BarButtonItem miResetToDefaultColorMatch;
        private BarButtonItem miAddEnvironment;
        private BarButtonItem miRemoveEnvironment;
        private BarButtonItem miRenameEnvironment;
        private BarButtonItem miResetToDefaultEnvironment;
        private LabelControl ohSettings;
        /// <summary>
        /// Created in InitEditors and not in InitializeComponent; it becomes the Server column's
        /// editor.
        /// </summary>
        private RepositoryItemComboBox environmentCombo;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// Shared by both grids; toolTipController_GetActiveObjectInfo tells them apart by the
        /// selected control.
        /// </summary>
        private ToolTipController toolTipController;
    }
}
