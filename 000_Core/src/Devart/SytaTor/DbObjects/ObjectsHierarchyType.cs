using System;

namespace Devart.SytaTor.DbObjects
{
  public enum ObjectsHierarchyType
  {
    Security,
    Static,
    Feature
  }
}
