using System.Collections.Generic;
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.IO;

namespace Devart.Shell
{
  /// <summary>
  /// Represents command registered in platform's command service.
  /// </summary>
  internal class Command: ICommand, IDisposable
  {

    // Command attributes
    private bool              isChecked;
    private bool              enabled;
    private bool              visible;
    private string            name;
    private string            text;
    private string            toolTip;
    private string            group;
    private string            category;
    private CommandBehaviour  flags;
    private string            defaultText;
    private string            defaultToolTip;
    private int               imageId = -1;
    private Image             icon;
    private MemoryStream      iconMemoryStream;

    private List<ICommandBarControl> controls = new List<ICommandBarControl>();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="name">Command name.</param>
    /// <param name="group">Group containing command.</param>
    /// <param name="category">Category that command belongs to.</param>
    /// <param name="text">Command's text in menu or toollbar.</param>
    /// <param name="toolTip">Command's tooltip in toolbar control or status text in Visual Studio environment.</param>
    /// <param name="imageId">Index of image in image list that UI should use for visual representation of the command.</param>
    /// <param name="flags">Describes behaviour of specific command.</param>
    public Command(string name, string group, string category, string text, string toolTip, int imageId, CommandBehaviour flags)
    {
      this.name = name;
      this.group = group;
      this.category = category;
      this.text = text;
      this.toolTip = toolTip;
      this.imageId = imageId;

      // A Hidden or Disabled flag gives the starting state; UpdateCommand resets Visible and
      // Enabled from the same flags before each query.
      this.visible = (flags & CommandBehaviour.Hidden) == 0;
      this.enabled = (flags & CommandBehaviour.Disabled) == 0;
      this.flags = flags;
      this.defaultText = text;
      this.defaultToolTip = toolTip;
      // Set through the property, so a Checked flag gives a command that starts checked.
      this.Checked = (flags & CommandBehaviour.Checked) != 0;
    }

    /// <summary>
    /// Determines default command text in menu or toolbar.
    /// </summary>
    public string DefaultText
    {
      get { return defaultText; }
    }

    /// <summary>
    /// Determines default command tooltip.
    /// </summary>
    public string DefaultToolTip
    {
      get { return defaultToolTip; }
    }

    public void OnControlAdded(ICommandBarControl control)
    {
      controls.Add(control);
    }

    public void OnControlRemoved(ICommandBarControl control)
    {
      controls.Remove(control);
    }

    /// <summary>
    /// Detaches this command from every toolbar and menu control it was placed on; controls stay
    /// listed here, so OnControlRemoved callbacks must not change the list during this loop.
    /// </summary>
    public void OnRemove()
    {
      foreach (ICommandBarControl ctrl in controls)
      {
        ctrl.ParentBar.RemoveControl(ctrl);
      }
    }

    /// <summary>
    /// Gets a string representation of the command.
    /// </summary>
    public override string ToString()
    {
      // Format is "Category.Name", for example "Edit.Copy".
      return Category + "." + Name;
    }

    /// <summary>
    /// Gets command name that uniquelly identifies it among all other commands.
    /// </summary>
    public string Name
    {
      get { return name; }
    }

    public string Text
    {
      get { return text; }
      set
      {
        // Text only changes for DynamicText or ListType commands; for any other command a new
        // value is dropped without notice.
        if ((flags & (CommandBehaviour.DynamicText | CommandBehaviour.ListType)) != 0 && text != value)
        {
          text = value;
        }
      }
    }

    public string ToolTip
    {
      get 
      {
        // An empty tooltip, not a null one, falls back to the text with access-key ampersands
        // removed, so "&Open" gives "Open"; a null tooltip is returned as null.
        if (toolTip != null && toolTip.Equals(string.Empty))
        {
          //if there is no tooltip, default tooltip equals to text
          return text.Replace("&", "");
        }
        return toolTip; 
      }
      set
      {
        // Only DynamicText commands accept a new tooltip; ListType alone is not enough here,
        // unlike Text.
        if ((flags & CommandBehaviour.DynamicText) != 0 && toolTip != value)
        {
          toolTip = value;
        }
      }
    }

    /// <summary>
    /// Gets command categoty that it belongs to.
    /// </summary>
    public string Category
    {
      get { return category; }
    }

    /// <summary>
    /// Gets name of group that command belongs to.
    /// </summary>
    public string Group
    {
      get { return group; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether a command can be invoked.
    /// </summary>
    public bool Enabled
    {
      get { return enabled; }
      set
      {
        if (enabled != value)
        {
          enabled = value;
          // Disabling also clears the check mark, so a disabled command never reports Checked;
          // enabling again does not restore it.
          if (!enabled)
            isChecked = false;
        }  
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the command is checked.
    /// </summary>
    public bool Checked
    {
      get { return isChecked; }
      set
      {
        if (isChecked != value)
        {
          isChecked = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets value hat determines whether command is visible
    /// </summary>
    public bool Visible
    {
      get { return visible; }
      set
      {
        if (visible != value)
        {
          visible = value;
        }
      }
    }



    /// <summary>
    /// Gets image id from IImageService.
    /// </summary>
    public int ImageId
    {
      get { return imageId; }
    }

    /// <summary>
    /// Gets or sets icon assosiated with command.
    /// </summary>
    public Image Icon
    {
      get
      {
        // The icon is built lazily: first from the cached stream read by LoadFromCache, then from
        // the image service when imageId is non-negative.
        if (icon == null)
        {
          if (iconMemoryStream != null)
          {
            icon = Image.FromStream(iconMemoryStream);
            // The stream is dropped once decoded, so the image is built only once and later reads
            // come from the icon field.
            iconMemoryStream = null;
          }
          if (icon == null && imageId >= 0)
            icon = ServiceManager.Images.GetImage(imageId);
        }
        return icon;
      }
      set
      {
          // The previous image is disposed, so a caller must not keep using an Image it passed in
          // earlier.
          if (icon != null)
            icon.Dispose();
          icon = value;
      }
    }

    /// <summary>
    /// MemoryStream to be used for Icon image deserialization
    /// </summary>
    internal MemoryStream IconMemoryStream
    {
      get { return iconMemoryStream; }
      set { iconMemoryStream = value; }
    }

    /// <summary>
    /// Command behaviour attributes.
    /// </summary>
    public CommandBehaviour Behaviour
    {
      get { return flags; }
    }

    /// <summary>
    /// Gets collection of controls that this command is associated with.
    /// </summary>
    public IList<ICommandBarControl> Controls
    {
      get { return controls; }
    }

    #region IDisposable Members

    /// <summary>
    /// Frees the image and any icon stream not yet decoded; both fields are nulled so a second call
    /// does nothing.
    /// </summary>
    public void Dispose()
    {
      if (icon != null)
      {
        icon.Dispose();
        icon = null;
      }
      if (iconMemoryStream != null)
      {
        iconMemoryStream.Dispose();
        iconMemoryStream = null;
      }
    }

    #endregion
  }
  
  internal sealed class ListCommand: Command, IListCommand
  {
    /// <summary>
    /// -1 means no item is selected.
    /// </summary>
    private int selectedIndex = -1;
    private string highlightItem;
    private bool fillItems;
    private List<string> items;

    public ListCommand(string name, string group, string category, string text, string toolTip,
      int imageId, CommandBehaviour flags) :
      base(name, group, category, text, toolTip, imageId, flags)
    {
    }

    public int SelectedIndex
    {
      get { return selectedIndex; }
      set
      {
          selectedIndex = value;
      }
    }

    public bool FillItems
    {
      get { return fillItems; }
      set { fillItems = value; }
    }

    /// <summary>
    /// The list is created on first read, so Items is never null.
    /// </summary>
    public IList<string> Items
    {
      get
      {
        if (items == null)
          items = new List<string>();
        return items;
      }
    }

    public string HighlightItem
    {
      get { return highlightItem; }
      set 
      {
        // Only a value already in Items is kept; anything else, including null or a value set
        // before Items is read, clears the highlight.
        if (items != null && items.Contains(value))
          highlightItem = value;
        else
          highlightItem = null;
      }
    }
  }

}
