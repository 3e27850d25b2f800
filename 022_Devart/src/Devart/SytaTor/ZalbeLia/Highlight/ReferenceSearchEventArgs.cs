/*
 * Mutable event data holding an integer depth, an integer offset and a found flag, each read and
 * written through its own get/set method pair.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.Highlight
{
  internal class ReferenceSearchEventArgs : EventArgs
  {
    private int depth;
    private int offset;

    public int GetDepth()
    {
      return depth;
    }

    public void SetDepth(int value)
    {
      depth = value;
    }

    public int GetOffset()
    {
      return offset;
    }

    public void SetOffset(int value)
    {
      offset = value;
    }

    private bool found;

    public bool GetFound()
    {
      return found;
    }

    public void SetFound(bool value)
    {
      found = value;
    }
  }
}
