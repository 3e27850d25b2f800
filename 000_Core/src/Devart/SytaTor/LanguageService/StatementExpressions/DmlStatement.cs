using System;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  public class DmlStatement
  {
  }
}
