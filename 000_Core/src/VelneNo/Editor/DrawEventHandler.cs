namespace VelneNo.Editor
{
  /// <summary>
  /// SyntaxRenderer.Drawing: a listener paints a phase (Document) of the text with the Workspace canvas and sets Handled to suppress the default painting.
  /// </summary>
  internal delegate void DrawEventHandler(object sender, EditorEventArgs e);
}
