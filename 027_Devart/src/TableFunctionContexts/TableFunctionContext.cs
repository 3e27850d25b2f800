/*
 * A code context whose constructor registers table-valued functions as its declaration type.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;

namespace TableFunctionContexts
{
    internal class TableFunctionContext : CodeContext
    {
        public TableFunctionContext(CodeContexts codeContexts)
            : base(codeContexts)
        {
            this.AddType(DeclarationType.TableValuedFunction);
        }
    }
}
