/*
 * Root of a plan diagram that answers missing-index queries by finding the first child that is an
 * OperationModel wrapping a StmtSimpleViewModel and passing the query to that statement.
 */
using System;
using Devart.Diagram;
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
    class PlanRootModel : RootModel
    {
        /// <summary>
        /// Only the first matching statement is checked and its HasWarnings value is returned;
        /// later children are ignored, and false is returned when nothing matches.
        /// </summary>
        public bool HasMissingIndexes()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                OperationModel model = Children[i] as OperationModel;
                if (model != null)
                {
                    StmtSimpleViewModel statement = model.BaseModel as StmtSimpleViewModel;
                    if (statement != null)
                        return statement.HasWarnings;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike HasMissingIndexes, this throws InvalidOperationException when no child matches,
        /// so calling it only after HasMissingIndexes returned true avoids the throw.
        /// </summary>
        public string GetSqlOfMissingIndexes()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                OperationModel model = Children[i] as OperationModel;
                if (model != null)
                {
                    StmtSimpleViewModel statement = model.BaseModel as StmtSimpleViewModel;
                    if (statement != null)
                        return statement.GetMissingIndexesSql();
                }
            }
            throw new InvalidOperationException();
        }
    }
}
