/*
 * Declares events that signal when operand editing opens and closes.
 */
using System;

namespace OperandEditing
{
	internal interface IOperandEditSupport
	{
		event EventHandler OperandEditActivated;

		event EventHandler OperandEditClosed;
	}
}
