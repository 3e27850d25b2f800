using System.Collections.Generic;
using Devart.Shell;

namespace VelneNo.Editor
{
  /// <summary>
  /// 080's line buffer (the source's lines) as the shell's string list: 077 TextEditorBase.Lines
  /// hands it out as IStringListEx (the Find Results window fills its editor through it, the
  /// outlining reads it).
  /// </summary>
  internal partial class IEditorSettings : IStringListEx
  {
    public int TextLength
    {
      get { return GetText().Length; }
    }

    public bool IsEmpty
    {
      get { return Count == 0 || (Count == 1 && GetLineLength(0) == 0); }
    }

    string IList<string>.this[int index]
    {
      get { return GetLineText(index); }
      set { ReplaceLine(index, value); }
    }

    bool ICollection<string>.IsReadOnly
    {
      get { return IsReadOnly(); }
    }

    public int IndexOf(string item)
    {
      return IndexOfLine(item);
    }

    public void Insert(int index, string item)
    {
      InsertLine(index, item);
    }

    public void RemoveAt(int index)
    {
      RemoveLineAt(index);
    }

    void ICollection<string>.Add(string item)
    {
      AddText(item);
    }

    public bool Contains(string item)
    {
      return ContainsLine(item);
    }

    public void CopyTo(string[] array, int arrayIndex)
    {
      for (int i = 0; i < Count; i++)
        array[arrayIndex + i] = GetLineText(i);
    }

    public bool Remove(string item)
    {
      int index = IndexOfLine(item);
      if (index < 0)
        return false;
      RemoveLineAt(index);
      return true;
    }

    IEnumerator<string> IEnumerable<string>.GetEnumerator()
    {
      for (int i = 0; i < Count; i++)
        yield return GetLineText(i);
    }
  }
}
