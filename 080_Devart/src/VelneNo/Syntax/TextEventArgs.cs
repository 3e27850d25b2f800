/*
 * Event data carrying a text string and an array of short color values.
 */
using System;

namespace VelneNo.Syntax
{
	internal class TextEventArgs: EventArgs
	{
		public string Text;
		
		public short[] Colors;
	}
}
