using System;

namespace Devart.SytaTor.LanguageService
{
  public class RefactorResult
  {
  }
}
