using System;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery provider's monitor, which BigQueryProvider.GetServiceProvider hands to the connection layer
  /// (no file holds it): the one enabled monitor, held weakly as the other cloud providers' monitors are.
  /// </summary>
  internal sealed class BigQuerySyntax : PoolTracer
  {
    private static WeakReference instance;

    internal static BigQuerySyntax GetInstance()
    {
      return (BigQuerySyntax)ConnectionHelper.GetWeakReferenceTarget(instance);
    }

    public override bool IsEnabled()
    {
      return GetInstance() == this;
    }

    public override void SetEnabled(bool value)
    {
      if ((GetInstance() == this) != value)
      {
        SetActive(value);
        ConnectionHelper.SetWeakReferenceTarget(ref instance, value ? this : null);
      }
    }

    protected override string GetDescription()
    {
      return "BigQuery";
    }

    protected override bool IsSupported()
    {
      return true;
    }
  }
}
