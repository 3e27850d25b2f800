/*
 * Carries the controller-to-position map for FeatureStarted handlers; the field refers to the
 * dictionary passed in, not a copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
  internal class FeatureStartedEventArgs : EventArgs
  {
    public Dictionary<IZalbeLiaController, Point> Controllers;

    public FeatureStartedEventArgs(Dictionary<IZalbeLiaController, Point> controllersList)
    {
      this.Controllers = controllersList;
    }
  }
}
