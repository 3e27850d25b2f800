using System;

namespace Devart.SytaTor.LanguageService
{
  public interface IDynamicSqlParameterManager
  {
  }
}
