using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The popup window base that 022's QuickInfoWindow and SmartTagWindow are written against: a
  /// ZalbeLiaWindow made for the editor window (host) it is shown over. Built with 022 only, since
  /// ZalbeLiaWindow stands in 022.
  /// </summary>
  internal abstract class LayoutWindow : ZalbeLiaWindow
  {
    /// <summary>The host is not kept: no window reads it back from the base.</summary>
    protected LayoutWindow(IIocContainer iocContainer, IZalbeLiaWindowHost windowHost)
      : base(iocContainer)
    {
    }
  }
}
