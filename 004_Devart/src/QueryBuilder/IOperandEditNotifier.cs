/*
 * Paired plain events signalling that an operand edit has started and has closed.
 */
namespace QueryBuilder
{
    internal interface IOperandEditNotifier
    {
        event System.EventHandler OperandEditActivated;
        event System.EventHandler OperandEditClosed;
    }
}
