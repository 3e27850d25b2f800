using System;

namespace Devart.SytaTor.Utils
{
  /// <summary>The entries of a generated script, in their order: each object's names and DDL.</summary>
  public interface IDdlCollection
  {
    int Count { get; }

    /// <summary>The DDL of the entry at the index.</summary>
    string this[int index] { get; }

    /// <summary>The whole script: the entries' DDL one after another.</summary>
    string Script { get; }

    void AddObject(string owner, string objectType, string schema, string name, string ddl);

    void GetObjectInfo(int index, out string name, out string objectType, out string ddl);

    void GetObjectInfo(int index, out string owner, out string objectType, out string ddl, out string name);
  }
}
