/*
 * Event data carrying an EditAction kind together with the line and column it applies to.
 */
using System;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal class EditEventArgs : EventArgs
	{
		public EditAction Kind;
		public int Line;
		public int Column;
		public EditEventArgs(EditAction kind, int line, int column) : base()
		{
			this.Kind = kind;
			this.Line = line;
			this.Column = column;
		}
	}
}
