/*
 * Column code context passing Column, table-source types plus Database, and table-source types to
 * the base context.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;

namespace FoDi
{
    internal class ColumnCodeContext : CodeContext
    {
        public ColumnCodeContext(CodeContexts id) : 
            base(id, DeclarationType.Column, TypesTree.TableSourceTypes | DeclarationType.Database,
                TypesTree.TableSourceTypes)
        {
        }
    }
}
