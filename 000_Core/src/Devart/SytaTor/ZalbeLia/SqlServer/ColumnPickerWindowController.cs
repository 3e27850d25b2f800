using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// SQL Server controller (027's SqlServerCompleteFactory) of the column picker: the member list window with column check boxes (the ColumnPicker feature).
  /// </summary>
  internal class ColumnPickerWindowController : MemberListController
  {
    public ColumnPickerWindowController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
      IHostManager hostManager, LayoutManager layoutManager)
      : base(container, host, environment, hostManager, layoutManager)
    {
    }

    public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.ColumnPicker; } }
  }
}
