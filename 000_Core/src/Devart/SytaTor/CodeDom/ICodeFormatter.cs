using System;

namespace Devart.SytaTor.CodeDom
{
  public interface ICodeFormatter
  {
  }
}
