using System;

namespace Devart.SytaTor.Utils
{
  public interface IDdlCollection
  {
  }
}
