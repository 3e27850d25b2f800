using System;

namespace Devart.SytaTor.DbObjects
{
  public class ObjectInfo
  {
  }
}
