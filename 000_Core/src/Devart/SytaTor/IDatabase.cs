using System;

namespace Devart.SytaTor
{
  public interface IDatabase
  {
    /// <summary>The database's name.</summary>
    string Name { get; }
  }
}
