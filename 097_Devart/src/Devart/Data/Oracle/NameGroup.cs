/*
 * A list of names plus an IsOptional flag; Names starts as an empty list.
 */
using System.Collections.Generic;

namespace Devart.Data.Oracle
{
  internal class NameGroup
  {
    public bool IsOptional;
    public List<string> Names;

    public NameGroup()
    {
      this.Names = new List<string>();
    }
  }
}
