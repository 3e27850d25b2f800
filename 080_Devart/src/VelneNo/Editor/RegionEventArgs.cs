/*
 * Event data carrying one rectangle region.
 */
using System;
using System.Drawing;
namespace VelneNo.Editor
{
	internal class RegionEventArgs : EventArgs
	{
		public Rectangle Region;
		public RegionEventArgs(Rectangle region) : base()
		{
			this.Region = region;
		}
	}
}
