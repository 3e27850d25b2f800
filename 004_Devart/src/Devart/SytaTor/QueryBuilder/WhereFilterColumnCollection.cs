/*
 * Picks the starting clause for a filter column. String columns start with Like. Every other
 * column, including one not found in the collection, starts with Equality, so a missing lookup
 * falls back instead of failing.
 */
using DevExpress.Data.Filtering;
using DevExpress.LegacyFiltering;

namespace Devart.SytaTor.QueryBuilder
{
    using ClauseType = DevExpress.LegacyFiltering.ClauseType;
    public class WhereFilterColumnCollection : DataColumnInfoFilterColumnCollection
    {
        public WhereFilterColumnCollection(object dataSource)
            : base(dataSource)
        {
        }

        public override ClauseType GetDefaultOperation(OperandProperty operandProperty)
        {
            FilterColumn filterColumn = this[operandProperty];
            if (filterColumn == null || filterColumn.ClauseClass != FilterColumnClauseClass.String)
            {
                return new CriteriaClauseType("Equality");
            }

            return new CriteriaClauseType("Like");
        }
    }
}
