/*
 * Carries the details of one step of a script load to event handlers: a path, the text content, a
 * line and column, and start and end positions. Every value is fixed by the internal constructor
 * and exposed through read-only properties. Note that the constructor takes the line and column
 * before the two positions, so callers must pass the arguments in that order.
 */
#region 'using' Directives

using System;

#endregion 'using' Directives

namespace Devart.Data.MySql
{
	#region LoadProgressEventArgs

	internal sealed class LoadProgressEventArgs : EventArgs
	{
		private readonly string owner;
		private readonly string commandText;
		private readonly int commandLineNumber;
		private readonly int commandPosNumber;
		private readonly long commandStart;
		private readonly long commandEnd;

		internal LoadProgressEventArgs(string owner, string commandText, 
		                                 int commandLineNumber, int commandPosNumber, 
		                                 long commandStart, long commandEnd)
		{
			this.owner = owner;
			this.commandText = commandText;
			this.commandLineNumber = commandLineNumber;
			this.commandPosNumber = commandPosNumber;
			this.commandStart = commandStart;
			this.commandEnd = commandEnd;
		}

		public string Path
		{
			get
			{
				return this.owner;
			}
		}

		public string Content
		{
			get
			{
				return this.commandText;
			}
		}

		public int LineNumber
		{
			get
			{
				return this.commandLineNumber;
			}
		}

		public int ColumnNumber
		{
			get
			{
				return this.commandPosNumber;
			}
		}

		public long StartPosition
		{
			get
			{
				return this.commandStart;
			}
		}

		public long EndPosition
		{
			get
			{
				return this.commandEnd;
			}
		}
	}
	#endregion LoadProgressEventArgs
}
