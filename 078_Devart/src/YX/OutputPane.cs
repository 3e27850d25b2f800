/*
 * Holds the settings of one output pane: name, caption, position, image and time-stamp flags, plus
 * a nesting counter for grouped output. The image is fetched lazily from the shared image list by
 * index. SetImage and Dispose dispose it, so the pane owns whatever image it holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using Devart.XBars;

namespace YX {
  /// <summary>
  /// Members are fixed at construction except Visible, the image and the group depth.
  /// </summary>
  internal class OutputPane : IDisposable {
    protected XXE output;
    protected bool showTime;
    /// <summary>
    /// Number of BeginGroup calls not yet matched by EndGroup; it never drops below zero.
    /// </summary>
    protected int groupLevel;
    protected Image image;
    private bool timeStampNew;

    protected string name = string.Empty;
    protected string caption = string.Empty;
    /// <summary>
    /// A value of -1 means there is no image from the shared list.
    /// </summary>
    protected int imageIndex = -1;
    protected int position = -1;

    protected bool visible = true;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public OutputPane(XXE output, string name, string caption, int imageIndex, int position, bool showTime, bool tsNew) {
      this.output = output;
      this.name = name;
      this.caption = caption;
      this.imageIndex = imageIndex;
      this.position = position;
      this.showTime = showTime;
      this.timeStampNew = tsNew;
    }

    public string Name {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return name; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsTimeStampNew() {
      return timeStampNew;
    }

    public virtual string Caption {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return caption; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetImageIndex() {
      return imageIndex;
    }

    public bool ShowTime {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return showTime; }
    }

    public int Position {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return position; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsInGroup() {
      return (groupLevel > 0);
    }

    public virtual bool Visible {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return visible; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set { visible = value; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public XXE GetOutput() {
      return output;
    }

    /// <summary>
    /// Fetches and caches the image on the first call when an index is set. With index -1 and no
    /// image set, it returns null.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Image GetImage() {
      if (image == null && imageIndex >= 0)
        image = ServiceManager.Images.GetImage(imageIndex);
      return image;
    }

    /// <summary>
    /// Disposes the previously held image, including one fetched from the shared list, so an old
    /// image must not be used after it is replaced.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetImage(Image value) {
      if (image != null)
        image.Dispose();
      image = value;
    }

    /// <summary>
    /// Calls nest: each BeginGroup needs a matching EndGroup before IsInGroup turns false.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void BeginGroup() {
      groupLevel++;
    }

    /// <summary>
    /// An unmatched call is traced as a warning and ignored, which keeps the depth at zero.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EndGroup() {
      if (groupLevel == 0) {
        Tracer.WriteWarningLine("Output: Trying to end unstarted group");
        return;
      }
      groupLevel--;
    }

    #region IDisposable Members

    /// <summary>
    /// Disposes and clears the held image, so a later GetImage fetches it again if an index is set.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual void Dispose() {
      if (image != null) {
        image.Dispose();
        image = null;
      }
    }

    #endregion IDisposable Members
  }
}
