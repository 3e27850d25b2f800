using System;
using System.Data;
using System.Globalization;

namespace Devart.Common
{
  /// <summary>
  /// A provider's monitor (SQLiteMonitor derives from it): the provider's name, whether it traces,
  /// and how a command parameter is shown in a trace.
  /// </summary>
  internal abstract class DbMonitor : MonitorBase
  {
    protected virtual bool SupportsTrace
    {
      get { return false; }
    }

    protected abstract string ProviderName { get; }

    protected virtual void GetParameterParts(IDbDataParameter parameter, out string parameterName, out string parameterType, out string parameterValue, out string direction, out string len)
    {
      parameterName = parameter.ParameterName;
      parameterType = parameter.DbType.ToString();
      object value = parameter.Value;
      parameterValue = value == null || value == DBNull.Value ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
      direction = parameter.Direction.ToString();
      len = parameter.Size.ToString(CultureInfo.InvariantCulture);
    }
  }
}
