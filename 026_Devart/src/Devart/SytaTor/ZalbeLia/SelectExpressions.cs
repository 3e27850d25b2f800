/*
 * GroupByContext is a select column context that can take one extra type set and turns on column
 * checks. OrderByContext adds column aliases that way and allows aggregate functions.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class GroupByContext : SelectColumnContext
    {
        public GroupByContext(string name, Shell.Common.BitSet additionslType = null) : base(name)
        {
            if (additionslType != null)
                AddType(additionslType);

            SetProperty("AllowCheckColumns", true);
        }
    }

    public class OrderByContext : GroupByContext
    {
        public OrderByContext(string name) : base(name, DeclarationType.ColumnAlias)
        {
        }

        protected override bool AllowAggregateFunction => true;
    }
}
