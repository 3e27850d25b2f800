/*
 * Exception whose fixed message says the service cannot execute select statements directly.
 */
using System;

namespace Devart.Data
{
	class LocalSQLEngineException : Exception
	{
		public LocalSQLEngineException()
			:base("Select statement cannot be directly executed by service.")
		{
		}
	}
}
