using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A list of entries (ItemInfo) by category (GroupInfo): with ShowCategories, a category list on
  /// the left picks the group whose entries the list on the right shows; otherwise the right list
  /// shows the groups given to ShowGroups, each entry under its group's heading. The selected
  /// entry's description is shown under the lists. The view (large or small icons, list) can be
  /// switched from the list's context menu and is kept in the registry with the splitter width.
  /// </summary>
  public class CategoryListView : UserControl
  {
    private const string ViewValueName = "CategoryListView.View";
    private const string SplitterValueName = "CategoryListView.CategoriesWidth";
    private const string CategoryValueName = "CategoryListView.Category";

    private readonly SplitContainer split;
    private readonly Label lbCategories;
    private readonly ListBox lbxCategories;
    private readonly ListView lvItems;
    private readonly Label lbDescription;
    private readonly ImageList smallImages;
    private readonly ImageList largeImages;
    private readonly ContextMenuStrip viewMenu;
    private bool showCategories = true;
    private bool showDescription = true;
    private ItemInfo selectedItem;

    public CategoryListView()
    {
      smallImages = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
      largeImages = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(32, 32) };

      lbCategories = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 18, UseMnemonic = true };
      lbxCategories = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, DisplayMember = "Text" };
      lbxCategories.SelectedIndexChanged += OnCategorySelected;

      lvItems = new ListView
      {
        Dock = DockStyle.Fill,
        View = View.LargeIcon,
        MultiSelect = false,
        HideSelection = false,
        SmallImageList = smallImages,
        LargeImageList = largeImages
      };
      lvItems.Columns.Add(string.Empty, 300);
      lvItems.SelectedIndexChanged += OnItemSelected;
      lvItems.ItemActivate += OnItemActivate;
      lvItems.Resize += (s, e) => { if (lvItems.Columns.Count > 0) lvItems.Columns[0].Width = Math.Max(100, lvItems.ClientSize.Width - 4); };

      viewMenu = new ContextMenuStrip();
      AddViewMenuItem("Large Icons", View.LargeIcon);
      AddViewMenuItem("Small Icons", View.SmallIcon);
      AddViewMenuItem("List", View.List);
      AddViewMenuItem("Details", View.Details);
      viewMenu.Opening += (s, e) =>
      {
        foreach (ToolStripMenuItem item in viewMenu.Items)
          item.Checked = (View)item.Tag == lvItems.View;
      };
      lvItems.ContextMenuStrip = viewMenu;

      split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
      split.Panel1.Controls.Add(lbxCategories);
      split.Panel1.Controls.Add(lbCategories);
      split.Panel2.Controls.Add(lvItems);

      lbDescription = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 36, AutoEllipsis = true, BorderStyle = BorderStyle.FixedSingle, Padding = new Padding(2) };

      Controls.Add(split);
      Controls.Add(lbDescription);
      ShowCategories = false;
    }

    /// <summary>Raised with the newly selected entry, or with null when none is selected.</summary>
    public event EventHandler<CategoryListEventArgs> SelectedIndexChanged;

    /// <summary>Raised when an entry is double-clicked or activated with Enter.</summary>
    public event EventHandler<CategoryListEventArgs> ItemDoubleClick;

    [DefaultValue(true)]
    public bool ShowCategories
    {
      get { return showCategories; }
      set
      {
        showCategories = value;
        split.Panel1Collapsed = !value;
      }
    }

    [DefaultValue(true)]
    public bool ShowDescription
    {
      get { return showDescription; }
      set
      {
        showDescription = value;
        lbDescription.Visible = value;
      }
    }

    /// <summary>The caption over the category list.</summary>
    public string CategoryHeader
    {
      get { return lbCategories.Text; }
      set { lbCategories.Text = value; }
    }

    public Size SmallImageSize
    {
      get { return smallImages.ImageSize; }
      set { smallImages.ImageSize = value; }
    }

    public Size LargeImageSize
    {
      get { return largeImages.ImageSize; }
      set { largeImages.ImageSize = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ItemInfo SelectedItem
    {
      get { return selectedItem; }
    }

    /// <summary>Adds a category to the category list; a null group shows no entries.</summary>
    public void AddCategory(string text, GroupInfo group)
    {
      lbxCategories.Items.Add(new Category(text, group));
      if (lbxCategories.SelectedIndex < 0)
        lbxCategories.SelectedIndex = 0;
    }

    /// <summary>Shows the entries of the given groups, each group under its own heading.</summary>
    public void ShowGroups(IEnumerable<GroupInfo> groups)
    {
      Fill(groups, true);
    }

    public void LoadRegistryInfo(RegistryKey key)
    {
      if (key == null)
        return;
      try
      {
        object view = key.GetValue(ViewValueName);
        if (view is int && Enum.IsDefined(typeof(View), (int)view) && (View)(int)view != View.Tile)
          lvItems.View = (View)(int)view;
        object width = key.GetValue(SplitterValueName);
        if (width is int && (int)width > 0)
          split.SplitterDistance = (int)width;
        string category = key.GetValue(CategoryValueName) as string;
        if (category != null)
        {
          for (int i = 0; i < lbxCategories.Items.Count; i++)
          {
            if (((Category)lbxCategories.Items[i]).Text == category)
            {
              lbxCategories.SelectedIndex = i;
              break;
            }
          }
        }
      }
      catch (ArgumentException)
      {
      }
      catch (InvalidOperationException)
      {
      }
    }

    /// <summary>Keeps the view and the splitter width; the selected category too when asked.</summary>
    public void SaveRegistryInfo(RegistryKey key, bool saveCategory)
    {
      if (key == null)
        return;
      key.SetValue(ViewValueName, (int)lvItems.View, RegistryValueKind.DWord);
      key.SetValue(SplitterValueName, split.SplitterDistance, RegistryValueKind.DWord);
      Category category = lbxCategories.SelectedItem as Category;
      if (saveCategory && category != null)
        key.SetValue(CategoryValueName, category.Text ?? string.Empty);
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      if (ActiveControl == null || ActiveControl == split)
        (showCategories ? (Control)lbxCategories : lvItems).Focus();
    }

    protected override void Select(bool directed, bool forward)
    {
      base.Select(directed, forward);
      lvItems.Focus();
      if (lvItems.SelectedItems.Count == 0 && lvItems.Items.Count > 0)
      {
        lvItems.Items[0].Selected = true;
        lvItems.Items[0].Focused = true;
      }
    }

    private void AddViewMenuItem(string text, View view)
    {
      ToolStripMenuItem item = new ToolStripMenuItem(text) { Tag = view };
      item.Click += (s, e) => lvItems.View = view;
      viewMenu.Items.Add(item);
    }

    private void OnCategorySelected(object sender, EventArgs e)
    {
      Category category = lbxCategories.SelectedItem as Category;
      List<GroupInfo> groups = new List<GroupInfo>();
      if (category != null && category.Group != null)
        groups.Add(category.Group);
      Fill(groups, false);
    }

    private void Fill(IEnumerable<GroupInfo> groups, bool withHeadings)
    {
      lvItems.BeginUpdate();
      try
      {
        lvItems.Items.Clear();
        lvItems.Groups.Clear();
        smallImages.Images.Clear();
        largeImages.Images.Clear();
        lvItems.ShowGroups = withHeadings;
        foreach (GroupInfo group in groups)
        {
          if (group == null)
            continue;
          ListViewGroup heading = null;
          if (withHeadings)
          {
            heading = new ListViewGroup(group.DisplayName ?? group.Name);
            lvItems.Groups.Add(heading);
          }
          foreach (ItemInfo info in group.Items)
          {
            ListViewItem item = new ListViewItem(info.ToString(), heading) { Tag = info };
            ImagePair images = info.Images;
            if (images != null && (images.SmallImage != null || images.LargeImage != null))
            {
              smallImages.Images.Add(images.SmallImage ?? images.LargeImage);
              largeImages.Images.Add(images.LargeImage ?? images.SmallImage);
              item.ImageIndex = smallImages.Images.Count - 1;
            }
            lvItems.Items.Add(item);
          }
        }
      }
      finally
      {
        lvItems.EndUpdate();
      }
      if (lvItems.Items.Count > 0)
      {
        lvItems.Items[0].Selected = true;
        lvItems.Items[0].Focused = true;
      }
      else
        SetSelected(null);
    }

    private void OnItemSelected(object sender, EventArgs e)
    {
      SetSelected(lvItems.SelectedItems.Count > 0 ? (ItemInfo)lvItems.SelectedItems[0].Tag : null);
    }

    private void SetSelected(ItemInfo item)
    {
      if (ReferenceEquals(selectedItem, item))
        return;
      selectedItem = item;
      lbDescription.Text = item != null ? item.Description : string.Empty;
      if (SelectedIndexChanged != null)
        SelectedIndexChanged(this, new CategoryListEventArgs(item));
    }

    private void OnItemActivate(object sender, EventArgs e)
    {
      if (selectedItem != null && ItemDoubleClick != null)
        ItemDoubleClick(this, new CategoryListEventArgs(selectedItem));
    }

    private sealed class Category
    {
      public Category(string text, GroupInfo group)
      {
        Text = text;
        Group = group;
      }

      public string Text { get; private set; }

      public GroupInfo Group { get; private set; }

      public override string ToString()
      {
        return Text;
      }
    }
  }
}
