// Stand-in for the DevExpress XtraVerticalGrid PropertyGridControl: a Windows Forms PropertyGrid with the
// DevExpress grid's options, default editors, appearances and custom-draw events the studio uses.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
  public enum PropertySort
  {
    NoSort,
    Alphabetical,
    Categorized
  }

  /// <summary>The editor the grid uses for every property of a given type.</summary>
  public class DefaultEditor
  {
    public DefaultEditor(Type editingType, RepositoryItem editor)
    {
      EditingType = editingType;
      Editor = editor;
    }

    public Type EditingType { get; set; }

    public RepositoryItem Editor { get; set; }
  }

  public class DefaultEditorCollection : Collection<DefaultEditor>
  {
    /// <summary>The editor registered for the type, or for its nearest registered base type; null if none.</summary>
    public RepositoryItem this[Type type]
    {
      get
      {
        for (Type t = type; t != null; t = t.BaseType)
          foreach (DefaultEditor editor in this)
            if (editor.EditingType == t)
              return editor.Editor;
        return null;
      }
    }
  }

  public class PGridOptionsView
  {
    private readonly PropertyGridControl owner;
    private bool showRootCategories = true;

    internal PGridOptionsView(PropertyGridControl owner)
    {
      this.owner = owner;
    }

    public bool ShowRootCategories
    {
      get { return showRootCategories; }
      set
      {
        showRootCategories = value;
        owner.ApplySort();
      }
    }
  }

  public class PGridOptionsBehavior
  {
    private readonly PropertyGridControl owner;
    private PropertySort propertySort = PropertySort.Categorized;

    internal PGridOptionsBehavior(PropertyGridControl owner)
    {
      this.owner = owner;
    }

    public bool ResizeHeaderPanel { get; set; } = true;

    public bool ResizeRowHeaders { get; set; } = true;

    public bool ResizeRowValues { get; set; } = true;

    public bool UseDefaultEditorsCollection { get; set; } = true;

    public PropertySort PropertySort
    {
      get { return propertySort; }
      set
      {
        propertySort = value;
        owner.ApplySort();
      }
    }
  }

  public class PGridAppearanceCollection
  {
    private readonly PropertyGridControl owner;

    internal PGridAppearanceCollection(PropertyGridControl owner)
    {
      this.owner = owner;
      ReadOnlyRecordValue = new AppearanceObject();
      ReadOnlyRow = new AppearanceObject();
      ReadOnlyRecordValue.Changed += delegate { owner.ApplyAppearance(); };
      ReadOnlyRow.Changed += delegate { owner.ApplyAppearance(); };
    }

    public AppearanceObject ReadOnlyRecordValue { get; private set; }

    public AppearanceObject ReadOnlyRow { get; private set; }
  }

  [ToolboxItem(false)]
  public class PropertyGridControl : PropertyGrid, ISupportInitialize
  {
    private readonly DefaultEditorCollection defaultEditors = new DefaultEditorCollection();
    private int initCount;
    private bool drawing;

    public event CustomDrawRowHeaderCellEventHandler CustomDrawRowHeaderCell;

    public event CustomDrawRowValueCellEventHandler CustomDrawRowValueCell;

    public PropertyGridControl()
    {
      OptionsView = new PGridOptionsView(this);
      OptionsBehavior = new PGridOptionsBehavior(this);
      Appearance = new PGridAppearanceCollection(this);
      AutoGenerateRows = true;
      ToolbarVisible = false;
      HelpVisible = false;
      ApplySort();
    }

    public PGridOptionsView OptionsView { get; private set; }

    public PGridOptionsBehavior OptionsBehavior { get; private set; }

    public PGridAppearanceCollection Appearance { get; private set; }

    public DefaultEditorCollection DefaultEditors
    {
      get { return defaultEditors; }
    }

    public BorderStyles BorderStyle { get; set; }

    public bool AutoGenerateRows { get; set; }

    /// <summary>The menu manager the grid's in-place editors show their context menus through.</summary>
    public object MenuManager { get; set; }

    /// <summary>The services the property editors are given (the selected component's site).</summary>
    public IServiceProvider ServiceProvider { get; set; }

    /// <summary>Creates the row objects the grid shows its properties through.</summary>
    public virtual BaseRow CreateEditorRow()
    {
      return new PGridEditorRow();
    }

    /// <summary>The editor the grid uses for a property of the given type, when the default editors are in use.</summary>
    public RepositoryItem GetDefaultEditor(Type propertyType)
    {
      return OptionsBehavior.UseDefaultEditorsCollection ? defaultEditors[propertyType] : null;
    }

    public void BeginInit()
    {
      initCount++;
    }

    public void EndInit()
    {
      if (initCount > 0 && --initCount == 0)
      {
        ApplySort();
        ApplyAppearance();
      }
    }

    internal void ApplySort()
    {
      if (initCount > 0 || OptionsView == null || OptionsBehavior == null)
        return;
      System.Windows.Forms.PropertySort sort;
      if (!OptionsView.ShowRootCategories || OptionsBehavior.PropertySort == DevExpress.XtraVerticalGrid.PropertySort.Alphabetical)
        sort = System.Windows.Forms.PropertySort.Alphabetical;
      else if (OptionsBehavior.PropertySort == DevExpress.XtraVerticalGrid.PropertySort.NoSort)
        sort = System.Windows.Forms.PropertySort.NoSort;
      else
        sort = System.Windows.Forms.PropertySort.CategorizedAlphabetical;
      if (PropertySort != sort)
        PropertySort = sort;
    }

    internal void ApplyAppearance()
    {
      if (initCount > 0 || Appearance == null)
        return;
      Color readOnly = Appearance.ReadOnlyRecordValue.ForeColor;
      if (readOnly.IsEmpty)
        readOnly = Appearance.ReadOnlyRow.ForeColor;
      if (!readOnly.IsEmpty && DisabledItemForeColor != readOnly)
        DisabledItemForeColor = readOnly;
    }

    protected override void OnForeColorChanged(EventArgs e)
    {
      base.OnForeColorChanged(e);
      ViewForeColor = ForeColor;
      CategoryForeColor = ForeColor;
    }

    /// <summary>
    /// The grid draws its rows itself, so the custom-draw handlers are asked once a paint for the appearance of
    /// the selected row's header and value cells; the colours they choose are what the rows are drawn with.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      if (!drawing && (CustomDrawRowHeaderCell != null || CustomDrawRowValueCell != null))
      {
        drawing = true;
        try
        {
          GridItem item = SelectedGridItem;
          Rectangle bounds = ClientRectangle;
          if (CustomDrawRowValueCell != null)
          {
            CustomDrawRowValueCellEventArgs args = new CustomDrawRowValueCellEventArgs(e.Graphics, bounds, item, CreateCellAppearance());
            CustomDrawRowValueCell(this, args);
            if (!args.Appearance.ForeColor.IsEmpty && ViewForeColor != args.Appearance.ForeColor)
              ViewForeColor = args.Appearance.ForeColor;
          }
          if (CustomDrawRowHeaderCell != null)
          {
            CustomDrawRowHeaderCellEventArgs args = new CustomDrawRowHeaderCellEventArgs(e.Graphics, bounds, item, CreateCellAppearance());
            CustomDrawRowHeaderCell(this, args);
            Color color = args.Appearance.ForeColor;
            if (!color.IsEmpty)
            {
              // Labels can't be drawn translucent: the alpha is blended over the view's back colour instead.
              Color back = ViewBackColor;
              Color blended = Color.FromArgb((color.R * color.A + back.R * (255 - color.A)) / 255,
                (color.G * color.A + back.G * (255 - color.A)) / 255, (color.B * color.A + back.B * (255 - color.A)) / 255);
              if (CategoryForeColor != blended)
                CategoryForeColor = blended;
            }
          }
        }
        finally
        {
          drawing = false;
        }
      }
      base.OnPaint(e);
    }

    private AppearanceObject CreateCellAppearance()
    {
      AppearanceObject appearance = new AppearanceObject();
      appearance.ForeColor = ForeColor;
      appearance.BackColor = ViewBackColor;
      return appearance;
    }
  }
}
