/*
 * Context that offers system, SQL-92 and CLR data types and screens keywords through the data type
 * filter; DataTypeContext extends it with user types.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
    public class SystemDataTypeContext : CodeContext
    {
        #region Constructors

        public SystemDataTypeContext(string name)
            : base(name, DeclarationType.SystemDataType | DeclarationType.Sql92DataType | DeclarationType.ClrDataType, KeywordFilter.ExcludeDataType)
        {
        }
        #endregion
    }
}
