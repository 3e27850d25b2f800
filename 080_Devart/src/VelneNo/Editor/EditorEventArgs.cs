/*
 * Event payload of public fields: canvas, draw phase and flags, bounds, parse state, and a Handled
 * flag for handlers.
 */
using System;

namespace VelneNo.Editor
{
	using System.Drawing;
	
	internal class EditorEventArgs : EventArgs
	{
		public EditorEventArgs()
		{
		}

		public VelneNo.Common.Canvas Workspace;
		public DrawPhase Document;
		public DrawFlags View;
		public Rectangle Bounds;
		public ParseState State;
		public bool Handled;
	}
}
