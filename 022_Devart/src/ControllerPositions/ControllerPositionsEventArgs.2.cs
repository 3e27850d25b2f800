/*
 * Event arguments that map each controller to a Point; the constructor stores the caller's
 * dictionary reference in a public field, so handlers see and can change that same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.V2;
using Devart.Shell.Controls;
using Document = Devart.SytaTor.ZalbeLia.V2.Document;

namespace ControllerPositions
{
    internal class ControllerPositionsEventArgs : EventArgs
    {
        public Dictionary<IZalbeLiaController, Point> Controllers;
    	[MethodImpl(MethodImplOptions.NoInlining)]
    	public ControllerPositionsEventArgs(Dictionary<IZalbeLiaController, Point> controllers)
        {
            this.Controllers = controllers;
        }
    }
}
