namespace VelneNo.Editor
{
  /// <summary>
  /// A line renderer (SyntaxRenderer and the renderers on it) as a pager (ItemPager.GetLayout)
  /// hands it out. Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface RendererBase
  {
  }
}
