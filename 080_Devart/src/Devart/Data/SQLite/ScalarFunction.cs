/*
 * Serves as the base for scalar functions. BindValue reads the raw argument array through the
 * connection, passes the values to ConvertValue and sets the call's result from what that returns.
 * The default ConvertValue returns null, and BindValue does nothing when the connection is null.
 */
using System;
using System.Data.Common;

using Devart.Common;

namespace Devart.Data.SQLite
{
	internal abstract class ScalarFunction : SqliteFunction
	{
		public ScalarFunction(string value, int encodingType)
			: base(value, encodingType)
		{
		}
		
		public ScalarFunction(int encodingType)
			: base(encodingType)
		{
		}
		
		protected virtual object ConvertValue(object[] args, SQLiteConnection command)
		{
			return null;
		}
		
	  internal void BindValue(SQLiteConnection connection, nint context, int argumentCount, nint arguments)
	  {
		if (connection != null) this.SetResult(connection, context, this.ConvertValue(this.ReadArguments(connection, argumentCount, arguments), connection));
	  }
	}
}
