using System;

namespace Devart.SytaTor
{
  public enum ObjectSearchMode
  {
    Name,
    Source,
    Data,
    Names = Name,
    FullText = Source,
    SimpleSearch = Name,
    FullTextSearch = Source,
    DataSearch = Data,
    Objects = Name
  }
}
