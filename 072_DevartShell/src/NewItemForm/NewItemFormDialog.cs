/*
 * A modal dialog lets the user pick a new-item template from groups built from NewItemFormService,
 * type a file name, and then creates and opens a document for it. Show builds the dialog from
 * NewItemFormInitParams, and the constructor has CollectedModelGrouping turn the service's nodes
 * into sorted groups of NewFileInfo items with cached icons. Selecting an item stores it in fInfo
 * and proposes the first free name from its pattern. Add checks the characters and uniqueness of
 * the name before closing with OK, while Cancel clears fInfo so Show creates nothing. Show then
 * builds the moniker, creates the document and its window, and adds the item to the project when
 * one is given.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;

namespace Devart.Shell.NewItemForm
{
  internal sealed partial class NewItemFormDialog : SizeableDialog
  {
    /// <summary>
    /// A copy of the caller's struct, taken in the constructor, so changes made here never reach
    /// the caller.
    /// </summary>
    private NewItemFormInitParams fArgs;
    /// <summary>
    /// The template currently selected; null until the list reports a selection and reset by
    /// Cancel. Show creates nothing while it is null.
    /// </summary>
    private NewFileInfo fInfo;
    private CollectedModelGrouping fGrouping;

    /// <summary>
    /// Returns true only when a document was created and its window activated; a cancelled dialog
    /// or a null document gives false.
    /// </summary>
    internal static bool Show(ref NewItemFormInitParams parameters)
    {
      using (NewItemFormDialog dialog = new NewItemFormDialog(ref parameters))
      if (dialog.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK && dialog.fInfo != null)
      {
        // Read before the document is created, so the document and the project item get the same
        // name, with the template's extension included.
        string moniker = dialog.NewItemMoniker;
        IDocument doc = ServiceManager.Documents.CreateDocument(moniker, dialog.fInfo.InitialView, dialog.fInfo.Factory, true, null, parameters.Project, null);
        // With no document, nothing is added to the project.
        if (doc == null)
          return false;

        // Creates documenttab or transedittab
        if (doc.Window == null)
          ServiceManager.Windows.CreateDocumentWindow(doc);

        // Adds item by new moniker
        if (parameters.Project != null)
          doc.Item = parameters.Project.AddFileItem(parameters.Node, moniker, false, true, doc.ImageId);

        // Update project tree
        if (parameters.Project != null)
          parameters.Project.UpdateNodeStatus(doc.Item);

        // Now, activate new window and quit from dialog
        doc.Window.Activate();
        return true;
      }
      else
        dialog.Dispose();
      return false;
    }

    public NewItemFormDialog(ref NewItemFormInitParams parameters)
    {
      fArgs = parameters;
      // Set before InitializeComponent.
      useRegistrySaving = true;
      InitializeComponent();
      // Runs after InitializeComponent, so resource strings replace the designer text, and the
      // caller's non-empty texts below replace both.
      InitializeLocalization();

      fGrouping = new CollectedModelGrouping();
      // The groups are rebuilt each time a dialog is constructed; only the icons are cached across
      // dialogs.
      var groups = fGrouping.ConvertCollectedModelToCategories();

      if (fArgs.HideDescription)
        lvNewItems.ShowDescription = false;

      // In category mode the list gets a first category with an empty name and a null tag, then
      // one category per collected group. Otherwise the Groups filter is applied through
      // ShowGroups.
      if (fArgs.ShowCategories)
      {
        lvNewItems.ShowCategories = true;
        lvNewItems.AddCategory(String.Empty, null);

        foreach (var group in groups)
          lvNewItems.AddCategory(group.DisplayName, group);
      }
      else
        ShowGroups(parameters.Groups, groups);

      // Null or empty texts keep the defaults.
      if (!String.IsNullOrEmpty(fArgs.DialogCaption))
        Text = fArgs.DialogCaption;

      if (!String.IsNullOrEmpty(fArgs.LabelCategoriesText))
        lvNewItems.CategoryHeader = fArgs.LabelCategoriesText;

      if (!String.IsNullOrEmpty(fArgs.LabelNameText))
        lbName.Text = fArgs.LabelNameText;

      if (!String.IsNullOrEmpty(fArgs.ButtonNewText))
        btAdd.Text = fArgs.ButtonNewText;

      if (!String.IsNullOrEmpty(fArgs.ButtonCancelText))
        btCancel.Text = fArgs.ButtonCancelText;

      if (!String.IsNullOrEmpty(fArgs.HelpKeyword))
        HelpKeyword = fArgs.HelpKeyword;
    }

    /// <summary>
    /// Requires fInfo. For the pattern "Query{0}.sql", a typed "Report" gives "Report.sql", and
    /// "Report.SQL" stays as it is because the extension check ignores case.
    /// </summary>
    internal string NewItemMoniker
    {
      get
      {
        string res = edName.Text;
        string ext = Path.GetExtension(fInfo.Pattern);
        if (String.Compare(Path.GetExtension(res), ext, StringComparison.InvariantCultureIgnoreCase) != 0)
          res = res + ext;            // Adds extension if needed
        return res;
      }
    }

    /// <summary>
    /// A null filter shows every collected group. Otherwise groups follow the order of the
    /// requested names, null or unknown names are skipped, and a repeated name adds its group
    /// again.
    /// </summary>
    internal void ShowGroups(string[] groups, IEnumerable<GroupInfo> collectedGroups)
    {
      var gs = new List<GroupInfo>();
      if (groups == null)
        gs.AddRange(collectedGroups);
      else
      {
        foreach (string groupName in groups)
        {
          if (groupName != null)
          {
            GroupInfo collectedGroup = collectedGroups.FirstOrDefault(g => g.Name == groupName);
            if (collectedGroup != null)
              gs.Add(collectedGroup);
          }
        }
      }
      lvNewItems.ShowGroups(gs);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      lvNewItems.Select();
    }

    protected override void LoadRegistryAdditionalInfo(RegistryKey key)
    {
      lvNewItems.LoadRegistryInfo(key);
    }

    protected override void SaveRegistryAdditionalInfo(RegistryKey key)
    {
      lvNewItems.SaveRegistryInfo(key, false);
    }

    /// <summary>
    /// Formats the pattern with 1, 2, 3… and returns the first name that CheckNameNotInUse accepts.
    /// For example, "Query1.sql" is taken if it is free, otherwise "Query2.sql" is tried. The loop
    /// ends only when a free name is found.
    /// </summary>
    private string GenerateNewName(NewFileInfo info)
    {
      string name = String.Empty;
      int index = 1;
      while (true)
      {
        name = String.Format(CultureInfo.CurrentCulture, info.Pattern, index);
        if (CheckNameNotInUse(name, true))
          break;
        index++;
      }
      return name;
    }

    /// <summary>
    /// Checks open documents first, then, when there is a project, its items. Passing silent
    /// suppresses the warnings, which automatic naming relies on.
    /// </summary>
    private bool CheckNameNotInUse(String name, bool silent)
    {
      if (ServiceManager.Documents.FindDocument(name) != null)
      {
        if (!silent)
          ServiceManager.Messages.ShowWarning(this, ShellSR.DocumentNameUsed, name);
        return false;
      }
      else if (fArgs.Project != null && fArgs.Project.GetItemByMoniker(name, true) != null)
      {
        if (!silent)
          ServiceManager.Messages.ShowWarning(this, String.Format(CultureInfo.CurrentCulture, ShellSR.FileItemAlreadyExists, name, fArgs.Project.Name));
        return false;
      }
      return true;
    }

    private void UpdateControlsState()
    {
      // Add needs both a selected template, which enables edName, and a non-empty name.
      btAdd.Enabled = edName.Enabled && edName.Text != "";
    }

    private void InitializeLocalization()
    {
      btCancel.Text = ShellRes.NewItemFormDialog_btCancel_Text;
      lbName.Text = ShellRes.NewItemFormDialog_lbName_Text;
    }

    /// <summary>
    /// A new selection overwrites any name the user typed. Clearing the selection disables name
    /// entry and, through UpdateControlsState, the Add button.
    /// </summary>
    private void OnLvNewItemsSelectedIndexChanged(object sender, CategoryListEventArgs e)
    {
      if (e.SelectedItem != null)
      {
        lbName.Enabled = edName.Enabled = true;
        fInfo = (NewFileInfo)e.SelectedItem;
        edName.Text = GenerateNewName(fInfo);
      }
      else
        lbName.Enabled = edName.Enabled = false;
      UpdateControlsState();
    }

    private void OnBtAddClick(object sender, EventArgs e)
    {
      // Invalid characters are checked before uniqueness. On either failure DialogResult is left
      // unset, so the dialog stays open.
      if (edName.Text.IndexOfAny(ShellConstants.InvalidCharacters) >= 0)
      {
        ServiceManager.Messages.ShowWarning(this, String.Format(CultureInfo.CurrentCulture, ErrorsRes.FileNameHasInvalidCharacters, FileUtils.GetInvalidCharsString(false)));
        return;
      }
      else if (CheckNameNotInUse(NewItemMoniker, false))
        DialogResult = DialogResult.OK;
    }

    private void OnBtCancelClick(object sender, EventArgs e)
    {
      // The button's DialogResult closes the dialog; clearing fInfo here makes Show skip document
      // creation.
      fInfo = null;
    }

    private void OnHelpButtonClick(object sender, EventArgs e)
    {
      ShowHelp();
    }

    private void OnEdNameTextChanged(object sender, EventArgs e)
    {
      UpdateControlsState();
    }

    private void OnLvNewItemsItemDoubleClick(object sender, CategoryListEventArgs e)
    {
      // A double-click adds only when the Add button would be enabled.
      if (btAdd.Enabled)
        btAdd.PerformClick();
    }

    /// <summary>
    /// A template entry. Pattern is a format string whose {0} receives the numeric index. IconHash
    /// is the key into the shared icon cache and stays 0 unless set.
    /// </summary>
    class NewFileInfo : ItemInfo
    {
      public Guid Factory;

      public int IconHash;

      public string InitialView;

      public void SetImages(ImagePair images)
      {
        this.images = images;
      }

      public string Pattern = String.Empty;
      public string iconSmall = String.Empty;
      public string iconLarge = String.Empty;
      public string resourceAssembly = String.Empty;
    }

    private class CollectedModelGrouping
    {
      /// <summary>
      /// Static, so it is shared by every dialog instance. Keys are hashes of "assembly.icon" or of
      /// a file extension.
      /// </summary>
      private static Dictionary<int, ImagePair> IconCache = new Dictionary<int, ImagePair>(10);

      /// <summary>
      /// Cached images depend on the visual style's text color, so a change of style empties the
      /// cache.
      /// </summary>
      private static VisualStyle prevVisualStyle;

      /// <summary>
      /// Each service node becomes a group. Document nodes without a pattern are skipped.
      /// </summary>
      public IEnumerable<GroupInfo> ConvertCollectedModelToCategories()
      {
        var newItemFormService = ServiceManager.GetService<NewItemFormService>();
        List<GroupInfo> result = new List<GroupInfo>(4);
        foreach (Node node in newItemFormService.Items)
        {
          var newGroup = new GroupInfo
          {
            Name = node.Name,
            DisplayName = node.Name,
            Description = node.Description,
            DisplayOrder = node.Order,
          };
          result.Add(newGroup);
          // Update items images and names from model
          foreach (DocumentNode docNode in node.Items)
          {
            if (!String.IsNullOrEmpty(docNode.Pattern))
            {
              string pattern = docNode.Pattern;
              // With no Extension, "{0}" is inserted before the last dot unless it is already
              // present: "Query.sql" becomes "Query{0}.sql" and "Query" becomes "Query{0}". With
              // Extension ".sql", "Query" becomes "Query{0}.sql".
              if (String.IsNullOrEmpty(docNode.Extension))
              {
                // Adds "{0}" extension ?
                if (pattern.IndexOf("{0}", StringComparison.InvariantCulture) < 0)
                {
                  int insertPos = pattern.LastIndexOf('.');
                  if (insertPos < 0)
                    insertPos = docNode.Pattern.Length;
                  pattern = docNode.Pattern.Insert(insertPos, "{0}");
                }
              }
              else
                pattern = pattern + "{0}" + docNode.Extension;

              NewFileInfo newInfoItem = new NewFileInfo
              {
                Name = docNode.Name,
                DisplayName = docNode.Name,
                Description = docNode.Description,
                DisplayOrder = docNode.Order,
                Pattern = pattern,
                Factory = docNode.FactoryId,
                InitialView = docNode.InitialView,
                iconSmall = docNode.IconSmall,
                iconLarge = docNode.IconLarge,
                resourceAssembly = docNode.ResourceAssembly,
              };

              if (!String.IsNullOrEmpty(newInfoItem.iconSmall) && !String.IsNullOrEmpty(newInfoItem.resourceAssembly))
              {
                // The hash is computed only when both the assembly and the small icon are named.
                newInfoItem.IconHash = (newInfoItem.resourceAssembly + '.' + newInfoItem.iconSmall).GetHashCode();
              }

              newInfoItem.SetImages(getImages(newInfoItem));

              newGroup.Items.Add(newInfoItem);
            }
          }

          // Sort items
          newGroup.Items.Sort(new ItemInfoComparer());
        }

        // Sort categories
        result.Sort(new GroupInfoComparer());
        return result;
      }

      /// <summary>
      /// Looks up IconHash first. On a miss it tries the resource assembly, then falls back to the
      /// icons associated with the pattern's extension.
      /// </summary>
      public ImagePair getImages(NewFileInfo fileInfo)
      {
        if (prevVisualStyle != ServiceManager.VisualStyle.Style)
        {
          IconCache.Clear();
        }
        ImagePair images;

        if (IconCache.TryGetValue(fileInfo.IconHash, out images))
        {
          return images;
        }

        // The style is recorded only on a cache miss.
        prevVisualStyle = ServiceManager.VisualStyle.Style;

        ImagePair pair = new ImagePair();
        if (!String.IsNullOrEmpty(fileInfo.resourceAssembly)
          && !String.IsNullOrEmpty(fileInfo.iconSmall))
        {
          Assembly asm = null;
          try
          {
            // Load and lookup failures are traced and swallowed, leaving the pair empty so the
            // extension fallback runs.
            asm = Assembly.Load(fileInfo.resourceAssembly);
            if (asm != null)
            {
              pair.SmallImage = LoadImage(asm, fileInfo.iconSmall, 16);
              pair.LargeImage = LoadImage(asm, fileInfo.iconLarge, 32);
            }
          }
          catch (ArgumentNullException ex)
          {
            Tracer.WriteException(ex);
          }
          catch (ArgumentException ex)
          {
            Tracer.WriteException(ex);
          }
          catch (FileNotFoundException ex)
          {
            Tracer.WriteException(ex);
          }
          catch (FileLoadException ex)
          {
            Tracer.WriteException(ex);
          }
          catch (BadImageFormatException ex)
          {
            Tracer.WriteException(ex);
          }
        }

        if (pair.SmallImage == null && pair.LargeImage == null)
        {
          // Loads associated icons
          string ext = Path.GetExtension(fileInfo.Pattern);
          // The extension hash replaces IconHash, so the store at the end of this method files the
          // pair under the extension key.
          int key = ext.GetHashCode();
          fileInfo.IconHash = key;
          IconCache.TryGetValue(key, out images);
          if (images != null)
            return images;

          Icon iconSmall = MiscUtils.ExtractAssociatedIcon(ext, true);
          Icon iconLarge = MiscUtils.ExtractAssociatedIcon(ext, false);
          // Returns null without caching, so later items with this extension try again.
          if (iconSmall == null && iconLarge == null)
            return null;

          // Small icon is null? try get it from large
          if (iconSmall == null)
            iconSmall = new Icon(iconLarge, 16, 16);
                                                       // Large icon is null? try get it from small
          else if (iconLarge == null)
            iconLarge = new Icon(iconSmall, 32, 32);

          // The bitmaps are kept and the icons are disposed right away.
          pair.SmallImage = iconSmall.ToBitmap();
          pair.LargeImage = iconLarge.ToBitmap();

          iconSmall.Dispose();
          iconLarge.Dispose();
        }

        IconCache[fileInfo.IconHash] = pair;
        return pair;
      }

      /// <summary>
      /// The name must be "Class.Property"; only the first two parts are used. The first type whose
      /// name ends with Class supplies a static getter whose value is taken as XAML and rendered at
      /// size×size in the text color. Returns null if no type matches. The ArgumentExceptions
      /// thrown here are caught in getImages.
      /// </summary>
      private static Image LoadImage(Assembly asm, string name, int size)
      {
        string[] parts = name.Split('.');
        if (parts.Length < 2)
          throw new ArgumentException("Invalid item registation: " + name);

        string className = parts[0];
        string propName = parts[1];
        foreach (Type t in asm.GetTypes())
        {
          if (t.Name.EndsWith(className))
          {
            System.Reflection.MethodInfo mi = t.GetMethod("get_" + propName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (mi == null)
              throw new ArgumentException("Cannot find resource: " + propName);
            string xaml = mi.Invoke(null, null).ToString();
            return XamlImage.Load(xaml, size, size, ServiceManager.VisualStyle.GetColor(SkinColors.TextColor), true);
          }
        }
        return null;
      }
    }
  }
}
