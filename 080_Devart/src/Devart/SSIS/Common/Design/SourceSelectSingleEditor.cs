/*
 * Provides a drop-down property editor that lists candidate values, plus node types for tables,
 * views and columns. DropDownListEditor builds the list on the first edit: it asks a subclass for
 * candidates, turns each one into a display name and passes both lists to a ListSelectorBase. The
 * default ListBoxSelector shows them in an owner-drawn list box and preselects the current value.
 * It then reports whether the user picked a different entry, and that decides whether the edited
 * value is replaced. The node classes hold names, a schema, a column list and a loaded flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// Holds the item objects and their display texts as two lists matched by index; a subclass
  /// creates the actual control.
  /// </summary>
  internal abstract class ListSelectorBase
  {
    protected System.Windows.Forms.Design.IWindowsFormsEditorService editorService;
    protected ArrayList displayTexts;
    protected ArrayList items;
    protected const string NoneChoiceText = "(none)";
    protected const string NewChoiceText = "New...";

    /// <summary>
    /// Images and indexes are ignored here; subclasses may use them.
    /// </summary>
    public virtual void Initialize(ArrayList items, ArrayList itemValues, ImageList itemImages, ArrayList itemIndexes)
    {
      SetItems(items, itemValues);
    }

    public virtual void SetItems(ArrayList items, ArrayList itemValues)
    {
      this.displayTexts = itemValues;
      this.items = items;
    }
    
    /// <summary>
    /// Only stores the service; the base class never shows anything, so it reports no change.
    /// </summary>
    public virtual bool ShowDropDown(System.Windows.Forms.Design.IWindowsFormsEditorService edSvc)
    {
      editorService = edSvc;
      return false;
    }
    
    public abstract object GetValue();

    public abstract void SetValue(object value);

    public abstract void CreateDropDown();

    /// <summary>
    /// A null value matches a null entry, an empty string or the (none) text. Components match only
    /// by reference, and anything else matches by ToString, so 5 and "5" are equal. A non-null
    /// value never matches a null entry.
    /// </summary>
    protected bool ValuesEqual(object obj, object tst)
    {
      if (obj == null)
      {
        if (tst != null)
        {
          if (tst as String == "")
            return true;
          return tst as String == NoneChoiceText;
        }
        else
          return true;
      }
      else
      {
        if (tst == null)
          return false;
        else
          if (obj is IComponent && tst is IComponent)
        {
          return obj == tst;
        }
        else
          return obj.ToString() == tst.ToString();
      }
    }
  }

  /// <summary>
  /// Subclasses supply candidates through GetCandidates and may change display names, extra images
  /// or how a chosen value becomes the result.
  /// </summary>
  internal abstract class DropDownListEditor : UITypeEditor
  {
    private ListSelectorBase m_uiHandler;
    /// <summary>
    /// When a subclass sets this, the next EditValue rebuilds the list even though it has already
    /// loaded once.
    /// </summary>
    private bool m_refreshListsFromState = false;
    protected bool hasLoaded = false;

    #region "Data"
    protected IServiceProvider serviceProvider;
    protected IWindowsFormsEditorService editorService;
    protected IComponentChangeService changeService;
    public const string NoneText = "(none)";
    public const string NewText = "New...";
    public const string ExistingText = "Existing";
    protected object editedInstance;
    #endregion

    #region "Constructors"
    /// <summary>
    /// Create the editor with default UI.
    /// </summary>
    public DropDownListEditor()
      : this(new ListBoxSelector())
    {
    }

    /// <summary>
    /// Create the editor with a custom editor.
    /// </summary>
    protected DropDownListEditor(ListSelectorBase uiHandler)
    {
      m_uiHandler = uiHandler;
    }
    #endregion

    #region "Overriden Methods"
    // Indicates we would like a dropdown.
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      // Without an instance being edited the base style is used, and EditValue returns the value
      // unchanged.
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.DropDown;

      return base.GetEditStyle(context);
    }

    // Handles resizable ui
    public override bool IsDropDownResizable
    {
      get
      {
        return true;
      }
    }

    protected bool GetReloadPending()
    {
      return m_refreshListsFromState;
    }

    protected void SetReloadPending(bool value)
    {
      m_refreshListsFromState = value;
    }

    protected virtual int[] GetColumnWidths(object instance)
    {
      return null;
    }

    protected virtual void ResolveValue(ITypeDescriptorContext context, object initialValue, ref object value)
    {
      value = initialValue;
    }

    // Edits the value.
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context != null && context.Instance != null && provider != null)
      {
        this.serviceProvider = provider;
        this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (editorService != null)
        {
          // The drop-down is built once per editor object. Later edits reuse it, and
          // editedInstance keeps the instance from that build, unless a reload is pending.
          if (!hasLoaded || this.GetReloadPending())
          {
            this.m_uiHandler.CreateDropDown();

            editedInstance = context.Instance;

            hasLoaded = true;

            // List of objects to populate list with.
            ArrayList itemList = GetCandidates(editedInstance);

            // Labels to add to list
            ArrayList itemValues = new ArrayList();
            // Display names are collected in the same order as the candidates, because drawing
            // looks them up by the item's index.
            for (int i = 0; i < itemList.Count; i++)
              itemValues.Add(GetDisplayName(itemList[i]));

            System.Windows.Forms.ImageList lstImages;
            ArrayList indexes;

            GetExtraItems(out lstImages, out indexes);

            m_uiHandler.Initialize(itemList, itemValues, lstImages, indexes);
          }

          // Preselecting the current value lets ShowDropDown detect whether the user chose
          // something else.
          m_uiHandler.SetValue(value);
          // ResolveValue runs only when the selection changed; by default it returns the chosen
          // item.
          if (m_uiHandler.ShowDropDown(editorService))
            ResolveValue(context, m_uiHandler.GetValue(), ref value);
        }
      }

      return value;
    }
    #endregion

    protected virtual void GetExtraItems(out ImageList imgs, out ArrayList indices)
    {
      imgs = null;
      indices = null;
    }

    /// <summary>
    /// Converts objects in initvalues list into display names.
    /// </summary>
    protected virtual string GetDisplayName(object initvalue)
    {
      // A null becomes the (none) text, a sited component shows its site name, and anything else
      // shows its ToString.
      if (initvalue == null)
        return NoneText;
      if (initvalue is IComponent && ((IComponent)(initvalue)).Site != null)
        return ((IComponent)(initvalue)).Site.Name;

      return initvalue.ToString();
    }

    /// <summary>
    /// The abstract method that must provide a valid initial values list
    /// given a owning instance of the object being edited.
    /// </summary>
    protected abstract ArrayList GetCandidates(object instance);

    public ListSelectorBase GetListEditor()
    {
      return m_uiHandler;
    }
  }
  
  /// <summary>
  /// Shows the candidates in an owner-drawn list box hosted by the editor service.
  /// </summary>
  internal class ListBoxSelector : ListSelectorBase
  {
    // The combo for keep things up to date.
    private EscapeListBox m_combo;

    public override void SetItems(ArrayList items, ArrayList itemValues)
    {
      base.SetItems(items, itemValues);
      // The list box holds the item objects, and their texts come from displayTexts at drawing
      // time. Appending causes no duplicates because CreateDropDown makes a new list box for each
      // build.
      for (int i = 0; i < items.Count; i++)
        m_combo.Items.Add(items[i]);
    }

    public override object GetValue()
    {
      // Only called after ShowDropDown returned true, which guarantees a selected index of 0 or
      // more.
      return m_combo.Items[m_combo.SelectedIndex];
    }

    public override void SetValue(object value)
    {
      // The selection is cleared first, so a value that matches no entry leaves nothing selected;
      // the first matching entry wins.
      m_combo.SelectedIndex = -1;

      if (m_combo.Items.Count > 0)
      {
        for (int i = 0; i < m_combo.Items.Count; i++)
        {
          if (ValuesEqual(value, m_combo.Items[i]))
          {
            m_combo.SelectedIndex = i;
            return;
          }
        }
      }
    }

    public override bool ShowDropDown(IWindowsFormsEditorService edSvc)
    {
      // An empty list is never shown and counts as no change.
      if (m_combo.Items.Count == 0)
        return false;

      int savedindex = m_combo.SelectedIndex;

      base.ShowDropDown(edSvc);

      // Blocks until the drop-down closes; a click or Escape closes it.
      edSvc.DropDownControl(m_combo);
      // Escape sets the index to -1, so cancelling reports no change, and so does picking the item
      // that was already selected.
      if (m_combo.SelectedIndex >= 0)
        return savedindex != m_combo.SelectedIndex;
      return false;
    }

    // Initialize our combobox
    public override void CreateDropDown()
    {
      m_combo = new EscapeListBox();
      m_combo.BorderStyle = BorderStyle.None;
      // Owner drawing with variable height lets items be sized to the host's font and drawn from
      // displayTexts.
      m_combo.DrawMode = DrawMode.OwnerDrawVariable;
      m_combo.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
      m_combo.DrawItem += new DrawItemEventHandler(OnDrawItem);
      m_combo.MouseDown += new MouseEventHandler(OnComboBox_MouseDown);
    }

    void OnComboBox_MouseDown(object sender, MouseEventArgs e)
    {
      // A single left click on an entry closes the drop-down, which ends DropDownControl.
      if (e.Button == MouseButtons.Left && m_combo.SelectedIndex >= 0)
        editorService.CloseDropDown(); // get out on single click
    }

    private void OnMeasureItem(object sender, MeasureItemEventArgs e)
    {
      ContainerControl parent = (ContainerControl)this.m_combo.GetContainerControl();
      m_combo.Font = parent.Font;
      // Item height is the host font height plus 2, and the list height adds a third of an item as
      // padding: with a 13-pixel font and 4 items, 15 × 4 + 5 = 65. The list is set to that height
      // only when it is smaller than the host.
      e.ItemHeight = parent.Font.Height + 2;
      int height = e.ItemHeight * m_combo.Items.Count + e.ItemHeight / 3;
      if (height < parent.Height)
        m_combo.Height = height;
    }

    private void OnDrawItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();
      // Select brush.
      Brush textBrush;
      if ((e.State & DrawItemState.Selected) != 0)
        textBrush = SystemBrushes.HighlightText;
      else
        textBrush = SystemBrushes.WindowText;

      // Draw the text.
      StringFormat strFormat = new StringFormat();
      strFormat.LineAlignment = StringAlignment.Center;
      // Index -1 is passed when the list is empty, and nothing is drawn then.
      if (e.Index >= 0)
        e.Graphics.DrawString((string)displayTexts[e.Index], e.Font, textBrush,
          e.Bounds, strFormat);
    }

    private class EscapeListBox : ListBox
    {
      /// <summary>
      /// Clears the selection on escape.
      /// </summary>
      protected override bool ProcessDialogKey(Keys keyData)
      {
        // Clearing the selection before the key is processed makes Escape act as a cancel for
        // ShowDropDown.
        if (keyData == Keys.Escape)
          this.SelectedIndex = -1;
        return base.ProcessDialogKey(keyData);
      }
    }
  }

  /// <summary>
  /// PropertyGrid attributes mark names and data types read-only and hide the node type, schema and
  /// parent.
  /// </summary>
  internal abstract class SchemaNode
  {
    private string m_Name;

    public abstract DesignState Type { get; }

    [ReadOnly(true)]
    public string Name
    {
      get { return m_Name; }
      set { m_Name = value; }
    }
  }

  /// <summary>
  /// Table nodes report DesignState.Unloaded and start with an empty column list.
  /// </summary>
  internal class TableNode : ColumnContainerNode
  {
    public TableNode(string name)
    {
      this.Name = name;
      SetColumns(new List<ColumnNode>());
    }

    [Browsable(false)]
    public override DesignState Type
    {
      get { return DesignState.Unloaded; }
    }
  }

  /// <summary>
  /// AddColumn appends to the stored list, so SetColumns must not be given null before columns are
  /// added. The loaded flag is only stored here; callers set and read it.
  /// </summary>
  internal abstract class ColumnContainerNode : SchemaNode
  {
    private string m_schema;
    private List<ColumnNode> m_list;
    private bool m_loaded;

    public string GetSchema()
    {
      return m_schema;
    }

    public void SetSchema(string value)
    {
      m_schema = value;
    }

    public List<ColumnNode> GetColumns()
    {
      return m_list;
    }

    public void SetColumns(List<ColumnNode> value)
    {
      m_list = value;
    }

    public void AddColumn(ColumnNode node)
    {
      this.GetColumns().Add(node);
    }

    public bool IsLoaded()
    {
      return m_loaded;
    }

    public void SetLoaded(bool value)
    {
      m_loaded = value;
    }
  }

  /// <summary>
  /// Column nodes report DesignState.Editing; callers fill in Nullable, Schema and Parent.
  /// </summary>
  internal class ColumnNode : SchemaNode
  {
    public ColumnNode(string name, string datatype)
    {
      this.Name = name;
      this.DataType = datatype;
    }

    [Browsable(false)]
    public override DesignState Type
    {
      get { return DesignState.Editing; }
    }

    [ReadOnly(true)]
    public string DataType
    {
      get;
      set;
    }

    [ReadOnly(true)]
    public bool Nullable
    {
      get;
      set;
    }

    [Browsable(false)]
    public string Schema
    {
      get;
      set;
    }

    [Browsable(false)]
    public string Parent
    {
      get;
      set;
    }
  }

  /// <summary>
  /// View nodes report DesignState.Loaded and, like tables, start with no columns.
  /// </summary>
  internal class ViewNode : ColumnContainerNode
  {
    public ViewNode(string name)
    {
      this.Name = name;
      SetColumns(new List<ColumnNode>());
    }

    [Browsable(false)]
    public override DesignState Type
    {
      get { return DesignState.Loaded; }
    }
  }
}
