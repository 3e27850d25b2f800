using System;

namespace Devart.SytaTor
{
  /// <summary>Keeps text (DDL, matched data) made for database objects, so that it is made once.</summary>
  public interface ITextCache
  {
    void AddObject(IDbObject dbObject, string text);

    /// <summary>The text kept for the object, or null.</summary>
    string GetObjectText(IDbObject dbObject);
  }
}
