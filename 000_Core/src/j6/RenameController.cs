using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace j6
{
  /// <summary>
  /// The apply step of 022's j6 RenameController (its other partial part, in no file): the new name is
  /// written at each item the preview (or RenameTo) keeps, in the open editors or the files, as
  /// ZalbeLiaModule's rename of a project item writes its preview's items.
  /// </summary>
  internal sealed partial class RenameController
  {
    private void bYi(IEnumerable<CodeRefactorItem> items)
    {
      List<ITextAddress> addresses = items.Where(i => i.PerformRenaming).Select(i => i.Address).ToList();
      FindReplaceUtils.ReplaceInFiles(addresses, Enumerable.Repeat(this.renameOptions.NewName, addresses.Count).ToList(), false, false);
    }
  }
}
