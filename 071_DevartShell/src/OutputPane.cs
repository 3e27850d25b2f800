using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

#region Import section
using Devart.Shell.Controls;
using Devart.Shell.Common;
using System.Windows.Forms;
using Devart.Common;
using System.Diagnostics.Contracts;
#endregion

#pragma warning disable 0649
namespace Devart.Shell
{
  /// <summary>
  /// Base class for OutputPane. 
  /// Output panes are displayed in the main Output window.
  /// You can use the Output panes to output text or add error messages.
  /// </summary>
  [CLSCompliant(true)]
  internal class OutputPane: IDisposable
  {
    #region Fields
    private bool canContainErrors;
    protected string name = string.Empty;
    protected string caption = string.Empty;
    protected int iconIndex = -1;
    protected int position = -1;
    protected bool visible = true;
    protected OutputService outputService;
    protected bool showTime;
    /// <summary>
    /// This is a nesting counter rather than a flag. Each BeginGroup needs a matching EndGroup, and
    /// IsGroup stays true until the outermost group ends.
    /// </summary>
    protected int groupStarted;
    protected Image icon;
    #endregion

    #region Constructors
    public OutputPane(OutputService service, string name, string caption, int iconIndex, int position, bool showTime, bool canContainErrors)
    {
      outputService = service;
      this.name = name;
      this.caption = caption;
      this.iconIndex = iconIndex;
      this.position = position;
      this.showTime = showTime;
      this.canContainErrors = canContainErrors;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Internal name of the pane.
    /// </summary>
    public string Name
    {
      get { return name; }
    }

    /// <summary>
    /// Acquires whether the pane can contain errors.
    /// </summary>
    [CLSCompliant(false)]
    public bool CanContainErrors
    {
      get { return canContainErrors; }
    }

    /// <summary>
    /// Caption of output pane.
    /// </summary>
    public virtual string Caption
    {
      get { return caption; }
    }

    /// <summary>
    /// Index of icon to display for pane
    /// </summary>
    public int IconIndex
    {
      get { return iconIndex; }
    }

    /// <summary>
    /// Gets whether the pane provides the time of an associated output window in the output window or not.
    /// </summary>
    public bool ShowTime
    {
      get { return showTime; }
    }

    /// <summary>
    /// Gets position among other output panes.
    /// </summary>
    public int Position
    {
      get { return position; }
    }

    /// <summary>
    /// Gets whether current group was started or not.
    /// </summary>
    public bool IsGroup
    {
      get
      {
        return groupStarted > 0;
      }
    }

    /// <summary>
    /// Acquires whether the pane is visible or not.
    /// </summary>
    public virtual bool Visible
    {
      get { return visible; }
      set { visible = value; }
    }

    /// <summary>
    /// Gets service that manages the pane.
    /// </summary>
    public OutputService OutputService
    {
      get { return outputService; }
    }

    /// <summary>
    /// Get or set icon of the pane.
    /// </summary>
    public System.Drawing.Image Icon
    {
      // The image is fetched lazily by index and cached. A negative index means there is no icon,
      // so the getter returns null unless an icon was assigned.
      get
      {
        if (icon == null && iconIndex >= 0)
          icon = ServiceManager.Images.GetImage(iconIndex);
        return icon;
      }
      // Assigning a new icon disposes the previous image. That includes an image fetched from
      // ServiceManager.Images, so callers must not keep or share the old instance.
      set
      {
        if (icon != null)
          icon.Dispose();
        icon = value;
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Marks beginning of the output group.
    /// </summary>
    public void BeginGroup()
    {
      groupStarted++;
    }

    /// <summary>
    /// Marks ending of the output group.
    /// </summary>
    public void EndGroup()
    {
      // An EndGroup without a matching BeginGroup is traced and ignored, so the counter never goes
      // negative.
      if (groupStarted == 0)
      {
        Devart.Shell.Common.Tracer.WriteWarningLine("Output: Trying to end unstarted group");
        return;
      }
      groupStarted--;
    }

    #region IDisposable Members
    /// <summary>
    /// Free all used resources.
    /// </summary>
    public virtual void Dispose()
    {
      // The icon is cleared after disposal, so a later Icon get fetches a fresh image when the
      // index is valid.
      if (icon != null)
      {
        icon.Dispose();
        icon = null;
      }
    }
    #endregion
    #endregion
  }
} // namespace Devart.Shell
