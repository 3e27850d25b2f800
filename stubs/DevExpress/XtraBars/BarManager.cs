// Stand-in for the DevExpress XtraBars BarManager: holds the bars and items of a form and shows the bars as tool strips in its dock controls.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
  public class BarManager : DevExpress.XtraEditors.Container.ComponentEditorContainer, ISupportInitialize
  {
    private readonly Bars bars;
    private readonly BarItems items;
    private readonly BarDockControls dockControls;
    private readonly BarManagerCategoryCollection categories = new BarManagerCategoryCollection();
    private readonly BarSelectionInfo selectionInfo = new BarSelectionInfo();
    private readonly Dictionary<Control, PopupMenu> popupMenus = new Dictionary<Control, PopupMenu>();
    private Control form;
    private Bar mainMenu;
    private Bar statusBar;
    private int updateCount;
    private bool initializing;
    private int maxItemId;
    private BarAndDockingController controller;

    public event ItemClickEventHandler ItemClick;

    /// <summary>Whether bars may be docked to the form's edges (false keeps them where they are).</summary>
    public bool DockingEnabled { get; set; } = true;

    public event CreateToolbarEventHandler CreateToolbar;

    public event CreateCustomizationFormEventHandler CreateCustomizationForm;

    public event EventHandler StartCustomization;

    public event EventHandler EndCustomization;

    public BarManager()
    {
      bars = new Bars(this);
      items = new BarItems(this);
      dockControls = new BarDockControls(this);
      AllowCustomization = true;
      AllowQuickCustomization = true;
      AllowShowToolbarsPopup = true;
      ShowScreenTipsInToolbars = true;
    }

    public BarManager(IContainer container) : this()
    {
      if (container != null)
        container.Add(this);
    }

    public Bars Bars
    {
      get { return bars; }
    }

    public BarItems Items
    {
      get { return items; }
    }

    public BarDockControls DockControls
    {
      get { return dockControls; }
    }

    public BarManagerCategoryCollection Categories
    {
      get { return categories; }
    }

    public BarSelectionInfo SelectionInfo
    {
      get { return selectionInfo; }
    }

    public BarAndDockingController Controller
    {
      get { return controller ?? (controller = new BarAndDockingController()); }
      set { controller = value; }
    }

    public BarAndDockingController GetController()
    {
      return Controller;
    }


    /// <summary>An ImageList or ImageCollection whose images the items show through ImageIndex.</summary>
    public object Images { get; set; }

    public object LargeImages { get; set; }

    internal ImageList ImageList
    {
      get { return Images as ImageList ?? (Images is ImageCollection ? ((ImageCollection)Images).ImageList : null); }
    }

    public object DockManager { get; set; }

    public AnimationType MenuAnimationType { get; set; }

    public bool AllowCustomization { get; set; }

    public bool AllowQuickCustomization { get; set; }

    public bool AllowShowToolbarsPopup { get; set; }

    public bool AllowMoveBarOnToolbar { get; set; }

    public bool ShowFullMenus { get; set; }

    public bool ShowFullMenusAfterDelay { get; set; }

    public bool LargeIcons { get; set; }

    public bool ShowScreenTipsInToolbars { get; set; }

    public bool ShowShortcutInScreenTips { get; set; }

    public bool UseF10KeyForMenu { get; set; }

    public bool IsCustomizing { get; private set; }

    public BarEditItemLink ActiveEditItemLink { get; internal set; }

    public DevExpress.XtraEditors.BaseEdit ActiveEditor
    {
      get { return ActiveEditItemLink == null ? null : ActiveEditItemLink.Editor; }
    }

    public Control ContainerControl
    {
      get { return form; }
    }

    /// <summary>The form or control whose dock controls show the bars.</summary>
    public Control Form
    {
      get { return form; }
      set
      {
        if (form == value)
          return;
        if (form != null)
        {
          form.HandleCreated -= OnFormHandleCreated;
          form.KeyDown -= OnFormKeyDown;
        }
        form = value;
        if (form != null)
        {
          form.HandleCreated += OnFormHandleCreated;
          form.KeyDown += OnFormKeyDown;
          if (form is Form)
            ((Form)form).KeyPreview = true;
          if (!initializing)
            LayoutBars();
        }
      }
    }

    /// <summary>True when the manager's form is an MDI container (its children's mnemonics may compete with the bars' shortcuts).</summary>
    protected bool IsMdiContainerManager
    {
      get
      {
        Form mdiForm = form as Form;
        return mdiForm != null && mdiForm.IsMdiContainer;
      }
    }

    public Bar MainMenu
    {
      get { return mainMenu; }
      set
      {
        mainMenu = value;
        if (value != null && !bars.Contains(value))
          bars.Add(value);
      }
    }

    public Bar StatusBar
    {
      get { return statusBar; }
      set
      {
        statusBar = value;
        if (value != null && !bars.Contains(value))
          bars.Add(value);
      }
    }

    public int MaxItemId
    {
      get { return maxItemId; }
      set { maxItemId = value; }
    }

    public int GetNewItemId()
    {
      return maxItemId++;
    }

    public bool IsLoading
    {
      get { return initializing || updateCount > 0; }
    }

    public void BeginInit()
    {
      initializing = true;
    }

    public void EndInit()
    {
      initializing = false;
      LayoutBars();
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0)
        updateCount--;
      if (updateCount == 0)
        LayoutBars();
    }

    public void ForceInitialize()
    {
      LayoutBars();
    }


    /// <summary>Opens the customization form (the one CreateCustomizationForm hands in) and customizes until it closes.</summary>
    public void Customize()
    {
      if (IsCustomizing)
        return;
      CreateCustomizationFormEventArgs e = new CreateCustomizationFormEventArgs();
      if (CreateCustomizationForm != null)
        CreateCustomizationForm(this, e);
      Form customizationForm = e.CustomizationForm;
      if (customizationForm == null)
      {
        DevExpress.XtraBars.Customization.CustomizationForm standard = new DevExpress.XtraBars.Customization.CustomizationForm();
        standard.Init(this);
        customizationForm = standard;
      }
      else
      {
        // A handed-in form that its handler did not bind yet is bound to this manager.
        DevExpress.XtraBars.Customization.CustomizationForm handedIn = customizationForm as DevExpress.XtraBars.Customization.CustomizationForm;
        if (handedIn != null && handedIn.Manager == null)
          handedIn.Init(this);
      }
      OnStartCustomization();
      if (customizationForm == null)
      {
        OnEndCustomization();
        return;
      }
      customizationForm.FormClosed += delegate { OnEndCustomization(); };
      customizationForm.Show(form == null ? null : form.FindForm());
    }

    protected internal virtual void OnStartCustomization()
    {
      IsCustomizing = true;
      if (StartCustomization != null)
        StartCustomization(this, EventArgs.Empty);
    }

    protected internal virtual void OnEndCustomization()
    {
      IsCustomizing = false;
      if (EndCustomization != null)
        EndCustomization(this, EventArgs.Empty);
    }

    public void SetPopupContextMenu(Control control, PopupMenu menu)
    {
      if (control == null)
        return;
      PopupMenu old;
      if (popupMenus.TryGetValue(control, out old))
        control.MouseUp -= OnPopupControlMouseUp;
      if (menu == null)
      {
        popupMenus.Remove(control);
        return;
      }
      popupMenus[control] = menu;
      if (menu.Manager == null)
        menu.Manager = this;
      control.MouseUp += OnPopupControlMouseUp;
    }

    public PopupMenu GetPopupContextMenu(Control control)
    {
      PopupMenu menu;
      return control != null && popupMenus.TryGetValue(control, out menu) ? menu : null;
    }

    /// <summary>Raised before a context menu of a control opens; setting Cancel keeps it closed.</summary>
    public event QueryShowPopupMenuEventHandler QueryShowPopupMenu;

    private void OnPopupControlMouseUp(object sender, MouseEventArgs e)
    {
      Control control = (Control)sender;
      PopupMenu menu;
      if (e.Button != MouseButtons.Right || !popupMenus.TryGetValue(control, out menu))
        return;
      QueryShowPopupMenuEventArgs args = new QueryShowPopupMenuEventArgs { Menu = menu, Control = control };
      if (QueryShowPopupMenu != null)
        QueryShowPopupMenu(this, args);
      if (!args.Cancel)
        menu.ShowPopup(this, control.PointToScreen(e.Location));
    }

    /// <summary>Writes the bars' docking and visibility to a stream, one line a bar.</summary>
    public void SaveLayoutToStream(Stream stream)
    {
      StreamWriter writer = new StreamWriter(stream);
      foreach (Bar bar in bars)
        writer.WriteLine(string.Join("\t", bar.BarName ?? string.Empty, ((int)bar.DockStyle).ToString(), bar.DockRow.ToString(), bar.DockCol.ToString(), bar.Visible ? "1" : "0"));
      writer.Flush();
    }

    public void RestoreLayoutFromStream(Stream stream)
    {
      StreamReader reader = new StreamReader(stream);
      string line;
      while ((line = reader.ReadLine()) != null)
      {
        string[] parts = line.Split('\t');
        if (parts.Length < 5)
          continue;
        Bar bar = bars[parts[0]];
        if (bar == null)
          continue;
        bar.DockRow = int.Parse(parts[2]);
        bar.DockCol = int.Parse(parts[3]);
        bar.Visible = parts[4] == "1";
        bar.DockStyle = (BarDockStyle)int.Parse(parts[1]);
      }
    }

    internal void RaiseItemClick(ItemClickEventArgs e)
    {
      if (ItemClick != null)
        ItemClick(this, e);
    }

    internal Bar RaiseCreateToolbar(string name)
    {
      CreateToolbarEventArgs e = new CreateToolbarEventArgs(new Bar(this, name));
      if (CreateToolbar != null)
        CreateToolbar(this, e);
      return e.Bar;
    }

    internal void RaiseCreateCustomizationForm(CreateCustomizationFormEventArgs e)
    {
      if (CreateCustomizationForm != null)
        CreateCustomizationForm(this, e);
    }

    private void OnFormKeyDown(object sender, KeyEventArgs e)
    {
      if (!e.Handled && e.KeyData != Keys.None && ProcessLinkAccelerator(e.KeyData))
      {
        e.Handled = true;
        e.SuppressKeyPress = true;
      }
    }

    /// <summary>Clicks the enabled, visible item whose shortcut is the key; true when one was found.</summary>
    protected virtual bool ProcessLinkAccelerator(Keys key)
    {
      foreach (BarItem item in items)
        if (item.ItemShortcut.IsExist && item.ItemShortcut.SecondKey == Keys.None && item.ItemShortcut.Key == key
          && item.Enabled && item.Visibility != BarItemVisibility.Never)
        {
          ShortcutItemClickEventArgs e = new ShortcutItemClickEventArgs(item);
          if (ShortcutItemClick != null)
            ShortcutItemClick(this, e);
          if (e.Cancel)
            return false;
          item.PerformClick();
          return true;
        }
      return false;
    }

    /// <summary>Raised before an item is clicked through its shortcut; a handler may cancel the click.</summary>
    public event ShortcutItemClickEventHandler ShortcutItemClick;

    private void OnFormHandleCreated(object sender, EventArgs e)
    {
      LayoutBars();
    }

    private void LayoutBars()
    {
      if (IsLoading || form == null)
        return;
      List<Bar> ordered = new List<Bar>(bars);
      ordered.Sort((a, b) => a.DockRow != b.DockRow ? a.DockRow.CompareTo(b.DockRow) : a.DockCol.CompareTo(b.DockCol));
      foreach (Bar bar in ordered)
        PlaceBar(bar);
    }

    /// <summary>Docks the bar where its dock style, row and column say (through Bar.ApplyDocking).</summary>
    internal void PlaceBar(Bar bar)
    {
      if (IsLoading || form == null)
        return;
      bar.CreatePendingLinks();
      bar.ApplyDocking();
    }

    /// <summary>Puts the bar's tool strip into the dock control of its side, or on the form when there is none.</summary>
    internal void PlaceStrip(Bar bar)
    {
      if (IsLoading || form == null)
        return;
      ToolStrip strip = bar.EnsureToolStrip();
      BarDockControl dock = bar.DockStyle == BarDockStyle.Standalone ? bar.StandaloneBarDockControl : dockControls[bar.DockStyle];
      if (dock != null)
      {
        if (strip.Parent != dock)
          dock.Join(strip, Math.Max(0, bar.DockRow));
        return;
      }
      if (bar.DockStyle == BarDockStyle.Standalone || bar.DockStyle == BarDockStyle.None)
        return;
      strip.Dock = bar.DockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom
        : bar.DockStyle == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left
        : bar.DockStyle == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top;
      if (strip.Parent != form)
        form.Controls.Add(strip);
    }

    internal void OnBarRemoved(Bar bar)
    {
      if (bar.ToolStrip != null && bar.ToolStrip.Parent != null)
        bar.ToolStrip.Parent.Controls.Remove(bar.ToolStrip);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Form = null;
        foreach (Bar bar in new List<Bar>(bars))
          bar.Dispose();
        foreach (BarItem item in new List<BarItem>(items))
          item.SetManager(null);
      }
      base.Dispose(disposing);
    }
  }

  public class Bars : Collection<Bar>
  {
    private readonly BarManager manager;

    public Bars(BarManager manager)
    {
      this.manager = manager;
    }

    public Bar this[string name]
    {
      get
      {
        foreach (Bar bar in this)
          if (bar.BarName == name)
            return bar;
        return null;
      }
    }

    public void AddRange(Bar[] bars)
    {
      foreach (Bar bar in bars)
        Add(bar);
    }

    /// <summary>Adds the bar and answers its position in the collection.</summary>
    public new int Add(Bar bar)
    {
      base.Add(bar);
      return IndexOf(bar);
    }

    public void Sort(System.Collections.IComparer comparer)
    {
      Sort((a, b) => comparer.Compare(a, b));
    }

    public void Sort(Comparison<Bar> comparison)
    {
      List<Bar> list = new List<Bar>(this);
      list.Sort(comparison);
      Items.Clear();
      foreach (Bar bar in list)
        Items.Add(bar);
    }

    protected override void InsertItem(int index, Bar item)
    {
      base.InsertItem(index, item);
      item.SetManager(manager);
      manager.PlaceBar(item);
    }

    protected override void RemoveItem(int index)
    {
      Bar bar = this[index];
      base.RemoveItem(index);
      manager.OnBarRemoved(bar);
      bar.SetManager(null);
    }
  }

  public class BarItems : Collection<BarItem>
  {
    private readonly BarManager manager;

    public event CollectionChangeEventHandler CollectionChanged;

    public BarItems(BarManager manager)
    {
      this.manager = manager;
    }

    public BarItem this[string name]
    {
      get
      {
        foreach (BarItem item in this)
          if (item.Name == name)
            return item;
        return null;
      }
    }

    public BarItem FindById(int id)
    {
      foreach (BarItem item in this)
        if (item.Id == id)
          return item;
      return null;
    }

    public void AddRange(BarItem[] items)
    {
      foreach (BarItem item in items)
        Add(item);
    }

    /// <summary>Adds the item (once) and answers its position in the collection.</summary>
    public new int Add(BarItem item)
    {
      base.Add(item);
      return IndexOf(item);
    }

    public void BeginUpdate()
    {
      manager.BeginUpdate();
    }

    public void EndUpdate()
    {
      manager.EndUpdate();
    }

    protected override void InsertItem(int index, BarItem item)
    {
      if (Contains(item))
        return;
      base.InsertItem(index, item);
      item.SetManager(manager);
      if (item.Id >= manager.MaxItemId)
        manager.MaxItemId = item.Id + 1;
      if (CollectionChanged != null)
        CollectionChanged(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, item));
    }

    protected override void RemoveItem(int index)
    {
      BarItem item = this[index];
      base.RemoveItem(index);
      item.SetManager(null);
      if (CollectionChanged != null)
        CollectionChanged(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, item));
    }
  }

  public class BarDockControls : Collection<BarDockControl>
  {
    private readonly BarManager manager;

    public BarDockControls(BarManager manager)
    {
      this.manager = manager;
    }

    public BarDockControl this[BarDockStyle style]
    {
      get
      {
        foreach (BarDockControl control in this)
          if (control.DockStyle == style)
            return control;
        // A manager on a form that has no dock control on that side gets one there when it is first asked for (as
        // the library gives the form of a manager made in code its sides' dock controls).
        if (manager.Form == null || style == BarDockStyle.None || style == BarDockStyle.Standalone)
          return null;
        var dock = new BarDockControl { Dock = style == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left
          : style == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right
          : style == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : System.Windows.Forms.DockStyle.Top };
        Add(dock);
        manager.Form.Controls.Add(dock);
        return dock;
      }
    }

    public void AddRange(BarDockControl[] controls)
    {
      foreach (BarDockControl control in controls)
        Add(control);
    }

    protected override void InsertItem(int index, BarDockControl item)
    {
      if (Contains(item))
        return;
      // A dock control added without a side takes the first side no other one holds: top, bottom, left, right.
      if (item.Dock == System.Windows.Forms.DockStyle.None)
        foreach (System.Windows.Forms.DockStyle side in new[] { System.Windows.Forms.DockStyle.Top, System.Windows.Forms.DockStyle.Bottom, System.Windows.Forms.DockStyle.Left, System.Windows.Forms.DockStyle.Right })
          if (this.All(control => control.Dock != side))
          {
            item.Dock = side;
            break;
          }
      base.InsertItem(index, item);
      if (item.Manager != manager)
        item.Manager = manager;
    }
  }

  public class BarManagerCategory
  {
    public BarManagerCategory()
    {
      Guid = Guid.NewGuid();
      Visible = true;
    }

    public BarManagerCategory(string name) : this()
    {
      Name = name;
    }

    public BarManagerCategory(string name, Guid guid) : this(name)
    {
      Guid = guid;
    }

    public string Name { get; set; }

    public string Caption
    {
      get { return Name; }
      set { Name = value; }
    }

    public Guid Guid { get; set; }

    public bool Visible { get; set; }

    public override string ToString()
    {
      return Name;
    }
  }

  public class BarManagerCategoryCollection : Collection<BarManagerCategory>
  {
    public BarManagerCategory this[string name]
    {
      get
      {
        foreach (BarManagerCategory category in this)
          if (category.Name == name)
            return category;
        return null;
      }
    }

    public BarManagerCategory this[Guid guid]
    {
      get
      {
        foreach (BarManagerCategory category in this)
          if (category.Guid == guid)
            return category;
        return null;
      }
    }

    public void AddRange(BarManagerCategory[] categories)
    {
      foreach (BarManagerCategory category in categories)
        Add(category);
    }

    public void Sort(System.Collections.IComparer comparer)
    {
      Sort((a, b) => comparer.Compare(a, b));
    }

    /// <summary>Adds a category of this name and answers it.</summary>
    public BarManagerCategory Add(string name)
    {
      BarManagerCategory category = new BarManagerCategory(name);
      Add(category);
      return category;
    }

    /// <summary>The index of the category of this name, or -1.</summary>
    public int IndexOf(string name)
    {
      for (int i = 0; i < Count; i++)
        if (this[i].Name == name)
          return i;
      return -1;
    }

    public void Sort(Comparison<BarManagerCategory> comparison)
    {
      List<BarManagerCategory> list = new List<BarManagerCategory>(this);
      list.Sort(comparison);
      Items.Clear();
      foreach (BarManagerCategory category in list)
        Items.Add(category);
    }
  }

  public class BarSelectionInfo
  {
    private readonly DevExpress.XtraBars.ViewInfo.BarPopupCollection openedPopups = new DevExpress.XtraBars.ViewInfo.BarPopupCollection();

    public BarItemLink HighlightedLink { get; set; }

    public BarItemLink PressedLink { get; set; }

    /// <summary>The link whose tooltip is about to show; null when the tooltip is of no bar link.</summary>
    public BarItemLink ToolTipLink { get; set; }

    /// <summary>The bar control that has the keyboard: the control of the popup menu open last, while it is open.</summary>
    public DevExpress.XtraBars.Controls.CustomControl ActiveBarControl { get; set; }

    public bool ModalDialogActive { get; set; }

    public DevExpress.XtraBars.ViewInfo.BarPopupCollection OpenedPopups
    {
      get { return openedPopups; }
    }

    public void UnLockNullPressedChanging()
    {
    }

    /// <summary>Ends editing in the bar editor that has the focus: the focus goes back to its bar, which takes the value.</summary>
    public void CloseEditor()
    {
      System.Windows.Forms.Control control = System.Windows.Forms.Form.ActiveForm;
      while (control is System.Windows.Forms.ContainerControl && ((System.Windows.Forms.ContainerControl)control).ActiveControl != null)
        control = ((System.Windows.Forms.ContainerControl)control).ActiveControl;
      while (control != null && !(control is DevExpress.XtraEditors.BaseEdit))
        control = control.Parent;
      if (control != null && control.Parent != null)
        control.Parent.Focus();
    }
  }

  public class CreateToolbarEventArgs : EventArgs
  {
    public CreateToolbarEventArgs(Bar bar)
    {
      Bar = bar;
    }

    public Bar Bar { get; set; }
  }

  public delegate void CreateToolbarEventHandler(object sender, CreateToolbarEventArgs e);

  public class CreateCustomizationFormEventArgs : EventArgs
  {
    public Form CustomizationForm { get; set; }
  }

  public delegate void CreateCustomizationFormEventHandler(object sender, CreateCustomizationFormEventArgs e);

  public class BarAndDockingController : Component, ISupportInitialize
  {
    private readonly BarManagerProperties propertiesBar = new BarManagerProperties();
    private readonly BarManagerAppearances appearancesBar = new BarManagerAppearances();
    private readonly DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel = new DevExpress.LookAndFeel.UserLookAndFeel(null);

    public BarAndDockingController()
    {
    }

    public BarAndDockingController(IContainer container) : this()
    {
      if (container != null)
        container.Add(this);
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    public BarManagerProperties PropertiesBar
    {
      get { return propertiesBar; }
    }

    /// <summary>The appearances of the bars of the managers that use this controller.</summary>
    public BarManagerAppearances AppearancesBar
    {
      get { return appearancesBar; }
    }

    public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel; }
    }

    public string PaintStyleName { get; set; }

    private DevExpress.XtraBars.Styles.BarManagerPaintStyle paintStyle;

    /// <summary>The paint style of the bars: its item registrations and draw parameters.</summary>
    public DevExpress.XtraBars.Styles.BarManagerPaintStyle PaintStyle
    {
      get { return paintStyle ?? (paintStyle = new DevExpress.XtraBars.Styles.BarManagerPaintStyle(PaintStyleName)); }
    }
  }

  /// <summary>Appearances of bar parts; Bar is that of the docked bars' links (its text options trim captions wider than a link's set width).</summary>
  public class BarManagerAppearances
  {
    private readonly AppearanceObject bar = new AppearanceObject("Bar");

    public AppearanceObject Bar
    {
      get { return bar; }
    }
  }

  public class BarManagerProperties
  {
    public bool AllowLinkLighting { get; set; } = true;

    public Size DefaultGlyphSize { get; set; } = new Size(16, 16);

    public Size DefaultLargeGlyphSize { get; set; } = new Size(32, 32);

    public bool ScaleIcons { get; set; } = true;

    public AnimationType MenuAnimationType { get; set; }
  }
}
