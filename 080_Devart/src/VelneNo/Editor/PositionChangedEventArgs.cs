/*
 * Carries an edit event kind in line, a start and end column and a handled flag as public fields,
 * set by the four-argument constructor or left at their defaults by the empty one.
 */
using System;
using VelneNo.Syntax;


namespace VelneNo.Editor
{
	internal partial class PositionChangedEventArgs : EventArgs
	{
		public EditEventKind line;

		public int startColumn;

		public int endColumn;

		public bool isHandled;

		public PositionChangedEventArgs()
		{
		}

		public PositionChangedEventArgs(EditEventKind kind, int start, int end, bool handled)
		{
			this.line = kind;
			this.startColumn = start;
			this.endColumn = end;
			this.isHandled = handled;
		}
	}
}
