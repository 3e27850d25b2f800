/*
 * Defines a predicate signature that answers true or false for an exception.
 */
using System;

namespace ErrorHandling {
	/// <summary>
	/// Any method or lambda taking an Exception and returning bool fits.
	/// </summary>
	internal delegate bool ExceptionFilter(Exception e); 
}
