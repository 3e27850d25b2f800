using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>080's text buffer as the source's string list (ITextSource.Lines).</summary>
  internal partial class IEditorSettings : ITextStrings
  {
    string ITextStrings.this[int index]
    {
      get { return GetLineText(index); }
      set { ReplaceLine(index, value); }
    }

    int[] ITextStrings.TabStops
    {
      get { return GetTabStops(); }
      set { SetTabStops(value); }
    }

    bool ITextStrings.UseSpaces
    {
      get { return GetExpandTabs(); }
      set { SetExpandTabs(value); }
    }

    char[] ITextStrings.Delimiters
    {
      get { return GetSeparators(); }
      set { SetSeparators(value); }
    }

    int ITextStrings.Add(string text)
    {
      return AddText(text);
    }
  }
}
