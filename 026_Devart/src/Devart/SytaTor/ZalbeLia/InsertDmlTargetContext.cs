/*
 * DML target context for inserts. It turns on grouped-column checking and the insert flag, and
 * sets AllowedSmartTag to 2.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public class InsertDmlTargetContext : DmlTargetContext
    {
        public InsertDmlTargetContext(string name) : base(name)
        {
            SetProperty("AllowCheckGroupedColumnsOnly", true);
            SetProperty("IsInsertStatement", true);
            SetProperty("AllowedSmartTag", 2);
        }
    }
}
