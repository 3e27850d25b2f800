using System.IO;
using System.Text;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The line buffer of a CustomTextSource: 080's text buffer (IEditorSettings) with the
  /// string-list surface 071/077 use (indexer, Add, Text, SetTextAndData, LoadFile/LoadStream).
  /// </summary>
  internal partial class CustomTextStrings : IEditorSettings, ITextStrings
  {
    private readonly ITextSource source;

    public CustomTextStrings(ITextSource textSource)
      : base(textSource as SourceEditor)
    {
      this.source = textSource;
    }

    public ITextSource Source
    {
      get { return source; }
    }

    public string this[int index]
    {
      get { return GetLineText(index); }
      set { ReplaceLine(index, value); }
    }

    public virtual string Text
    {
      get { return GetText(); }
      set { AssignText(value); }
    }

    public int Add(string text)
    {
      return AddText(text);
    }

    public bool LoadFile(string fileName)
    {
      return LoadFile(fileName, null);
    }

    public bool LoadStream(Stream stream, Encoding encoding)
    {
      return ReadStream(stream, encoding);
    }

    public virtual void SetTextAndData(string text, string data)
    {
      SetText(text, data);
    }

    /// <summary>
    /// Marks lines first..last as changed (int.MaxValue: to the end).
    /// </summary>
    protected void Changed(int first, int last)
    {
      MarkDirty(first, last);
    }
  }
}
