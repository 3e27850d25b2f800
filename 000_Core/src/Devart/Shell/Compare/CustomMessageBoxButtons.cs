using System;

namespace Devart.Shell.Compare
{
  /// <summary>The buttons a CustomMessageBox shows; one of them is also named as its default button.</summary>
  [Flags]
  public enum CustomMessageBoxButtons
  {
    None = 0,
    OK = 1,
    Cancel = 2,
    Yes = 4,
    No = 8
  }
}
