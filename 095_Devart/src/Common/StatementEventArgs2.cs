#region 'using' Directives

using System;

#endregion 'using' Directives

namespace Devart.Common
{
	/// <summary>
	/// Provides data for the StatementExecuted event.
	/// </summary>
	internal sealed class StatementEventArgs2 : EventArgs
	{
		private readonly string commandText;
		private readonly long commandStart;
		private readonly long commandEnd;
		private readonly int commandLineNumber;
		private readonly int commandPosNumber;
		/// <summary>
		/// Unlike the other fields, this one isn't readonly, though nothing here reassigns it after
		/// construction.
		/// </summary>
		private ErrorKind commandType;

		/// <summary>
		/// Start and end are long, so the remapped offsets from GetCommandErrorInfo fit.
		/// </summary>
		internal StatementEventArgs2(string commandText, long commandStart, long commandEnd,
		                          int commandLineNumber, int commandPosNumber, ErrorKind commandType)
		{
			this.commandText = commandText;
			this.commandStart = commandStart;
			this.commandEnd = commandEnd;
			this.commandLineNumber = commandLineNumber;
			this.commandPosNumber = commandPosNumber;
			this.commandType = commandType;
		}

		/// <summary>
		/// Gets a command text of the executed SQL statement.
		/// </summary>
		public string Text
		{
			get
			{
				return this.commandText;
			}
		}

		/// <summary>
		/// Gets a start position of the executed SQL statement.
		/// </summary>
		public long StartOffset
		{
			get
			{
				return this.commandStart;
			}
		}
		/// <summary>
		/// Gets an end position of the executed SQL statement.
		/// </summary>
		public long EndOffset
		{
			get
			{
				return this.commandEnd;
			}
		}

		/// <summary>
		/// Gets a line number of the SQL statement being executed.
		/// </summary>
		public int Line
		{
			get
			{
				return this.commandLineNumber;
			}
		}

		/// <summary>
		/// Gets a position number of the SQL statement being executed.
		/// </summary>
		public int Column
		{
			get
			{
				return this.commandPosNumber;
			}
		}

		/// <summary>
		/// The type of the SQL statement being executed.
		/// </summary>
		public ErrorKind Kind
		{
			get
			{
				return this.commandType;
			}
		}
	}
}
