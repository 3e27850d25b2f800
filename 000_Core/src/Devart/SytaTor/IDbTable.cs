using System;
using System.Collections.Generic;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  public interface IDbTable : IDbObject, IDbColumnsContainer
  {
    DbObjectCollection Triggers { get; }

    DbObjectCollection Constraints { get; }

    DbObjectCollection Indexes { get; }
  }
}
