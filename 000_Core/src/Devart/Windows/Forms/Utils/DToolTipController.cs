using System.ComponentModel;
using DevExpress.Utils;

namespace Devart.Windows.Forms.Utils
{
  /// <summary>
  /// The studio's tool tip controller: DevExpress's, with the super tool tip being shown open to
  /// subclasses that place or draw it their own way (CreateViewInfo).
  /// </summary>
  public class DToolTipController : ToolTipController
  {
    public DToolTipController()
    {
    }

    public DToolTipController(IContainer container) : base(container)
    {
    }

    /// <summary>The super tool tip being shown.</summary>
    protected SuperToolTip CurrentSuperTip
    {
      get { return SuperTooltip; }
    }
  }
}
