using System;

namespace Devart.SytaTor.Controls
{
  public enum ListContentType
  {
    Table,
    View,
    Procedure,
    Function
  }
}
