using System;

namespace Devart.SytaTor.Controls
{
  public class ListBase
  {
  }
}
