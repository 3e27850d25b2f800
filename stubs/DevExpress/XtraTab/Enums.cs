// Stand-in for the enums of DevExpress.XtraTab that tabbed views and tab controls are set up with.
namespace DevExpress.XtraTab
{
  public enum ClosePageButtonShowMode
  {
    Default,
    InActiveTabPageHeader,
    InAllTabPageHeaders,
    InAllTabPagesAndTabControlHeader,
    InActiveTabPageAndTabControlHeader,
    InActiveTabPageHeaderAndOnMouseHover,
    InTabControlHeader
  }

  public enum TabHeaderLocation
  {
    Top,
    Bottom,
    Left,
    Right
  }

  public enum TabOrientation
  {
    Default,
    Horizontal,
    Vertical
  }

  public enum TabButtonShowMode
  {
    Default,
    Always,
    WhenNeeded,
    Never
  }
}
