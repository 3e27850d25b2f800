using System;

namespace Devart.SytaTor
{
  public static partial class SytaTorUtils
  {
    /// <summary>
    /// The folder that the studio's own folders and references lie under: the folder the program
    /// runs from.
    /// </summary>
    public static string GetBranchFolder()
    {
      return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
    }
  }
}
