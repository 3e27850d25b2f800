/*
 * Event data that maps each controller to a point; the constructor stores the dictionary it
 * receives without copying it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
namespace G6
{
	internal class ControllerPositionsEventArgs : EventArgs
	{
		public ControllerPositionsEventArgs(Dictionary<IZalbeLiaController, Point> positions)
		{
			this.Positions = positions;
		}

		public Dictionary<IZalbeLiaController, Point> Positions;
	}
}
