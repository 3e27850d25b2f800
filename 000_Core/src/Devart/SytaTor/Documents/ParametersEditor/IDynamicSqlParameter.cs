using System;

namespace Devart.SytaTor.Documents.ParametersEditor
{
  public interface IDynamicSqlParameter
  {
  }
}
