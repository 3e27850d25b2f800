/*
 * Declares events raised when operand editing opens and when it closes.
 */
using System;

namespace OperandEditing
{
    interface IOperandEditor
    {
        event EventHandler OperandEditActivated;

        event EventHandler OperandEditClosed;
    }
}
