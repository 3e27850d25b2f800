using System.ComponentModel;

namespace Devart.Common
{
  /// <summary>
  /// Base of the providers' monitor components: whether monitoring is on.
  /// </summary>
  internal abstract class MonitorBase : Component
  {
    private bool isMonitoring;

    public virtual bool IsActive
    {
      get { return isMonitoring; }
      set { SetIsMonitoring(value); }
    }

    public bool GetIsMonitoring()
    {
      return isMonitoring;
    }

    protected void SetIsMonitoring(bool value)
    {
      isMonitoring = value;
    }
  }
}
