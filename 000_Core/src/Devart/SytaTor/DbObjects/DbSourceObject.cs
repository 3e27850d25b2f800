using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The base of the objects that hold source code (procedures, functions, triggers, packages):
  /// their DDL is one statement that needs its own delimiter.
  /// </summary>
  public abstract class DbSourceObject : DbObject
  {
    /// <summary>The object's source text, as its document holds it.</summary>
    public string SourceText { get; set; }

    /// <summary>Called when the source was saved to the server: the object exists and holds no unsaved change.</summary>
    public virtual void OnSave()
    {
      IsNotCreated = false;
      ObjectState = DbObjectState.Unchanged;
    }

    public static bool IsSourceObject(IDbObject dbObject)
    {
      return dbObject is DbSourceObject;
    }
  }
}
