using System;

namespace Devart.Data.Schema
{
  public interface ICompareControl
  {
  }
}
