namespace VelneNo
{
  /// <summary>
  /// The editor's spelling underline settings as 080's VelneNo.Editor.LineStyle names its second
  /// interface (beside LineStyleBase, which the renderer reads). Nothing calls through it. It stands
  /// in namespace VelneNo, which LineStyle.cs reaches from VelneNo.Editor, because the name
  /// ILineStyle in VelneNo.Editor would clash (CS0104) with the source's line style
  /// (VelneNo.Editor.TextSource.ILineStyle) in the files that import both namespaces.
  /// </summary>
  internal interface ILineStyle
  {
  }
}
