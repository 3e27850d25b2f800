using System.Collections.ObjectModel;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>The pages of an object editor, in the order added, found by key.</summary>
  public class EditorPageInfoCollection : KeyedCollection<string, EditorPageInfo>
  {
    protected override string GetKeyForItem(EditorPageInfo item)
    {
      return item.Name;
    }
  }
}
