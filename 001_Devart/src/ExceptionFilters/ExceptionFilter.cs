/*
 * Declares a delegate type that takes an Exception and returns a bool.
 */
using System;

namespace ExceptionFilters
{
	internal delegate bool ExceptionFilter(Exception exception);
}
