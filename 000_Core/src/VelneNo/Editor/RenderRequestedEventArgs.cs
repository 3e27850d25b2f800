using System;

namespace VelneNo.Editor
{
  /// <summary>Asks a handler for the control that renders a print job; null keeps the default.</summary>
  internal class RenderRequestedEventArgs : EventArgs
  {
    private SyntaxEditor renderer;

    public SyntaxEditor Renderer
    {
      get { return renderer; }
      set { renderer = value; }
    }
  }
}
