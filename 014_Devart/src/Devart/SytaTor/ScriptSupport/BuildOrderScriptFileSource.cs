/*
 * Supplies script files in project build order: Open turns each build order item's path into a
 * FileInfo and keeps an enumerator over that list.
 */
using System.IO;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ScriptSupport
{
  internal class BuildOrderScriptFileSource : kp49Cek1GaMH5faZgN.Y1cPFLp9IC8ZhjE029
  {
    public BuildOrderScriptFileSource(IIocContainer container, DirectoryInfo directory): base(container, directory)
    {
    }

    public override void Open()
    {
      uQ1EwtqxsA = new List<FileInfo>();
      foreach (FileItem item in ((IProjectConfiguration)(object)ServerInformation).BuildOrder.Items)
        uQ1EwtqxsA.Add(new FileInfo(item.Path));
      // The enumerator is taken only after the list is filled, so it yields files in build order.
      nJ5Em5cT1J = uQ1EwtqxsA.GetEnumerator();
    }
  }
}
