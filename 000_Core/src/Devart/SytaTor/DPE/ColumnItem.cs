using System;

namespace Devart.SytaTor.DPE
{
  public class ColumnItem
  {
  }
}
