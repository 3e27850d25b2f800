using System;

namespace Devart
{
  public class DbTable
  {
  }
}
