/*
 * Code context offering system, SQL-92 and CLR data types, with KeywordFilter.ExcludeDataType as
 * its keyword filter.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class SystemDataTypeContext : CodeContext
    {
        public SystemDataTypeContext(string name) : base(name, DeclarationType.SystemDataType |
            DeclarationType.Sql92DataType | DeclarationType.ClrDataType, KeywordFilter.ExcludeDataType)
        {
        }
    }
}
