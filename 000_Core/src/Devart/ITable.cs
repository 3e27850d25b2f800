using System;

namespace Devart
{
  public interface ITable
  {
  }
}
