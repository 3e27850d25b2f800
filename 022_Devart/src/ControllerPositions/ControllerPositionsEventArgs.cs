/*
 * Packages a map from each controller to a drawing point as event data for handlers.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;

namespace ControllerPositions
{
    internal class ControllerPositionsEventArgs : EventArgs
    {
        public Dictionary<IZalbeLiaController, System.Drawing.Point> Positions;

        public ControllerPositionsEventArgs(Dictionary<IZalbeLiaController, System.Drawing.Point> controllers)
        {
            // Keeps the caller's dictionary reference, so later changes to it show through
            // Positions.
            Positions = controllers;
        }
    }
}
