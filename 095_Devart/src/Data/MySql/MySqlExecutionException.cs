/*
 * A MySqlException that always requires both a message and an inner exception.
 */
#region 'using' Directives

using System;
using Devart.Common;

#endregion 'using' Directives

namespace Devart.Data.MySql
{
	internal class MySqlExecutionException : MySqlException
	{
		internal MySqlExecutionException(string message, Exception exception)
			: base(message, exception)
		{
		}
	}
}
