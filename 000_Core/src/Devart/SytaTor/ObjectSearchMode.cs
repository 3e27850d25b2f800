using System;

namespace Devart.SytaTor
{
  public enum ObjectSearchMode
  {
    Name,
    Source,
    Data,
    Names = Name,
    FullText = Source
  }
}
