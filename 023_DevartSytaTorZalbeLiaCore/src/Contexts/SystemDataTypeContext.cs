/*
 * Adds system data types to the base context and filters keywords through ExcludeDataType, which
 * subclasses may override to change that filter.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
    public class SystemDataTypeContext : CodeContext
    {
        public SystemDataTypeContext(CodeContexts id) : base(id)
        {
            AddType(DeclarationType.SystemDataTypes, ExcludeDataType);
        }

        protected virtual bool ExcludeDataType(KeywordItem item)
        {
            return KeywordFilter.ExcludeDataType(item);
        }
    }
}
