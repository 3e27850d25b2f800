using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// SQL Server controller (027's SqlServerCompleteFactory) of the code completion window: the member list window, under the completion feature.
  /// </summary>
  internal class CompletionWindowController : MemberListController
  {
    public CompletionWindowController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
      IHostManager hostManager, LayoutManager layoutManager)
      : base(container, host, environment, hostManager, layoutManager)
    {
    }

    public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.CodeCompletion; } }
  }
}
