using System;

namespace Devart.SytaTor
{
  public enum SchemaType
  {
    Databases,
    Default,
    CurrentDatabaseObjects,
    OtherDatabaseObjects,
    MetaData,
    OtherSchema,
    SchemaOnly,
    SchemaAndData,
    Old
  }
}
