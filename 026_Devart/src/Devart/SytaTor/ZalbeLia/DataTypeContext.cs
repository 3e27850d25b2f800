/*
 * System data type context widened to also offer user-defined data types.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class DataTypeContext : SystemDataTypeContext
    {
        public DataTypeContext(string name) : base(name)
        {
            AddType(DeclarationType.UserDataType);
        }
    }
}
