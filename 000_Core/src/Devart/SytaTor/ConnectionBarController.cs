using System;

namespace Devart.SytaTor
{
  public class ConnectionBarController
  {
  }
}
