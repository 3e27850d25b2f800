namespace VelneNo.Editor
{
  /// <summary>RichTextScrollManager's offsets under the names its callers use through IItemOwner.</summary>
  internal partial class RichTextScrollManager
  {
    int IItemOwner.a0e()
    {
      return GetVerticalOffset();
    }

    void IItemOwner.a0f(int value)
    {
      SetVerticalOffset(value);
    }

    int IItemOwner.a0g()
    {
      return GetHorizontalOffset();
    }

    void IItemOwner.a0h(int value)
    {
      SetHorizontalOffset(value);
    }
  }
}
