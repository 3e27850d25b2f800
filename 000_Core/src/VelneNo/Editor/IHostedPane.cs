namespace VelneNo.Editor
{
  /// <summary>
  /// A pane item beside a scroll bar (EditorSnippet, SplitterBar) with the control that
  /// stands for it on the editor.
  /// </summary>
  internal interface IHostedPane
  {
    VelneNo.Common.r d();

    /// <summary>Shows or hides the pane's control (the scroll manager lays it out beside a visible bar).</summary>
    void azz(bool visible);
  }
}
