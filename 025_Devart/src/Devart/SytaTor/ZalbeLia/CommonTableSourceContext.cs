/*
 * Table-source code context for the given id that drops table-valued and built-in table functions
 * from the declaration types it inherits.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia
{
    public class CommonTableSourceContext : TableSourceContext
    {
        public CommonTableSourceContext(CodeContexts id) : base(id, null)
        {
            RemoveTypes(DeclarationRepository.DeclarationType.TableValuedFunction | DeclarationRepository.DeclarationType.BuiltInTableFunction);
        }
    }
}
