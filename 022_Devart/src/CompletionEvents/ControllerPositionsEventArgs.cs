/*
 * Carries a controller-to-point map as event data, so a handler receives the positions collected
 * before the event was raised.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace CompletionEvents
{
  internal class ControllerPositionsEventArgs : EventArgs
  {
    /// <summary>
    /// The constructor keeps the caller's dictionary itself, so later changes by its owner show up
    /// here.
    /// </summary>
    public Dictionary<IZalbeLiaController, Point> Controllers;

    public ControllerPositionsEventArgs(Dictionary<IZalbeLiaController, Point> controllers)
    {
      this.Controllers = controllers;
    }
  }
}
