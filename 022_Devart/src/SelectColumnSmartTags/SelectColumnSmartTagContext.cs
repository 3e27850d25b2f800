/*
 * Configures a select-column context from SQL text, setting AllowedSmartTag to 1 and enabling
 * AllowCheckColumns at construction.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace SelectColumnSmartTags
{
    class SelectColumnSmartTagContext : SelectColumnContext
    {
        public SelectColumnSmartTagContext(string sql) : base(sql)
        {
            SetProperty("AllowedSmartTag", 1);
            SetProperty("AllowCheckColumns", true);
        }
    }
}
