/*
 * An exception that adds a SQL state and an error code to MySqlException. Constructors that take
 * neither value set both to empty strings, and any inner exception goes to the base constructor.
 */
namespace Devart.Data.MySql {
using System;
using System.Data.Common;
using global::Devart.Common;

	internal class MySqlDetailedError : MySqlException
	{
		private readonly string sqlState;
		private readonly string errorCode;

		internal MySqlDetailedError(string msg) : base(msg)
		{
			this.sqlState = string.Empty;
			this.errorCode = string.Empty;
		}

		internal MySqlDetailedError(string msg, Exception error) : base(msg, error)
		{
			this.sqlState = string.Empty;
			this.errorCode = string.Empty;
		}

		internal MySqlDetailedError(string msg, string _sqlState, string _errorCode) : base(msg)
		{
			this.sqlState = _sqlState;
			this.errorCode = _errorCode;
		}

		internal MySqlDetailedError(string msg, string _sqlState, string _errorCode, Exception e) : base(msg, e)
		{
			this.sqlState = _sqlState;
			this.errorCode = _errorCode;
		}
		/// <summary>
		/// Empty string, never null, when the message-only constructors were used.
		/// </summary>
		public string SqlState { get { return sqlState; } }

		/// <summary>
		/// Returns the stored error code, not a separate detail text.
		/// </summary>
		public string Detail { get { return errorCode; } }
	}
}
