namespace VelneNo.Editor
{
  /// <summary>
  /// TextStyle's IStyle properties over its own accessor methods.
  /// </summary>
  internal partial class TextStyle
  {
    System.Drawing.Color IStyle.Color
    {
      get { return this.Color(); }
    }

    System.Drawing.FontStyle IStyle.FontStyle
    {
      get { return this.FontStyle(); }
    }

    bool IStyle.IsActive
    {
      get { return this.IsActive(); }
    }
  }
}
