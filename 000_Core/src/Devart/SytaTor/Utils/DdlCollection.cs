using System;
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Utils
{
  /// <summary>The script that a DDL generator fills when asked for a collection.</summary>
  public class DdlCollection : IDdlCollection
  {
    private readonly List<ObjectInfo> entries = new List<ObjectInfo>();

    public int Count
    {
      get { return entries.Count; }
    }

    public string this[int index]
    {
      get { return entries[index].Ddl; }
    }

    public string Script
    {
      get
      {
        StringBuilder script = new StringBuilder();
        foreach (ObjectInfo entry in entries)
        {
          if (string.IsNullOrEmpty(entry.Ddl))
            continue;
          script.Append(entry.Ddl);
          if (!entry.Ddl.EndsWith(Environment.NewLine, StringComparison.Ordinal))
            script.AppendLine();
        }
        return script.ToString();
      }
    }

    public void AddObject(string owner, string objectType, string schema, string name, string ddl)
    {
      entries.Add(new ObjectInfo(owner, objectType, schema, name, ddl));
    }

    public void GetObjectInfo(int index, out string name, out string objectType, out string ddl)
    {
      ObjectInfo entry = entries[index];
      name = entry.Name;
      objectType = entry.ObjectType;
      ddl = entry.Ddl;
    }

    public void GetObjectInfo(int index, out string owner, out string objectType, out string ddl, out string name)
    {
      ObjectInfo entry = entries[index];
      owner = entry.Owner;
      objectType = entry.ObjectType;
      ddl = entry.Ddl;
      name = entry.Name;
    }
  }
}
