using System;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents <see cref="EventArgs"/>
  /// </summary>
  public class RenderEventArgs : EventArgs
  {
    #region Fields
    private IDiffEditorRenderer editorRender;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="RenderEventArgs"/> class.
    /// </summary>
    /// <param name="editorRender">The editor render.</param>
    public RenderEventArgs(IDiffEditorRenderer editorRender)
    {
      this.editorRender = editorRender;
    }
    #endregion
    #region Properties

    /// <summary>
    /// The renderer passed in at construction; it cannot be replaced by handlers.
    /// </summary>
    public IDiffEditorRenderer EditorRender
    {
      get { return editorRender; }
    }

    #endregion
  }
}
