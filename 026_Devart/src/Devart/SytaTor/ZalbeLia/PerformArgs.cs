/*
 * Carries the pending controllers, each with its point, from TimeKeeper to the handlers of its
 * Perform event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	internal class PerformArgs : EventArgs
	{
		public Dictionary<IZalbeLiaController, Point> Controllers;

		public PerformArgs(Dictionary<IZalbeLiaController, Point> controllers)
		{
			Controllers = controllers;
		}
	}
}
