using System;
using System.Collections.Generic;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  public interface IDbTable : IDbObject
  {
    IList<IDbColumn> Columns { get; }

    DbObjectCollection Triggers { get; }
  }
}
