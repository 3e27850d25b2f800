/*
 * Carries the scheduler's position dictionary to PositionsReady handlers. It keeps the reference
 * it is given, which the scheduler clears once the handlers return.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;

namespace ZalbeLiaEvents
{
    internal class ControllerPositionsEventArgs : EventArgs
    {
        public Dictionary<IZalbeLiaController, Point> ControllerPositions;

        public ControllerPositionsEventArgs(Dictionary<IZalbeLiaController, Point> controllers)
        {
            ControllerPositions = controllers;
        }
    }
}
