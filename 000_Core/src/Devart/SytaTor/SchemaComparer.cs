using System;

namespace Devart.SytaTor
{
  public class SchemaComparer
  {
  }
}
