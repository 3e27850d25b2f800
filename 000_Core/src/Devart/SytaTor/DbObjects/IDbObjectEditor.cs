using System;

namespace Devart.SytaTor.DbObjects
{
  public interface IDbObjectEditor
  {
  }
}
