/*
 * Declares an exception type that carries no message of its own.
 */
using System;

namespace RP
{
	internal class CacheFailureException : Exception
	{
		public CacheFailureException()
		{
		}
	}
}
