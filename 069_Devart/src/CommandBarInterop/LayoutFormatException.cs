/*
 * Signals a layout stream saved for another application.
 */
using System;

namespace CommandBarInterop
{
  internal class LayoutFormatException : Exception
  {
    public LayoutFormatException()
      : base("The layout stream was saved for another application.")
    {
    }
  }
}
