namespace VelneNo.Syntax
{
  /// <summary>
  /// ReswordSet's IFolder name that it does not declare itself: a2h() is its Block (the style its
  /// words are shown in).
  /// </summary>
  internal partial class ReswordSet
  {
    IEntry IFolder.a2h()
    {
      return this.Block;
    }
  }
}
