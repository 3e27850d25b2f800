using System;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget provider's monitor, which ExactTargetProvider hands the connection pool
  /// (Create answers the enabled instance, or none), on PoolTracer as BigQuery's monitor.
  /// </summary>
  internal sealed class ExactTargetSchemaProvider : PoolTracer
  {
    private static WeakReference instance;

    internal static MonitorLogger Create()
    {
      return (ExactTargetSchemaProvider)ConnectionHelper.GetWeakReferenceTarget(instance);
    }

    public override bool IsEnabled()
    {
      return Create() == this;
    }

    public override void SetEnabled(bool value)
    {
      if ((Create() == this) != value)
      {
        SetActive(value);
        ConnectionHelper.SetWeakReferenceTarget(ref instance, value ? this : null);
      }
    }

    protected override string GetDescription()
    {
      return "ExactTarget";
    }

    protected override bool IsSupported()
    {
      return true;
    }
  }
}
