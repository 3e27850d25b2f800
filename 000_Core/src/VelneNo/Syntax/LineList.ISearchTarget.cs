namespace VelneNo.Syntax
{
  internal partial class LineList
  {
    public string GetLineText(int index)
    {
      return GetLine(index);
    }

    public string GetNewLine()
    {
      return NewLine;
    }
  }
}
