/*
 * Contexts for table names and table sources. TableSourceContext combines join clauses, the shared
 * tree's table-source types and databases, and turns on IsColumnsOwner and AllowAliasGenerating.
 * CommonTableSourceContext removes table-valued and built-in table functions from that set, and
 * TriggerOwnerContext allows tables, views and databases.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
    public class TableContext : CodeContext
    {
        public TableContext(CodeContexts id)
            : base(id, DeclarationType.Table | DeclarationType.Database)
        {
        }
    }

    public class TableSourceContext : CodeContext
    {
        public TableSourceContext(CodeContexts id, Shell.Common.BitSet types = null)
            : base(id, DeclarationType.JoinClause | TypesTree.TableSourceTypes | DeclarationType.Database)
        {
            // A null types argument leaves the base masks unchanged.
            if (types != null)
                AddType(types);

            SetProperty("IsColumnsOwner", true);
            SetProperty("AllowAliasGenerating", true);
        }
    }

    public class CommonTableSourceContext : TableSourceContext
    {
        public CommonTableSourceContext(CodeContexts id)
            : base(id)
        {
            RemoveTypes(DeclarationType.TableValuedFunction | DeclarationType.BuiltInTableFunction);
        }
    }

    public class TriggerOwnerContext : CodeContext
    {
        public TriggerOwnerContext(CodeContexts id)
            : base(id, DeclarationType.Table | DeclarationType.View | DeclarationType.Database, DeclarationType.Database)
        {
        }
    }
}
