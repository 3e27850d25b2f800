/*
 * Adds the connection to the statement event data and offers a typed view of the inherited reader.
 * TypedReader casts the protected reader field, so it throws InvalidCastException if Reader was
 * set to another IDataReader.
 */
using Devart.Common;

namespace Devart.Data.MySql
{
  internal class MySqlStatementEventArgs : StatementEventArgs
	{
		private readonly ConnectionContext connection;

		internal MySqlStatementEventArgs(string text, int index, int startPosition, int endPosition, int lineNumber, ErrorKind kind, ConnectionContext connection)
    : base(text, index, startPosition, endPosition, lineNumber, kind)
    {
			this.connection = connection;
		}

		public MySqlDataReader TypedReader
		{
			get
			{
				return (MySqlDataReader) this.reader;
			}
			set
			{
				this.reader = value;
			}
		}

		public ConnectionContext Connection
		{
			get
			{
				return this.connection;
			}
		}
	}
}
