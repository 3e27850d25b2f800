using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// Text kept by object. Objects are told apart by their UID, or by type and full name when they
  /// have none, so that another instance of the same object finds the text.
  /// </summary>
  public class TextCache : ITextCache
  {
    private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    private static string GetKey(IDbObject dbObject)
    {
      return !string.IsNullOrEmpty(dbObject.UID) ? dbObject.UID : dbObject.ObjectType + "|" + dbObject.FullName;
    }

    public void AddObject(IDbObject dbObject, string text)
    {
      lock (texts)
        texts[GetKey(dbObject)] = text;
    }

    public string GetObjectText(IDbObject dbObject)
    {
      string text;
      lock (texts)
        return texts.TryGetValue(GetKey(dbObject), out text) ? text : null;
    }
  }
}
