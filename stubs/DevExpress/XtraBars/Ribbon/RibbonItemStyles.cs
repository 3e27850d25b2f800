// Stand-in for DevExpress.XtraBars.Ribbon's RibbonItemStyles: the sizes a bar item may take in a ribbon page group. The
// studio shows no ribbon; its bar controls import the namespace, which this enum makes exist in the stub assembly.
using System;

namespace DevExpress.XtraBars.Ribbon
{
  [Flags]
  public enum RibbonItemStyles
  {
    Default = 0,
    Large = 1,
    SmallWithText = 2,
    SmallWithoutText = 4,
    All = Large | SmallWithText | SmallWithoutText
  }
}
