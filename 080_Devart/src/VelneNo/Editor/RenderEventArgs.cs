/*
 * Event arguments carrying one SyntaxEditor in the public Renderer field.
 */
using System;

namespace VelneNo.Editor
{
  internal class RenderEventArgs : EventArgs
  {
    public SyntaxEditor Renderer;

    public RenderEventArgs()
    {
    }
  }
}
