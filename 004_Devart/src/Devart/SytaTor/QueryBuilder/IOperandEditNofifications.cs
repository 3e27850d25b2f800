/*
 * Declares events raised when an operand editor is activated and when it closes.
 */
using System;
using System.Windows.Forms;


namespace Devart.SytaTor.QueryBuilder
{
  internal interface IOperandEditNofifications
  {
    event EventHandler OperandEditActivated;

    event EventHandler OperandEditClosed;
  }
}
