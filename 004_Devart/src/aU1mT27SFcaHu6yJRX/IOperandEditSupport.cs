using System;

namespace aU1mT27SFcaHu6yJRX
{
	/// <summary>
	/// Raised when operand editing opens and when it closes.
	/// </summary>
	internal interface IOperandEditSupport
	{
		event EventHandler OperandEditActivated;

		event EventHandler OperandEditClosed;
	}
}
