/*
 * Serializable value pair holding a name and a 64-bit size.
 */
using System;

namespace Devart.Shell
{
  [Serializable()]
  struct AssemblyCacheInfo
  {
    public string Name;
    public long Size;

    public AssemblyCacheInfo(string name, long size)
    {
      Name = name;
      Size = size;
    }
  }
}
