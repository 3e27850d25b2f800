/*
 * Visitor over plan model nodes: one method for each statement kind (cursor, conditional with its
 * then and else branches, simple, receive), plus cursor and receive operations, functions and
 * relational operators.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
  internal interface IPlanVisitor
  {
    void VisitStmtCursorType(StmtCursorType cursor);
    void VisitCursorPlanTypeOperation(CursorPlanTypeOperation operation);
    void VisitFunctionType(FunctionType functionType);
    void VisitStmtCondType(StmtCondType statement);
    void VisistStmtCondTypeThen(StmtCondTypeThen conditionThen);
    void VisitStmtCondTypeElse(StmtCondTypeElse conditionElse);
    void VisitStmtSimpleType(StmtSimpleType statement);
    void VisitStmtReceiveType(StmtReceiveType statement);
    void VisitReceivePlanTypeOperation(ReceivePlanTypeOperation operation);
    void VisitRelOpType(RelOpType operation);
  }
}
