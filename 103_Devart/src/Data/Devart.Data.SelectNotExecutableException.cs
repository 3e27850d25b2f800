/*
 * Exception that command execution paths rethrow unchanged instead of wrapping.
 */
using System;

namespace Devart.Data
{
	internal class SelectNotExecutableException : Exception
	{
		public SelectNotExecutableException()
			: base("Select statement cannot be directly executed by service.")
		{
		}
	}
}
