using System;

namespace Devart.SytaTor
{
  public interface INodeFactory
  {
  }
}
