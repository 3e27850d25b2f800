using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's parameter list (PgSqlParameterCollection derives from it), owned by its command.</summary>
  internal abstract class CommonParameterCollection : DbParameterCollection
  {
    protected abstract CommandBase Owner { get; }
    protected abstract Type ParameterType { get; set; }

    protected abstract void OnParametersChanged();

    protected abstract void ValidateParameter(object value);
  }
}
