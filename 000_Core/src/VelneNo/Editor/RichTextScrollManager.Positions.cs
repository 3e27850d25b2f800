namespace VelneNo.Editor
{
  /// <summary>The scroll offsets under the names the gutter and the printer use: the top line shown and the positions set.</summary>
  internal partial class RichTextScrollManager
  {
    public int GetTopLine()
    {
      return GetVerticalOffset();
    }

    public void SetHorizontalPosition(int value)
    {
      SetHorizontalOffset(value);
    }

    public void SetVerticalPosition(int value)
    {
      SetVerticalOffset(value);
    }
  }
}
