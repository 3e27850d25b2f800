/*
 * Edits document categories in a grid bound to an in-memory DataTable, then writes the edits back
 * to a category provider. LoadToControls fetches the category and image providers for the page's
 * container, fills the table sorted by name and keeps a copy of it. Names are checked when a cell
 * editor closes and again across all rows before changes are applied. ApplyCategory reconciles a
 * table with the provider: it updates matching categories, removes unmatched ones and adds the
 * leftover rows. ApplyChanges passes the edited table to it, and DiscardChanges passes the copy.
 * LoadToControls must run before apply, discard or reset, because they use the providers it sets.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using Devart.Shell.Common;
using Devart.Shell.Common.Category;
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using GridView = DevExpress.XtraGrid.Views.Grid.GridView;

namespace Devart.Shell.OptionPages
{
  internal class DocumentCategoriesOptionsPage : BaseOptionsControl
  {    
    #region class CategoryErrorException

    /// <summary>
    /// Carries the grid row handle of the invalid row, so BeforeApplyChanges can focus and select
    /// that row.
    /// </summary>
    class CategoryErrorException : ApplicationException
    {
      public CategoryErrorException() 
        : base()
      {
      }

      public CategoryErrorException(int rowHandle, string errorMessage)
        : base (errorMessage)
      {
        RowHandle = rowHandle;
      }
      
      public int RowHandle { get; set; }
    }


    #endregion
    
    #region Fields

    /// <summary>
    /// These column names are shared by the table schema, the grid columns and the reconciliation
    /// in ApplyCategory.
    /// </summary>
    const string colId = "Id";

    const string colName = "Name";

    const string colShape = "Shape";

    const string colColor = "Color";

    private CustomGridControl gcCategories;
    private CustomGridView gvCategories;
    private TableLayoutPanel tlpLayout;
    private DevExpress.XtraEditors.SimpleButton btNewCategory;
    private DevExpress.XtraEditors.SimpleButton btDeleteCategory;
    private DevExpress.XtraEditors.SimpleButton btResetDefaults;
    private System.ComponentModel.IContainer components;    
    private BarManager barManager;
    private PopupMenu popupMenu;
    private BarButtonItem miNewCategory;
    private BarButtonItem miDeleteCategory;
    private BarButtonItem miResetDefaults;
    private ImageList imageList;    
    private DataTable content;
    /// <summary>
    /// Copy of content taken at load. ApplyCategory removes matched rows from the table it gets, so
    /// after DiscardChanges this no longer holds the full copy until LoadToControls runs again.
    /// </summary>
    private DataTable initContent;
    private ICategoryProvider categoryProvider;
    private ICategoryImageProvider imageProvider;    
    /// <summary>
    /// Error text from the latest name validation, which ValidateControls reuses.
    /// </summary>
    private string categoryErorrMessage;
    private Color shapesColor;    
    #endregion

    #region Constructor/Destructor

    public DocumentCategoriesOptionsPage()
    {
      InitializeComponent();

      InitializeStrings();
      
      // Must be set before SetupGridColumns, which draws the shape combo box images in this color.
      shapesColor = Color.DarkGray;
      if (ServiceManager.VisualStyle != null)
      {
        shapesColor = ServiceManager.VisualStyle.GetColor(SkinColors.ColorOfShapeInDocumentCategoriesOptionsPage);
      }

      content = new DataTable();
      content.Locale = CultureInfo.InvariantCulture;
      content.Columns.Add(colId, typeof(Guid));
      content.Columns.Add(new DataColumn(colName, typeof(String)) { Unique = true });
      content.Columns.Add(colShape, typeof(int));
      content.Columns.Add(colColor, typeof(object));

      gcCategories.DataSource = content;

      // Creates grid columns from the table schema, so SetupGridColumns can look them up by field
      // name.
      gvCategories.PopulateColumns();

      SetupGridColumns();
    }

    #endregion    
    
    #region Components

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Properties

    public override string HelpKeyword 
    {
      get { return CommonHelpKeywords.OptionsEnvironmentDocumentCategories; }
    }

    #endregion

    #region Methods

    public override void ApplyChanges()
    {
      base.ApplyChanges();
      ApplyCategory(content);
    }

    public override bool BeforeApplyChanges(IWin32Window owner)
    {
      // Commits a pending cell edit, so CheckValues sees the value being typed.
      gvCategories.CloseEditor();

      try
      {
        // Clears the selection so that, on failure, only the offending row ends up selected.
        foreach (int handle in gvCategories.GetSelectedRows())
        {
          gvCategories.UnselectRow(handle);
        }
        CheckValues();
        
      }
      catch (CategoryErrorException ex)
      {
        // On an invalid name, shows the error, puts the name cell in edit mode on that row and
        // returns false to block the apply.
        ServiceManager.Messages.ShowError(owner, ex);
        gvCategories.SelectRow(ex.RowHandle);
        gvCategories.FocusedRowHandle = ex.RowHandle;
        gvCategories.FocusedColumn = gvCategories.Columns[colName];
        gvCategories.ShowEditor();
        return false;
      }
      return base.BeforeApplyChanges(owner);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();
      ApplyCategory(initContent);
    }

    public override void LoadToControls()
    {
      ICategoryService categoryService = ServiceManager.GetService<ICategoryService>();
      categoryProvider = categoryService.GetCategoryProvider(ContainerId);      
      imageProvider = categoryService.GetCategoryImageProvider(ContainerId);

      base.LoadToControls();

      // Rebinds because ApplyCategory sets the grid's DataSource to null.
      gcCategories.DataSource = content;      
      FillGrid();

      // Copy duplicates both schema and rows, so later grid edits leave this copy unchanged.
      initContent = content.Copy();
    }

    public override bool ValidateControls()
    {
      // ValidateEditor fails when gvCategories_ValidatingEditor marks the value invalid, and that
      // handler stores the message used here.
      if (!gvCategories.ValidateEditor())
      {
        throw new MessageException(categoryErorrMessage);
      }
      return base.ValidateControls();
    }

    #endregion

    #region Event Handlers

    private void SetupGridColumns()
    {
      RepositoryItemTextEdit riNameEdit = new RepositoryItemTextEdit();
      riNameEdit.ValidateOnEnterKey = true;
      gvCategories.Columns[colName].ColumnEdit = riNameEdit;
      // Adding the repository items to components lets Dispose release them with the container.
      components.Add(riNameEdit);

      RepositoryItemImageComboBox riComboBox = new RepositoryItemImageComboBox();
      CreateShapeComboBoxItems(riComboBox);
      riComboBox.HideSelection = false;
      gvCategories.Columns[colShape].ColumnEdit = riComboBox;
      components.Add(riComboBox);

      RepositoryItemColorEdit riColorEdit = new RepositoryItemColorEdit();
      riColorEdit.ShowSystemColors = false;
      gvCategories.Columns[colColor].ColumnEdit = riColorEdit;

      // Id is kept in the table for matching in ApplyCategory but is not shown.
      gvCategories.Columns[colId].Visible = false;
      
      gvCategories.Columns[colName].Caption = ShellRes.EnvDocumentCategoriesOptions_colCategory_Caption;
      gvCategories.Columns[colShape].Caption = ShellRes.EnvDocumentCategoriesOptions_colShape_Caption;
      gvCategories.Columns[colColor].Caption = ShellRes.EnvDocumentCategoriesOptions_colColor_Caption;

      components.Add(riColorEdit);
    }

    /// <summary>
    /// Reloads content from the provider inside BeginUpdate/EndUpdate, so the grid redraws once.
    /// The finally block ends the update even if loading throws.
    /// </summary>
    private void FillGrid()
    {      
      gvCategories.BeginUpdate();
      content.Clear();
      try
      {
        // The SortedList orders rows by name, and Add throws if two provider categories share a
        // name.
        SortedList<string, ICategory> sortedCategories = new SortedList<string, ICategory>();

        foreach (ICategory category in categoryProvider.GetCategories())
        {
          sortedCategories.Add(category.Name, category);
        }

        foreach (ICategory category in sortedCategories.Values)
        {
          content.Rows.Add(new object[] { category.Id, category.Name, (int)category.Shape, category.Color });
        }
      }
      finally
      {
        gvCategories.EndUpdate();
      }
    }

    /// <summary>
    /// Matches by Id when the row has a non-empty Id, and by name only when the row's Id is
    /// Guid.Empty. Example: a row with an empty Id and the name "X" matches a category named "X"
    /// whatever its Id. The first match wins, and null means no row matches.
    /// </summary>
    private DataRow FindCategoryRowByIdOrName(Guid id, string name, DataTable table)
    {
      foreach (DataRow row in table.Rows)
      {
        Guid categoryId = (Guid)row[colId];
        string categoryName = row[colName] as string;
        if ((categoryId != Guid.Empty) && (categoryId == id))
        {
          return row;
        }
        else if ((categoryId == Guid.Empty) && (categoryName == name))
        {
          return row;
        }
      }
      return null;
    }

    private void CreateShapeComboBoxItems(RepositoryItemImageComboBox cbShapes)
    {
      //Create  bitmap for shape
      ICategoryImageProvider imageProvider = new CategoryImageProvider();

      cbShapes.SmallImages = imageList;
      Array shapes = Enum.GetValues(typeof(CategoryShape));
      ImageComboBoxItem[] cbItems = new ImageComboBoxItem[shapes.Length];
      for (int i = 0; i < shapes.Length; i++)
      {
        CategoryShape shapeType = (CategoryShape)shapes.GetValue(i);

        // A temporary category with an empty name exists only to render the shape in shapesColor.
        Category category = new Category(Guid.NewGuid(), string.Empty, shapeType, shapesColor);

        imageList.Images.Add(imageProvider.GetImage(category));
        // The item value is the loop index i, and the images are added to imageList in the same
        // order. The Shape column therefore stores that index, which ApplyCategory casts to
        // CategoryShape.
        cbItems[i] = new ImageComboBoxItem(i);
      }
      cbShapes.Items.AddRange(cbItems);
    }

    /// <summary>
    /// Detaches the grid and resets cached images. Each provider category is updated from its
    /// matching row, which is then removed from the table, or is removed from the provider if no
    /// row matches. Because matched rows are removed first, only new rows remain for the add loop.
    /// The table passed in is modified.
    /// </summary>
    private void ApplyCategory(DataTable categoryContent)
    {
      gcCategories.DataSource = null;
      imageProvider.Reset();

      foreach (ICategory oldCategory in categoryProvider.GetCategories())
      {
        DataRow row = FindCategoryRowByIdOrName(oldCategory.Id, oldCategory.Name, categoryContent);
        if (row != null)
        {
          string newName = (string)row[colName];
          CategoryShape newShape = (CategoryShape)row[colShape];
          Color newColor = (Color)row[colColor];
          // The old Id is kept even when the row was matched by name.
          categoryProvider.Update(oldCategory.Id, new Category(oldCategory.Id, newName, newShape, newColor));
          categoryContent.Rows.Remove(row);
        }
        else
        {
          categoryProvider.Remove(oldCategory);
        }
      }

      foreach (DataRow row in categoryContent.Rows)
      {
        Guid id = (Guid) row[colId];
        string name = (string)row[colName];
        CategoryShape shape = (CategoryShape)row[colShape];
        Color color = (Color) row[colColor];
        categoryProvider.Add(new Category(id, name, shape, color));
      }
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
      this.gcCategories = new CustomGridControl();
      this.gvCategories = new CustomGridView();
      this.btNewCategory = new DevExpress.XtraEditors.SimpleButton();
      this.btDeleteCategory = new DevExpress.XtraEditors.SimpleButton();
      this.btResetDefaults = new DevExpress.XtraEditors.SimpleButton();
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      this.miNewCategory = new DevExpress.XtraBars.BarButtonItem();
      this.miDeleteCategory = new DevExpress.XtraBars.BarButtonItem();
      this.miResetDefaults = new DevExpress.XtraBars.BarButtonItem();
      this.imageList = new ImageList(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.gcCategories)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvCategories)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
      this.tlpLayout.SuspendLayout();
      this.SuspendLayout();
      
      imageList.ColorDepth = ColorDepth.Depth32Bit;
      imageList.ImageSize = new Size(16, 16);
      
      this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpLayout.ColumnCount = 3;
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpLayout.Controls.Add(this.gcCategories, 0, 0);
      this.tlpLayout.SetColumnSpan(this.gcCategories, 3);
      this.tlpLayout.Controls.Add(this.btNewCategory, 0, 1);
      this.tlpLayout.Controls.Add(this.btDeleteCategory, 1, 1);
      this.tlpLayout.Controls.Add(this.btResetDefaults, 2, 1);
      this.tlpLayout.Name = "tlpLayout";
      this.tlpLayout.RowCount = 2;
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.TabIndex = 0;
      // 
      // gcCategories
      // 
      this.gcCategories.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
      this.gcCategories.Margin = new Padding(0);
      this.gcCategories.MenuManager = this.barManager;
      this.gcCategories.MainView = this.gvCategories;
      this.gcCategories.Name = "gcProfiles";
      this.gcCategories.Size = new System.Drawing.Size(462, 250);
      this.gcCategories.TabIndex = 2;
      this.gcCategories.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCategories});
      // 
      // gvCategories
      // 
      this.gvCategories.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.gvCategories.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.gvCategories.GridControl = this.gcCategories;
      this.gvCategories.Name = "gvCategories";
      this.gvCategories.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvCategories.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
      this.gvCategories.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
      this.gvCategories.OptionsBehavior.Editable = true;
      this.gvCategories.OptionsCustomization.AllowColumnMoving = false;
      this.gvCategories.OptionsCustomization.AllowFilter = false;
      this.gvCategories.OptionsCustomization.AllowGroup = false;
      this.gvCategories.OptionsCustomization.AllowSort = false;
      this.gvCategories.OptionsMenu.EnableColumnMenu = false;
      this.gvCategories.OptionsMenu.EnableFooterMenu = false;
      this.gvCategories.OptionsMenu.EnableGroupPanelMenu = false;
      this.gvCategories.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
      this.gvCategories.OptionsMenu.ShowGroupSortSummaryItems = false;
      this.gvCategories.OptionsNavigation.UseTabKey = true;
      this.gvCategories.OptionsView.ShowGroupPanel = false;
      this.gvCategories.OptionsView.ShowIndicator = false;
      this.gvCategories.OptionsSelection.EnableAppearanceFocusedCell = true;
      this.gvCategories.OptionsSelection.EnableAppearanceFocusedRow = true;
      this.gvCategories.OptionsSelection.MultiSelect = true;
      this.gvCategories.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
      this.gvCategories.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gvCategories_PopupMenuShowing);
      this.gvCategories.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.gvCategories_ValidatingEditor);
      this.gvCategories.KeyUp += new KeyEventHandler(gvCategories_KeyUp);      
      // 
      // btNewCategory
      // 
      this.btNewCategory.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
      this.btNewCategory.Margin = new Padding(0, 8, 8, 8);
      this.btNewCategory.Name = "btNewCategory";
      this.btNewCategory.Size = new System.Drawing.Size(118, 23);
      this.btNewCategory.TabIndex = 3;
      this.btNewCategory.Text = "&New Category";
      this.btNewCategory.Click += new System.EventHandler(this.btNewCategory_Click);
      // 
      // btDeleteCategory
      // 
      this.btDeleteCategory.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
      this.btDeleteCategory.Margin = new Padding(0, 8, 8, 8);
      this.btDeleteCategory.Name = "btRemoveCategory";
      this.btDeleteCategory.Size = new System.Drawing.Size(118, 23);
      this.btDeleteCategory.TabIndex = 4;
      this.btDeleteCategory.Text = "&Delete Category";
      this.btDeleteCategory.Click += new EventHandler(btDeleteCategory_Click);
      // 
      // btResetDefaults
      // 
      this.btResetDefaults.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.btResetDefaults.Margin = new Padding(0, 8, 0, 8);
      this.btResetDefaults.Name = "btResetDefaults";
      this.btResetDefaults.Size = new System.Drawing.Size(155, 23);
      this.btResetDefaults.TabIndex = 5;
      this.btResetDefaults.Text = "&Reset to Default";
      this.btResetDefaults.Click += new System.EventHandler(this.btResetDefaults_Click);
      // 
      // barManager
      // 
      this.barManager.Form = this;
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.miNewCategory,
            this.miDeleteCategory,
            this.miResetDefaults});
      this.barManager.MaxItemId = 6;
      // 
      // miNewCategory
      // 
      this.miNewCategory.Caption = "&New Category";
      this.miNewCategory.Id = 0;
      this.miNewCategory.Name = "miNewCategory";
      this.miNewCategory.Glyph = ServiceManager.Images.GetImage(ImageIndex.NewCategory);
      this.miNewCategory.ItemClick += new ItemClickEventHandler(btNewCategory_Click);
      // 
      // miDeleteCategory
      // 
      this.miDeleteCategory.Caption = "&Delete Category";
      this.miDeleteCategory.Id = 1;
      this.miDeleteCategory.Name = "miRemoveCategory";
      this.miDeleteCategory.Glyph = ServiceManager.Images.GetImage(ImageIndex.Drop);
      this.miDeleteCategory.ItemClick += new ItemClickEventHandler(btDeleteCategory_Click);
      // 
      // miResetDefaults
      // 
      this.miResetDefaults.Caption = "&Reset To Default";
      this.miResetDefaults.Id = 2;
      this.miResetDefaults.Name = "miResetDefaults";
      this.miResetDefaults.Glyph = ServiceManager.Images.GetImage(ImageIndex.Preview);
      this.miResetDefaults.ItemClick += new ItemClickEventHandler(btResetDefaults_Click);
      // 
      // popupMenu
      // 
      this.popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miNewCategory),
            new DevExpress.XtraBars.LinkPersistInfo(this.miDeleteCategory),
            new DevExpress.XtraBars.LinkPersistInfo(this.miResetDefaults)});
      this.popupMenu.Manager = barManager;
      this.popupMenu.Name = "popupMenu";
      // 
      // EnvDocumentCategoriesOptions
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;      
      this.Name = "EnvDocumentCategoriesOptions";
      this.Size = new System.Drawing.Size(420, 291);
      this.Controls.Add(this.tlpLayout);
      ((System.ComponentModel.ISupportInitialize)(this.gcCategories)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvCategories)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    void InitializeStrings()
    {
      btNewCategory.Text = ShellRes.CategoryErrorException_btNewCategory_Text;
      btDeleteCategory.Text = ShellRes.CategoryErrorException_btDeleteCategory_Text;
      btResetDefaults.Text = ShellRes.CategoryErrorException_btResetDefaults_Text;

      miNewCategory.Caption = ShellRes.CategoryErrorException_miNewCategory_Caption;
      miDeleteCategory.Caption = ShellRes.CategoryErrorException_miDeleteCategory_Caption;
      miResetDefaults.Caption = ShellRes.CategoryErrorException_miResetDefaults_Caption;
    }

    /// <summary>
    /// The shape cycles with the row count: with 5 shapes and 7 rows, 7 % 5 gives shape 2.
    /// random.Next(139) yields 0 to 138, so the KnownColor index lies between 28 and 166.
    /// </summary>
    void btNewCategory_Click(object sender, EventArgs e)
    {
      Random random = new Random();
      int typesCount = Enum.GetValues(typeof(CategoryShape)).Length;
      int shape = gvCategories.RowCount % typesCount;

      gvCategories.AddNewRow();
      //Note: row in edit mode is not added to dataset
      //so we need to setup row values here.
      gvCategories.SetFocusedRowCellValue(colId, Guid.NewGuid());
      gvCategories.SetFocusedRowCellValue(colName, string.Empty);
      gvCategories.SetFocusedRowCellValue(colShape, shape);
      gvCategories.SetFocusedRowCellValue(colColor, Color.FromKnownColor((KnownColor)(random.Next(139) + 28)));
      gvCategories.FocusedRowHandle = DevExpress.XtraGrid.GridControl.NewItemRowHandle;
      gvCategories.FocusedColumn = gvCategories.Columns[colName];
      gvCategories.ShowEditor();
      // Marks the editor as modified, so the empty name goes through gvCategories_ValidatingEditor
      // when the editor closes.
      gvCategories.ActiveEditor.IsModified = true;      
      gvCategories.SelectRow (gvCategories.FocusedRowHandle);
    }

    /// <summary>
    /// Deletes all selected rows after confirmation, then selects the focused row so a selection
    /// remains.
    /// </summary>
    void btDeleteCategory_Click(object sender, EventArgs e)
    {
      if (gvCategories.SelectedRowsCount > 0)  
      {
        if (ServiceManager.Messages.AskQuestion(this, ShellSR.ProviderCategoryRemoveQuestion))
        {
          gvCategories.DeleteSelectedRows();
          gvCategories.SelectRow(gvCategories.FocusedRowHandle);
        }
      }
    }

    /// <summary>
    /// The Delete key goes through the menu item, so it shows the same confirmation as the button.
    /// </summary>
    void gvCategories_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
        miDeleteCategory.PerformClick();
    }

    void btResetDefaults_Click(object sender, EventArgs e)
    {
      if (ServiceManager.Messages.AskQuestion(this, ShellSR.ProviderCategoryResetToDefaultsQuestion))
      {
        // Resets the images, restores the provider's defaults and reloads the grid. This changes
        // the provider at once rather than waiting for ApplyChanges.
        imageProvider.Reset();
        (categoryProvider as CategoryProvider).ResetToDefaults();
        FillGrid();
      }
    }

    void gvCategories_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
    {
      // Shows this page's own menu at the click point, converted from grid coordinates to screen
      // coordinates.
      popupMenu.ShowPopup(barManager, gcCategories.PointToScreen(e.Point));
    }

    void gvCategories_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
    {
      // Only the name column is checked. An empty name or a duplicate name is rejected, and the
      // error text is stored each time a name is validated.
      if (gvCategories.FocusedColumn.FieldName == colName)
      {
        string name = (string)e.Value;

        if (string.IsNullOrEmpty(name))
        {
          e.Valid = false;
          e.ErrorText = ShellSR.CategoryEmptyNameError;
        }
        else if (!IsNameUnique(name, gvCategories.GetDataSourceRowIndex(gvCategories.FocusedRowHandle)))
        {
          e.Valid = false;
          e.ErrorText = ShellSR.CategoryUniqueNameError;
        }

        categoryErorrMessage = e.ErrorText;
      }
    }

    /// <summary>
    /// Scans the table rows in order, with rowIndex tracking each row's position. An exceptRowIndex
    /// of -1 excludes no row. Example: with the names "A" and "b", checking "B" with exceptRowIndex
    /// 1 skips row 1 and returns true.
    /// </summary>
    bool IsNameUnique(string name, int exceptRowIndex = -1)
    {
      int rowIndex = 0;
      foreach (DataRow row in content.Rows)
      {
        // The comparison ignores case, as the unique constraint on the table does.
        if ((string.Compare(row[colName].ToString(), name, content.Locale, CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth) == 0) && (exceptRowIndex != rowIndex))
        {
          return false;
        }
        rowIndex++;
      }
      return true;
    }

    /// <summary>
    /// Checks rows in table order and throws for the first empty or duplicate name. In a duplicate
    /// pair, the earlier row is reported, because it is compared against the later one.
    /// </summary>
    void CheckValues()
    {
      for (int i = 0; i < content.Rows.Count; i++)
      {
        int rowHandle = gvCategories.GetRowHandle(i);
        string name = content.Rows[i][colName].ToString();

        if (string.IsNullOrEmpty(name))
        {
          throw new CategoryErrorException(rowHandle, ShellSR.CategoryEmptyNameError);
        }
        if (!IsNameUnique(name, i))
        {
          throw new CategoryErrorException(rowHandle, ShellSR.CategoryUniqueNameError);
        }
      }
    }

    #endregion    
  }
}
