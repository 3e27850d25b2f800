/*
 * Declares a predicate that takes an Exception and returns a bool.
 */
using System;
namespace Devart.SytaTor.Connectivity
{
	internal delegate bool ExceptionFilter(Exception e);
}
