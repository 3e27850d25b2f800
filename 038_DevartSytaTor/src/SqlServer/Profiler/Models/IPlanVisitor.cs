/*
 * Declares a visitor over plan model nodes, with one method for each node kind: statements,
 * cursors and their operations, condition branches, functions, receive operations and relational
 * operators. An implementer must supply all ten methods.
 */
using Devart.Common;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    interface IPlanVisitor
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
