/*
 * Declares a delegate type that tests an exception and returns a bool.
 */
using System;
using System.Windows.Forms;

namespace App.Exceptions
{
	internal delegate bool ExceptionFilter(Exception e);
}
