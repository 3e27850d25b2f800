// Stand-in for DevExpress.Utils.Controls.IXtraResizableControl: a control that tells its layout its size limits.
using System;
using System.Drawing;

namespace DevExpress.Utils.Controls
{
  public interface IXtraResizableControl
  {
    event EventHandler Changed;

    bool IsCaptionVisible { get; }

    Size MinSize { get; }

    Size MaxSize { get; }
  }
}
