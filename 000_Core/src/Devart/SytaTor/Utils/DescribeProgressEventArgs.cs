using System;

namespace Devart.SytaTor.Utils
{
  public class DescribeProgressEventArgs : EventArgs
  {
  }
}
