/*
 * A statement of a MySQL script that uses a ProtocolConnection as its executor and also carries a
 * connection context. ExecuteMySqlReader runs ExecuteReader, including its validity check, and
 * casts the result to MySqlDataReader.
 */
using Devart.Common;

namespace Devart.Data.MySql
{
  internal class ReaderSqlStatement : SqlStatement
	{
		private readonly ConnectionContext connection;

		internal ReaderSqlStatement(ProtocolConnection executor, int index, int startPosition, int endPosition, int lineNumber, string text, ErrorKind kind, ConnectionContext connection)
    : base(executor, index, startPosition, endPosition, lineNumber, text, kind)
    {
			this.connection = connection;
		}

		public ConnectionContext Connection
		{
			get
			{
				return this.connection;
			}
		}

		public MySqlDataReader ExecuteMySqlReader()
		{
			return (MySqlDataReader) this.ExecuteReader();
		}
	}
}
