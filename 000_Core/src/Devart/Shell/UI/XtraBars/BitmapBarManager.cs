using System;

namespace Devart.Shell.UI.XtraBars
{
  public class BitmapBarManager
  {
  }
}
