using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Context helper of SQL Server code completion (027's SqlServerCompleteFactory): the member
  /// list's helper, told by the controller whether text is selected.
  /// </summary>
  internal class CompletionContextHelper : MemberListContextHelper
  {
    public CompletionContextHelper(IIocContainer container, IZalbeLiaController controller)
      : base(container, IsSelectionExists(controller))
    {
    }

    private static bool IsSelectionExists(IZalbeLiaController controller)
    {
      ContextHelperCreationSettings settings = new ContextHelperCreationSettings();
      controller.FillSettings(settings);
      return settings.IsSelectionExists;
    }
  }
}
