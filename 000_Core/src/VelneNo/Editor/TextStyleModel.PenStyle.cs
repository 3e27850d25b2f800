namespace VelneNo.Editor
{
  internal partial class TextStyleModel
  {
    /// <summary>How matched brackets are highlighted (None turns it off).</summary>
    public void SetPenStyle(PenStyle value)
    {
      FillStyle(value);
    }
  }
}
