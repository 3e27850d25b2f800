using System;

namespace Devart.SytaTor
{
  /// <summary>The kind of script a script builder writes.</summary>
  public enum ScriptType
  {
    Ddl,
    Dml
  }
}
